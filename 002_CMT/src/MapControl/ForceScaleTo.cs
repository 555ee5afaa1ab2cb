/*
 * Zooms the camera by easing the orthographic size from its value at construction to the target
 * over a set time.
 */
using System;
using UnityEngine;

namespace MapControl
{
	/// <summary>
	/// スクリプトによるカメラのズーム。time 秒かけて orthographicSize を size まで滑らかに変え、終わったら onOver を呼ぶ
	/// </summary>
	public class ForceScaleTo
	{
		private Camera m_Camera;
		private float m_From;
		private float m_To;
		private float m_Time;
		private float m_Elapsed = 0f;
		private Action m_OnOver;
		private bool m_IsEnd = false;

		public ForceScaleTo(Camera camera, float size, float time, Action onOver)
		{
			m_Camera = camera;
			// The start size is taken here, so size changes made before the first Update are
			// overwritten.
			m_From = camera.orthographicSize;
			m_To = size;
			m_Time = time;
			m_OnOver = onOver;
		}

		public void Update()
		{
			if (m_IsEnd)
			{
				return;
			}
			m_Elapsed += Time.deltaTime;
			// A time of 0 or less finishes on the first Update. For example, time 0.5 at 0.25
			// seconds gives rate 0.5, the eased midpoint.
			float rate = (m_Time > 0f) ? Mathf.Clamp01(m_Elapsed / m_Time) : 1f;
			m_Camera.orthographicSize = Mathf.SmoothStep(m_From, m_To, rate);
			if (rate >= 1f)
			{
				m_IsEnd = true;
				if (m_OnOver != null)
				{
					m_OnOver();
				}
			}
		}
	}
}
