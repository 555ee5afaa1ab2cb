/*
 * Stone-plate break effect, built the same way as the stone one. SetPlayInfo creates the prefab
 * for the clamped life under this object and links its callback component to this animator. It
 * also takes the root's Animator, frozen at speed 0. The first UpdateAnimation starts it at play
 * speed, and animation events then deliver the delete and end calls. OnFinish destroys the created
 * object before the base caches this one.
 */
using System;
using UnityEngine;

/// <summary>
/// 石プレート衝突エフェクトの纏め
/// </summary>
public class StonePlateGimicDeleteAnimator : GimicDeleteAnimator
{
    // エフェクトオブジェクト
    private GameObject m_DeleteEffectObject = null;
    // エフェクトオブジェクトのPrefab 通常と激しく壊れたとき
    [SerializeField]
    protected GameObject[] m_DeletePrefabs = new GameObject[2];

    /// <summary>
    /// 爆発削除エフェクトのセットアップ
    /// </summary>
    public override void SetPlayInfo(BaseGimic gimic, int life, Action m_cbForDelPiece)
    {
        base.SetPlayInfo(gimic, life, m_cbForDelPiece);

        // HP調整
        if (life < 0) { life = 0; }//0未満の時
        // Keeps life inside the array. With two slots, life 4 uses slot 1 and life -2 uses slot 0.
        if (life >= m_DeletePrefabs.Length) { life = m_DeletePrefabs.Length - 1; }//Prefabの数以上の時

        // エフェクトオブジェクト生成
        if (m_DeletePrefabs[life] != null)
        {
            // An empty slot leaves no effect object and no Animator.
            m_DeleteEffectObject = Instantiate(m_DeletePrefabs[life], gameObject.transform);
            if (m_DeleteEffectObject != null)
            {
                // コールバックを付けているはずなので取得する
                GimicDeleteAnimatorCallBack callback = m_DeleteEffectObject.GetComponent<GimicDeleteAnimatorCallBack>();
                if (callback == null)
                {
                    // 見つからない場合はコールバック付けている場所は少し下にある
                    callback = m_DeleteEffectObject.GetComponentInChildren<GimicDeleteAnimatorCallBack>();
                }

                if (callback != null)
                {
                    // Without this link the prefab's animation events would do nothing.
                    callback.TargetAnimator = this;
                }

                // Identity transform relative to this object, which sits at the gimmick's
                // position.
                m_DeleteEffectObject.transform.localPosition = Vector3.zero;
                m_DeleteEffectObject.transform.localScale = Vector3.one;
                m_DeleteEffectObject.transform.localRotation = Quaternion.identity;

                // Animatorを取ってくるのはPrefab本体
                m_Animator = m_DeleteEffectObject.GetComponent<Animator>();
                // Only the prefab root is searched. If it has none, m_Animator is null and nothing
                // plays.
                if (m_Animator != null)
                {
                    // Held still until playback starts.
                    m_Animator.speed = 0f;
                }
            }
        }
    }

    /// <summary>
    /// アニメーション制御
    /// </summary>
    protected override void UpdateAnimation(float deltaTime, float playRate)
    {
        if (!m_IsPlaying)
        {
            if (m_Animator != null)
            {
                // Runs once; later updates do nothing.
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
        // エフェクトオブジェクトを破壊
        if (m_DeleteEffectObject != null)
        {
            Destroy(m_DeleteEffectObject);
        }

        // 新しくキャッシュされるので、コールバックの空っぽ参照を取ることはないはず
        m_DeleteEffectObject = null;
        // Cleared with the destroyed object so Stop cannot touch a stale Animator.
        m_Animator = null;

        // 基底終了処理
        base.OnFinish();
    }
}
