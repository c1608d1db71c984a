/*
 * Animates a friend character attacking. SetData puts it on the play canvas with the given sprite
 * and starts a loop of 100 hits, each taking 0.1 s, about 10 s in all, after which the object is
 * destroyed. Each hit damages the enemy using the friend's atk from RankingManager.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using DG.Tweening;

public class ScriptFriendPlayer : MonoBehaviour
{
	public Image image_chara;

	private string player_name;
	private int rank;
	private int start_floor;

	private decimal atk = 5;

	//スタート
	private void Start()
	{

	}
	//タップするチャラを生成
	public void SetData(int chara_no)
	{
		transform.SetParent(
			SingletonMonoBehaviour<PlayManager>.Instance.GetFWCanvas().transform, false);
		image_chara.sprite = SingletonMonoBehaviour<CharactorManager>.Instance.GetSprite(chara_no);
		StartCoroutine(AttackCoroutine());
	}
	IEnumerator AttackCoroutine()
	{
		// Read once per run, before the loop starts.
		atk = RankingManager.Instance.GetFriendData().atk;
		var wait = new WaitForSeconds(0.05f);
		for (int i = 0; i < 100; i++)
		{
			transform.DORotate(new Vector3(0f, 0f, 5f), 0.05f).SetRelative().SetLoops(2, LoopType.Yoyo);
			yield return wait;
			Vector2 pos = new Vector2(Random.Range(-2.3f, -1.5f), Random.Range(-1f, 1f));
			// Even hits stand 0.5 right of the hit point facing normally, odd hits 0.5 left and
			// mirrored; for example i = 4 stands right and, since 4 % 3 = 1, shows the yellow hit.
			if ((i % 2) == 0)
			{
				transform.position = new Vector2(pos.x + 0.5f, pos.y);
				transform.localScale = new Vector2(1f, 1f);
			}
			else
			{
				transform.position = new Vector2(pos.x - 0.5f, pos.y);
				transform.localScale = new Vector2(-1f, 1f);
			}
			if (SingletonMonoBehaviour<DataManager>.Instance.GetEffectAttack() == DataManager.EffectAttack.NORMAL)
			{
				var path = "Prefab/hit-blue-2";
				switch (i % 3)
				{
					case 1:
						path = "Prefab/hit-yellow-2";
						break;
					case 2:
						path = "Prefab/hit-orange-2";
						break;
				}
				SingletonMonoBehaviour<PrefabPoolManager>.Instance.GetPrefab(path, pos, 1f);
			}
			SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("se_tap");
			SingletonMonoBehaviour<PlayManager>.Instance.DamageEnemy(atk, pos, false, true);
			yield return wait;
		}
		Destroy(gameObject);
	}
	private void Update()
	{

	}
}
