/*
 * Shows the review request popup: it slides in on the front canvas, swings two character images
 * and pops in two speech bubbles one after the other. OnButton acts on the choice and then slides
 * the panel out and destroys it.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;


public class ScriptReview : MonoBehaviour
{
	public Image image_chara;
	public Image image_chara2;
	public Image image_hukidashi;
	public Image image_hukidashi2;

	// Use this for initialization
	void Start()
	{
		transform.SetParent(SingletonMonoBehaviour<PlayManager>.Instance.GetFRCanvas().transform, false);

		// SEを鳴らす
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("se_open", 0);

		// 顔ふり
		image_chara.transform.DoRotateLoop(2, 2);
		image_chara2.transform.DoRotateLoop(-2, 2);

		image_hukidashi.transform.localScale = Vector2.zero;
		image_hukidashi2.transform.localScale = Vector2.zero;

		// The first bubble grows to x = −1, a mirrored image, and starts 0.7 s before the second.
		image_hukidashi.transform.DOScale(new Vector2(-1f, 1f), 0.5f).SetEase(Ease.OutBack).SetDelay(0.3f);
		image_hukidashi2.transform.DOScale(new Vector2(1f, 1f), 0.5f).SetEase(Ease.OutBack).SetDelay(1f);

		// 上に移動する
		transform.DOLocalMoveFromToY(1920f, 30f, 0.2f, 0f);
	}


	public void OnButton(int val = 0)
	{
		// 0 calls SocialManager.Review, 1 only closes, 2 calls DataManager.SetReview and then
		// closes; every value leaves by the same slide, and 0 plays no close sound.
		if(val == 0)
		{
			SingletonMonoBehaviour<SocialManager>.Instance.Review();
		}
		else if(val == 1)
		{
			// SEを鳴らす
			SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("se_close", 0);
		}
		else if(val == 2)
		{
			// もうしない
			SingletonMonoBehaviour<DataManager>.Instance.SetReview();

			// SEを鳴らす
			SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("se_close", 0);
		}

		// 下に移動する
		transform.DOLocalMoveY(1920f, 0.2f)
			.OnComplete(() =>
		{
			Destroy(this.gameObject);
		});
	}


	/*
	 *	更新
	 */
	// Update is called once per frame
	void Update()
	{
		
	}
}
