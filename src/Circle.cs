using UnityEngine;

/// <summary>
/// Drifts at Speed units per second on x and y while keeping its z.
/// </summary>
public class Circle : MonoBehaviour {

	// 動く速度
    public Vector3 Speed;

	// 最初の一回だけ呼ばれる
	private void Start ()
	{
	}

	// 毎フレーム呼ばれる
	private void Update ()
	{
        // 動かす
        Vector3 offset = new Vector3(Speed.x * Time.deltaTime, Speed.y * Time.deltaTime, 0.0f);
        MovePosition(offset);
	}

    /// <summary>
    /// 指定した位置に移動する
    /// </summary>
    /// <param name="pos">移動先の位置</param>.
    public void SetPosition(Vector3 pos) {
	    transform.position = pos;
    }
	/// <summary>
	/// 指定した方向に移動する
	/// </summary>
	/// <param name="offset">移動する距離</param>.
	public void MovePosition(Vector3 offset) {
		Vector3 pos = transform.position;
		// z is kept so the object's depth order does not change while it moves.
		transform.position = new Vector3(pos.x + offset.x, pos.y + offset.y, pos.z);
	}
}
