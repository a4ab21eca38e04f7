// Stand-ins for the ad and sign-in services: Unity Ads, AdMob through Prime31, Chartboost and
// Play Games. Each prints what the player would see and answers as a live service would.
using System;
using UnityEngine;

namespace UnityEngine.Advertisements
{
  public enum ShowResult { Failed, Skipped, Finished }

  public class ShowOptions
  {
    public Action<ShowResult> resultCallback;
  }

  public static class Advertisement
  {
    public static bool isInitialized { get; internal set; }

    public static void Initialize(string gameId)
    {
      isInitialized = true;
      PlayerLoop.say("ads started for " + gameId);
    }

    public static void Show() => PlayerLoop.say("video ad shown");

    // A video plays to its end once the service is started; before that it fails.
    public static void Show(string placementId, ShowOptions options)
    {
      var result = isInitialized ? ShowResult.Finished : ShowResult.Failed;
      PlayerLoop.say(placementId + " ad " + result);
      options.resultCallback(result);
    }
  }
}

namespace Prime31
{
  public static class AdMobAndroid
  {
    internal static bool ready;

    public static bool isInterstitialReady() => ready;

    public static void requestInterstitial(string adUnitId)
    {
      ready = true;
      PlayerLoop.say("interstitial loaded for " + adUnitId);
    }

    public static void displayInterstitial()
    {
      if (ready) PlayerLoop.say("interstitial shown");
      ready = false;
    }
  }
}

namespace ChartboostSDK
{
  public enum CBLocation { MainMenu }

  public static class Chartboost
  {
    public static void showInterstitial(CBLocation location) => PlayerLoop.say("Chartboost interstitial shown at " + location);
  }
}

namespace GooglePlayGames
{
  public class PlayGamesPlatform
  {
    public static void Activate()
    {
      Social.Active = new PlayGamesPlatform();
      PlayerLoop.say("Play Games activated");
    }
  }
}
