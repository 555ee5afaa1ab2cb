/*
 * Shakes a renderer around its rest position for a set time, along a fixed axis or a random
 * direction scaled by the force. Play records the current local position as rest and hands time
 * and loop count to the base animation. The base animation then calls UpdateAnimation with a 0–1
 * play rate, and Stop puts the renderer back at rest.
 */
using System;
using UnityEngine;

public class AdvQuakeAnimation : AppAnimationBase
{
    public enum QuakeType : byte
    {
        Horizontal = 0,
        Vertical,
        Random
    }

    [SerializeField]
    private AppRenderer m_TargetRenderer = null;

    private QuakeType m_QuakeType;
    private float m_QuakeForce;

    private Vector3 m_DefaultPosition;

    private Vector2 m_QuakeVector = Vector2.zero;

    private void Awake()
    {
        if (m_TargetRenderer == null)
        {
            m_TargetRenderer = gameObject.GetComponent<AppRenderer>();
        }
    }

    public void Play(QuakeType quakeType, float quakeForce, float totalTime, int loopCount = -1)
    {
        m_QuakeType = quakeType;
        m_QuakeForce = quakeForce;
        switch (m_QuakeType)
        {
            case QuakeType.Horizontal:
                m_QuakeVector = new Vector2(m_QuakeForce, 0.0f);
                break;
            case QuakeType.Vertical:
                m_QuakeVector = new Vector2(0.0f, m_QuakeForce);
                break;
            case QuakeType.Random:
                m_QuakeVector.x = AppUtils.GetRandom(-1, 1) * m_QuakeForce;
                m_QuakeVector.y = AppUtils.GetRandom(-1, 1) * m_QuakeForce;
                // If both random components come out zero, the force is used on both axes so the
                // shake still moves.
                if(m_QuakeVector.x == 0.0f && m_QuakeVector.y == 0.0f)
                {
                    m_QuakeVector = new Vector2(m_QuakeForce, m_QuakeForce);
                }
                break;
            default:
                break;
        }
        m_DefaultPosition = m_TargetRenderer.GetLocalPosition();
        var playTime = totalTime;
        var loop = loopCount;
        base.Play(playTime, 1.0f, loop, 0.0f);   
    }

    protected override void UpdateAnimation(float deltaTime, float playRate)
    {
        // At or beyond either end of the play rate, the renderer sits exactly at rest.
        if(playRate <= 0.0f || playRate >= 1.0f)
        {
            m_TargetRenderer.SetLocalPosition(m_DefaultPosition);
            return;
        }

        // The sine completes a cycle every 1/180 of play rate, 180 swings in all; for example,
        // playRate 1/720 gives sin(π/2) = 1, the full force offset.
        var offset = Mathf.Sin(playRate * 360.0f * Mathf.PI);
        var posX = m_DefaultPosition.x + (offset * m_QuakeVector.x);
        var posY = m_DefaultPosition.y + (offset * m_QuakeVector.y);
        m_TargetRenderer.SetLocalPosition(posX, posY, m_DefaultPosition.z);
    }

    public override void Stop()
    {
        // Restoring only while playing keeps a stale rest position from being applied when no
        // shake ran.
        if (m_IsPlay && m_TargetRenderer != null)
        {
            m_TargetRenderer.SetLocalPosition(m_DefaultPosition);
        }
        base.Stop();
    }
}
