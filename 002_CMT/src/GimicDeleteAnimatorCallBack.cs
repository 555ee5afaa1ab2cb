/*
 * Relays animation events from an effect prefab to the GimicDeleteAnimator in TargetAnimator. The
 * gimmick animators set that field when they create the prefab. Each relay does nothing while the
 * field is null.
 */
using UnityEngine;

/// <summary>
/// アニメーションイベントからの削除通知用
/// </summary>
public class GimicDeleteAnimatorCallBack : MonoBehaviour
{
    // データを渡してくる相手
    public GimicDeleteAnimator TargetAnimator;

    /// <summary>
    /// ちょうど削除したい瞬間にイベントを呼び出して、削除要求を上げる
    /// </summary>
    public virtual void OnCallbackPieceDelete()
    {
		if(TargetAnimator == null)
		{
			return;
		}
        // Virtual, so a subclass can change how piece deletion is relayed.
        TargetAnimator.OnCallbackPieceDelete();
    }
    /// <summary>
    /// ちょうど削除したい瞬間にイベントを呼び出して、削除要求を上げる
    /// </summary>
    public void OnCallbackGimicDelete()
    {
        if (TargetAnimator == null)
        {
            return;
        }
        TargetAnimator.OnCallbackGimicDelete();
    }

    /// <summary>
    /// 終了
    /// </summary>
    public void OnCallbackEnd()
    {
		if(TargetAnimator == null)
		{
			return;
		}
        TargetAnimator.OnCallbackEnd();
    }
}
