/*
 * Slides a target from a start to an end local position along an animation curve, showing an
 * effect render group while it plays. Play sets up the offset and shows the effect, and the base
 * class drives UpdateAnimation. The end callback fires once, either when the slide completes or on
 * Stop.
 */
using UnityEngine;

public class CharaSlideInAnimation : AppAnimationBase
{
	[SerializeField] Transform	m_SlideInTarget		= null;
	[SerializeField] Vector3	m_StartPosition;
	[SerializeField] Vector3	m_EndPosition;
	private			 Vector3	m_Vector;
	[SerializeField] AnimationCurve	m_AnimationCurve = null;
	[SerializeField] RenderGroups	m_SlideFxRenderGroups = null;
	private System.Action		OnSlideEnd			= null;

	[SerializeField] float	m_AnimationTime		= 1.0f;
	private			 float	m_AnimationFxDelayTime = 1.0f;
	private			 float	m_SlideTime			= 0.0f;
	
	private void Awake()
	{
		if (m_SlideInTarget != null)
		{
			m_SlideInTarget.localPosition = m_StartPosition;
		}
		if (m_SlideFxRenderGroups != null)
		{
			m_SlideFxRenderGroups.Hide();
		}
	}

	public virtual void Play(System.Action cbSlideEnd)
	{
		OnSlideEnd = cbSlideEnd;
		// The totalTime given here is replaced in the override below.
		this.Play(1.0f, 1.0f, 1, 0.1f);
	}
	
	public override void Play(float totalTime, float playSpeed = 1.0f, int loopCount = -1, float delayTime = 0.0f)
	{
		// The time passed to the base covers the slide plus the effect delay, 2 seconds with the
		// defaults.
		totalTime = m_AnimationTime + m_AnimationFxDelayTime;
		m_SlideTime = 0.0f;
		m_Vector = new Vector3(m_EndPosition.x - m_StartPosition.x, m_EndPosition.y - m_StartPosition.y, m_EndPosition.z - m_StartPosition.z);
		if (m_SlideFxRenderGroups != null)
		{
			m_SlideFxRenderGroups.View();
		}
		base.Play(totalTime, playSpeed, loopCount, delayTime);
	}
	
	public override void Stop()
	{
		// Only a playing animation hides the effect and fires a pending callback.
		if (!m_IsPlay)
		{
			return;
		}

		base.Stop();		
		if (m_SlideFxRenderGroups != null)
		{
			m_SlideFxRenderGroups.Hide();
		}

		if (OnSlideEnd != null)
		{
			OnSlideEnd();
		}
		OnSlideEnd = null;
	}
	
	/// <summary>
	/// Ignores the incoming playRate and derives its own from elapsed slide time. Example: with
	/// m_AnimationTime 1 and 0.5 s elapsed, the rate is 0.5 and the curve is read at 0.5. A
	/// non-positive time snaps straight to the end.
	/// </summary>
	protected override void UpdateAnimation(float deltaTime, float playRate)
	{
		// Once past the slide time, later frames do nothing.
		if (m_SlideTime > m_AnimationTime)
		{
			return ;
		}
		m_SlideTime += deltaTime;
		playRate = 1.0f;
		if (m_AnimationTime > 0.0f)
		{
			playRate = m_SlideTime / m_AnimationTime;
		}

		Vector3 desUIPosition;
		if (playRate < 1.0f)
		{
			float value = m_AnimationCurve.Evaluate(playRate);
			desUIPosition = m_StartPosition;
			desUIPosition.x +=  m_Vector.x * value;
			desUIPosition.y +=  m_Vector.y * value;
			desUIPosition.z +=  m_Vector.z * value;
		}
		else 
		{
			// Lands exactly on the end position and fires the callback once, clearing it so Stop
			// cannot fire it again.
			desUIPosition = m_EndPosition;
			if (OnSlideEnd != null)
			{
				OnSlideEnd();
			}
			OnSlideEnd = null;
		}
		if (m_SlideInTarget != null)
		{
			m_SlideInTarget.localPosition = desUIPosition;
		}
	}
	
	public void ResetPosition()
	{
		if (m_SlideInTarget != null)
		{
			m_SlideInTarget.localPosition = m_StartPosition;
		}
	}
}
