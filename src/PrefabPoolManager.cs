/*
 * Pools GameObjects loaded from Resources, keeping one list per path. GetPrefab reuses an inactive
 * pooled object or instantiates a new one, then activates it and moves it to pos. ReleasePrefab
 * only deactivates an object, so a later GetPrefab can hand it out again. A timed release runs as
 * a coroutine on this manager and checks a per-object use count, so a timer from an earlier use
 * does not hide an object that has since been reused.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// プレハブのパス毎にオブジェクトを使い回す
/// </summary>
public class PrefabPoolManager : SingletonMonoBehaviour<PrefabPoolManager>
{
	// パス毎のプール
	private Dictionary<string, List<GameObject>> pool_list = new Dictionary<string, List<GameObject>>();

	// 取り出した回数（前回の取り出しのタイマーで解放しないため）
	private Dictionary<GameObject, int> use_count = new Dictionary<GameObject, int>();

	private void Awake()
	{
		// Only the registered instance stays; a duplicate removes just this component, not its
		// GameObject.
		if (this != PrefabPoolManager.Instance) {
			Destroy(this);
			return;
		}

		DontDestroyOnLoad(this.gameObject);
	}

	/// <summary>
	/// 解放済みのものがあれば再利用、なければ生成。time > 0 ならその秒数後に自動で解放する。
	/// </summary>
	public GameObject GetPrefab(string path, Vector3 pos = default(Vector3), float time = 0)
	{
		if (!pool_list.ContainsKey(path)) {
			pool_list.Add(path, new List<GameObject>());
		}
		List<GameObject> list = pool_list[path];
		// Pooled objects that were destroyed compare equal to null and are dropped here, so Find
		// below never sees them.
		list.RemoveAll(x => x == null);

		// Any inactive object counts as free, including one the caller deactivated itself rather
		// than through ReleasePrefab.
		GameObject obj = list.Find(x => !x.activeSelf);
		if (obj == null) {
			obj = Instantiate(Resources.Load<GameObject>(path));
			list.Add(obj);
			use_count.Add(obj, 0);
		}

		use_count[obj]++;
		obj.SetActive(true);
		obj.transform.position = pos;

		if (time > 0) {
			StartCoroutine(ReleaseCoroutine(obj, use_count[obj], time));
		}

		return obj;
	}

	/// <summary>
	/// Example: an object is handed out with count 3 and a 2-second timer; if it is released and
	/// handed out again before then, its count becomes 4, so this coroutine sees 4 ≠ 3 and leaves
	/// it active.
	/// </summary>
	private IEnumerator ReleaseCoroutine(GameObject obj, int count, float time)
	{
		yield return new WaitForSeconds(time);

		// 再利用されていたら解放しない
		if (obj != null && use_count[obj] == count) {
			ReleasePrefab(obj);
		}
	}

	/// <summary>
	/// 非表示にして次の GetPrefab まで取っておく
	/// </summary>
	public void ReleasePrefab(GameObject obj)
	{
		if (obj == null) {
			return;
		}
		obj.SetActive(false);
	}
}
