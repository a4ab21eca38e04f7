// Plays each job of shared/JOBS.md through the scenes that example/ lays out, as a player would.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// Each test gets a fresh instance, so the constructor gives it its own output buffer and a new
/// Game that resets the shared statics; xUnit runs one class's tests one after another, as this
/// shared state needs.
/// </summary>
public class GameTests
{
  readonly StringWriter output = new StringWriter();
  readonly Game game;

  public GameTests()
  {
    // Set before the Game is built so the start-up scene's output lands in the buffer too.
    Console.SetOut(output);
    game = new Game();
  }

  // Plays the commands and returns what they printed.
  string play(params string[] commands)
  {
    // Cleared first, so each call returns only its own output.
    output.GetStringBuilder().Clear();
    foreach (var command in commands) game.run(command);
    return output.ToString();
  }

  /// <summary>
  /// Fifty frames: levelSelectShowsUnlockedLevelsAndLoadsOne shows the load lands on the 50th
  /// frame, not the 49th.
  /// </summary>
  string openLevel(int n) => play("tap loadLevel " + n, "wait 1");
  string openMenu() => play("tap mainBtn", "wait 0.02");
  /// <summary>
  /// Four entries at once are what parking needs; 3 s lets the unloading finish.
  /// </summary>
  string park() => play("enter ParkingTrigger", "enter ParkingTrigger", "enter ParkingTrigger", "enter ParkingTrigger", "wait 3");
  /// <summary>
  /// Throws for an inactive or missing object, as Find sees only active ones.
  /// </summary>
  static T get<T>(string name) => GameObject.Find(name).GetComponent<T>();
  static string scene => SceneManager.GetActiveScene().name;

  [Fact]
  public void startUpOpensMenuAndKeepsMap()
  {
    // The constructor's one step already passed through startUp to mainMenu.
    Assert.Equal("mainMenu", scene);
    openLevel(1);
    Assert.NotNull(GameObject.Find("map"));
  }

  [Fact]
  public void musicButtonMutesAndHoldsOnReopen()
  {
    // The mute must survive a level and back; the second tap undoes both the mute and the sprite.
    play("tap musicBtnClick");
    openLevel(1);
    openMenu();
    Assert.True(get<AudioSource>("menu").mute);
    Assert.Equal("musicOff", get<Image>("btn_music").sprite.name);
    play("tap musicBtnClick");
    Assert.False(get<AudioSource>("menu").mute);
    Assert.Equal("musicOn", get<Image>("btn_music").sprite.name);
  }

  [Fact]
  public void consentStartsServicesAndSignsInTheFirstTime()
  {
    // Consent starts the services and signs in on the first run; reopening the menu starts them
    // again but must not sign in twice.
    var accepted = play("tap acceptPolicy", "tap leanMorePolicy");
    Assert.Equal(1, PlayerPrefs.GetInt("acceptPolicy"));
    Assert.Null(GameObject.Find("textHolder"));
    foreach (var seen in new[] { "ads started", "Chartboost interstitial", "Play Games activated", "signed in", "privacy-policy.html" }) Assert.Contains(seen, accepted);
    Assert.True(GameVars.isLoggedIn);
    openLevel(1);
    var reopened = openMenu();
    Assert.Null(GameObject.Find("textHolder"));
    foreach (var seen in new[] { "ads started", "Chartboost interstitial", "Play Games activated" }) Assert.Contains(seen, reopened);
    Assert.DoesNotContain("signed in", reopened);
  }

  [Fact]
  public void leaderboardAndAchievementsSignInElseShow()
  {
    // Before consent there is no Play Games platform, so sign-in fails and socialSignIn becomes 1;
    // then consent alone does not sign in, but a social button does and clears it.
    Assert.Contains("sign-in failed", play("tap leaderBoardBtn"));
    Assert.Equal(1, PlayerPrefs.GetInt("socialSignIn"));
    Assert.DoesNotContain("signed in", play("tap acceptPolicy"));
    Assert.Contains("signed in", play("tap achievementsBtn"));
    Assert.Equal(0, PlayerPrefs.GetInt("socialSignIn"));
    Assert.Contains("leaderboard shown", play("tap leaderBoardBtn"));
    Assert.Contains("achievements shown", play("tap achievementsBtn"));
  }

  [Fact]
  public void failedSignInsSetSocialSignInAndOnlyTheButtonsSignOut()
  {
    // A failed automatic sign-in only records socialSignIn and keeps isLoggedIn, while OnAuthCB
    // with false clears it.
    GameVars.isLoggedIn = true;
    play("tap OnAutoFirstTime false");
    Assert.True(GameVars.isLoggedIn);
    Assert.Equal(1, PlayerPrefs.GetInt("socialSignIn"));
    play("tap OnAuthCB false");
    Assert.False(GameVars.isLoggedIn);
  }

  [Fact]
  public void linksOpen()
  {
    var opened = play("tap social1Btn", "tap social2Btn", "tap rateGameBtn");
    foreach (var url in new[] { "facebook.com", "twitter.com", "market://details" }) Assert.Contains(url, opened);
  }

  [Fact]
  public void finishedMessageShowsOnceAfterLastLevel()
  {
    // Level 15's next scene is mainMenu, where the message appears once; once closed, it stays
    // hidden on later visits.
    openLevel(15);
    park();
    play("tap nextBtn", "wait 0.02");
    Assert.NotNull(GameObject.Find("finishedGame"));
    play("tap closeMessage");
    Assert.Null(GameObject.Find("finishedGame"));
    openLevel(1);
    openMenu();
    Assert.Null(GameObject.Find("finishedGame"));
  }

  [Fact]
  public void levelSelectShowsUnlockedLevelsAndLoadsOne()
  {
    Assert.Contains("levelSelectAnimation played", play("tap startGameBtn"));
    Assert.Contains("levelSelectAnimationBack played", play("tap levelSelectBackBtn"));
    PlayerPrefs.SetInt("level3", 1);
    openLevel(1);
    openMenu();
    Assert.True(get<Button>("level3").interactable);
    Assert.Equal("level3_unlocked", get<Image>("level3").sprite.name);
    Assert.False(get<Button>("level4").interactable);
    // 0.98 s is 49 frames, one short of the load, so the scene changes only on the next frame.
    Assert.Contains("loadingScreenUpAnimation", play("tap loadLevel 3", "wait 0.98"));
    Assert.Equal("mainMenu", scene);
    play("wait 0.02");
    Assert.Equal("level3", scene);
  }

  [Fact]
  public void levelStartReadsLeaderboardIdAndShowsTutorial()
  {
    play("tap acceptPolicy");
    // The tutorial text drops at level start and closeMessage raises it; it must not drop again at
    // level6.
    var started = openLevel(5);
    Assert.Contains("interstitial loaded", started);
    Assert.Contains("textDown", started);
    Assert.Equal("LEADERBOARD_ID_LEVEL5", get<controlScript>("controls").leaderBoardID);
    Assert.Contains("textUp", play("tap closeMessage"));
    Assert.DoesNotContain("textDown", play("tap nextBtn", "wait 0.02"));
  }

  [Fact]
  public void drivingPedalsTransmissionAndSteering()
  {
    openLevel(1);
    play("tap transmissionControlClick", "tap gasPedalDown", "wait 0.02");
    Assert.Equal("reverse", get<Image>("btn_transmission").sprite.name);
    // -800 is the script's motorTorque of 800 times a gasInput of -1.
    Assert.Equal(-800, get<WheelCollider>("Rr2c").motorTorque);
    play("tap transmissionControlClick", "tap gasPedalDown", "wait 0.02");
    Assert.Equal("forward", get<Image>("btn_transmission").sprite.name);
    Assert.Equal(800, get<WheelCollider>("Rr2c").motorTorque);
    play("tap brakePedalDown", "wait 0.02");
    Assert.Equal(0, get<WheelCollider>("Rr2c").motorTorque);
    Assert.Equal(2000, get<WheelCollider>("Rr2c").brakeTorque);
    play("tap brakePedalUp", "wait 0.02");
    Assert.Equal(0, get<WheelCollider>("Rr2c").brakeTorque);

    // 100 right of the wheel's centre at (150, 150) is a full radius, so the angle is 1 times 30;
    // Rlc is not steered.
    play("touch 250 150 0 0");
    Assert.Equal(30, get<WheelCollider>("Frc").steerAngle);
    Assert.Equal(0, get<WheelCollider>("Rlc").steerAngle);
    // The spin the engine's physics would give the wheel.
    get<WheelCollider>("Flc").rpm = 100;
    play("wait 0.04");
    Assert.Equal(12, get<Transform>("Fl").eulerAngles.x, 1);
    Assert.Equal(30, get<Transform>("Fl").eulerAngles.y, 1);
    // Fr is mirrored, so it reads back rolled 180 degrees about z.
    Assert.Equal(180, get<Transform>("Fr").eulerAngles.z, 1);
  }

  [Fact]
  public void cameraOrbitsOnSwipesAndEasesDistance()
  {
    openLevel(1);
    // (600, 300) is outside the steering wheel, so the swipe turns the camera 4 degrees in yaw.
    play("touch 600 300 10 0");
    Assert.Equal(4, get<Transform>("mainCamera").eulerAngles.y, 1);
    play("touch 600 300 0 -100", "wait 0.4");
    Assert.Equal(85, get<Transform>("mainCamera").eulerAngles.x, 1);
    Assert.Equal(8, get<cameraRotation>("mainCamera").distance);
    play("enter ParkingTrigger", "enter ParkingTrigger", "enter ParkingTrigger", "enter ParkingTrigger", "wait 0.04", "touch 600 300 10 0");
    // The unload camera starts at yaw 180, so the same swipe gives 184.
    Assert.Equal(184, get<Transform>("unloadCamera").eulerAngles.y, 1);
  }

  [Fact]
  public void cameraStaysForWheelTouchesAndPauseAndWithinPitchLimits()
  {
    openLevel(1);
    // A touch on the steering wheel leaves the camera alone; the large drags below hit the 90 and
    // 30 pitch limits.
    play("touch 150 150 10 0");
    Assert.Equal(0, get<Transform>("mainCamera").eulerAngles.y, 1);
    play("touch 600 300 0 -1000");
    Assert.Equal(90, get<Transform>("mainCamera").eulerAngles.x, 1);
    play("touch 600 300 0 1000");
    Assert.Equal(30, get<Transform>("mainCamera").eulerAngles.x, 1);
    // Once time stops after the pause, a swipe moves nothing.
    play("tap pauseBtn", "wait 1", "touch 600 300 0 -100");
    Assert.Equal(30, get<Transform>("mainCamera").eulerAngles.x, 1);
  }

  [Fact]
  public void mirrorFlipsImageAndInvertsCullingOnlyWhileRendering()
  {
    openLevel(1);
    play("wait 0.04");
    // A negative x scale in the mirror's projection flips its image.
    Assert.StartsWith("(x -", get<Camera>("mirrorCamera").projectionMatrix.ToString());
    Assert.True(get<Camera>("mirrorCamera").renderedInvertedCulling);
    Assert.False(get<Camera>("mainCamera").renderedInvertedCulling);
    // Culling is inverted only while the mirror camera renders and is off again after the frame.
    Assert.False(GL.invertCulling);
  }

  [Fact]
  public void pauseFreezesAfterItsClipAndResumeUndoesIt()
  {
    openLevel(1);
    Assert.Contains("pauseUpAnimation", play("tap pauseBtn"));
    Assert.True(AudioListener.pause);
    Assert.False(get<Button>("btn_gas").interactable);
    // Time runs on until the one-second pause clip has played; wait 1 then stops it.
    Assert.Equal(1, Time.timeScale);
    play("wait 1");
    Assert.Equal(0, Time.timeScale);
    Assert.Contains("pauseDownAnimation", play("tap pauseResumeBtn", "wait 0.02"));
    Assert.Equal(1, Time.timeScale);
    Assert.False(AudioListener.pause);
    Assert.True(get<Button>("btn_gas").interactable);
  }

  [Fact]
  public void resumeWhilePauseWaitsKeepsTimeRunning()
  {
    openLevel(1);
    // Resuming at 0.2 s, before that second ends, must cancel the delayed freeze.
    play("tap pauseBtn", "wait 0.2", "tap pauseResumeBtn", "wait 2");
    Assert.Equal(1, Time.timeScale);
  }

  [Fact]
  public void parkingUnloadsAndFinishesTheLevel()
  {
    play("tap acceptPolicy");
    openLevel(1);
    play("enter ParkingTrigger", "enter ParkingTrigger", "enter ParkingTrigger", "enter ParkingTrigger", "wait 0.02");
    Assert.True(get<DriveScript>("truck").stopForLoading);
    // Null means the main camera is inactive, as Find skips inactive objects.
    Assert.Null(GameObject.Find("mainCamera"));
    Assert.NotNull(GameObject.Find("unloadCamera"));
    var done = play("wait 3");
    Assert.Null(GameObject.Find("cargo"));
    Assert.NotNull(GameObject.Find("cargoUnloaded"));
    Assert.Contains("doneUpAnimation", done);
    Assert.Equal(1, PlayerPrefs.GetInt("level2"));
    int best = PlayerPrefs.GetInt("level1_time");
    // Saved in whole seconds; the assertions pin it only to 1 or 2.
    Assert.InRange(best, 1, 2);
    Assert.Equal("Best Time: " + best + " sec", get<Text>("timeText").text);
    Assert.Contains("score " + best + " reported to LEADERBOARD_ID_LEVEL1", done);
    Assert.Contains("achievement ACHIEVEMENT_ID_LEVEL1", done);
    Assert.Single(done.Split('\n'), line => line == "interstitial shown");
    Assert.Equal(0, Time.timeScale);
  }

  [Fact]
  public void parkingNeedsFourTriggersAtOnce()
  {
    openLevel(1);
    play("enter ParkingTrigger", "enter ParkingTrigger", "enter ParkingTrigger", "exit ParkingTrigger", "enter ParkingTrigger", "wait 0.02");
    Assert.NotNull(GameObject.Find("mainCamera"));
    play("enter ParkingTrigger", "wait 0.02");
    Assert.Null(GameObject.Find("mainCamera"));
  }

  [Fact]
  public void bestTimeKeepsTheFasterRunInWholeSeconds()
  {
    openLevel(1);
    // A saved 100 must give way to the faster run, and a similar second run leaves the saved value
    // as it is.
    PlayerPrefs.SetInt("level1_time", 100);
    park();
    int best = PlayerPrefs.GetInt("level1_time");
    Assert.InRange(best, 1, 2);
    play("tap restartBtn", "wait 2");
    park();
    Assert.Equal(best, PlayerPrefs.GetInt("level1_time"));
  }

  [Fact]
  public void failingShowsPanelAndAVideoAdEveryThirdTime()
  {
    openLevel(1);
    // Each round fails, waits out the panel and restarts; only the third round shows a video ad.
    var failures = Enumerable.Range(0, 3).Select(_ => play("tap fireFailed", "wait 1", "tap restartBtn", "wait 0.02")).ToArray();
    Assert.Contains("failedUpAnimation", failures[0]);
    Assert.Contains("btn_gas disabled", failures[0]);
    Assert.DoesNotContain("video ad shown", failures[0] + failures[1]);
    Assert.Contains("video ad shown", failures[2]);
  }

  [Fact]
  public void aLevelEndsOnlyOnce()
  {
    openLevel(1);
    // Failing first blocks the done result and level2's unlock; after a restart, finishing first
    // blocks the failed panel.
    Assert.DoesNotContain("doneUpAnimation", play("tap fireFailed", "tap fireDone"));
    Assert.Equal(0, PlayerPrefs.GetInt("level2"));
    play("tap restartBtn", "wait 0.02");
    Assert.DoesNotContain("failedUpAnimation", play("tap fireDone", "tap fireFailed"));
  }

  [Fact]
  public void restartMainAndNextLoadTheirScenes()
  {
    openLevel(1);
    Assert.Contains("scene level1 loaded", play("tap fireFailed", "wait 1", "tap restartBtn", "wait 0.02"));
    Assert.Equal(1, Time.timeScale);
    play("tap nextBtn", "wait 0.02");
    Assert.Equal("level2", scene);
    openMenu();
    Assert.Equal("mainMenu", scene);
  }

  [Fact]
  public void skipWithAWatchedVideoUnlocksAndLoadsTheNextLevel()
  {
    // Consent starts the ads, so the skip video finishes, level2 unlocks and loads.
    play("tap acceptPolicy");
    openLevel(1);
    play("tap skipBtn", "wait 0.02");
    Assert.Equal(1, PlayerPrefs.GetInt("level2"));
    Assert.Equal("level2", scene);
  }

  [Fact]
  public void skipWithAnUnfinishedVideoLeavesTheLevel()
  {
    // Without consent the ad fails, so nothing unlocks and level1 stays.
    openLevel(1);
    play("tap skipBtn", "wait 0.02");
    Assert.Equal(0, PlayerPrefs.GetInt("level2"));
    Assert.Equal("level1", scene);
  }
}
