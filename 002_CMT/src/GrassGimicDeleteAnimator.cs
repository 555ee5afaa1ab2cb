/*
 * Grass break effect driven by a particle system, not an Animator. SetPlayInfo creates the prefab
 * chosen by life under this object and finds its ParticleSystem. The first UpdateAnimation fires
 * the gimmick-delete callback. The effect then ends on the first update where the particles are
 * not playing. OnFinish destroys the created object before the base returns this one to the cache.
 */
using System;
using UnityEngine;

/// <summary>
/// 草の衝突エフェクト
/// </summary>
public class GrassGimicDeleteAnimator : GimicDeleteAnimator
{
    // 草エフェクトオブジェクト
    private GameObject m_DeleteEffectObject = null;
    // パーティクル構造体
    private ParticleSystem m_PartycleSystem = null;
    
    /// <summary>
    /// Indexed by the clamped life value.
    /// </summary>
    [SerializeField]
    protected GameObject[] m_DeletePrefabs = new GameObject[2];// エフェクトオブジェクトのPrefab 通常と激しく壊れたとき

    /// <summary>
    /// 爆発削除エフェクトのセットアップ
    /// </summary>
    public override void SetPlayInfo(BaseGimic gimic, int life, Action m_cbForDelPiece)
    {
        base.SetPlayInfo(gimic, life, m_cbForDelPiece);
        // HP調整
        if (life < 0) { life = 0; }//0未満の時
        // Clamps life to a valid index. With two prefabs, life 5 becomes 1 and life -3 becomes 0.
        if (life >= m_DeletePrefabs.Length) { life = m_DeletePrefabs.Length - 1; }//Prefabの数以上の時

        // An empty slot leaves no effect object and no particles, so the first update ends the
        // effect at once.
        if (m_DeletePrefabs[life] != null)
        {
            // LIFEが0の時は一応エフェクト生成してパーティクルを取得するだけのだしておく
            m_DeleteEffectObject = Instantiate(m_DeletePrefabs[life], gameObject.transform);
            if (m_DeleteEffectObject != null)
            {
                // パーティクル取得
                m_PartycleSystem = m_DeleteEffectObject.GetComponent<ParticleSystem>();
                if (m_PartycleSystem == null)
                {
                    // アニメーションコールバックが付いている場合はその中に入っていることがある
                    m_PartycleSystem = m_DeleteEffectObject.GetComponentInChildren<ParticleSystem>();
                }
            }
        }
    }

    /// <summary>
    /// アニメーション制御
    /// </summary>
    protected override void UpdateAnimation(float deltaTime, float playRate)
    {
        // The gimmick is deleted as soon as the effect starts, not when the particles end.
        if (!m_IsPlaying)
        {
            // 削除イベントの制御
            OnCallbackGimicDelete();
            m_IsPlaying = true;
        }
        // Also false when no ParticleSystem was found, so the effect ends on its first frame.
        if (m_PartycleSystem != null && m_PartycleSystem.isPlaying)
        {
            // 再生中
            return;
        }
        // 再生終了したのにもかかわらず、まだ再生処理を行っていた場合
        OnFinish();
    }

    /// <summary>
    /// 終了
    /// </summary>
    protected override void OnFinish()
    {
        // 草エフェクトオブジェクトを破壊
        if (m_DeleteEffectObject != null)
        {
            Destroy(m_DeleteEffectObject);
        }
        m_DeleteEffectObject = null;
        // m_Animator is cleared too, so a later Stop does not touch an Animator from a destroyed
        // object.
        m_Animator = null;

        // 基底終了処理
        base.OnFinish();
    }
}
