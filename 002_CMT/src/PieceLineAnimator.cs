/*
 * Spins this transform about z at m_RotateSpeed degrees per second while the effect is out of the
 * pool. Push pauses the spin, and Pop resets the angle to zero and resumes it.
 */
using UnityEngine;

/// <summary>
/// カラー爆弾のまわりを回る線の演出。待機演出と同じ扱いで、表示中は一定の速さで回る。
/// </summary>
public class PieceLineAnimator : PieceWaitAnimator
{
	[SerializeField]
	private float m_RotateSpeed = 90.0f;	// 1秒に回る角度

	private bool m_IsRotate = true;

	public override void Push()
	{
		base.Push();
		m_IsRotate = false;
	}

	public override void Pop()
	{
		base.Pop();
		m_IsRotate = true;
		transform.localEulerAngles = Vector3.zero;
	}

	private void Update()
	{
		if (!m_IsRotate || m_RotateSpeed == 0f)
		{
			return;
		}
		Vector3 euler = transform.localEulerAngles;
		// Repeat keeps the angle in [0, 360): 350 + 90 × 0.2 = 368 wraps to 8.
		euler.z = Mathf.Repeat(euler.z + m_RotateSpeed * Time.deltaTime, 360f);
		transform.localEulerAngles = euler;
	}
}
