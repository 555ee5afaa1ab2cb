/*
 * Turns the Animator off whenever the requested speed is zero or negative and back on otherwise,
 * then passes the speed to the base class.
 */
using UnityEngine;

public class BonusEventAnimation : MecanimAnimation
{
    protected override void SetAnimatorSpeed(float speed)
    {
        if (m_Animator != null)
        {
            m_Animator.enabled = speed > 0.0f;
        }
        base.SetAnimatorSpeed(speed);
    }
}
