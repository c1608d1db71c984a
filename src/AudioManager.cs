/*
 * Loads every clip under Resources Audio/BGM, Audio/SE and Audio/VOICE into dictionaries keyed by
 * name. Clips play through sources created in Awake: one looping BGM source, 200 SE sources and 10
 * voice sources. SE and voice requests run as coroutines that wait for an optional delay, then
 * pick a source round-robin and play one shot. Some SE names are rate-limited by frame counters
 * that Update counts down. Volumes are integer tenths and are saved through DataBaseManager unless
 * db is false.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AudioManager : SingletonMonoBehaviour<AudioManager> {

	/// <summary>
	/// These hold the last level set, which the getters return; they are not read back from the
	/// sources.
	/// </summary>
	private int volume_bgm;
	private int volume_se;
	private int volume_voice;


	#region フィールド変数

	const string BGM_PATH = "Audio/BGM";       // Resources/Audio/BGM以下のbgmファイル
	const string SE_PATH = "Audio/SE";       // Resources/Audio/SE以下のseファイル
	const string VOICE_PATH = "Audio/VOICE";

	private AudioSource _bgmSource;              // BGM用AudioSource
	private List<AudioSource> _seSourceList; // SE用AudioSource
	private List<AudioSource> _voiceSourceList; // VOICE用AudioSource

	/// <summary>
	/// The source layout is index 0 for BGM, 1 to 200 for SE and 201 to 210 for voice, so Awake
	/// adds 211 sources.
	/// </summary>
	const int SE_SOURCE_NUM = 200;
	const int VOICE_SOURCE_NUM = 10;

	private Dictionary<string, AudioClip> _bgmDic;  // 読み込んだAudioClip
	private Dictionary<string, AudioClip> _seDic;   // 読み込んだAudioClip
	private Dictionary<string, AudioClip> _voiceDic;   // 読み込んだAudioClip

	#endregion

	/// <summary>
	/// Cooldowns counted in Update calls. While a counter is above 0 the matching SE is dropped,
	/// not queued, and the three attack sounds share one counter.
	/// </summary>
	private int coin_get_frame = 0;
	private int attack_frame = 0;
	private int cri_frame = 0;
	private int damage_frame = 0;
	private int heal_frame = 0;
	private int dia_get_frame = 0;

	/// <summary>
	/// Round-robin cursors giving the next source to try in each pool.
	/// </summary>
	private int se_source = 0;
	private int voice_source = 0;


	void Awake() {
		// 複数個所で参照できるようDontDestroyOnLoadゲームオブジェクトにアタッチするようにしました。
		if (this != SingletonMonoBehaviour<AudioManager>.Instance) {
			Destroy(this);
			return;
		}

		DontDestroyOnLoad(this.gameObject);

		// AudioListenerつけときます
		gameObject.AddComponent<AudioListener>();

		// BGM・SE・VOICE用のASを追加
		for (int i = 0; i < SE_SOURCE_NUM + VOICE_SOURCE_NUM + 1; ++i) {
			gameObject.AddComponent<AudioSource>();
		}
		// This array also includes any AudioSource already on the object, which would change which
		// entries become BGM, SE and voice.
		AudioSource[] audioSources = GetComponents<AudioSource>();
		_seSourceList = new List<AudioSource>();
		_voiceSourceList = new List<AudioSource>();
		// 追加したASにそれぞれの設定をしまーす
		for (int i = 0; i < audioSources.Length; ++i) {
			audioSources[i].playOnAwake = false;
			if (i == 0) { // BGM
				audioSources[i].loop = true;
				_bgmSource = audioSources[i];
				// Starts silent; SetVolumeBGM below sets the saved level.
				_bgmSource.volume = 0f;

			} else if (i < SE_SOURCE_NUM+1) {	// SE
				_seSourceList.Add(audioSources[i]);
				audioSources[i].volume = 1f;

			}
			else {	// VOICE
				_voiceSourceList.Add (audioSources[i]);
				audioSources[i].volume = 1f;
			}
		}

		// 音量の設定
		SetVolumeBGM (SingletonMonoBehaviour<DataBaseManager>.Instance.GetInt ("BGM"), false);
		SetVolumeSE (SingletonMonoBehaviour<DataBaseManager>.Instance.GetInt ("SE"), false);
		SetVolumeVOICE (SingletonMonoBehaviour<DataBaseManager>.Instance.GetInt ("VOICE"), false);


		// クリップを登録
		_bgmDic = new Dictionary<string, AudioClip>();
		_seDic = new Dictionary<string, AudioClip>();
		_voiceDic = new Dictionary<string, AudioClip> ();

		// ディレクトリ内にある全てのファイル名取得
		Object[] bgmObjects = Resources.LoadAll(BGM_PATH);
		Object[] seObjects = Resources.LoadAll(SE_PATH);
		Object[] voiceObjects = Resources.LoadAll(VOICE_PATH);

		// 辞書に登録
		foreach (AudioClip obj in bgmObjects) {
			_bgmDic[obj.name] = obj;
		}
		foreach (AudioClip obj in seObjects) {
			_seDic[obj.name] = obj;
		}
		foreach (AudioClip obj in voiceObjects) {
			_voiceDic [obj.name] = obj;
		}

	}

	#region パブリックメソッド

	/// <summary>
	/// SE再生
	/// </summary>
	/// <param name="seName"></param>
	/// 再生するSEの名前
	public void PlaySE(string seName="",float delay = 0f) {
		if (!_seDic.ContainsKey(seName)) {
			Debug.Log(seName + "という名前のSEがありません");
			return;
		}
		StartCoroutine (DelayPlaySE (seName, delay));
	}

	private IEnumerator DelayPlaySE(string name, float delay = 0f) {

		// The delay comes before the cooldown check, so the cooldown is judged when the sound
		// would actually play.
		if (delay > 0) {
			yield return new WaitForSeconds (delay);
		}

		// 同じ音は一定間隔でしか発音しない
		if (name == "se_coin_get"  && coin_get_frame > 0) {
			yield break;
		}
		if ((name == "se_attack1" || name == "se_attack2" || name == "se_attack3") && attack_frame > 0) {
			yield break;
		}
		if (name == "se_attack_cri" && cri_frame > 0) {
			yield break;
		}
		if (name == "se_damage" && damage_frame > 0) {
			yield break;
		}
		if (name == "se_heal" && heal_frame > 0) {
			yield break;
		}
		if (name == "se_dia_get" && dia_get_frame > 0) {
			yield break;
		}

		// The search starts at the round-robin position and skips sources that are still playing.
		// 全部再生中なら一周して戻った再生機に重ねて鳴らす
		int search = 0;
		while (_seSourceList [se_source].isPlaying && search++ < SE_SOURCE_NUM) {
			se_source++;
			if (se_source >= SE_SOURCE_NUM) {
				se_source = 0;
			}
		}

		//空いてる再生機を見つける
		AudioSource audio = _seSourceList[se_source];
		
		audio.PlayOneShot(_seDic [name]);

		// The cursor moves past the source just used, so the next call starts on the following
		// one.
		se_source++;
		if (se_source >= SE_SOURCE_NUM) {
			se_source = 0;
		}

		// 一定間隔制御用
		if (name == "se_coin_get") {
			coin_get_frame = 5;

		} else if (name == "se_attack1" || name == "se_attack2" || name == "se_attack3") {
			attack_frame = 3;

		} else if (name == "se_attack_cri") {
			cri_frame = 5;

		} else if (name == "se_damage") {
			damage_frame = 3;

		} else if (name == "se_heal") {
			heal_frame = 7;
		} else if (name == "se_dia_get") {
			dia_get_frame = 5;
		}
	}

	/// <summary>
	/// VOICE再生
	/// </summary>
	/// <param name="voiceName"></param>
	/// 再生するVOICEの名前
	public void PlayVOICE(string voiceName="",float delay = 0f) {
		if (!_voiceDic.ContainsKey(voiceName)) {
			Debug.Log(voiceName + "という名前のVOICEがありません");
			return;
		}
		StartCoroutine (DelayPlayVOICE (voiceName, delay));
	}

	private IEnumerator DelayPlayVOICE(string name, float delay = 0f) {

		if (delay > 0) {
			yield return new WaitForSeconds (delay);
		}

		// 全部再生中なら一周して戻った再生機に重ねて鳴らす
		int search = 0;
		// Voices have no cooldown but use the same busy-source search over 10 sources.
		while (_voiceSourceList [voice_source].isPlaying && search++ < VOICE_SOURCE_NUM) {
			voice_source++;
			if (voice_source >= VOICE_SOURCE_NUM) {
				voice_source = 0;
			}
		}

		//空いてる再生機を見つける
		AudioSource audio = _voiceSourceList[voice_source];

		audio.PlayOneShot(_voiceDic [name]);

		voice_source++;
		if (voice_source >= VOICE_SOURCE_NUM) {
			voice_source = 0;
		}
	}


	/// <summary>
	/// BGM再生
	/// </summary>
	/// <param name="bgmName"></param>
	/// 再生するBGMの名前
	public void PlayBGM(string bgmName) {
		if (!_bgmDic.ContainsKey(bgmName)) {
			Debug.Log(bgmName + "という名前のBGMがありません");
			return;
		}
		// Replaces the clip and starts it, so calling again with the same name restarts it.
		_bgmSource.clip = _bgmDic[bgmName];
		_bgmSource.Play ();
	}

	/// <summary>
	/// bgm停止
	/// </summary>
	public void StopBGM() {
		_bgmSource.Stop();
	}

	void Update() {

		if (coin_get_frame > 0) {
			coin_get_frame--;
		}
		if (attack_frame > 0) {
			attack_frame--;
		}
		if (cri_frame > 0) {
			cri_frame--;
		}
		if (damage_frame > 0) {
			damage_frame--;
		}
		if (heal_frame > 0) {
			heal_frame--;
		}
		if (dia_get_frame > 0) {
			dia_get_frame--;
		}
	}

	public void SetVolumeBGM (int val, bool db = true) {

		volume_bgm = val;

		// A level of 7 gives volume 0.7.
		_bgmSource.volume = val / 10f;

		if (db) {
			SingletonMonoBehaviour<DataBaseManager>.Instance.SetData ("BGM", val);
		}
	}


	public void SetVolumeSE (int val, bool db = true) {

		volume_se = val;

		// Applies to all 200 SE sources, including ones that are playing.
		foreach (AudioSource se in _seSourceList) {
			se.volume = val / 10f;
		}

		if (db) {
			SingletonMonoBehaviour<DataBaseManager>.Instance.SetData ("SE", val);
		}
	}


	public void SetVolumeVOICE (int val, bool db = true) {

		volume_voice = val;

		foreach (AudioSource voice in _voiceSourceList) {
			voice.volume = val / 10f;
		}

		if (db) {
			SingletonMonoBehaviour<DataBaseManager>.Instance.SetData ("VOICE", val);
		}
	}


	public int GetVolumeBGM () {
		return volume_bgm;
	}


	public int GetVolumeSE () {
		return volume_se;
	}


	public int GetVolumeVOICE () { 
		return volume_voice;
	}

	#endregion
}
