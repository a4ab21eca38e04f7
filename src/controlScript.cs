/*
 * Runs one level's HUD. On-screen buttons set a DriveScript's gas and brake inputs. Pause, finish
 * and failure each play a HUD animation, disable the tagged control buttons and pause audio. The
 * waitTime coroutine then sets Time.timeScale from AudioListener.pause and, after a finish or
 * failure, shows at most one ad per scene load. A finish unlocks the next level and keeps the
 * lowest whole-second time per scene. When signed in, it also reports that time to the leaderboard
 * ID that Start reads from the levelData resource.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Advertisements;
using System.Collections;
using System;
using System.Xml;
using System.Xml.Serialization;
using System.IO;

[System.Serializable]
public class controlScript : MonoBehaviour {
	
	public DriveScript vehicle;
	public GameObject hudHolder;

	private bool reverse;
	private bool isWaiting;

	private Image transmissionControl;
	private Sprite forwardControl;
	
	public Sprite reverseControl;
	public Text timeText;

	public bool lastLevel;
	public Camera mainCamera;
	public attachTrailer trailerScript;

	private GameObject[] controlBtns;
	public Parkingspace parkingScript;

	public string leaderBoardID;
	/// <summary>
	/// Limits the ad shown in waitTime to one per scene load, across both the failed and finished
	/// paths.
	/// </summary>
	private bool oneTimeDisplay;
	/// <summary>
	/// failed and finished block each other, so only the first of fireDone or fireFailed in a level
	/// takes effect.
	/// </summary>
	private bool failed;
	private bool finished;

	public virtual void  Start (){
		if(!Prime31.AdMobAndroid.isInterstitialReady())Prime31.AdMobAndroid.requestInterstitial("ADMOB_INTERSTITIAL_UNIT_ID");
		// Both values are global and persist across scene loads, so a level loaded from a frozen
		// screen would otherwise start stopped and silent.
		Time.timeScale = 1;
		AudioListener.pause = false;

		transmissionControl = GameObject.Find("btn_transmission").GetComponent<Image>();

		forwardControl = transmissionControl.sprite;

		controlBtns =  GameObject.FindGameObjectsWithTag("controlButton");

		if(GameVars.isLoggedIn){
		
			TextAsset textAssetXml = (TextAsset)Resources.Load("levelData");
			if (textAssetXml != null){
			 
			 XmlTextReader reader = new XmlTextReader(new StringReader(textAssetXml.text)); 
			 reader.XmlResolver = null;
			 
				while (reader.Read()) {
					if (reader.NodeType == XmlNodeType.Element) {
						if (reader.Name == "level") {
							// The id attribute is matched against the scene name, and the matching
							// element's text becomes the leaderboard ID. With no match, the
							// inspector value stays.
							if(reader.GetAttribute("id")==SceneManager.GetActiveScene().name)
								leaderBoardID = reader.ReadElementString();	

						} 
					}
				}

			}

		}

		if(SceneManager.GetActiveScene().name=="level1")	hudHolder.GetComponent<Animation>().Play("textDown");
		else if(SceneManager.GetActiveScene().name=="level5")	hudHolder.GetComponent<Animation>().Play("textDown");
		else if(SceneManager.GetActiveScene().name=="level15")	hudHolder.GetComponent<Animation>().Play("textDown");
	
	}

	public virtual void  transmissionControlClick (){
		if(!reverse){
			reverse = true;
			transmissionControl.sprite = reverseControl;
		}else{
			reverse = false;
			transmissionControl.sprite = forwardControl;
		}
	}

	public virtual void  gasPedalDown (){
		if(reverse) vehicle.gasInput = -1;
		else vehicle.gasInput = 1;
	}

	public virtual void  gasPedalUp (){
		vehicle.gasInput = 0;
	}

	public virtual void  brakePedalDown (){
		vehicle.brakeInput = true;
		// Zeroing gas keeps throttle and brake from acting together.
		vehicle.gasInput = 0;
	}

	public virtual void  brakePedalUp (){
		vehicle.brakeInput = false;
	}

	public virtual void  pauseBtn (){
		AudioListener.pause = true;
		
		foreach(GameObject btn in controlBtns){
			btn.GetComponent<Button>().interactable = false;
		}
		
		hudHolder.GetComponent<Animation>().Play("pauseUpAnimation");

		// Waits for the length of the Animation component's default clip before waitTime freezes
		// time, which lets the panel finish moving in.
		StartCoroutine(waitTime(hudHolder.GetComponent<Animation>().clip.length,false,false));
	}

	public virtual void  pauseResumeBtn (){
		// Audio is unpaused before the coroutine starts, so whichever waitTime ends next reads
		// false and sets timeScale to 1.
		AudioListener.pause = false;
		
		StartCoroutine(waitTime(0,false,false));
		
		hudHolder.GetComponent<Animation>().Play("pauseDownAnimation");

		foreach(GameObject btn in controlBtns){
			btn.GetComponent<Button>().interactable = true;
		}

	}

	public virtual void  closeMessage (){
		hudHolder.GetComponent<Animation>().Play("textUp");
	}

	public virtual void  restartBtn (){
		SceneManager.LoadScene(SceneManager.GetActiveScene().name);
	}

	public virtual void  mainBtn (){
		SceneManager.LoadScene(1);
	}

	public virtual void  fireDone (){

		if(!failed && !finished){
	
			hudHolder.GetComponent<Animation>().Play("doneUpAnimation");
			finished = true;
			
			Destroy(mainCamera.GetComponent<cameraRotation>());
			
			StartCoroutine(waitTime(hudHolder.GetComponent<Animation>().clip.length,false,true));
			
			AudioListener.pause = true;
			
			foreach(GameObject btn in controlBtns){
				btn.GetComponent<Button>().interactable = false;
			}
		
			// The next level's name doubles as its unlock key, and 1 marks it unlocked.
			PlayerPrefs.SetInt(parkingScript.nextLevelName,1);

			float levelTime = Time.timeSinceLevelLoad;

			// A stored 0 means no record yet, so the first finish is saved. After that, a lower
			// time replaces it: with 45 stored, a run of 38.7 gives 45 > 38.7, so 38 is saved,
			// since the cast drops the fraction.
			if(PlayerPrefs.GetInt(SceneManager.GetActiveScene().name+"_time",0)==0)
				PlayerPrefs.SetInt(SceneManager.GetActiveScene().name+"_time",(int)levelTime);
	
			if(PlayerPrefs.GetInt(SceneManager.GetActiveScene().name+"_time",0)>levelTime)
				PlayerPrefs.SetInt(SceneManager.GetActiveScene().name+"_time",(int)levelTime);

			timeText.text = "Best Time: "+PlayerPrefs.GetInt(SceneManager.GetActiveScene().name+"_time")+" sec";

			if(lastLevel)GameVars.gameDone = true;


			if(GameVars.isLoggedIn){
				Social.ReportScore(PlayerPrefs.GetInt(SceneManager.GetActiveScene().name+"_time"),leaderBoardID,OnSubmitScore);

				if(SceneManager.GetActiveScene().name=="level1")Social.ReportProgress("ACHIEVEMENT_ID_LEVEL1",100f,OnSubmitAchievement);
				else if(SceneManager.GetActiveScene().name=="level3")Social.ReportProgress("ACHIEVEMENT_ID_LEVEL3",100f,OnSubmitAchievement);
				else if(SceneManager.GetActiveScene().name=="level5")Social.ReportProgress("ACHIEVEMENT_ID_LEVEL5",100f,OnSubmitAchievement);
				else if(SceneManager.GetActiveScene().name=="level10")Social.ReportProgress("ACHIEVEMENT_ID_LEVEL10",100f,OnSubmitAchievement);
				else if(SceneManager.GetActiveScene().name=="level15")Social.ReportProgress("ACHIEVEMENT_ID_LEVEL15",100f,OnSubmitAchievement);
			}
		}
	}

	public virtual void  nextBtn (){
		SceneManager.LoadScene(parkingScript.nextLevelName);
	}

	public virtual void  fireFailed (){

		if(!finished && !failed){

			hudHolder.GetComponent<Animation>().Play("failedUpAnimation");
			failed = true;
			Destroy(mainCamera.GetComponent<cameraRotation>());
			StartCoroutine(waitTime(hudHolder.GetComponent<Animation>().clip.length,true,false));
			AudioListener.pause = true;
			
			foreach(GameObject btn in controlBtns){
				btn.GetComponent<Button>().interactable = false;
			}
		}
	}

	/// <summary>
	/// Calls made while one is already waiting are dropped. When the wait ends, time freezes if the
	/// sound is still paused and runs otherwise, so a resume dropped during a pause's wait holds.
	/// </summary>
	IEnumerator  waitTime ( float time  ,  bool failed  ,  bool finished  ){ 
		if(!isWaiting){
			isWaiting = true;
			yield return new WaitForSeconds(time);
			// Pause, finish and failure pause audio before starting this, so they end frozen.
			// Resume unpauses first, so it ends running.
			if(AudioListener.pause)Time.timeScale = 0;
			else Time.timeScale = 1;
			
			if(failed){
				if(!oneTimeDisplay){
				
					// Counts failures across scenes. From 0, the first and second failures raise
					// it to 1 and 2, and the third shows an ad and resets it to 0.
					if(GameVars.timesFailed>1){
						UnityEngine.Advertisements.Advertisement.Show();
				    GameVars.timesFailed = 0;
				
					
					}else GameVars.timesFailed++;
				
					oneTimeDisplay = true;
			
				}
			}else if (finished) {
				
				if(!oneTimeDisplay){
					Prime31.AdMobAndroid.displayInterstitial();
					oneTimeDisplay = true;
				}
			}
			isWaiting = false;
			      
		}
	}

	public virtual void  skipBtn (){
		ShowOptions showOptions = new ShowOptions();
    	showOptions.resultCallback = handleShowResult;
		UnityEngine.Advertisements.Advertisement.Show("rewardedVideo",showOptions);
	
	}

	void  handleShowResult ( ShowResult result  ){
		// A skipped or failed video leaves the level unchanged. A finished one unlocks and loads
		// the next level, as completing the level would.
		if (result == ShowResult.Finished)
	    {
			PlayerPrefs.SetInt(parkingScript.nextLevelName,1);
			SceneManager.LoadScene(parkingScript.nextLevelName);
		}
	}

	public virtual void  OnSubmitScore ( bool result  ){
	
	}

	public virtual void  OnSubmitAchievement ( bool result  ){
	
	}

	public virtual void  Main (){}
}
