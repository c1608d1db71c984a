/*
 * Shows the ranking popup: it first saves the player's high score, and only after that fetches the
 * ranking and lists up to 100 or 1000 rows plus a separate row with the player's own rank. OnView
 * switches that limit and rebuilds the rows from the list RankingManager already holds, without
 * fetching again. OnRankingClose slides the panel away and destroys it.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;


public class ScriptRanking : MonoBehaviour
{
	public GameObject content_all;
	public GameObject content_self;
	public Text text_loading;
	public Button button_view;
	public Text text_view;

	/// <summary>
	/// Row limit for the full list, 100 or 1000; OnView switches between them.
	/// </summary>
	private int view_count = 100;

	// Use this for initialization
	void Start()
	{
		transform.SetParent(SingletonMonoBehaviour<PlayManager>.Instance.GetFRCanvas().transform, false);

		// SEを鳴らす
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("se_open", 0);

		// 大きくなってから通常に戻るアニメーション
		transform.DoScaleUpDown(1.1f);

		// 掃除
		SingletonMonoBehaviour<CommonManager>.Instance.DestroyChildObject(content_all.transform);
		// Both lists start empty so rows already under the prefab or from an earlier build don't
		// remain.
		SingletonMonoBehaviour<CommonManager>.Instance.DestroyChildObject(content_self.transform);

		// スコア送信成功時に続けてランキング取得を行う
		RankingManager.Instance.SaveHighScore(FetchRanking);
	}


	private void FetchRanking()
	{
		// ランキング取得成功時のイベントをセットして、ランキング情報取得
		RankingManager.Instance.FetchRanking(RankingCallback);
	}


	public void OnView()
	{
		// The button label names the other limit, the one the next press switches to: after
		// switching to 1000 it offers 1 to 100.
		if(view_count == 100)
		{
			view_count = 1000;
			text_view.text = "1～100位\n<size=20>を</size>表示<size=20>する</size>";
		}
		else
		{
			view_count = 100;
			text_view.text = "1～1000位\n<size=20>を</size>表示<size=20>する</size>";
		}

		// ボタンを消す
		button_view.gameObject.SetActive(false);

		// 掃除
		SingletonMonoBehaviour<CommonManager>.Instance.DestroyChildObject(content_all.transform);
		// The button hidden above is shown again by RankingCallback once the rows are rebuilt.
		SingletonMonoBehaviour<CommonManager>.Instance.DestroyChildObject(content_self.transform);

		RankingCallback();
	}


	/// <summary>
	/// ランキング情報取得成功時のコールバックを受け取るメソッド
	/// </summary>
	private void RankingCallback()
	{
		text_loading.gameObject.SetActive(false);

		button_view.gameObject.SetActive(true);

		// コピー
		List<RankingData> ranking_data_list = new List<RankingData>(RankingManager.Instance.GetRanking());

		string ncmb_id = SingletonMonoBehaviour<DataManager>.Instance.GetNcmbId();

		// Shows at most view_count rows; a shorter list shows every row.
		for(int i = 0; i < view_count && i < ranking_data_list.Count; i++)
		{
			int rank = i + 1;

			GameObject go = Instantiate(Resources.Load<GameObject>("Prefab/RankingDetail"));
			go.name = (i + 1).ToString();
			go.GetComponent<RectTransform>().SetParent(content_all.transform, false);

			// The player's row is found by objectid; it shows local DataManager values instead of
			// the fetched ones and is highlighted.
			if(ranking_data_list[i].objectid == ncmb_id)
			{
				go.GetComponent<ScriptRankingDetail>().SetData(
					rank,
					SingletonMonoBehaviour<DataManager>.Instance.GetName(),
					SingletonMonoBehaviour<DataManager>.Instance.GetBestFloor(), 
					SingletonMonoBehaviour<DataManager>.Instance.GetTensei(), 
					SingletonMonoBehaviour<CharactorManager>.Instance.GetPlayerList().Count,
					SingletonMonoBehaviour<EnemyManager>.Instance.GetCardCount(),
					SingletonMonoBehaviour<SkillManager>.Instance.GetAtk(SkillManager.SKILL_TAP),
					true);
			}
			else
			{
				go.GetComponent<ScriptRankingDetail>().SetData(
					rank,
					ranking_data_list[i].name, 
					ranking_data_list[i].floor, 
					ranking_data_list[i].tensei, 
					ranking_data_list[i].chara, 
					ranking_data_list[i].other, 
					ranking_data_list[i].atk);
			}
		}

		// 自分の順位
		GameObject go_self = Instantiate(Resources.Load<GameObject>("Prefab/RankingDetail"));
		go_self.GetComponent<RectTransform>().SetParent(content_self.transform, false);
		// The separate own row uses RankingManager.GetRank with the same local values as the
		// highlighted row.
		go_self.GetComponent<ScriptRankingDetail>().SetData(
			RankingManager.Instance.GetRank(),
			SingletonMonoBehaviour<DataManager>.Instance.GetName(),
			SingletonMonoBehaviour<DataManager>.Instance.GetBestFloor(), 
			SingletonMonoBehaviour<DataManager>.Instance.GetTensei(), 
			SingletonMonoBehaviour<CharactorManager>.Instance.GetPlayerList().Count,
			SingletonMonoBehaviour<EnemyManager>.Instance.GetCardCount(),
			SingletonMonoBehaviour<SkillManager>.Instance.GetAtk(SkillManager.SKILL_TAP),
			true);
	}


	public void OnRankingClose()
	{
		// 移動
		transform.DOLocalMoveY(1920f, 0.2f)
			.SetEase(Ease.InOutBack);

		// 削除
		DOVirtual.DelayedCall(0.2f, () =>
		{
			// With ignoreTimeScale true, the destroy happens 0.2 s later in real time, matching
			// the slide even if the time scale changes.
			Destroy(this.gameObject);
		}, true);

		// SE
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("se_close", 0);
	}


	public void OnTwitter()
	{
		// ツイート
		SingletonMonoBehaviour<SocialManager>.Instance.Twitter(SocialManager.TYPE_TWITTER_RANKING, 0);
	}
}
