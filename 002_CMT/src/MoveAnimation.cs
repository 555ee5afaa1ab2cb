/*
 * Moves one AppRenderer in local space by interpolating between two stored points as the inherited
 * timed playback advances. Both MoveByTime overloads work out the endpoints and pass them to
 * StartMove. StartMove snaps the target to the start and plays once, UpdateAnimation lerps on
 * every update, and OnFinish hands over the one-shot callback. SetTarget should come first: with
 * no target, every position write is skipped, but the timing and the callback still run.
 */
using System;
using UnityEngine;

/// <summary>
/// 対象の画像をローカル座標で移動させるアニメーション
/// </summary>
public class MoveAnimation : AppAnimationBase
{
	protected AppRenderer	m_TargetRenderer	= null;		// 動かす画像

	private Vector3			m_From				= Vector3.zero;
	private Vector3			m_To				= Vector3.zero;
	private Action			m_OnEnd				= null;		// 移動が終わった時

	public void SetTarget(AppRenderer target)
	{
		m_TargetRenderer = target;
	}

	/// <summary>
	/// 今の位置から (addX, addY) だけ time 秒で動かす
	/// </summary>
	public void MoveByTime(float addX, float addY, float time, Action callback)
	{
		// With no target the move starts at the origin, so addX 2 and addY -1 run from (0,0,0) to
		// (2,-1,0) with nothing drawn.
		Vector3 from = (m_TargetRenderer != null) ? m_TargetRenderer.GetLocalPosition() : Vector3.zero;
		StartMove(from, new Vector3(from.x + addX, from.y + addY, from.z), time, callback);
	}

	/// <summary>
	/// from から to まで time 秒で動かす (zはそのまま)
	/// </summary>
	public void MoveByTime(Vector2 from, Vector2 to, float time, Action callback)
	{
		float z = (m_TargetRenderer != null) ? m_TargetRenderer.GetLocalPosition().z : 0f;
		// Both ends take the renderer's current z, so only x and y change over the move.
		StartMove(new Vector3(from.x, from.y, z), new Vector3(to.x, to.y, z), time, callback);
	}

	private void StartMove(Vector3 from, Vector3 to, float time, Action callback)
	{
		m_From	= from;
		m_To	= to;
		m_OnEnd	= callback;

		// Snapping to the start before playing keeps the old position from showing on the first
		// frame.
		SetPosition(m_From);
		// Speed 1, loop count 1 and no delay, so the move runs once over time seconds.
		Play(time, 1f, 1, 0f);
	}

	protected override void UpdateAnimation(float deltaTime, float playRate)
	{
		// The clamp keeps the point on the segment if the rate overshoots; rate 0.25 from (0,0) to
		// (4,8) gives (1,2).
		SetPosition(Vector3.Lerp(m_From, m_To, Mathf.Clamp01(playRate)));
	}

	protected override void OnFinish()
	{
		base.OnFinish();

		// The field is cleared before the call, so a callback that starts a new move keeps its own
		// callback and the old one never fires twice.
		Action callback = m_OnEnd;
		m_OnEnd = null;
		if (callback != null)
		{
			callback();
		}
	}

	private void SetPosition(Vector3 position)
	{
		if (m_TargetRenderer != null)
		{
			m_TargetRenderer.SetLocalPosition(position);
		}
	}
}
