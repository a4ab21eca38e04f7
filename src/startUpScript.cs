/*
 * Keeps mapObj alive across scene loads, then immediately loads build index 1.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

[System.Serializable]
public class startUpScript : MonoBehaviour
{
  public GameObject mapObj;

  void Awake()
  {
    DontDestroyOnLoad (this.mapObj);
  }

  void Start ()
  {
      UnityEngine.SceneManagement.SceneManager.LoadScene(1);
  }
}
