/*
 * Plays a skill cut-in for skill number val. The banner unfolds while the SkillManager title and
 * the skill sprite slide in from opposite sides and drift briefly, then everything collapses, and
 * after 0.2 + 0.7 + 0.1 = 1.0 s the object goes back to the pool.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections;
using DG.Tweening;

public class ScriptCutin : MonoBehaviour
{
	public CanvasGroup canvas_group;
	public TextMeshProUGUI text_title;
	public Image image_cutin;
	public Image image_chara;

	public void SetData(int val)
	{
		StartCoroutine(MoveCoroutine(val));
	}

	//動き
	IEnumerator MoveCoroutine(int val)
	{
		//初期化
		canvas_group.alpha = 1f;
		// Each run resets tilt, position, scales and text, because the pooled object keeps
		// whatever the last run left.
		transform.rotation = Quaternion.Euler(new Vector3(0, 0, 3f));
		transform.SetLocalPosY(0);
		image_cutin.transform.localScale = new Vector2(1f, 0f);
		image_cutin.transform.DOScaleY(1f, 0.3f);
		text_title.text = string.Empty;
		text_title.transform.localScale = Vector2.one;
		text_title.text += SingletonMonoBehaviour<SkillManager>.Instance.GetTitle(val) + "!!";
		image_chara.DoFadeFromTo(0f, 1f, 0.3f);
		image_chara.sprite = SingletonMonoBehaviour<SkillManager>.Instance.GetSprite(val);
		text_title.transform.DOLocalMoveFromToX(-1000f, -210f, 0.2f);
		image_chara.transform.DOLocalMoveFromToX(1000f, 360f, 0.2f);
		yield return new WaitForSeconds(0.2f);
		// A slow linear drift of 30 units for the title and 40 for the sprite over 0.7 s follows
		// the fast 0.2 s entry.
		text_title.transform.DOLocalMoveX(-180f, 0.7f).SetEase(Ease.Linear);
		image_chara.transform.DOLocalMoveX(320f, 0.7f).SetEase(Ease.Linear);
		yield return new WaitForSeconds(0.7f);
		text_title.transform.DOScaleY(0f, 0.1f).SetEase(Ease.InBack);
		image_chara.Spread();
		image_cutin.transform.DOScaleY(0f, 0.1f).SetEase(Ease.InBack);
		yield return new WaitForSeconds(0.1f);
		SingletonMonoBehaviour<PrefabPoolManager>.Instance.ReleasePrefab(gameObject);
	}
}
