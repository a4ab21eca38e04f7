using UnityEngine;

//A class for reusable variables

[System.Serializable]
public class GameVars : MonoBehaviour
{
  /// <summary>
  /// Static, so the value outlives scene loads and is shared by every instance.
  /// </summary>
  public static bool isLoggedIn = false;
  public static bool gameDone = false;
  public static int timesFailed = 0;
  public static bool disableMusic;
}
