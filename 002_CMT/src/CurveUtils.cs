using UnityEngine;

/// <summary>
/// 移動カーブの補助。
/// </summary>
public static class CurveUtils
{
	/// <summary>
	/// 始点から終点への移動。m_EaseCurve (0..1 → 0..1) で進み方を、m_BendRate で進行方向に対して
	/// 左へのふくらみ (距離に対する割合) を決める。どちらも無ければ直線で等速。
	/// </summary>
	[System.Serializable]
	public struct AppAnimationCurve
	{
		[SerializeField] private AnimationCurve m_EaseCurve;
		[SerializeField] private float m_BendRate;

		private Vector3 m_StartPosition;
		private Vector3 m_EndPosition;

		public Vector3 EndPosition { get { return m_EndPosition; } }

		public void Set(Vector3 start, Vector3 end)
		{
			m_StartPosition = start;
			m_EndPosition = end;
		}

		/// <summary>rate 0 で始点、1 で終点</summary>
		public Vector3 Evaluate(float rate)
		{
			float t = Mathf.Clamp01(rate);
			float progress = (m_EaseCurve != null && m_EaseCurve.length > 0) ? m_EaseCurve.Evaluate(t) : t;
			Vector3 pos = Vector3.LerpUnclamped(m_StartPosition, m_EndPosition, progress);
			if (m_BendRate != 0f)
			{
				Vector3 dir = m_EndPosition - m_StartPosition;
				Vector3 side = new Vector3(-dir.y, dir.x, 0f);
				pos += side * (m_BendRate * Mathf.Sin(t * Mathf.PI));
			}
			return pos;
		}
	}
}
