/*
 * Relays Animator events raised on this object to TargetAnimator, so clips on a child object can
 * drive the delete animator. Each handler does nothing while TargetAnimator is unset, which makes
 * an unassigned relay harmless during playback.
 */
using UnityEngine;

public class PieceDeleteAnimatorCallBack : MonoBehaviour
{
    public PieceDeleteAnimator TargetAnimator = null;

    /// <summary>Animatorの削除コールバック用</summary>
    public void OnCallbackPieceDelete()
    {
        if(TargetAnimator == null)
        {
            return;
        }
        TargetAnimator.OnCallbackPieceDelete();
    }

    /// <summary>Animatorの削除コールバック用</summary>
    public void OnCallbackEnd()
    {
        if (TargetAnimator == null)
        {
            return;
        }
        TargetAnimator.OnCallbackEnd();
    }

    /// <summary>隙間演出待ちのための表示ズレ</summary>
    public void OnRandomChangePosition()
    {
        if (TargetAnimator == null)
        {
            return;
        }
        TargetAnimator.OnRandomChangePosition();

    }
}
