/*
 * Turns the Animator off at zero or negative speed, and overrides UpdateAnimation with an empty
 * body so the base class's version never runs.
 */
using UnityEngine;

public class GameOverEventAnimation : MecanimAnimation
{
    protected override void SetAnimatorSpeed(float speed)
    {
        if (m_Animator != null)
        {
            m_Animator.enabled = speed > 0.0f;
        }
        base.SetAnimatorSpeed(speed);
    }

    protected override void UpdateAnimation(float deltaTime, float playRate)
    {
    }
}
