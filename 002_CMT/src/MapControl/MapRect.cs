/*
 * Holds the area the map camera may enter, and tests or clamps positions against it.
 */
using System;
using UnityEngine;

namespace MapControl
{
	/// <summary>
	/// マップカメラが入ってよい矩形。RectRange の position は矩形の中心（VisualTest.AddRectXY と同じ扱い）
	/// </summary>
	[Serializable]
	public class MapRect
	{
		public Rect RectRange;

		private float m_MinX;
		private float m_MaxX;
		private float m_MinY;
		private float m_MaxY;
		private bool m_IsInit = false;

		/// <summary>RectRange から境界を求める（幅・高さが負でも向きを問わない）</summary>
		public void Init()
		{
			// For example, x 10, y 5, width -4, height 6 gives x from 8 to 12 and y from 2 to 8.
			float halfW = Mathf.Abs(RectRange.width) * 0.5f;
			float halfH = Mathf.Abs(RectRange.height) * 0.5f;
			m_MinX = RectRange.x - halfW;
			m_MaxX = RectRange.x + halfW;
			m_MinY = RectRange.y - halfH;
			m_MaxY = RectRange.y + halfH;
			m_IsInit = true;
		}

		/// <summary>境界上も含めて矩形内か</summary>
		public bool IsInRect(Vector2 pos)
		{
			// The bounds are computed once, so a later change to RectRange needs another Init
			// call.
			if (!m_IsInit) Init();
			return pos.x >= m_MinX && pos.x <= m_MaxX && pos.y >= m_MinY && pos.y <= m_MaxY;
		}

		/// <summary>矩形内で最も近い点</summary>
		public Vector2 Clamp(Vector2 pos)
		{
			if (!m_IsInit) Init();
			return new Vector2(Mathf.Clamp(pos.x, m_MinX, m_MaxX), Mathf.Clamp(pos.y, m_MinY, m_MaxY));
		}
	}
}
