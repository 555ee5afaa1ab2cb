/*
 * Provides a time-driven animation base and a curved-motion subclass built on it. Play resets the
 * timing fields and registers the object in AnimationSetting's shared list, which is advanced with
 * a frame delta. Execute turns that delta into a 0–1 play rate, counts loops and passes the rate
 * to the subclass's UpdateAnimation. When the loop count reaches zero it reports a final rate of 1
 * and calls OnFinish, which by default stops the animation, unregisters it and raises OnStopEvent.
 * CurveAnimation maps the rate onto a local position that moves along one axis while arcing on the
 * other.
 */
using System;
using UnityEngine;

public abstract class AppAnimationBase : MonoBehaviour, IAppExecuteListNode
{
    /// <summary>
    /// Callbacks raised by Stop, Pause, Resume, and by Execute each time play time reaches the
    /// total; CancelEvent clears all four.
    /// </summary>
    public Action OnStopEvent;
    public Action OnPauseEvent;
    public Action OnResumeEvent;
    public Action OnFrameEndEvent;

    /// <summary>
    /// m_PlayTime counts up within one loop and m_DelayTime counts down before play starts, both in
    /// speed-scaled seconds; a negative m_LoopCount is never decremented, so it repeats until
    /// stopped.
    /// </summary>
    protected float m_PlayTime = 0f;
    protected float m_PlaySpeed = 1f;
    protected float m_DelayTime = 0f;
    protected float m_TotalTime = 0f;
    protected int m_LoopCount = 0;
    protected bool m_IsPlay = false;
    protected bool m_IsPause = false;

    public bool IsPlaying
    {
        get
        {
            return m_IsPlay;
        }
    }

    /// <summary>
    /// Returns 1 when the total is zero or less, or when play time has run past it; otherwise the
    /// fraction, e.g. 0.3 of 1.2 seconds gives 0.25.
    /// </summary>
    public float PlayRate
    {
        get
        {
            if (m_TotalTime <= 0f || m_TotalTime < m_PlayTime)
            {
                return 1f;
            }

            return m_PlayTime / m_TotalTime;
        }
    }

    /// <summary>
    /// Starts at -1 and is read and written only through the IAppExecuteListNode accessors at the
    /// end of the class.
    /// </summary>
    int m_ListIndex = -1;

    /// <summary>
    /// Unregisters, then clears the handlers without raising OnStopEvent, unlike Stop.
    /// </summary>
    protected virtual void OnDestroy()
    {
        AnimationSetting.RemoveAnimation(this);

        CancelEvent();
    }

    public void SetPlaySpeed(float speed)
    {
        m_PlaySpeed = speed;
    }

    public void SetDelayTime(float delay)
    {
        m_DelayTime = delay;
    }

    /// <summary>
    /// Every call restarts from zero and clears pause. loopCount -1 repeats until stopped, 0
    /// finishes on the first Execute that gets past the delay, and n above 0 runs n loops.
    /// </summary>
    public virtual void Play(float totalTime, float playSpeed = 1f, int loopCount = -1, float delayTime = 0f)
    {
        m_PlayTime = 0f;
        m_PlaySpeed = playSpeed;
        m_DelayTime = delayTime;
        m_TotalTime = totalTime;
        m_LoopCount = loopCount;
        m_IsPlay = true;
        m_IsPause = false;

        AnimationSetting.AddAnimation(this);
    }

    /// <summary>
    /// Guarded by m_IsPlay, so a second call raises no second OnStopEvent. The event fires after
    /// unregistering, so a handler can call Play to restart and be added again.
    /// </summary>
    public virtual void Stop()
    {
        if (!m_IsPlay)
        {
            return;
        }

        m_IsPlay = false;
        
        AnimationSetting.RemoveAnimation(this);

        if (OnStopEvent != null)
        {
            OnStopEvent();
        }
    }

    /// <summary>
    /// Pausing keeps the animation registered; Execute just returns while m_IsPause is set, so
    /// neither delay nor play time passes.
    /// </summary>
    public virtual void Pause()
    {
        if(m_IsPause)
        {
            return;
        }

        m_IsPause = true;
        
        if (OnPauseEvent != null)
        {
            OnPauseEvent();
        }
    }

    /// <summary>
    /// Only acts when paused, so an unmatched Resume raises no OnResumeEvent.
    /// </summary>
    public virtual void Resume()
    {
        if (!m_IsPause)
        {
            return;
        }

        m_IsPause = false;
        
        if (OnResumeEvent != null)
        {
            OnResumeEvent();
        }
    }

    public virtual void Execute(float deltaTime)
    {
        if(m_IsPause)
        {
            return;
        }

        if (!m_IsPlay)
        {
            return;
        }

        // Speed scales both delay and play time: at speed 2, a 0.3 delta consumes 0.6.
        deltaTime *= m_PlaySpeed;

        if (m_DelayTime > 0f)
        {
            m_DelayTime -= deltaTime;
            if (m_DelayTime > 0f)
            {
                return;
            }
            // m_DelayTime is now zero or negative, so adding it keeps only the overshoot: delay
            // 0.5 with a scaled delta of 0.6 leaves 0.1 of play time this frame.
            deltaTime += m_DelayTime;
            m_DelayTime = 0f;
        }

        m_PlayTime += deltaTime;
        // A total of zero or less makes this true on every tick, firing OnFrameEndEvent and
        // counting a loop each time.
        if (m_PlayTime >= m_TotalTime)
        {
            if (OnFrameEndEvent != null)
            {
                OnFrameEndEvent();
            }
            if (m_LoopCount > 0)
            {
                m_LoopCount--;
            }
            // Keeps the remainder so a frame that crosses the end carries over: total 1 and play
            // time 1.25 become 0.25. Only one total is subtracted per tick.
            m_PlayTime -= m_TotalTime;
            if (m_PlayTime < 0f)
            {
                m_PlayTime = 0f;
            }
        }

        // The finishing tick passes a rate of exactly 1 so subclasses land on their end state
        // before OnFinish runs.
        if (m_LoopCount == 0)
        {
            UpdateAnimation(deltaTime, 1f);
            OnFinish();
            return;
        }

        // Rate stays 1 when the total is zero or less, so there is no division by zero.
        float rate = 1f;
        if (m_TotalTime > 0f)
        {
            rate = m_PlayTime / m_TotalTime;
        }
        UpdateAnimation(deltaTime, rate);
    }

    /// <summary>
    /// Sets play time to the total with one loop left, so Execute(0) fires OnFrameEndEvent, drops
    /// the count to zero and finishes. While paused, Execute returns early and nothing finishes
    /// even though the fields changed.
    /// </summary>
    public virtual void Skip()
    {
        if (!IsPlaying)
        {
            return;
        }

        m_DelayTime = 0;
        m_PlayTime = m_TotalTime;
        m_LoopCount = 1;
        Execute(0f);
    }

    /// <summary>
    /// Advances by time without applying m_PlaySpeed, using up any remaining delay first; a
    /// negative time jumps to the end of the current loop. Example: delay 0.3, total 0.5, two loops
    /// and time 1 leave 0.7, which wraps once to 0.2 with one loop left, and Execute(0) then gives
    /// rate 0.4.
    /// </summary>
    public virtual void SkipTime(float time)
    {
        if (!IsPlaying)
        {
            return;
        }

        if (time < 0)
        {
            m_DelayTime = 0;
            m_PlayTime = m_TotalTime;
            time = 0;
        }
        if (m_DelayTime > 0)
        {
            if (m_DelayTime >= time)
            {
                m_DelayTime -= time;
                time = 0;
            }
            else
            {
                time -= m_DelayTime;
                m_DelayTime = 0;
            }
        }
        m_PlayTime += time;
        if (m_DelayTime <= 0 && m_LoopCount > 0)
        {
            // Uses > so a play time exactly at the total is left for Execute(0) to wrap. Running
            // out of loops finishes through Skip; negative counts skip this block entirely.
            while (m_PlayTime > m_TotalTime)
            {
                m_PlayTime -= m_TotalTime;
                m_LoopCount--;
                if (m_LoopCount <= 0)
                {
                    Skip();
                    return;
                }
            }
        }
        // Refreshes the subclass with the new rate without adding time.
        Execute(0f);
    }

    /// <summary>
    /// Receives the scaled delta and the 0–1 rate, which is exactly 1 on the finishing tick.
    /// </summary>
    protected abstract void UpdateAnimation(float deltaTime, float playRate);

    /// <summary>
    /// An override that does not call base leaves the animation registered, and it reaches the
    /// finishing branch again on every tick.
    /// </summary>
    protected virtual void OnFinish()
    {
        Stop();
    }


    public virtual void CancelEvent()
    {
        OnStopEvent = null;
        OnFrameEndEvent = null;
        OnPauseEvent = null;
        OnResumeEvent = null;
    }

    public int GetListIndex()
    {
        return m_ListIndex;
    }

    public void SetListIndex(int index)
    {
        m_ListIndex = index;
    }
}

/// <summary>
/// Moves m_TargetTransform's local position from a start point to an end point over
/// m_AnimationTime, bending through a third point on the cross axis.
/// </summary>
public class CurveAnimation : AppAnimationBase
{
    [SerializeField]
    protected float m_AnimationTime = 1f;

    [SerializeField, Range(0f, 1f)]
    protected float m_CurvePointRate = 0.5f;

    [SerializeField]
    protected Transform m_TargetTransform;

    protected Vector3 m_StartPosition;
    protected Vector3 m_EndPosition;
    protected Vector3 m_CurvePosition;

    protected Vector3 m_MoveVector;

    /// <summary>
    /// Set once per Play to CurveX or CurveY.
    /// </summary>
    Action<float> CurveMethod;

    /// <summary>
    /// The duration always comes from the serialized m_AnimationTime, and loopCount defaults to 1
    /// rather than the base -1, so one pass finishes.
    /// </summary>
    public virtual void Play(Vector3 start, Vector3 end, Vector3 curve, float playSpeed = 1f, int loopCount = 1, float delayTime = 0f)
    {
        m_StartPosition = start;
        m_EndPosition = end;
        m_CurvePosition = curve;

        m_MoveVector = new Vector3(m_EndPosition.x - m_StartPosition.x, m_EndPosition.y - m_StartPosition.y, m_EndPosition.z - m_EndPosition.z);

        // When the x change is greater than the y change, x moves linearly and y arcs; otherwise
        // the roles swap. The values are compared with their signs, so a move of (-3, 1) picks
        // CurveY.
        if (m_MoveVector.x <= m_MoveVector.y)
        {
            CurveMethod = CurveY;
        }
        else
        {
            CurveMethod = CurveX;
        }

        // Snaps the target to the start at once, so it sits there through any delay.
        if (m_TargetTransform != null)
        {
            m_TargetTransform.localPosition = m_StartPosition;
        }

        base.Play(m_AnimationTime, playSpeed, loopCount, delayTime);
    }

    protected override void UpdateAnimation(float deltaTime, float playRate)
    {
        if (m_TargetTransform == null)
        {
            return;
        }

        if (CurveMethod == null)
        {
            return;
        }

        // Rates at or beyond either end snap to the exact start or end point, z included; between
        // them the curve method writes x and y over a copy of the start, so z stays at the start
        // z.
        if (playRate <= 0f)
        {
            m_TargetTransform.localPosition = m_StartPosition;
            return;
        }

        if (playRate >= 1f)
        {
            m_TargetTransform.localPosition = m_EndPosition;
            return;
        }

        CurveMethod(playRate);
    }

    /// <summary>
    /// Before m_CurvePointRate, y follows the first quarter of a sine from the start y up to the
    /// curve y; after it, the sine runs back from the curve y to the end y, so both halves meet at
    /// the curve y. With m_CurvePointRate 0.5 and rate 0.25 the phase is 0.25, sin(0.25π) ≈ 0.707,
    /// and y is 70.7% of the way from start to curve.
    /// </summary>
    private void CurveX(float playRate)
    {
        Vector3 pos = m_StartPosition;

        pos.x += m_MoveVector.x * playRate;

        float cosRate = 1f;

        if (playRate < m_CurvePointRate)
        {
            cosRate = playRate / m_CurvePointRate * 0.5f;
            pos.y += Mathf.Sin(cosRate * Mathf.PI) * (m_CurvePosition.y - m_StartPosition.y);
        }
        else
        {
            // Phase falls from 0.5 at the curve point to 0 at rate 1; UpdateAnimation has already
            // handled rate 1, so this division only runs with rates below 1.
            cosRate = 0.5f - (playRate - m_CurvePointRate) / (1f - m_CurvePointRate) * 0.5f;
            pos.y = m_EndPosition.y + Mathf.Sin(cosRate * Mathf.PI) * (m_CurvePosition.y - m_EndPosition.y);
        }

        m_TargetTransform.localPosition = pos;
    }   

    /// <summary>
    /// Same as CurveX with the axes swapped: y moves linearly and x takes the sine arc through the
    /// curve x.
    /// </summary>
    private void CurveY(float playRate)
    {
        Vector3 pos = m_StartPosition;

        pos.y += m_MoveVector.y * playRate;

        float cosRate = 1f;

        if (playRate < m_CurvePointRate)
        {
            cosRate = playRate / m_CurvePointRate * 0.5f;
            pos.x += Mathf.Sin(cosRate * Mathf.PI) * (m_CurvePosition.x - m_StartPosition.x);
        }
        else
        {
            cosRate = 0.5f - (playRate - m_CurvePointRate) / (1f - m_CurvePointRate) * 0.5f;
            pos.x = m_EndPosition.x + Mathf.Sin(cosRate * Mathf.PI) * (m_CurvePosition.x - m_EndPosition.x);
        }

        m_TargetTransform.localPosition = pos;
    }

    protected override void OnFinish()
    {
        base.OnFinish();
    }
}
