/*
 * Plays a one-shot drop appearance animation on the result screen and relays that animation's
 * events. Play stores a callback and restarts the animator's object. CallEvent fires the stored
 * callback, the On…Icon methods play the appear, fly and reach sound effects, and IsPlayingAnim
 * reports progress on layer 0.
 */
using System;
using UnityEngine;

public class ClearDropAnimation : MonoBehaviour 
{
    [SerializeField]
    Animator m_Animator;

    Action m_Callback;

    /// <summary>
    /// True only while layer 0's normalized time is strictly between 0 and 1. Exactly 0 (not
    /// started) reads false, and so does 1 or more (finished, or past the first loop).
    /// </summary>
    public bool IsPlayingAnim {
        get {
            bool result = false;
            if (m_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1)
            {
                if(m_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime != 0) {
                    result = true;
                }
            }

            return result;
        }
    }

    /// <summary>
    /// トロフィー出現アニメーション
    /// 途中でアニメーション完了のコールバックが入っています
    /// </summary>
    public void Play( Action callback) {

        if (m_Animator == null) { return; }
        
        // The callback is kept until the next Play, so CallEvent fires it each time it is invoked.
        m_Callback = callback;
        // Deactivating a still-active object before activating it again makes a repeated Play
        // restart the animation instead of leaving it where it was.
        if (m_Animator.gameObject.activeSelf) {
            m_Animator.gameObject.SetActive(false);
        }
        m_Animator.gameObject.SetActive(true); 

        m_Animator.Play(0);
    }

    public void CallEvent() {
        if (m_Callback != null) {
            m_Callback();
        }
    }

    /// <summary>出現サウンド</summary>
    public void OnAppearIcon() {
        SingletonMonoBehaviour<SoundManager>.GetInstance().PlaySE(SoundFileSettingMasterData.SoundFileIds.SE_ResultAppearDrop);
    }
    /// <summary>移動サウンド</summary>
    public void OnFlyIcon() {
        SingletonMonoBehaviour<SoundManager>.GetInstance().PlaySE(SoundFileSettingMasterData.SoundFileIds.SE_ResultFlyDrop);
    }
    /// <summary>到着サウンド</summary>
    public void OnReachedIcon() {
        SingletonMonoBehaviour<SoundManager>.GetInstance().PlaySE(SoundFileSettingMasterData.SoundFileIds.SE_ResultReachedDrop);
    }
}
