/*
 * Reward popup offered either for watching a video ad or for sharing to SNS. SetData is guarded by
 * is_open; it picks a reward type at random and fills in the text. On the ad path it also
 * registers this object with AdfuriManager for the ad reward. GetReward grants the reward, either
 * on the REWARD status in MovieRewardCallback or 0.6 s after a share. Every exit path hands the
 * object back to PrefabPoolManager instead of destroying it.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using DG.Tweening;

public class ScriptMovie : MonoBehaviour {	
	public const int MOVIE_SKILL = 0;
	public const int MOVIE_COIN = 1;
	public const int MOVIE_DIA = 2;
	public const int MOVIE_MAX = 3;
	private int type;
	private int count;
	public Image image_chara;
	public Text text_movie;
	public Text text_movie_gold;
	public Image image_movie;
	public Text text_title;
	public Text text_button;
	public GameObject group_movie;
	/// <summary>
	/// Set on open and cleared by OnMovieOk or OnMovieClose; while it is true, further SetData
	/// calls are ignored.
	/// </summary>
	private bool is_open;
	private bool is_movie = true;

	public void SetData(bool movie)
	{
		if (is_open) {
			return;
		}
		is_open = true;
		transform.SetParent(SingletonMonoBehaviour<PlayManager>.Instance.GetFRCanvas().transform, false);
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("se_open");
		// The skill refill type is in the draw range only when SkillManager.GetUse() is true;
		// otherwise the lower bound starts at MOVIE_COIN.
		if (SingletonMonoBehaviour<SkillManager>.Instance.GetUse()) {
			type = SingletonMonoBehaviour<CommonManager>.Instance.GetRandomRange(MOVIE_SKILL, MOVIE_DIA);
		} else {
			type = SingletonMonoBehaviour<CommonManager>.Instance.GetRandomRange((MOVIE_SKILL + 1), MOVIE_DIA);
		}
		is_movie = movie;
		if (is_movie) {
			image_chara.sprite = SingletonMonoBehaviour<CommonManager>.Instance.GetSprite("Image/tohosd_16", "tohosd_16_11");
			text_title.text = "看一段小广告\n来获得奖励吧！！";
			text_button.text = "看就看";
			//adfurikun
			SingletonMonoBehaviour<AdfuriManager>.Instance.setMovieRewardSrcObject(gameObject);
		} else {
			image_chara.sprite = SingletonMonoBehaviour<CommonManager>.Instance.GetSprite("Image/tohosd_16", "tohosd_16_10");
			text_title.text = "分享到SNS\n来获得奖励吧！！";
			text_button.text = "分享";
		}
		switch (type) {
		case MOVIE_SKILL:
			text_movie.text = "符卡全恢复";
			group_movie.gameObject.SetActive(false);
			break;
		case MOVIE_COIN:			
			// count holds the coin or diamond amount and is not used for the skill type.
			count = SingletonMonoBehaviour<CommonManager>.Instance.GetRandomRange(700, 999);
			group_movie.gameObject.SetActive(true);
			group_movie.transform.SetLocalPosX (-20);
			text_movie.text = string.Empty;
			text_movie_gold.text = "× " + count;
			image_movie.sprite = Resources.Load<Sprite> ("Image/icon_Coin");
			break;
		case MOVIE_DIA:
			count = SingletonMonoBehaviour<CommonManager>.Instance.GetRandomRange(6, 15);
			group_movie.gameObject.SetActive(true);
			group_movie.transform.SetLocalPosX (0);
			text_movie.text = string.Empty;
			text_movie_gold.text = "× " + count;
			image_movie.sprite = Resources.Load<Sprite> ("Image/icon_Gem");
			break;
		}
		transform.DOLocalMoveFromToY (1920, 0f, 0.2f);
	}
	void Start () {
		image_chara.transform.DoRotateLoop(2, 2);
	}

	//広告
	private void MovieRewardCallback(ArrayList vars){
		// The ArrayList carries status, app ID and spot in that order; only the status decides
		// anything.
		int movieStatus = (int)vars [0];
		string appID = (string)vars [1];
		string spot = (string)vars [2];
		switch ((AdfurikunMovieRewardUtility.ADF_MovieStatus)movieStatus) {
		case AdfurikunMovieRewardUtility.ADF_MovieStatus.NONE:
			//広告なし
			break;
		case AdfurikunMovieRewardUtility.ADF_MovieStatus.PREPARE:
			//再生準備完了
			break;
		case AdfurikunMovieRewardUtility.ADF_MovieStatus.READY:
			//オファーウォール準備完了
			break;
		case AdfurikunMovieRewardUtility.ADF_MovieStatus.REWARD:
			//ビデオ or オファーウォール達成(報酬あり)
			GetReward();
			break;
		case AdfurikunMovieRewardUtility.ADF_MovieStatus.ERROR:
			//取得エラー
			break;
		case AdfurikunMovieRewardUtility.ADF_MovieStatus.END:
			//ビデオ or オファーウォール終了(報酬なし)
			break;
		default:
			break;
		}
	}

	public void OnMovieOk()
	{
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("se_ok");
		if (is_movie) {
			// If no ad is ready, nothing happens and is_open stays set.
			if (!SingletonMonoBehaviour<AdfuriManager>.Instance.IsMovieReady ()) {
				return;
			}
			// 報酬は広告を見終わったコールバック（MovieRewardCallback）で渡す
			SingletonMonoBehaviour<AdfuriManager>.Instance.playMovieReward ();
		} else {
			transform.DOLocalMoveY (1920, 0.2f).SetEase (Ease.InOutBack).OnComplete (delegate {
				// On floors that are multiples of 10, such as floor 30, the post includes the
				// current enemy name; otherwise an empty string is passed.
				SingletonMonoBehaviour<SocialManager> .Instance.Twitter ((int)ScriptPlayData.SNS.SKILL, 0, (SingletonMonoBehaviour<DataManager> .Instance.GetFloor () % 10 == 0) ? SingletonMonoBehaviour<PlayManager> .Instance.text_enemy_name.text : string.Empty);
				});
			// The reward comes 0.6 s later, separate from the slide-out and the post.
			DOVirtual.DelayedCall(0.6f, () => {
				GetReward();
			});
		}
		is_open = false;
	}

	private void GetReward()
	{
		// Each type grants its reward, then slides the popup up before returning it to the pool.
		switch (type) {
		case MOVIE_SKILL:
			SingletonMonoBehaviour<SkillManager>.Instance.SkillButtonReset();
			transform.DOLocalMoveY(1920, 0.2f).SetEase(Ease.InOutBack).OnComplete(() => {
				SingletonMonoBehaviour<PrefabPoolManager>.Instance.ReleasePrefab(gameObject);
			});
			break;
		case MOVIE_COIN:
			SingletonMonoBehaviour<PlayManager>.Instance.CoinDrop(count);
			transform.DOLocalMoveY(1920, 0.2f).SetEase(Ease.InOutBack).OnComplete(() => {
				SingletonMonoBehaviour<PrefabPoolManager>.Instance.ReleasePrefab(gameObject);
			});
			break;
		case MOVIE_DIA:
			SingletonMonoBehaviour<PlayManager>.Instance.DiaDrop(count);
			transform.DOLocalMoveY(1920, 0.2f).SetEase(Ease.InOutBack).OnComplete(() => {
				SingletonMonoBehaviour<PrefabPoolManager>.Instance.ReleasePrefab(gameObject);
			});
			break;
		}
	}
		
	public void OnMovieClose()
	{
		transform.DOLocalMoveY(1920, 0.2f).SetEase(Ease.InOutBack).OnComplete(() => {
			SingletonMonoBehaviour<PrefabPoolManager>.Instance.ReleasePrefab(gameObject);
		});
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("se_close");
		is_open = false;
	}

	public void OnTwitter()
	{
		// Unlike the share path in OnMovieOk, this posts without an enemy name and grants no
		// reward.
		SingletonMonoBehaviour<SocialManager>.Instance.Twitter((int)ScriptPlayData.SNS.SKILL, 0);
	}
}
