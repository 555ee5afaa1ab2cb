/*
 * Writes two integers to two number viewers, skipping any viewer left unassigned; ScoreUpView
 * passes a percentage's whole part and hundredths.
 */
using UnityEngine;

/// <summary>
/// 数値演出クラス.
/// </summary>
public class SpecialEffectScoreNumber : MonoBehaviour
{
	[SerializeField]
	private NumberViewerBase m_NumberInt = null;

	[SerializeField]
	private NumberViewerBase m_NumberFloat = null;

	public void SetNum(int intValue, int floatValue)
	{
		if (m_NumberInt != null)
		{
			m_NumberInt.SetValue(intValue, false, false);
		}
		if (m_NumberFloat != null)
		{
			m_NumberFloat.SetValue(floatValue, false, false);
		}
	}
}
