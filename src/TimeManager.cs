/*
 * Drives timed game events from a persistent singleton. Three countdowns run in Update: treasure
 * spawning every 60 s outside the tutorial, database saving every 3 s, and an interstitial-ad
 * cooldown of 120 s used by ShowAd. Awake chooses between tutorial and normal start. Login opens
 * one login window, and GetLoginDate and GetLastTime turn the stored day and last-save time into a
 * login count and an offline reward, with GetLoginDate setting the first-login flag that
 * GetLastTime reads.
 */
using UnityEngine;
using System;

public class TimeManager : SingletonMonoBehaviour<TimeManager> {
	private const float TREASURE_TIME = 60.0f;
	private const float UPDATE_TIME = 3.0f;
	private const float AD_TIME = 120.0f;
	private float treasure_rest;
	private float update_rest;
	private float ad_rest;
	private bool first_login;
	private DateTime last_time;
	private ScriptLogin script_login;
	/// <summary>
	/// IsTutorial and several checks treat a non-null value as the tutorial being active; Awake
	/// sets it to null once the tutorial is finished.
	/// </summary>
	public ScriptTutorial script_tutorial;

	public bool IsTutorial() {
		return (script_tutorial != null );
	}

	private void Awake(){
		Debug.Log ("timemanager_awake");
		// The duplicate check comes first, so a duplicate does no tutorial or login work.
		if(this != SingletonMonoBehaviour<TimeManager>.Instance) {
			Destroy(this);
			return;
		}
		
		Init();
		last_time = DateTime.Parse(SingletonMonoBehaviour<DataBaseManager>.Instance.GetString("LASTTIME"), System.Globalization.CultureInfo.InvariantCulture);

		int tuto_num = SingletonMonoBehaviour<DataBaseManager>.Instance.GetInt("TUTORIAL");
		// Below the last tutorial step the tutorial object is shown; past TUTORIAL_LAST the login
		// window is forced open with Login(true), since Login otherwise refuses while the tutorial
		// exists.
		if(tuto_num < ScriptTutorial.TUTORIAL_LAST2) {
			script_tutorial.gameObject.SetActive(true);
			// ガチャガチャリザルト表示チュートリアル
			if(tuto_num > ScriptTutorial.TUTORIAL_LAST) {
				Login(true);
			}
		} else {
			SingletonMonoBehaviour<AdmobManager>.Instance.ShowBannerAd();
			UnityEngine.Object.Destroy(script_tutorial.gameObject);
			script_tutorial = null;
			Login();
		}

		DontDestroyOnLoad (gameObject);
	}

	private void Init() {
		treasure_rest = TREASURE_TIME;
		update_rest = UPDATE_TIME;
		ad_rest = AD_TIME;
	}

	//ログイン時間初期化
	public int GetLoginDate() {
		int login_count = 0;
		int login_date = SingletonMonoBehaviour<DataBaseManager>.Instance.GetInt("LOGINDATE");
		// The date as a yyyyMMdd integer grows with each calendar day, so a plain less-than finds
		// a new day and the count rises at most once per day; a same-day call returns 0.
		int now = int.Parse(DateTime.Now.ToString("yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture));
		if(login_date < now) {
			login_count = SingletonMonoBehaviour<DataManager>.Instance.GetLoginCount();
			login_count ++;
			SingletonMonoBehaviour<DataManager>.Instance.SetLoginCount(login_count);
			SingletonMonoBehaviour<DataBaseManager>.Instance.SetData("LOGINDATE", now);
			if(login_count <= 1) {
				first_login = true;
			}
		}
		return login_count;
	}

	public int GetLastTime() {
		DateTime now = DateTime.Now;
		// 更新
		SingletonMonoBehaviour<DataBaseManager>.Instance.SetData("LASTTIME",now);
		int time = (int)(now - last_time).TotalMinutes;
		// 餌
		time *= 5;
		if(first_login) {
			// 初回は0
			time = 0;
			first_login = false;
		} else if(time < 10) {
			time = 0;
		} else if(time > 999) {
			time = 999;
		}
		return time;
	}

	public void OnApplicationPause( bool pauseStatus ) {
		if( pauseStatus ){
			Debug.Log( "バックグランドに移行したよ" );
			// Going to the background resets the save countdown and saves at once, while resuming
			// goes through Login.
			update_rest = UPDATE_TIME;
			SingletonMonoBehaviour<DataBaseManager>.Instance.SetSet();
			SingletonMonoBehaviour<DataManager>.Instance.BestFloorUpdate();
		}
		else{
			Debug.Log( "バックグランドから復帰したよ" );
			Login();
		}
	}
	
	public void Login(bool ok = false) {
		// Unity's overloaded null check also treats a destroyed login object as null, so a new
		// window can open once the previous one is gone.
		if(script_login == null) {
			if(ok || script_tutorial == null) {
				last_time = DateTime.Parse(SingletonMonoBehaviour<DataBaseManager>.Instance.GetString("LASTTIME"), System.Globalization.CultureInfo.InvariantCulture);
				script_login = Instantiate(Resources.Load<ScriptLogin>("Prefab/Login"));
				script_login.SetData();
			}
		}
	}

	public void SetTreasure() {
		treasure_rest = TREASURE_TIME;
	}

	public void ShowAd() {
		// Ads show only after the cooldown has run out and while PlayManager.review is null;
		// ad_rest keeps falling in Update until this succeeds.
		if(ad_rest < 0 && SingletonMonoBehaviour<PlayManager>.Instance.review == null) {
			if(SingletonMonoBehaviour<CommonManager>.Instance.GetRandom(1, 4)) {
				SingletonMonoBehaviour<AdmobManager>.Instance.ShowInterstitialAd();
			} else {
				SingletonMonoBehaviour<AdfuriManager>.Instance.ShowInterstitial();
			}

			ad_rest = AD_TIME;
			SingletonMonoBehaviour<AdmobManager>.Instance.ShowBannerAd();
		}
	}

	void Update () {
		float dt = Time.deltaTime;

		// 時間減算
		treasure_rest -= dt;
		update_rest -= dt;
		ad_rest -= dt;

		// 時間になったら
		if(treasure_rest < 0) {
			treasure_rest = TREASURE_TIME;
			// The treasure timer restarts even during the tutorial, but a treasure is taken from
			// the pool only when no tutorial is active.
			if(script_tutorial == null) {
				SingletonMonoBehaviour<PrefabPoolManager>.Instance.GetPrefab("Prefab/Treasure").GetComponent<ScriptTreasure>().Init();
		  	}
		}
		if(update_rest < 0) {
			update_rest = UPDATE_TIME;
			SingletonMonoBehaviour<DataBaseManager>.Instance.SetSet();
		}

	}
}
