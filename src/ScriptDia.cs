/*
 * Handles a pooled diamond that works like the coin but needs two taps: the first tap only plays a
 * hit effect and a scale pulse, and the second calls OnGet. SetValueAndPosition resets the state
 * and sends it on a higher 5-unit hop, and Update collects it on its own after 5–7 s. OnGet
 * credits the diamonds once, flies the diamond to the fixed point (1.55, 4.25) in the upper right
 * and releases it to the pool.
 */
using UnityEngine;
using TMPro;
using DG.Tweening;

public class ScriptDia : MonoBehaviour
{
	private int dia = 1;
	/// <summary>
	/// Tap count for the current spawn; SetValueAndPosition clears it.
	/// </summary>
	private int tap;
	private float del_time;
	private float rotate_time;
	private bool is_get;

	//ジャンプ
	private void Jump()
	{
		transform.DOJump(
			new Vector2(Random.Range(-2.6f, 2.6f), Random.Range(-2.7f, -1.8f)), 5f, 1, 0.5f);
	}

	//取る
	public void OnGet()
	{
		// Keeps the second tap and the self-collect timer from both crediting the diamonds.
		if (is_get)
		{
			return;
		}
		SingletonMonoBehaviour<PlayManager>.Instance.UpdateDia(dia);

		//表示
		if (SingletonMonoBehaviour<DataManager>.Instance.GetEffectCoin() == DataManager.EffectCoin.NORMAL)
		{

			// The floating "+amount" text and the effect appear only when the coin effect setting
			// is NORMAL; the credit and the sound happen either way.
			var text = SingletonMonoBehaviour<PrefabPoolManager>.Instance.GetPrefab(
				"Prefab/TextBlack", Vector2.zero, 0.5f);
			text.transform.SetParent(
				SingletonMonoBehaviour<PlayManager>.Instance.GetFWCanvas().transform, false);
			text.transform.position = transform.position;
			text.GetComponent<TextMeshProUGUI>().text = "+" + dia.ToString();
			text.GetComponent<TextMeshProUGUI>().MoveUp(new Color(0.3f, 0.8f, 1f), 60, 0.3f);


			SingletonMonoBehaviour<PrefabPoolManager>.Instance.GetPrefab("Prefab/Energy7", transform.position, 1f);

		}

		//SE
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("se_dia_get");

		//取ったフラグ
		is_get = true;

		//飛ぶ
		if (transform.position.x < 0)
		{
			// Same two-point curve as the coin but with a shorter 0.4 s flight, and the first
			// point pushed outward on the side where the diamond sits.
			Vector3[] way = new Vector3[]{new Vector3(
				transform.position.x + Random.Range(-2f, -1f),
				transform.position.y + Random.Range(-0.5f, 2.5f)),
				new Vector3(1.55f, 4.25f)
			};
			transform.DOPath(way, 0.4f, PathType.CatmullRom, PathMode.Full3D).SetEase(Ease.InOutCubic).OnComplete(delegate ()
			{
				SingletonMonoBehaviour<PrefabPoolManager>.Instance.ReleasePrefab(gameObject);
			});
		}
		else
		{
			Vector3[] way = new Vector3[]{new Vector3(
				transform.position.x + Random.Range(1f, 2f),
				transform.position.y + Random.Range(-0.5f, 2.5f)), 
				new Vector3(1.55f, 4.25f)
			};
			transform.DOPath(way, 0.4f, PathType.CatmullRom, PathMode.Full3D).SetEase(Ease.InOutCubic).OnComplete(delegate ()
			{
				SingletonMonoBehaviour<PrefabPoolManager>.Instance.ReleasePrefab(gameObject);
			});
		}
		transform.DOScale(0.6f, 0.3f);
	}

	//設定
	public void SetValue(int val)
	{
		SetValueAndPosition(val, new Vector2(-1.5f, 0f));
	}

	//設定
	public void SetValueAndPosition(int val, Vector2 pos)
	{
		// A pooled diamond comes back scaled down to 0.6 and with is_get set, so both are restored
		// here.
		transform.localScale = Vector2.one;
		is_get = false;
		dia = val;
		tap = 0;
		del_time = Random.Range(5f, 7f);
		rotate_time = Random.Range(1f, 4f);
		if (transform.parent != SingletonMonoBehaviour<PlayManager>.Instance.GetFWCanvas())
		{
			transform.SetParent(
				SingletonMonoBehaviour<PlayManager>.Instance.GetFWCanvas().transform, false);
		}
		transform.position = pos;
		Jump();
	}

	//当たったとき
	private void OnTriggerEnter2D(Collider2D col)
	{
		if (is_get)
		{
			return;
		}
		if (col.gameObject.tag == "Tap")
		{
			tap++;
			// For example, the first tap sets tap to 1 and only pulses the diamond; the second
			// makes it 2 and collects it.
			if (tap <= 1)
			{
				SingletonMonoBehaviour<PrefabPoolManager>.Instance.GetPrefab("Prefab/Energy5", transform.position, 1f);
				transform.DoScaleUpDownNow(1.2f);
			}
			else if (2 <= tap)
			{
				OnGet();
			}
		}
	}

	//更新
	private void Update()
	{
		if (is_get)
		{
			return;
		}
		del_time -= Time.deltaTime;
		rotate_time -= Time.deltaTime;
		if (del_time < 0)//自分で取る
		{
			del_time = 10f;
			OnGet();
		}
		else if (rotate_time < 0)
		{
			// del_time starts at no more than 7 s and the first flip comes after 1–4 s, so pushing
			// rotate_time to 10 means the self-collect always comes first and each diamond flips
			// at most once.
			rotate_time = 10f;
			transform.DORotate(new Vector3(0, 180f, 0), 0.3f).SetRelative();
		}
	}
}
