/*
 * Animates a popup frame by sampling an AnimationCurve from a PopupAnimationSetting, which Awake
 * fetches by index from the popup manager. The sampled value is applied as uniform scale,
 * CanvasGroup alpha, or an x or y local position. Play sets the base class's duration from the
 * open or close time, and the base drives UpdateOpenAnimation or UpdateCloseAnimation with a rate.
 * Each open call raises a flag, so the first open update resets whichever of alpha and scale the
 * open style does not drive.
 */
using UnityEngine;

public class PopupEffectAnimation : PopupAnimationBase
{
	[SerializeField]
	[Header("アニメーションを行う対象(nullなら自身がついているオブジェクト)")]
	private	Transform				m_FrameTransform		= null;
	private	Transform				FrameTransform
	{
		get
		{
			if( m_FrameTransform == null )
			{
				m_FrameTransform = this.gameObject.transform;
			}
			
			return m_FrameTransform;
		}
	}
	
	private	Vector3					m_DefaultPosition		= Vector3.zero;
	private	CanvasGroup				m_CanvasGroup			= null;

	[SerializeField]
	private	int						m_AnimationSettingType	= 0;
	private PopupAnimationSetting	m_AnimationSetting		= null;
	
	[SerializeField]
	[Header("開閉演出時最大値:スライド以外のアニメーションで使用")]
	private float					m_MaxValue				= 1f;
	
	/// <summary>
	/// 前回開きの演出状態を記録しておき、次回の開き演出の際に自動でリセットを行う
	/// </summary>
	private	bool					m_IsPrepreOpenPlaying	= true;
	
	/// <summary>
	/// Awake
	/// </summary>
	protected override void Awake()
	{
		m_AnimationSetting	= PopupWindowManager.GetInstance().GetAnimationSetting( m_AnimationSettingType );
		
		// FirstOpenPlay
		m_IsPrepreOpenPlaying = true;
		
		// The starting local position is captured once here. Slide styles keep the axis they do
		// not animate at this value.
		m_DefaultPosition = this.FrameTransform.localPosition;
		m_CanvasGroup = this.FrameTransform.gameObject.GetComponent<CanvasGroup>();
		// Fade needs a CanvasGroup, so one is added when the frame has none. The reset step also
		// writes its alpha.
		if( m_CanvasGroup == null )
		{
			m_CanvasGroup = FrameTransform.gameObject.AddComponent<CanvasGroup>();
		}
		
		base.Awake();
	}
	
	/// <summary>
	/// アニメーション終了
	/// </summary>
	protected override	void EndAnimation()
	{
		base.EndAnimation();

		// イベントポップアップ用処理
		// イベントポップアップのみ AppImage を入れ替えている。
		var img = FrameTransform.GetComponent<AppImage>();

		if( img != null )
		{
			img.SetScale( FrameTransform.localScale );
		}
	}
	
	/// <summary>
	/// 全体閉じるか開くかアニメーションを一気に終わらせます。
	/// </summary>
	public override void FastPlay( bool isOpen, System.Action cbAnimationEnd )
	{
		m_IsPrepreOpenPlaying	= isOpen;
		
		base.FastPlay( isOpen, cbAnimationEnd );
	}
	
	/// <summary>
	/// 開くアニメーションを再生します
	/// オーバーライドしている場合、base.Play(isOpen, cbAnimationEnd);が必要です。
	/// </summary>
	public override void Play( bool isOpen, System.Action cbAnimationEnd )
	{
		m_IsPrepreOpenPlaying	= isOpen;
		
		if(m_AnimationSetting != null)
		{
			// A null setting leaves the base duration unchanged, and both update methods then do
			// nothing.
			m_AnimationTime = isOpen ? m_AnimationSetting.openTime : m_AnimationSetting.closeTime;
		}

		base.Play( isOpen, cbAnimationEnd );
	}
	
	/// <summary>
	/// 開くアニメーションを行います。 
	/// </summary>
	protected override	void UpdateOpenAnimation( float rate )
	{
		if(m_AnimationSetting == null)
		{
			return;
		}
		
		if( m_IsPrepreOpenPlaying )
		{
			//
			// 前回が閉じる演出の場合、リセットを行う
			//
			if( m_AnimationSetting.openAnimeType != PopupAnimationSetting.AnimationType.Fade )
			{
				// Example: a Fade close leaves alpha at 0, and a Scale open would then scale up an
				// invisible frame. Alpha is put back to 1 before that can happen.
				m_CanvasGroup.alpha = 1;
			}
			if( m_AnimationSetting.openAnimeType != PopupAnimationSetting.AnimationType.Scale )
			{
				this.FrameTransform.localScale = Vector3.one;
			}
			
			m_IsPrepreOpenPlaying = false;
		}
		
		// The rate is clamped so that the curve is sampled only within 0 to 1, even if the base
		// passes a value outside that range.
		if(rate < 0)
		{
			rate = 0;
		}
		else if(rate > 1)
		{
			rate = 1;
		}

		float value = m_AnimationSetting.openCurve.Evaluate(rate);;
		
		switch( m_AnimationSetting.openAnimeType )
		{
		case PopupAnimationSetting.AnimationType.Scale:
			// Scale and Fade multiply the curve value by m_MaxValue. For example, a curve value of
			// 0.5 with m_MaxValue 1.2 gives a scale of 0.6 on x and y, while z stays 1.
			value	= value * m_MaxValue;
			this.FrameTransform.localScale = new Vector3(value,value,1f);
			break;
		case PopupAnimationSetting.AnimationType.Fade:
			value	= value * m_MaxValue;
			m_CanvasGroup.alpha = value;
			break;
		// Slide styles use the raw curve value as the local coordinate itself, not as an offset
		// from the default position, so the curve has to output local units.
		case PopupAnimationSetting.AnimationType.SlideH:
			this.FrameTransform.localPosition = new Vector3(value, m_DefaultPosition.y, m_DefaultPosition.z);
			break;
		case PopupAnimationSetting.AnimationType.SlideV:
			this.FrameTransform.localPosition = new Vector3(m_DefaultPosition.x, value, m_DefaultPosition.z);
			break;
		}
	}
	
	/// <summary>
	/// 閉じるアニメーションを行います。 
	/// </summary>
	protected override	void UpdateCloseAnimation( float rate )
	{
		if(m_AnimationSetting == null)
		{
			return;
		}
		if(rate < 0)
		{
			rate = 0;
		}
		else if(rate > 1)
		{
			rate = 1;
		}

		// Closing mirrors opening with the close curve and type, but without the reset step.
		float value = m_AnimationSetting.closeCurve.Evaluate(rate);
		
		switch( m_AnimationSetting.closeAnimeType )
		{
		case PopupAnimationSetting.AnimationType.Scale:
			value	= value * m_MaxValue;
			this.FrameTransform.localScale = new Vector3(value,value,1f);
			break;
		case PopupAnimationSetting.AnimationType.Fade:
			value	= value * m_MaxValue;
			m_CanvasGroup.alpha = value;
			break;
		case PopupAnimationSetting.AnimationType.SlideH:
			this.FrameTransform.localPosition = new Vector3(value, m_DefaultPosition.y, m_DefaultPosition.z);
			break;
		case PopupAnimationSetting.AnimationType.SlideV:
			this.FrameTransform.localPosition = new Vector3(m_DefaultPosition.x, value, m_DefaultPosition.z);
			break;
		}
	}
}
