/*
 * Plays a gacha reveal popup. SetData hides the effect and starts a coroutine that moves the panel
 * onto the front canvas, flies a ring of diamond icons out and back, and waits through a charge
 * effect before it draws a character number. The draw picks the branch. A character not yet owned
 * is instantiated as a player and added to the character, database and play managers. An owned one
 * gets its count raised. The drawn number and the is_new flag stay in fields, so OnTwitter and the
 * close path can use them after the coroutine ends.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using DG.Tweening;

public class ScriptGacha : MonoBehaviour
{
	/// <summary>
	/// Drawn character number, read later by OnTwitter; it is set only after the reroll loop in the
	/// coroutine finishes.
	/// </summary>
	private int no;
	public Text text_no;
	public Text text_name;
	public Image image_chara;
	public Text text_new;
	public GameObject effect;
	/// <summary>
	/// True when the last draw gave a character not yet owned; it gates the review prompt on close.
	/// </summary>
	private bool is_new;

	public void SetData(int dia)
	{
		effect.SetActive(false);
		StartCoroutine(SetDataCoroutine(dia));
	}

	private IEnumerator SetDataCoroutine(int dia)
	{
		transform.SetParent(SingletonMonoBehaviour<PlayManager>.Instance.GetFRCanvas().transform, false);
		// Starts at zero scale, so the panel stays hidden until DoScaleUpDown runs after the
		// charge delay.
		transform.localScale = Vector2.zero;
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("se_cutin");
		for (int i = 0; i < dia; i++)
		{
			// Places one icon per diamond on a circle of radius 2, starting at the top (90
			// degrees). 360/dia is integer division: with dia 4 the angles are 90, 180, 270 and
			// 360, and with dia 7 the step is 51. When dia is 0 the loop body never runs, so no
			// division happens.
			float degree_1 = i * (360/dia) + 90;
			float x_1 = Mathf.Cos(Mathf.Deg2Rad * degree_1) * 2;
			float y_1 = Mathf.Sin(Mathf.Deg2Rad * degree_1) * 2;
			GameObject ins = SingletonMonoBehaviour<PrefabPoolManager>.Instance.GetPrefab("Prefab/ImageDia");
			ins.transform.SetParent(SingletonMonoBehaviour<PlayManager>.Instance.GetFRCanvas().transform, false);
			ins.transform.SetPosY(-2.5f);
			ins.transform.DoScaleUpDown(1.2f);
			ins.transform.DOMove(new Vector2(x_1, y_1), 0.2f).OnComplete(() => {
				ins.GetComponent<Image>().Spread(3, 0.5f);
			});
			// The return tween starts after a 0.6 s delay, 0.4 s after the outward move ends, and
			// destroys the icon at the centre.
			ins.transform.DOMove(Vector2.zero, 0.2f).SetDelay(0.6f).OnComplete(() => {
				Destroy(ins);
			});
		}
		yield return new WaitForSeconds(0.5f);
		SingletonMonoBehaviour<PrefabPoolManager>.Instance.GetPrefab("Prefab/2D_Charge_01", Vector2.zero, 3);
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("se_charge");
		yield return new WaitForSeconds(1.2f);
		GetComponent<Image>().Spread(1.8f, 0.5f);
		transform.DoScaleUpDown(1.3f);
		// This local no shadows the field; the field is assigned from it after the reroll loop.
		int no = SingletonMonoBehaviour<CommonManager>.Instance.GetRandomRange(1, CharactorManager.MAX_CHARA);
		ScriptPlayer data = SingletonMonoBehaviour<CharactorManager>.Instance.GetPlayerData(no);
		// While the player owns fewer than 10 characters, a draw that returns existing data is
		// rerolled until an unowned number comes up. From 10 owned upward, the first draw is kept
		// even when it is a duplicate.
		while(SingletonMonoBehaviour<CharactorManager>.Instance.GetPlayerList().Count < 10 && data != null){
			no = SingletonMonoBehaviour<CommonManager>.Instance.GetRandomRange(1, CharactorManager.MAX_CHARA);
			data = SingletonMonoBehaviour<CharactorManager>.Instance.GetPlayerData(no);
		}
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("se_get");
		this.no = no;
		text_no.text = "No." + no;
		text_name.text = SingletonMonoBehaviour<CharactorManager>.Instance.GetName (this.no);
		image_chara.sprite = SingletonMonoBehaviour<CharactorManager>.Instance.GetSprite(this.no);
		// Null data means the drawn character is not owned yet.
		if (data == null) {
			effect.SetActive(true);
			SingletonMonoBehaviour<PrefabPoolManager>.Instance.GetPrefab("Prefab/2D_PickItem_04", Vector2.zero, 3);
			// The new player goes on the main canvas, not the front canvas the popup uses, and
			// starts with SetData(no, 1, 1, 1).
			GameObject ins = Instantiate(Resources.Load<GameObject> ("Prefab/Player"));
			ins.transform.SetParent(SingletonMonoBehaviour<PlayManager>.Instance.GetCanvas ().transform, false);
			ins.GetComponent<ScriptPlayer>().SetData(no, 1, 1, 1);
			SingletonMonoBehaviour<CharactorManager>.Instance.AddPlayer(ins.GetComponent<ScriptPlayer>());
			image_chara.transform.Jump(30, 1.2f, 0.8f);
			SingletonMonoBehaviour<PrefabPoolManager>.Instance.GetPrefab("Prefab/2D_Sing_01", Vector2.zero, 3);
			SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("se_get_new");
			SingletonMonoBehaviour<DataBaseManager>.Instance.AddChara(no);
			SingletonMonoBehaviour<PlayManager>.Instance.AddChara(no);
			text_new.color = Color.red;
			text_new.text = "NEW!";
			SingletonMonoBehaviour<AudioManager>.Instance.PlayVOICE("voice_chara_get");
			is_new = true;
		}
		else{
			// Two clones of the character image slide from x -1000 and +1000 to the centre and are
			// destroyed on arrival; the jump below is delayed 0.5 s to match.
			Image image_l = Instantiate(image_chara.gameObject).GetComponent<Image>();
			image_l.transform.SetParent(image_chara.transform.parent.transform, false);
			image_l.transform.DOLocalMoveFromToX (-1000, 0, 0.5f).OnComplete (() => {
				Destroy(image_l.gameObject);
			});
			Image image_r = Instantiate(image_chara.gameObject).GetComponent<Image>();
			image_r.transform.SetParent(image_chara.transform.parent.transform, false);
			image_r.transform.DOLocalMoveFromToX (1000, 0, 0.5f).OnComplete (() => {
				Destroy(image_r.gameObject);
			});
			data.AddCount(1);
			int count = data.GetCount();
			text_new.color = new Color (0, 0.5f, 1);
			// Shows the owned count after the increment, so a count of 3 reads "3体目!".
			text_new.text = count + "体目!";
			image_chara.transform.Jump (30, 1.2f, 0.8f).SetDelay (0.5f);
			SingletonMonoBehaviour<PrefabPoolManager>.Instance.GetPrefab("Prefab/2D_Sing_01", Vector2.zero, 3);
			SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("se_get_levelup");
			SingletonMonoBehaviour<AudioManager>.Instance.PlayVOICE("voice_powerup");
			is_new = false;
		}
		// Runs after both branches, so the character display reflects the new or incremented
		// entry.
		SingletonMonoBehaviour<PlayManager>.Instance.UpdateChara(false);
	}

	public void OnClose()
	{
		effect.SetActive(false);
		// The object is destroyed only after the 0.2 s slide completes, through DestroyAndReview.
		transform.DOLocalMoveY(1920, 0.2f).SetEase(Ease.InOutBack).OnComplete(() => {
			DestroyAndReview();
		});
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("se_close");
	}

	private void DestroyAndReview()
	{
		if (is_new && !SingletonMonoBehaviour<TimeManager>.Instance.IsTutorial() 
			&& SingletonMonoBehaviour<DataManager>.Instance.GetReview() == (int)ScriptPlayData.REVIEW.TODO
			&& SingletonMonoBehaviour<CommonManager>.Instance.GetRandom(1, 4)) {
			SingletonMonoBehaviour<PlayManager>.Instance.OnReview();	
		}
		Destroy(gameObject);
	}
		
	void Start ()
	{
		// The label pulses back and forth without end (loop count -1).
		text_new.transform.DOScale(1.1f, 0.6f).SetLoops(-1, LoopType.Yoyo);
		image_chara.transform.DoRotateLoop(2, 2);
	}

	public void OnTwitter()
	{
		SingletonMonoBehaviour<SocialManager>.Instance.Twitter((int)ScriptPlayData.SNS.GACHA, this.no);
	}
}
