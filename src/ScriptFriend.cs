/*
 * Plays the cut-in that announces a friend joining. It reads name, rank and floor from
 * RankingManager's friend data, shows a random character on a floor banner, slides them in, then
 * pops the text_sansen label with a sound and a flash. After 0.2 + 1 + 0.7 + 0.1 = 2.0 s it spawns
 * a FriendPlayer with the same character number and returns itself to the pool.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using DG.Tweening;

public class ScriptFriend : MonoBehaviour
{
	public CanvasGroup canvas_group;
	public Image image_cutin;
	public Image image_chara;
	public Text text_name;
	public Text text_rank;
	public Text text_sansen;

	public void SetData()
	{
		StartCoroutine(MoveCoroutine());
	}

	//動き
	IEnumerator MoveCoroutine()
	{
		//SE
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("se_cutin");

		//初期化
		text_sansen.gameObject.SetActive(false);
		canvas_group.alpha = 1f;
		transform.rotation = Quaternion.Euler(new Vector3(0, 0, 3f));
		transform.SetLocalPosY(0);
		image_cutin.transform.localScale = new Vector2(1f, 0f);
		image_cutin.transform.DOScaleY(1f, 0.3f);
		text_name.text = RankingManager.Instance.GetFriendData().name;
		text_rank.text = "by " + RankingManager.Instance.GetFriendData().rankNum.ToString() + "位";
		// The same chara_no is passed to FriendPlayer at the end, so the attacking character
		// matches the one shown in the cut-in.
		int chara_no = SingletonMonoBehaviour<CommonManager>.Instance.GetRandomRange(1, CharactorManager.MAX_CHARA);
		image_chara.sprite = SingletonMonoBehaviour<CharactorManager>.Instance.GetSprite(chara_no);
		image_chara.DoFadeFromTo(0f, 1f, 0.3f);
		// The banner art is chosen by the friend's floor through StageManager.
		image_cutin.sprite = SingletonMonoBehaviour<StageManager>.Instance.GetSprite(RankingManager.Instance.GetFriendData().floor);

		text_name.transform.DOLocalMoveFromToX(-1000f, -50f, 0.2f);
		image_chara.transform.DOLocalMoveFromToX(1000f, 360f, 0.2f);
		text_rank.transform.DOLocalMoveFromToX(1000f, 360f, 0.2f);
		yield return new WaitForSeconds(0.2f);
		text_name.transform.DOLocalMoveX(0f, 2f).SetEase(Ease.Linear);
		image_chara.transform.DOLocalMoveX(320f, 2f).SetEase(Ease.Linear);
		text_rank.transform.DOLocalMoveX(320f, 2f).SetEase(Ease.Linear);
		// Waits only 1 s of the 2 s drift, so the label pops while the name and rank are still
		// moving.
		yield return new WaitForSeconds(1f);
		text_sansen.gameObject.SetActive(true);
		// The label drops from scale 4 to 1 in 0.2 s and only then starts shaking for 0.8 s.
		text_sansen.transform.DOScaleFromTo(4f, 1f, 0.2f).OnComplete(delegate ()
		{
			text_sansen.transform.DOShakePosition(0.8f, 30f, 100);
		});
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("se_door_close");
		SingletonMonoBehaviour<PrefabPoolManager>.Instance.GetPrefab("Prefab/flashA", Vector2.zero, 2f);
		yield return new WaitForSeconds(0.7f);

		text_sansen.transform.DOScale(new Vector2(5f, 0f), 0.1f);
		image_cutin.transform.DOScaleY(0f, 0.1f).SetEase(Ease.InBack);
		yield return new WaitForSeconds(0.1f);

		Instantiate(Resources.Load<ScriptFriendPlayer>("Prefab/FriendPlayer")).SetData(chara_no);
		SingletonMonoBehaviour<PrefabPoolManager>.Instance.ReleasePrefab(gameObject);
	}

	//スタート
	private void Start()
	{
		// Goes under the FR canvas, while FriendPlayer and the pickups go under the FW canvas.
		transform.SetParent(
			SingletonMonoBehaviour<PlayManager>.Instance.GetFRCanvas().transform, false);
	}
}
