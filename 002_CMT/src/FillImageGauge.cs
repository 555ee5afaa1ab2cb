/*
 * Turns the gauge rate into Image.fillAmount, remapping it into the configured min..max span.
 * Awake swaps the bounds if they are reversed.
 */
using UnityEngine;
using UnityEngine.UI;

public class FillImageGauge : GaugeBase
{
	[SerializeField] protected Image m_GaugeImage = null;
	[SerializeField] protected float m_GaugeMinRate = 0.0f;
	[SerializeField] protected float m_GaugeMaxRate = 1.0f;
	protected float m_GaugeEnableRate = 0.0f;
	
	// 初期化
	protected virtual void Awake()
	{
		if( m_GaugeMinRate > m_GaugeMaxRate )
		{
			float tempVal = m_GaugeMinRate;
			m_GaugeMinRate = m_GaugeMaxRate;
			m_GaugeMaxRate = tempVal;
		}

		m_GaugeEnableRate = m_GaugeMaxRate - m_GaugeMinRate;
	}
	
	// 実データの更新
	protected override void UpdateViewGauge( float rate )
	{
		if( m_GaugeImage == null ) return;

		if( m_GaugeEnableRate < 1f )
		{
			// Example: with min 0.2 and max 0.8 the span is 0.6, so a rate of 0.25 gives 0.2 +
			// 0.15 = 0.35; the default 0..1 span leaves the rate unchanged.
			rate = m_GaugeMinRate + m_GaugeEnableRate * rate;
		}

		m_GaugeImage.fillAmount = rate;
	}
}
