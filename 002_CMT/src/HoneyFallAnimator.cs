/*
 * Plays the comb's honey-fall animation and spawns one HoneyBall per pending fall, replaying while
 * falls remain. With no Animator it spawns every ball at once.
 */
using UnityEngine;

public class HoneyFallAnimator : MecanimAnimation
{
    private int m_CombIndex = 0;
    private int m_FallCount = 0;

    public void Play(int combIndex, int fallCount)
    {
        if (IsPlaying)
        {
            // A request made during playback only adds to the count; for example, 1 pending plus
            // Play(i, 1) leaves 2, and Stop replays for them.
            m_FallCount += fallCount;
            return;
        }

        m_CombIndex = combIndex;
        m_FallCount = fallCount;

        // アニメ
        Play(0, -1.0f, -1, 0.0f, 0.0f);
        // アニメーターがないんだったら終わったことに
        if (m_Animator == null)
        {
            OnFallBall();
        }
    }

    public override void Stop()
    {
        m_Animator.SetBool("isEnd", false);
        base.Stop();
        if (m_FallCount > 0)
        {
            Play(0, -1.0f, -1, 0.0f, 0.0f);
        }
    }

    public void OnFallBall()
    {
        --m_FallCount;

        Vector3 pos = gameObject.transform.position;
        HoneyBall.FallHoneyBall(m_CombIndex, pos);

        if (m_Animator != null)
        {
            if(m_FallCount <= 0)
            {
                m_Animator.SetBool("isEnd", true);
            }
        }
        else
        {
            if (m_FallCount <= 0)
            {
                OnFallEnd();
            }
            else
            {
                // Without an animator, the remaining balls are dropped one per call by recursion
                // until the count reaches zero.
                OnFallBall();
            }
        }
    }

    public void OnFallEnd()
    {
        OnFinish();
    }
}
