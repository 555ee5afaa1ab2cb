/*
 * Holds a target value (m_CurrentValue) and a displayed value (m_ViewValue) against a maximum, and
 * hands the display ratio to the subclass through UpdateViewGauge. SetInit sets the maximum and
 * the per-second step. SetValue, AddValue and SetValueByRate change the target and raise
 * m_IsUpdate. While that flag is set, Update moves the displayed value toward the target and
 * redraws, and it clears the flag once the two values are equal.
 */
using UnityEngine;
using UnityEngine.UI;

public abstract class GaugeBase : MonoBehaviour
{
	// 現在値
	public int CurrentValue { get { return (int)m_CurrentValue; } }
	protected float m_CurrentValue = 0.0f;
	
	// 現在の表示値
	public int ViewValue { get { return (int)m_ViewValue; } }
	protected float m_ViewValue = 0.0f;
	
	// 最大値
	public float MaxValue { get { return m_MaxValue; } }
	protected float m_MaxValue = 0.0f;
	
	// アニメーションするか
	public bool IsAnimationOn = false;

	// まだ表示値が達していないか
	protected bool m_IsUpdate = false;

	// 満たんか確認する用
	public bool IsFull { get { return (GetCurrentRate() >= 1.0f); } }
	public bool IsFullAdd( float value ) { return (GetRate(CurrentValue + value) >= 1.0f); }
	
	// 表示値が満たんか
	public virtual bool IsViewFull { get { return (ViewValue >= m_MaxValue); } }
	
	// 1秒あたりのアニメーション速度
	[SerializeField] [Range(0.1f,1.0f)] [Header("1秒に何割分ゲージを増やすか")]
	protected float m_AnimationSpeed = 1.0f;
	protected float m_AnimationAddValue = 0.0f;

	// 実際の描画処理
	protected abstract void UpdateViewGauge( float rate );
	
	// 更新用
	protected virtual void Update()
	{
		if( m_IsUpdate == false ) return;

		UpdateViewValue();
	}
	
	// 初期化
	public virtual void SetInit( int current, int max )
	{
		// Negative inputs become 0 and current is capped at max, so 0 <= current <= max.
		if( max < 0 ) max = 0;
		if( current < 0 ) current = 0;
		if( current > max ) current = max;

		m_CurrentValue = current;
		m_ViewValue = current;
		m_MaxValue = max;
		// Example: a max of 200 with a speed of 0.5 fills 100 units per second, and the 0.1 floor
		// keeps the bar moving even when max is 0.
		m_AnimationAddValue = max * m_AnimationSpeed;

		if( m_AnimationAddValue < 0.1f ) m_AnimationAddValue = 0.1f;

		m_IsUpdate = true;
	}

	// 値をセットして更新を開始
	public virtual void SetValue( float value, bool isNoAnimation = false )
	{
		// Values above the maximum are capped at the maximum truncated to an int.
		if( value > m_MaxValue ) value = (int)m_MaxValue;
		if( value < 0.0f ) value = 0.0f;
		
		m_CurrentValue = value;
		
		// Without animation, the displayed value jumps straight to the target.
		if( isNoAnimation == true || IsAnimationOn == false )
		{
			m_ViewValue = value;
		}

		m_IsUpdate = true;
	}

	// 割合に変換してセットして更新を開始
	public virtual void SetValueByRate( float rate, bool isNoAnimation = false )
	{
		rate = Mathf.Clamp01(rate);

		// 変換して設定
		float tempVal = rate * m_MaxValue;

		SetValue(tempVal,isNoAnimation);
	}


	// 値を加算して現在の値を更新開始
	public virtual void AddValue( float value, bool isNoAnimation = false )
	{
		// 加算した結果を設定
		SetValue(m_CurrentValue + value,isNoAnimation);
	}
	
	// 値から割合を求める
	protected virtual float GetRate( float value )
	{
		// A maximum of zero or below reads as full, which also avoids dividing by zero.
		if( m_MaxValue <= 0 ) return 1.0f;
		if( m_MaxValue <= value ) return 1.0f;

		return ( value / m_MaxValue );
	}

	// 現在値から割合を求める
	public float GetCurrentRate()
	{
		return GetRate( m_CurrentValue );
	}

	// 表示値を更新する
	protected virtual void UpdateViewValue()
	{
		// The displayed value only ever grows; when it lies above a lower target, the first step
		// overshoots that target and the clamp snaps it down in one frame.
		if( m_CurrentValue != m_ViewValue )
		{
			m_ViewValue += m_AnimationAddValue * Time.deltaTime;

			if( m_ViewValue > m_CurrentValue )
			{
				m_ViewValue = m_CurrentValue;
			}
		}

		UpdateViewGauge( GetRate(m_ViewValue) );
		
		// The flag stays set until the displayed value has caught up with the target.
		m_IsUpdate = !(m_CurrentValue == m_ViewValue);
	}
}
