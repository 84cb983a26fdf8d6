/*
 * Drives the in-game HUD for one level. Start finds the Player-tagged truck, selects the outside
 * steering wheel and sets the level time limit. It then nearly freezes the game (timeScale 0.01,
 * audio paused) behind a loading screen, which a real-time coroutine swaps for the tap-to-start
 * screen after 2 seconds. TappedToStart restores time and starts the clocks. After that, Update
 * counts showtime down in level mode, ending in the crash screen at zero, or up in free mode.
 * Crash and level finish both pass through ShowCrashScreen, whose flags let each end screen open
 * once; delayed Invoke calls then reveal buttons and request an ad. The static IsBackFormHUD and
 * IsReseting flags pass state to other scenes and scripts.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;

public class HUDController : MonoBehaviour
{
	/// <summary>
	/// Level indices run from 0 to 59; index 59 ends the game.
	/// </summary>
	public const int TOTAL_LV = 60;
	public GameObject PreCrashScreen;
	public GameObject CrashScreen;
	public GameObject LevelFinishedScreen;
	public GameObject GameFinishedScreen;
	public GameObject PauseScreen;
	public GameObject taptostartScreen;
	public GameObject taptostartLoadingScreen;
	public EdyMobileController edy_mobile_controller;
	public GameObject SteeringWheelOutside;
	public GameObject SteeringWheelInside;
	
	/// <summary>
	/// Together with isShowCrash and isRunning, these flags gate the timer in Update, and any one
	/// of them set stops it.
	/// </summary>
	bool level_finished;
	bool showing;
	bool paused;

	public Text ShowRewardCoin;
	public Text ShowTimeObj;
	public Text GameTimeObj;
	public Text GameTimeObj_failed;
	public GameObject[] hud_buttons;
	public float showtime;
	public float gametime;
	/// <summary>
	/// fen is the whole minutes of showtime and miao the remaining seconds rounded to a tenth.
	/// miaoxianshi is the text of miao shown on end screens.
	/// </summary>
	int fen;
	float miao;
	string miaoxianshi;
	DateTime curTime;
	bool isRunning;
	bool isShowCrash;
	public Slider hp;
	private GameObject CurTruck;

	private ViewSwitchingControl viewCtrl;

	public GameObject LevelFishAnniu;
	public GameObject CrashAnniu;

	void Awake() {
	}

	public void HideMenuBtns() {
		for(int i = 0, count = hud_buttons.Length; i < count; i++) {
			hud_buttons[i].SetActive(false);
		}
	}

	public static HUDController _instanceHUD = null;

	public string levelType;
	public bool isJishiqi;
	public GameObject hudObj;
	/// <summary>
	/// Indexed by the selected level in tongguanshijian for levels 0–4 and 31–60, so it needs an
	/// entry for each of those indices.
	/// </summary>
	public List<int> PreLevelTime;
	bool target;

	public static bool IsReseting;
	public static bool IsBackFormHUD;
	public float StartTime;
	void Start()
	{
		_instanceHUD = this;
		IsBackFormHUD = false;
		// Also starts the cooldown that ResetTruck checks.
		StartTime = Time.time;

		RiseSdk.Instance.ShowBanner(3);



		
		// unpause so scene transition works
		AudioListener.pause = false;
		Time.timeScale = 1;

		CurTruck = GameObject.FindWithTag("Player");

		if(CurTruck != null) {
			viewCtrl = CurTruck.transform.GetComponent<ViewSwitchingControl>();
			if(viewCtrl != null) {
				viewCtrl.SetViewPoint(false);
			}
			SwitchSteeringWheel(true);
		}

		// Scaled time is nearly stopped while waiting. The coroutine measures real time, so the
		// wait still lasts 2 seconds.
		Time.timeScale = 0.01f;
		AudioListener.pause = true;
		taptostartLoadingScreen.SetActive(true);
		StartCoroutine(fireTaptostartScreen(2f));

		//实时时间
		miaoxianshi = "00.0";
		fen = (int)showtime/60;
		gametime = 0f;
		if(SaveController.IsLevelMode()){
			hp.gameObject.SetActive(false);
		}

		LevelFishAnniu.gameObject.SetActive(false);
		CrashAnniu.gameObject.SetActive(false);

		tongguanshijian();
	}

	/// <summary>
	/// Sets showtime from the selected level. For example, level 2 with a PreLevelTime of 45 gets
	/// 70, level 12 gets 130, and level 40 with 150 gets 180. Index 30 matches the 21–30 branch
	/// first and gets 160, and any index outside 0–60 gets 600.
	/// </summary>
	public void tongguanshijian() {
		int level = SaveController.GetSelectedLevel();
		if(SaveController.GetSelectedLevel()>=0 && SaveController.GetSelectedLevel()<=4){
			if(PreLevelTime[level]<=30){
				showtime=40;
			}else if(PreLevelTime[level]<=60){
				showtime=70;
			}else if(PreLevelTime[level]<=80){
				showtime=90;
			}else{
				showtime=120;
			}
		}else if(SaveController.GetSelectedLevel()>=5 && SaveController.GetSelectedLevel()<=9){
			showtime=70;
		}else if(SaveController.GetSelectedLevel()>=10 && SaveController.GetSelectedLevel()<=20){
			showtime=130;
		}else if(SaveController.GetSelectedLevel()>=21 && SaveController.GetSelectedLevel()<=30){
			showtime=160;
		}else if(SaveController.GetSelectedLevel()>=30 && SaveController.GetSelectedLevel()<=60){
			if(PreLevelTime[level]<=120){
				showtime=120;
			}else if(PreLevelTime[level]<=160){
				showtime=180;
			}else if(PreLevelTime[level]<=200){
				showtime=240;
			}else{
				showtime=300;
			}
		}else{
			showtime=600;
		}
	}

	void closeStartScreens()
	{
		taptostartLoadingScreen.SetActive(false);
		taptostartScreen.SetActive(true);
	}

	IEnumerator fireTaptostartScreen(float seconds)
	{
		
		float pauseEndTime = Time.realtimeSinceStartup + seconds;
		while (Time.realtimeSinceStartup < pauseEndTime)
		{
			yield return 0;
		}
		closeStartScreens();

	}
	
	public void TappedToStart()
	{
		Time.timeScale = 1;
		AudioListener.pause = false;
		taptostartScreen.SetActive(false);
		isRunning = true;

		// Wall-clock start for the mm:ss labels; it ignores timeScale, so time spent paused counts
		// too.
		curTime = DateTime.UtcNow;
	}

	void SwitchSteeringWheel(bool outside) {
		SteeringWheelOutside.SetActive(outside);
		SteeringWheelInside.SetActive(!outside);
		edy_mobile_controller.outsideSteer = outside;
		// In the inside view with no 3D wheel on the truck, the UI wheel image is made fully
		// opaque white.
		if(!outside && viewCtrl.SteeringWheel == null) {
			SteeringWheelInside.GetComponent<Image>().color = new Color(1, 1, 1, 1);
		}
	}

	void Update() {
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			ShowPauseScreen();
		}

		// rotate steering wheel
		if(viewCtrl != null && viewCtrl.IsFirstPerson && viewCtrl.SteeringWheel != null) {
			// Copies the UI wheel's z rotation, negated, onto the truck's 3D wheel so they turn
			// together.
			viewCtrl.SteeringWheel.localEulerAngles = new Vector3(viewCtrl.SteeringWheel.localEulerAngles.x, viewCtrl.SteeringWheel.localEulerAngles.y, -SteeringWheelInside.transform.localEulerAngles.z);
		}

		// A whole-number miao converts to text without a decimal point, so ".0" is appended to
		// keep a form such as "7.0".
		if(miao%1==0 && !miaoxianshi.Contains("."))
		{
			miaoxianshi = miaoxianshi + ".0";
		}

		// The timer advances only after tap-to-start, at full time scale, with no pause or end
		// screen.
		if(!paused && !level_finished && !showing && !isShowCrash && isRunning && Time.timeScale == 1) {

			//显示计时器
			if(SaveController.game_type == SaveController.LEVEL_MODE){
				
				showtime -= Time.deltaTime;
				fen = (int)showtime/60;
				miao = (showtime - fen*60)%60;
				// With showtime at 125.37, fen is 2 and miao is 5.4; both are below 10, so the
				// label reads "02:05.4".
				miao = Mathf.Round((showtime - fen*60)*10f) / 10f;
				if(fen<10){
					if(miao<10) {
						ShowTimeObj.text = "0"+fen + ":" + "0"+miao;
					}else{
						ShowTimeObj.text = "0"+fen + ":" + miao;
					}
				}else{
					if(miao<10) {
						ShowTimeObj.text = ""+fen + ":" + "0"+miao;
					}else{
						ShowTimeObj.text = fen + ":" + miao;
					}
				}
				

				miaoxianshi = miao.ToString();
				// Running out of time ends the level through the crash path; isShowCrash then
				// stops this block.
				if(showtime<0) {
					showtime = 0;
					ShowTimeObj.text = string.Empty;
					ShowCrashScreen();
				}

				TimeSpan ts = DateTime.UtcNow - curTime;
				GameTimeObj.text = string.Format("{0:D2}:{1:D2}", ts.Minutes, ts.Seconds);
				GameTimeObj_failed.text = string.Format("{0:D2}:{1:D2}", ts.Minutes, ts.Seconds);
			}

			if(SaveController.game_type == SaveController.FREE_MODE){
				
				// Free mode counts showtime upward, but its label shows the wall-clock time since
				// the tap instead.
				showtime += Time.deltaTime;
				fen = (int)showtime/60;
				miao = (showtime - fen*60)%60;
			
				miaoxianshi = miao.ToString();
				TimeSpan ts = DateTime.UtcNow - curTime;
				ShowTimeObj.text = string.Format("{0:D2}:{1:D2}", ts.Minutes, ts.Seconds);
				GameTimeObj.text = string.Format("{0:D2}:{1:D2}", ts.Minutes, ts.Seconds);
				GameTimeObj_failed.text = string.Format("{0:D2}:{1:D2}", ts.Minutes, ts.Seconds);
			}
		}
	}

	public void LevelFinished()
	{
		ShowTimeObj.text = fen + ":" + miaoxianshi;
		TimeSpan ts = DateTime.UtcNow - curTime;
		GameTimeObj.text = string.Format("{0:D2}:{1:D2}", ts.Minutes, ts.Seconds);
		GameTimeObj_failed.text = string.Format("{0:D2}:{1:D2}", ts.Minutes, ts.Seconds);

		// The last level goes straight to the game-finished screen, with no reward and no level
		// save.
		if(SaveController.GetSelectedLevel() == TOTAL_LV - 1) {
			ShowGameFinishedScreen();

			return;
		}

		// Only raises the unlocked count: with 5 saved, finishing index 5 saves 6, while replaying
		// index 3 changes nothing.
		if(SaveController.GetSelectedLevel() + 1 > SaveController.GetLevels()) {
			SaveController.SaveLevel(SaveController.GetSelectedLevel() + 1);
		}


		int reward = 0;
		// Level index 10 pays 100 + 10 × 40 = 500 points.
		reward = 100 + (SaveController.GetSelectedLevel() * 40);

		SaveController.SavePoints(reward);
		ShowRewardCoin.text = "+" + reward;

		ShowLevelFinishedScreen();
		
	}


	public void ResetTruck()
	{
		// A 1.5-second cooldown; the truck is lifted 5 units, and IsReseting is raised for other
		// scripts to read.
		if(Time.time - StartTime > 1.5f) {
			StartTime = Time.time;
			Vector3 localPos = CurTruck.transform.localPosition;
			CurTruck.transform.localPosition = new Vector3(localPos.x, localPos.y + 5, localPos.z);
			IsReseting = true;
		}
	}




	public void ShowPreCrashScreen3()
	{
		if(!showing) {
			showing = true;
			PreCrashScreen.SetActive(true);
		}
	}
	

	
	public void ShowLevelFinishedScreen()
	{
		// level_finished is set before the call so that ShowCrashScreen takes its finished branch.
		if(!showing) {
			showing = true;
			level_finished = true;
			ShowCrashScreen();
		}
	}
	
	public void ShowGameFinishedScreen()
	{
		GameFinishedScreen.SetActive(true);
		hudObj.SetActive(false);
	}

	public void ShowPauseScreen()
	{
		if(!paused) {
			paused = true;
			Time.timeScale = 0;
			AudioListener.pause = true;
			PauseScreen.SetActive(true);
		}
	}

	public void ShowCrashScreen()
	{
		// The guard turns repeat calls, such as a timeout after a crash, into no-ops.
		if(isShowCrash) {
			return;
		}
		isShowCrash = true;
		hudObj.SetActive(false);
		GameObject truck = GameObject.FindWithTag("PlayerBox");
		if(truck.GetComponent<BoxCollider>() != null) {
			// Turns off trigger mode on the PlayerBox collider once the level has ended.
			truck.GetComponent<BoxCollider>().isTrigger = false;
		}
		
		if(!level_finished) {
			PreCrashScreen.SetActive(false);
			CrashScreen.SetActive(true);

			ShowTimeObj.text = fen + ":" + miaoxianshi;
			TimeSpan ts = DateTime.UtcNow - curTime;
			GameTimeObj.text = string.Format("{0:D2}:{1:D2}", ts.Minutes, ts.Seconds);
			GameTimeObj_failed.text = string.Format("{0:D2}:{1:D2}", ts.Minutes, ts.Seconds);
			// Buttons appear 0.5 s later, and the ad request follows 0.5 s after that through
			// ShowPasslevel.
			Invoke("Crashhanniu", 0.5f);
		} else {
			LevelFinishedScreen.SetActive(true);
			Invoke("LevelFishanniu", 0.5f);
		}
		
	}

	public void LevelFishanniu() {
		if(SaveController.game_type == SaveController.LEVEL_MODE || SaveController.game_type == SaveController.FREE_MODE){
			LevelFishAnniu.gameObject.SetActive(true);
		}
		Invoke("ShowPasslevel", 0.5f);
	}

	public void Crashhanniu() {
		if(SaveController.game_type == SaveController.LEVEL_MODE || SaveController.game_type == SaveController.FREE_MODE){
			CrashAnniu.gameObject.SetActive(true);
		}
		Invoke("ShowPasslevel", 0.5f);
	}

	public void ShowPasslevel() {
		RiseSdk.Instance.ShowAd("custom");
	}


	/// <summary>
	/// Reverses every step of ShowPauseScreen, including the flag that blocks the timer.
	/// </summary>
	public void ResumeClick() {
		paused = false;
		PauseScreen.SetActive(false);
		
		AudioListener.pause = false;
		Time.timeScale = 1f;
	}
	
	public void RestartLevelClick() {
		Application.LoadLevel(Application.loadedLevel);
	}
	
	public void CameraSwitch() {
		if(viewCtrl != null) {
			// IsFirstPerson is read before toggling, so leaving first person selects the outside
			// wheel.
			SwitchSteeringWheel(viewCtrl.IsFirstPerson);
			viewCtrl.SetViewPoint(!viewCtrl.IsFirstPerson);
		}
	}
	
	
	public void NextLevelClick() {	
		int level = SaveController.GetSelectedLevel();
		if(level == TOTAL_LV - 1)
		{
			ShowGameFinishedScreen();
			return;
		}

		// The next index is stored before the version scene loads, so that scene reads the new
		// level.
		level++;
		SaveController.SaveSelectedLevel(level);

		VersionController.LoadVersionScene();
	}
	
	public void MainMenuClick() {
		RiseSdk.Instance.CloseBanner();

		IsBackFormHUD = true; // will be used in start from garage scene


		Application.LoadLevel("Garage");
	}
}
