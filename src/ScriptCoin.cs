/*
 * Drives one pooled coin: SetValueAndPosition resets it, puts it under the play canvas and makes
 * it hop to a random spot near the bottom of the screen. Update then flips it at random intervals
 * until a tap trigger or its own timer calls OnGet. OnGet credits the gold once, guarded by
 * is_get, then flies the coin along a curve to the upper left and returns it to the pool.
 */
using UnityEngine;
using DG.Tweening;

public class ScriptCoin : MonoBehaviour
{
	public TrailRenderer trail;

	/// <summary>
	/// Amount credited by OnGet; SetValueAndPosition overwrites it on every spawn.
	/// </summary>
	private decimal coin = 1;
	/// <summary>
	/// Seconds left before the coin collects itself, drawn from 4–6 s on each spawn.
	/// </summary>
	private float del_time;
	private float rotate_time;
	private bool is_get;

	//ジャンプ
	private void Jump()
	{
		// Lands at x in [-2.6, 2.6] and y in [-2.7, -1.8] after one 3-unit arc lasting 0.4 s.
		transform.DOJump(
			new Vector2(Random.Range(-2.6f, 2.6f), Random.Range(-2.7f, -1.8f)),
			3f, 1, 0.4f);
	}

	//取る
	public void OnGet()
	{
		// Both the tap trigger and the Update timer can reach this method, so the flag keeps the
		// gold from being credited twice.
		if (is_get)
		{
			return;
		}
		SingletonMonoBehaviour<PlayManager>.Instance.UpdateGold(coin);

		//表示
		if (SingletonMonoBehaviour<DataManager>.Instance.GetEffectCoin() == DataManager.EffectCoin.NORMAL)
		{
			trail.enabled = true;
			var text = SingletonMonoBehaviour<PrefabPoolManager>.Instance.GetPrefab(
				"Prefab/TextBlack", Vector2.zero, 0.8f);
			text.transform.SetParent(
				SingletonMonoBehaviour<PlayManager>.Instance.GetFWCanvas().transform, false);
			text.transform.position = transform.position;
			text.GetComponent<TMPro.TextMeshProUGUI>().SetText(coin, 40, "+");
			text.GetComponent<TMPro.TextMeshProUGUI>().MoveUp(Color.yellow, 40, 0.3f);

			SingletonMonoBehaviour<PrefabPoolManager>.Instance.GetPrefab("Prefab/Energy21", transform.position, 1f);
		}

		//SE
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("se_coin_get");

		//取ったフラグ
		is_get = true;

		//飛ぶ
		if (transform.position.x < 0)
		{
			// The first waypoint bulges outward, 1–2 units left here or right in the else branch,
			// before the curve turns to the fixed end point, so coins on either side arc out and
			// then converge.
			Vector3[] way = new Vector3[]{new Vector3(
				transform.position.x + Random.Range(-2f, -1f),
				transform.position.y + Random.Range(-0.5f, 3.5f)), 
				new Vector3(-1.35f, 4.7f)};
			transform.DOPath(way, 0.5f, PathType.CatmullRom, PathMode.Full3D).SetEase(Ease.InOutCubic).OnComplete(delegate ()
			{
				SingletonMonoBehaviour<PrefabPoolManager>.Instance.ReleasePrefab(gameObject);
			});
		}
		else
		{
			Vector3[] way = new Vector3[]{new Vector3(
				transform.position.x + Random.Range(1f, 2f),
				transform.position.y + Random.Range(-0.5f, 3.5f)), 
				new Vector3(-1.35f, 4.75f)};
			transform.DOPath(way, 0.5f, PathType.CatmullRom, PathMode.Full3D).SetEase(Ease.InOutCubic).OnComplete(delegate ()
			{
				SingletonMonoBehaviour<PrefabPoolManager>.Instance.ReleasePrefab(gameObject);
			});
		}
		// Shrinks to 0.6 during the 0.5 s flight; the trail is switched off at 0.33 s, before the
		// coin arrives.
		transform.DOScale(0.6f, 0.4f);
		DOVirtual.DelayedCall(0.33f, delegate ()
		{
			trail.enabled = false;
		});
	}

	//設定
	public void SetValue(decimal val)
	{
		SetValueAndPosition(val, new Vector2(-1.5f, 0f));
	}

	//設定
	public void SetValueAndPosition(decimal val, Vector2 pos)
	{
		// A pooled coin keeps its disabled trail, shrunken scale and is_get from its last
		// collection, so all of them are reset here.
		trail.enabled = false;
		transform.localScale = Vector2.one;
		is_get = false;
		del_time = Random.Range(4f, 6f);
		rotate_time = Random.Range(0.5f, 2f);
		coin = val;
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
			OnGet();
		}
	}

	//スタート
	private void Start()
	{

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
		// Once del_time runs out the coin is collected as if tapped; otherwise a half turn about Y
		// plays each time rotate_time runs out, which is every 0.5–2 s.
		if (del_time < 0)//自分で取る
		{
			del_time = 10f;
			OnGet();
		}
		else if (rotate_time < 0)
		{
			rotate_time = Random.Range(0.5f, 2f);
			transform.DORotate(new Vector3(0, 180f, 0), 0.3f).SetRelative();
		}
	}
}
