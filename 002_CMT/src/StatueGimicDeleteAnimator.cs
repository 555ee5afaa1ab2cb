/*
 * Statue break effect. SetPlayInfo moves this object to the statue's own local position, replacing
 * the base's scaled render position. It also copies the statue pivot's rotation onto the effect
 * pivot. The first UpdateAnimation starts the serialized Animator at play speed.
 */
using System;
using UnityEngine;

/// <summary>
/// 像破壊エフェクト
/// </summary>
public class StatueGimicDeleteAnimator : GimicDeleteAnimator
{
    [SerializeField]
    private Transform m_StatueTransform = null; // 像本体のtransform
    [SerializeField]
    private Transform m_PivotTransform = null;  // 像ピボットのtransform

    /// <summary>
    /// 爆発削除エフェクトのセットアップ
    /// </summary>
    public override void SetPlayInfo(BaseGimic gimic, int life, Action m_cbForDelPiece)
    {
        base.SetPlayInfo(gimic, life, m_cbForDelPiece);

        if (gimic == null)
        {
            return;
        }

        // 像本体の座標ではなく自身の座標を上書き
        StatueGimic statueGimic = (StatueGimic)gimic;
        // Unscaled, unlike the base's render position times 0.01.
        gameObject.transform.localPosition = statueGimic.transform.localPosition;

        // The rotation is copied only when both pivots exist; otherwise the effect pivot keeps its
        // own.
        if (m_PivotTransform != null && statueGimic.StatuePivot != null)
        {
            // 像ピボットの回転とはアニメーションと反映させる
            m_PivotTransform.localEulerAngles = statueGimic.StatuePivot.localEulerAngles;
        }
    }

    /// <summary>
    /// アニメーション制御
    /// </summary>
    protected override void UpdateAnimation(float deltaTime, float playRate)
    {
        if (!m_IsPlaying)
        {
            // アニメーション再生開始
            if (m_Animator != null)
            {
                // If there is no Animator, the effect is only marked as playing and nothing moves.
                m_Animator.speed = m_PlaySpeed;
            }

            m_IsPlaying = true;
        }
    }


    /// <summary>
    /// 終了
    /// </summary>
    protected override void OnFinish()
    {
        // 基底終了処理
        base.OnFinish();
    }
}
