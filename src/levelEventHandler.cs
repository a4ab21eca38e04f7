/*
 * Runs the level-select menu. On Start, each child button whose name is a PlayerPrefs key set to 1
 * becomes clickable and gets the sprite from levelIcons/unlocked/<name>_unlocked. loadLevel plays
 * the loading animation, waits the clip length, then loads the level scene asynchronously.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections;

[System.Serializable]
public class levelEventHandler : MonoBehaviour
{
  public GameObject mainHolder;
  public Transform levelBtns;
  Sprite unlockedSprite;

  public void Start()
  {
    Time.timeScale = 1;
    foreach(Transform levelBtn in levelBtns)
    {
      unlockedSprite = (Sprite) Resources.Load(("levelIcons/unlocked/"+ levelBtn.gameObject.name +"_unlocked"), typeof(Sprite));

      if(PlayerPrefs.GetInt(levelBtn.gameObject.name) == 1)
      {
        levelBtn.gameObject.GetComponent<Button>().interactable = true;
        levelBtn.gameObject.GetComponent<Image>().sprite = unlockedSprite;
      }
    }
  }

  public void levelSelectBackBtn()
  {
    mainHolder.GetComponent<Animation>().Play("levelSelectAnimationBack");
  }

  public void loadLevel(int levelID)
  {
    // For example, levelID 3 loads the scene named level3.
    StartCoroutine(loadLevel("level" + levelID));
  }

  IEnumerator loadLevel (string name)
  {
    mainHolder.GetComponent<Animation>().Play("loadingScreenUpAnimation");
    yield return new WaitForSeconds (mainHolder.GetComponent<Animation>().clip.length);

    UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(name);
  }
}
