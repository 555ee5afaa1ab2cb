/*
 * Shows the gauge rate by resizing the Image's sizeDelta along one axis, between a minimum and
 * maximum size. The other axis keeps the size captured in Awake, and Awake also swaps the bounds
 * if they are reversed.
 */
using UnityEngine;
using UnityEngine.UI;

public class SliceImageGauge : GaugeBase
{
	[SerializeField] protected Image m_GaugeImage = null;
	[SerializeField] protected float m_GaugeMinSize = 0.0f;
	[SerializeField] protected float m_GaugeMaxSize = 1.0f;
	[SerializeField] protected bool m_IsVerticalGauge = false;
	
	protected float m_SizeVector = 0.0f;
	protected Vector2 m_GaugeDefaultSize = Vector2.zero;
	
	// 初期化
	protected virtual void Awake()
	{
		if( m_GaugeMinSize > m_GaugeMaxSize )
		{
			float tempVal = m_GaugeMinSize;
			m_GaugeMinSize = m_GaugeMaxSize;
			m_GaugeMaxSize = tempVal;
		}

		m_SizeVector = m_GaugeMaxSize - m_GaugeMinSize;

		m_GaugeDefaultSize = Vector2.zero;

		if( m_GaugeImage != null )
		{
			// The starting size is recorded once, so later resizing changes only the gauge axis.
			m_GaugeDefaultSize = m_GaugeImage.rectTransform.sizeDelta;
		}
	}
	
	// 指定割合のゲージの長さを取得
	public int GetGaugeSize( float rate )
	{
		// Example: with a min of 10 and a max of 210, a rate of 0.5 gives 10 + 200 * 0.5 = 110,
		// and fractions are truncated.
		return (int)(m_GaugeMinSize + m_SizeVector * rate);
	}
	
	// 実データの更新
	protected override void UpdateViewGauge( float rate )
	{
		if( m_GaugeImage == null ) return;
		// The rate is clamped to 0..1 so the length stays between the min and max sizes.
		if( rate < 0.0f ) rate = 0.0f;
		if( rate > 1.0f ) rate = 1.0f;
		
		Vector2 tempSize = m_GaugeDefaultSize;

		if( m_IsVerticalGauge == true )
		{
			tempSize.y = GetGaugeSize(rate);
		}
		else
		{
			tempSize.x = GetGaugeSize(rate);
		}

		m_GaugeImage.rectTransform.sizeDelta = tempSize;
	}
}
