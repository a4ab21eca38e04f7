/*
 * Runs the main menu. It restores the music mute state and shows the finished-game panel once
 * after the last level. Ad setup and Play Games activation wait until the privacy policy is
 * accepted, which PlayerPrefs remembers across launches. Sign-in results set GameVars.isLoggedIn,
 * which gameplay scenes read before reporting scores.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class eventHandlerMain : MonoBehaviour {

	public GameObject mainHolder;
	public GameObject textHolder;
	public GameObject finishedGame;

	private Image musicBtn;
	private Sprite musicOnBtn;

	public Sprite musicOffBtn;

	public virtual void  Awake (){
		musicBtn = GameObject.Find("btn_music").GetComponent<Image>();
		// Captured before the sprite may be swapped to the off image below, so musicBtnClick can
		// restore it.
		musicOnBtn = musicBtn.sprite;
		AudioListener.pause = false;

		if(GameVars.disableMusic){
			this.GetComponent<AudioSource>().mute = true;
			musicBtn.sprite = musicOffBtn;
		}else this.GetComponent<AudioSource>().mute = false;
	
	}

	public virtual void  Start (){
		if(GameVars.gameDone){
			finishedGame.SetActive(true);
			// Clearing the flag shows the panel only on the first menu load after the game is
			// completed.
			GameVars.gameDone = false;
		}	

		// With the policy already accepted, the startup work of acceptPolicy runs here, without
		// the automatic sign-in attempt.
		if(PlayerPrefs.GetInt("acceptPolicy") == 1){
			textHolder.SetActive(false);
			UnityEngine.Advertisements.Advertisement.Initialize("UNITY_ADS_GAME_ID");

			ChartboostSDK.Chartboost.showInterstitial(ChartboostSDK.CBLocation.MainMenu);

			GooglePlayGames.PlayGamesPlatform.Activate();
		}
	
	}

	public virtual void  acceptPolicy (){
		PlayerPrefs.SetInt("acceptPolicy",1);
		textHolder.SetActive(false);

		UnityEngine.Advertisements.Advertisement.Initialize("UNITY_ADS_GAME_ID");

		ChartboostSDK.Chartboost.showInterstitial(ChartboostSDK.CBLocation.MainMenu);
			
		GooglePlayGames.PlayGamesPlatform.Activate();
		// The attempt runs only while socialSignIn is 0. Both callbacks set it to 0 after success
		// and to 1 after failure.
		if(PlayerPrefs.GetInt("socialSignIn") == 0)Social.localUser.Authenticate(OnAutoFirstTime);
		
	}

	public virtual void  leanMorePolicy (){
		Application.OpenURL("http://www.example-studio.example/privacy-policy.html");
	}

	public virtual void  leaderBoardBtn (){
	
		// The callback only records the result, so the leaderboard opens on the next press once
		// signed in.
		if(!GameVars.isLoggedIn) Social.localUser.Authenticate(OnAuthCB);
		else Social.ShowLeaderboardUI();
	
	}

	public virtual void  achievementsBtn (){
	
		if(!GameVars.isLoggedIn) Social.localUser.Authenticate(OnAuthCB);
		else Social.ShowAchievementsUI();
	
	}

	public virtual void  social1Btn (){
		Application.OpenURL("https://www.facebook.com/ExampleStudio");
	}

	public virtual void  social2Btn (){
		Application.OpenURL("https://www.twitter.com/ExampleStudio");
	}

	public virtual void  startGameBtn (){
	
		mainHolder.GetComponent<Animation>().Play("levelSelectAnimation");

	}

	public virtual void  rateGameBtn (){
		Application.OpenURL("market://details?id=" + "com.example.steeltrucktrans3d");
	}

	public virtual void  closeMessage (){
		finishedGame.SetActive(false);
	}

	public virtual void  musicBtnClick (){
		if(!GameVars.disableMusic){
			GetComponent<AudioSource>().mute = true;
			musicBtn.sprite = musicOffBtn;
			GameVars.disableMusic = true;
		}else{
			GetComponent<AudioSource>().mute = false;
			musicBtn.sprite = musicOnBtn;
			GameVars.disableMusic = false;
		}
	}

	public virtual void  OnAuthCB ( bool result  ){
		if(result){
			GameVars.isLoggedIn = true;
			PlayerPrefs.SetInt("socialSignIn",0);
		}else{
			GameVars.isLoggedIn = false;
			PlayerPrefs.SetInt("socialSignIn",1);
		}
	}

	public virtual void  OnAutoFirstTime ( bool result  ){
		if(result){
			GameVars.isLoggedIn = true;
			PlayerPrefs.SetInt("socialSignIn",0);
		}else PlayerPrefs.SetInt("socialSignIn",1);
	}

	public virtual void  Main (){}
	
}
