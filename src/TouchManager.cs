/*
 * Detects flicks from the first touch, or from the left mouse button when no finger is down.
 * Update records where a press begins. When the press ends at least FLICK_LENGTH pixels away, it
 * raises FlickComplete with the direction of the whole movement in degrees. One instance persists
 * across scenes, and a duplicate removes its own component.
 */
using System;
using UnityEngine;

/// <summary>
/// フリックの方向（度）
/// </summary>
public class FlickEventArgs : EventArgs
{
	// -180～180、0が右、正が上
	public float DirectionR;

	public FlickEventArgs(float direction)
	{
		DirectionR = direction;
	}
}

/// <summary>
/// タッチ（またはマウス）を押してから離すまでを見て、フリックを通知する
/// </summary>
public class TouchManager : SingletonMonoBehaviour<TouchManager>
{
	// フリックとみなす最小の距離（ピクセル）
	private const float FLICK_LENGTH = 50.0f;

	public event EventHandler<FlickEventArgs> FlickComplete;

	private bool is_touch = false;
	private Vector2 start_pos;

	private void Awake()
	{
		if (this != TouchManager.Instance) {
			Destroy(this);
			return;
		}

		DontDestroyOnLoad(this.gameObject);
	}

	void Update()
	{
		bool began = false;
		bool ended = false;
		Vector2 pos;

		// タッチを優先、なければマウス
		if (Input.touchCount > 0) {
			Touch touch = Input.GetTouch(0);
			pos = touch.position;
			began = (touch.phase == TouchPhase.Began);
			ended = (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled);
		} else {
			pos = Input.mousePosition;
			began = Input.GetMouseButtonDown(0);
			ended = Input.GetMouseButtonUp(0);
		}

		if (began) {
			is_touch = true;
			start_pos = pos;
		}

		// Without is_touch, an end whose begin was never seen here would be measured from a stale
		// start_pos.
		if (ended && is_touch) {
			is_touch = false;
			Vector2 move = pos - start_pos;
			if (move.magnitude >= FLICK_LENGTH && FlickComplete != null) {
				// Atan2(y, x) measures from the +x axis, so a move of (0, 60) gives 90 (upward)
				// and a move of (-60, 0) gives 180 (left).
				FlickComplete(this, new FlickEventArgs(Mathf.Atan2(move.y, move.x) * Mathf.Rad2Deg));
			}
		}
	}
}
