/*
 * Animator state behaviour for a score gauge effect. Once layer 0 reaches the end of its first
 * pass, it tells the ScoreView gauge to show the target image for the animator's "star_num" value.
 * It then destroys the effect's parent, or the effect itself when there is no parent, after
 * m_DestroyDelayTime seconds.
 */
using UnityEngine;

public class ScoreGaugeFxAutoDestroy : StateMachineBehaviour {

    /// <summary>
    /// Latches after the first trigger, so the gauge call and Destroy happen only once.
    /// </summary>
    private bool m_IsDestroyOn = false;

    [SerializeField]
    private float m_DestroyDelayTime = 0.5f;

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        base.OnStateUpdate(animator, stateInfo, layerIndex);

        if (m_IsDestroyOn == true) {
            return;
        }

        // Reads layer 0 whatever layerIndex this callback was given; below a normalized time of 1
        // it waits.
        if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1) {
            return;
        }
        m_IsDestroyOn = true;

        if (SingletonMonoBehaviour<ScoreView>.IsExist == true && SingletonMonoBehaviour<ScoreView>.GetInstance().GetGauge != null) {
            SingletonMonoBehaviour<ScoreView>.GetInstance().GetGauge.OnTargetImageView(animator.GetInteger("star_num"));
        }
        // Destroying the parent removes the whole effect hierarchy rather than just the animated
        // child.
        Transform rebeseTaretTransform = animator.gameObject.transform.parent;

        if (rebeseTaretTransform != null) {
            Destroy(rebeseTaretTransform.gameObject, m_DestroyDelayTime);
        }
        else {
            Destroy(animator.gameObject, m_DestroyDelayTime);
        }
    }
}
