/*
 * Provides the game's outgoing social actions as one component that survives scene loads: opening
 * store, developer and follow pages, composing a support mail, and posting a share with a
 * screenshot. A share first returns every object tagged "Twitter" to the prefab pool. It then runs
 * a coroutine that builds the message and the link-and-hashtag part, captures the screen to a file
 * and hands all three to SocialConnector.Share. The message is read from the play, character and
 * data managers at the moment it is built.
 */
using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// Only the instance registered as SingletonMonoBehaviour&lt;SocialManager&gt;.Instance keeps
/// working; any other copy removes itself in Awake.
/// </summary>
public class SocialManager : SingletonMonoBehaviour<SocialManager> {
	private const string TITLE = "東方幻想クリッカー";
	private const string URL_DEV_IOS = "https://goo.gl/DNKL9f";
	private const string URL_DEV_ANDROID = "https://goo.gl/H5HtqH";
	private const string URL_HP = "http://studio.example/";
	private const string URL = "https://goo.gl/kev958";
	private const string URL_IOS = "https://goo.gl/vqTq9i";
	private const string URL_ANDROID = "https://goo.gl/P5t9at";
	private const string URL_FOLLOW = "https://twitter.com/intent/follow?screen_name=example_dev";
	private const string MAIIL_ADDRESS = "support@studio.example";
	private const string MAIL_ADRESS = "support@studio.example";

	private const string NEW_LINE_STRING = "\n";
	private const string CAUTION_STATEMENT = "---------以下、端末情報---------\n";

	/// <summary>
	/// These values are passed as the type argument of Twitter and select the message template in
	/// TwitterCoroutine; any other value, including the default -1, matches no case and leaves only
	/// the header line.
	/// </summary>
	public const int TYPE_TWITTER_NORMAL	= 0;
	public const int TYPE_TWITTER_AD		= 1;
	public const int TYPE_TWITTER_CHARA		= 2;
	public const int TYPE_TWITTER_STATUS	= 3;
	public const int TYPE_TWITTER_CARD		= 4;
	public const int TYPE_TWITTER_RANKING	= 5;

    void Awake () {
		if(this != SingletonMonoBehaviour<SocialManager>.Instance) {
			// Destroy(this) removes only this component, so the duplicate's GameObject and its
			// other components stay in the scene.
			Destroy(this);
			return;
		}

		DontDestroyOnLoad (gameObject);
    }

	public void Review() {
        	// The review is recorded through DataManager before the store page opens, so the flag
        	// is set even if the page never loads.
        	SingletonMonoBehaviour<DataManager>.Instance.SetReview();
		Application.OpenURL(URL_ANDROID);
	}

	public void Developer() {
		Application.OpenURL(URL_DEV_ANDROID);
	}
	
	public void HP() {
		Application.OpenURL(URL_HP);
	}

	public void BGMTwitter() {
		Application.OpenURL("https://twitter.com/intent/follow?screen_name=example_composer");
	}
	
	public void Follow() {
		Application.OpenURL(URL_FOLLOW);
	}

	public void OpenMailer() {
		string subject = TITLE;
       		string deviceName = SystemInfo.deviceModel;
		string body = NEW_LINE_STRING + NEW_LINE_STRING + CAUTION_STATEMENT;
		body += "Device: " + deviceName + NEW_LINE_STRING;
		body += "OS: " + SystemInfo.operatingSystem + NEW_LINE_STRING;
		// The body and subject are percent-escaped because they sit in the query part of a mailto
		// URL, where raw newlines, spaces and Japanese characters would break it.
		body = Uri.EscapeDataString(body);
		subject = Uri.EscapeDataString(subject);
		Application.OpenURL("mailto:" + MAIL_ADRESS + "?subject=" + subject + "&body=" + body);
	}

	public void Twitter(int type = -1, int val = 0, string str = "") {
		// Share objects still on screen are released back to the pool before the new share starts.
		GameObject[] twitter_list = GameObject.FindGameObjectsWithTag("Twitter");
		for(int i = 0; i < twitter_list.Length; i++) {
			SingletonMonoBehaviour<PrefabPoolManager>.Instance.ReleasePrefab(twitter_list[i]);
		}
		StartCoroutine(TwitterCoroutine(type, val, str));
	}

	private IEnumerator TwitterCoroutine(int type, int val, string str) {
		// This short wait runs before the text is built and before the screenshot is taken.
		yield return new WaitForSeconds(0.1f);
		string text = string.Empty;
		string url = string.Empty;
		string texture_url = string.Empty;

		// The url part is built separately from the message: two blank lines, the store line, then
		// a fixed hashtag followed by one random hashtag from getKeyWord.
		url = NEW_LINE_STRING + NEW_LINE_STRING;
		url += "【Android/iOS】" + URL + NEW_LINE_STRING;
		url += "#東方 " + getKeyWord();

		#region テキスト生成
		{
			text += "【東方幻想クリッカー】" + NEW_LINE_STRING;
			switch(type) {
				case SocialManager.TYPE_TWITTER_NORMAL:
					// The first phrase uses the party size when the stored damage-per-second value
					// is zero or when GetRandom(1, 2) returns true; otherwise it uses that damage
					// value formatted by GetText.
					if(SingletonMonoBehaviour<PlayManager>.Instance.real_dps_twitter == 0 || SingletonMonoBehaviour<CommonManager>.Instance.GetRandom(1, 2)) {
						text += SingletonMonoBehaviour<CharactorManager>.Instance.GetPlayerList().Count.ToString() + "体の仲間と共に、";
					} else {
						text += SingletonMonoBehaviour<CommonManager>.Instance.GetText(SingletonMonoBehaviour<PlayManager>.Instance.real_dps_twitter) + "の秒間ダメージで、";
					}
					// A non-empty str is treated as the name of the enemy being fought; an empty
					// one gives the generic advancing-floor phrase.
					if(str != string.Empty) {
						text += SingletonMonoBehaviour<DataManager>.Instance.GetFloor() + "Fの「" + str + "」と交戦中！";
					} else {
						text += SingletonMonoBehaviour<DataManager>.Instance.GetFloor() + "F爆進中！";
					}
					text += NEW_LINE_STRING;
					text += "指一本で楽しめる爽快クリッカーバトル！";
					break;

				case SocialManager.TYPE_TWITTER_AD:
					if(SingletonMonoBehaviour<PlayManager>.Instance.real_dps_twitter == 0 || SingletonMonoBehaviour<CommonManager>.Instance.GetRandom(1, 2)) {
						text += SingletonMonoBehaviour<CharactorManager>.Instance.GetPlayerList().Count.ToString() + "体の仲間と共に、";
					} else {
						text += SingletonMonoBehaviour<CommonManager>.Instance.GetText(SingletonMonoBehaviour<PlayManager>.Instance.real_dps_twitter) + "の秒間ダメージで、";
					}
					if(str != string.Empty) {
						text += SingletonMonoBehaviour<DataManager>.Instance.GetFloor() + "Fの「" + str + "」と交戦中！";
					} else {
						text += SingletonMonoBehaviour<DataManager>.Instance.GetFloor() + "F爆進中！";
					}
					text += NEW_LINE_STRING;
					text += "指一本で楽しめる爽快クリッカーバトル！";
					// This ad variant differs from the normal one only by this extra exclamation
					// mark.
					text += "！";
					break;

				case SocialManager.TYPE_TWITTER_CHARA:
					text += "「" + SingletonMonoBehaviour<CharactorManager>.Instance.GetName(val) + "」ゲット！";
					break;
				
				case SocialManager.TYPE_TWITTER_STATUS:
					text += "「" + SingletonMonoBehaviour<CharactorManager>.Instance.GetName(val) + "」育成中！";
					break;
				case SocialManager.TYPE_TWITTER_CARD:
					text += "「" + str + "」カードGET！";
					break;
				
				case SocialManager.TYPE_TWITTER_RANKING:
					text += SingletonMonoBehaviour<DataManager>.Instance.GetBestFloor() + "F到達！";
					// The rank is added only when GetRank returns a positive value, so zero or
					// negative ranks are left out of the text.
					if(RankingManager.Instance.GetRank() > 0) {
						text += "現在" + RankingManager.Instance.GetRank() + "位！";
					}
					break;
			}
		}
		#endregion

		// スクリーンショット
		string file_name = "ss.png";
		// CaptureScreenshot with a bare file name writes the image at the end of the frame, on
		// mobile platforms under persistentDataPath, which is why the path is rebuilt from that
		// folder below and the coroutine waits before sharing.
		Application.CaptureScreenshot(file_name);
		yield return new WaitForSeconds(0.5f);
		texture_url = Application.persistentDataPath + "/ss.png";

		SocialConnector.Share(text, url, texture_url);
	}

	private string getKeyWord() {
		// 汎用性を重視し「ハッシュタグこじつけ素材」を生成
		string[] keyword_list = {
			"アプリ", "スマホ", "app", "indiegame", "indiedev", "gamedev", "indiegamedev", "screenshotsaturday", "gameart", "mobile",
			"ゲーム", "game", "games",
			"tap", "タップ", "放置", "放置ゲーム", "育成", "クリッカー", "弾幕", "RPG", "ハクスラ",
			"Android", "iPhone", "Androidゲーム", "スマホゲーム",
			"二次創作", "東方project", "東方プロジェクト", "東方ゲーム",
			"無料", "無料ゲーム", "無料アプリ", "フリーゲーム", "カジュアルゲーム", "暇つぶし", "暇潰し", "ひまつぶし", "unity", "unity2d", "madewithunity"
		};

		// Random.Range with int arguments excludes the upper bound, so idx covers every entry from
		// 0 to Length - 1.
		int idx = UnityEngine.Random.Range(0, keyword_list.Length);
		return "#" + keyword_list[idx];
	}
}
