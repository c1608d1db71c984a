/*
 * Runs the title screen: it shows random boss and stage images, plays the title voice and loads
 * the "play" scene in the background. One coroutine drives the progress bar and percentage, then
 * lets the scene activate when loading is done. A second animates the loading dots until the scene
 * change ends it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class TitleGUI : MonoBehaviour {
	public Text text_loading;
	public Text text_loading2;
	public Image image_boss;
	public Image image_stage;
	public Slider slider_loading;

	private int count = 3;
	// Use this for initialization
	void Start () {
		image_boss.sprite = SingletonMonoBehaviour<EnemyManager>.Instance.GetBossRandomSprite();
		StartCoroutine(LoadingCoroutine());
		StartCoroutine(LoadingCoroutine2());

		// 読み込みが終わるまで再生
		SingletonMonoBehaviour<AudioManager>.Instance.PlayVOICE("voice_title", 0.0f);
        	image_stage.sprite = SingletonMonoBehaviour<StageManager>.Instance.GetTitleSprite();
	}

  private IEnumerator LoadingCoroutine() {
    // シーンの読み込みを開始
    AsyncOperation async = SceneManager.LoadSceneAsync("play");
    // シーンの読み込みが完了しても、すぐにシーンをアクティベートしない
    async.allowSceneActivation = false;

    // シーンの読み込みが90%になるまで待機
    while (async.progress < 0.9f) {
		// With activation held back, progress stops at 0.9, so dividing by 0.9 maps loading onto 0
		// to 1; progress 0.45 shows 50%.
		float val = async.progress / 0.9f;
		slider_loading.value = val;
		text_loading2.text = (val * 100.0f).ToString("F0") + "%";
		yield return null;
    }
	slider_loading.value = 1.0f;
	text_loading2.text = "100%";
	async.allowSceneActivation = true;
  }

	private IEnumerator LoadingCoroutine2() {
    	while (true) {
    		yield return new WaitForSeconds(0.5f);
		// count starts at 3, so the first tick writes one dot and later ticks add dots up to three
		// before the text resets.
		if(count == 3) {
			text_loading.text = "Now Loading.";
			count = 1;
		} else {
			text_loading.text += ".";
			count ++;
		}
		
	}
  }
}
