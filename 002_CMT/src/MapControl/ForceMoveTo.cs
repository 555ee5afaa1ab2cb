/*
 * Moves the camera toward a target point by a fixed fraction of the remaining gap each frame,
 * optionally zooming as well, and reports arrival once.
 */
using System;
using UnityEngine;

namespace MapControl
{
	/// <summary>
	/// スクリプトによるカメラ移動。delay 秒待ってから、毎フレーム残りの距離の lerp 分ずつ目標へ寄せ、
	/// 着いたら onOver を呼ぶ。size が 0 以下ならズームは変えない。
	/// </summary>
	public class ForceMoveTo
	{
		private const float ARRIVE_DISTANCE = 0.01f;
		private const float ARRIVE_SIZE = 0.01f;

		private Camera m_Camera;
		private float m_Size;
		private Vector3 m_Pos;
		private float m_Delay;
		private float m_Lerp;
		private Action m_OnOver;
		private bool m_IsEnd = false;

		public ForceMoveTo(Camera camera, float size, Vector3 pos, float delay, float lerp, Action onOver)
		{
			m_Camera = camera;
			m_Size = size;
			m_Pos = pos;
			m_Delay = delay;
			// 0 以下だと永遠に着かないので最小値を持たせる
			m_Lerp = Mathf.Clamp(lerp, 0.01f, 1f);
			m_OnOver = onOver;
		}

		public void Update()
		{
			if (m_IsEnd)
			{
				return;
			}
			if (m_Delay > 0f)
			{
				// The frame that uses up the delay does not move; movement starts on the next
				// Update.
				m_Delay -= Time.deltaTime;
				return;
			}

			Transform t = m_Camera.transform;
			Vector3 target = new Vector3(m_Pos.x, m_Pos.y, t.position.z);
			Vector3 next = Vector3.Lerp(t.position, target, m_Lerp);
			// Each step keeps (1 - lerp) of the gap. For example, with lerp 0.2 from 1 unit away,
			// the gap reaches 0.01 after 21 frames.
			bool isArrived = Vector3.Distance(next, target) <= ARRIVE_DISTANCE;

			if (m_Size > 0f)
			{
				float size = Mathf.Lerp(m_Camera.orthographicSize, m_Size, m_Lerp);
				if (Mathf.Abs(size - m_Size) <= ARRIVE_SIZE)
				{
					size = m_Size;
				}
				else
				{
					// Arrival needs both position and size within 0.01, so an unfinished zoom
					// keeps the move going.
					isArrived = false;
				}
				m_Camera.orthographicSize = size;
			}

			if (isArrived)
			{
				// Snaps exactly onto the target so no tiny offset is left.
				next = target;
			}
			t.position = next;

			if (isArrived)
			{
				// Set before the callback, so onOver runs only once.
				m_IsEnd = true;
				if (m_OnOver != null)
				{
					m_OnOver();
				}
			}
		}
	}
}
