/*
 * Pot break effect. SetPlayInfo creates one prefab, offset by m_ViewOffset. It links the prefab's
 * GimicDeleteAnimatorCallBack to this animator and takes the Animator next to that component,
 * frozen at speed 0. The first UpdateAnimation starts that Animator at play speed, or ends at once
 * if there is none. Piece damage comes from OnCallbackPieceDelete, raised by an animation event or
 * by Stop. A flag lets it run only once per setup. It damages the twelve cells around a 2x2 block
 * at the pot's board index.
 */
using System;
using UnityEngine;

/// <summary>
/// 壺衝突エフェクト
/// </summary>
public class PotGimicDeleteAnimator : GimicDeleteAnimator
{
    // エフェクトオブジェクトのPrefab
    [SerializeField]
    protected GameObject m_DeletePrefabs = null;
    // エフェクトオブジェクト
    private GameObject m_DeleteEffectObject = null;

    //爆発フラグ
    private bool m_PieceDeleteFlag = false;

    //アニメーションのオフセット
    [SerializeField]
    protected Vector2 m_ViewOffset = new Vector2(40,40);

    /// <summary>
    /// 爆発削除エフェクトのセットアップ
    /// </summary>
    public override void SetPlayInfo(BaseGimic gimic, int life, Action m_cbForDelPiece)
    {
        // Base setup first, which supplies m_boardManager and m_BoardIndex for the later damage.
        base.SetPlayInfo(gimic, life, m_cbForDelPiece);

        // エフェクトオブジェクト生成
        if (m_DeletePrefabs != null)
        {
            m_DeleteEffectObject = Instantiate(m_DeletePrefabs, gameObject.transform);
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
                    // Lets the prefab's animation events reach this animator.
                    callback.TargetAnimator = this;
                }

                // Scaled by 0.01 like the base position. The default (40, 40) becomes (0.4, 0.4,
                // 0).
                m_DeleteEffectObject.transform.localPosition = m_ViewOffset * 0.01f;
                m_DeleteEffectObject.transform.localScale = Vector3.one;
                m_DeleteEffectObject.transform.localRotation = Quaternion.identity;

                if (callback != null)
                {
                    // 取得した対象のPrefabにつけているアニメーションを上書きで取得
                    m_Animator = callback.gameObject.GetComponent<Animator>();
                    if (m_Animator != null)
                    {
                        // 再生開始までアニメーションを止めておく
                        m_Animator.speed = 0f;
                    }
                }
            }
        }

        // Reset so this setup can deal its damage once.
        m_PieceDeleteFlag = false;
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
                // Starts the frozen Animator at the current play speed.
                m_Animator.speed = m_PlaySpeed;
            }
            else
            {
                // Without an Animator there are no animation events to drive the effect, so it
                // ends now.
                OnFinish();
            }
            m_IsPlaying = true;
        }
    }

    /// <summary>
    /// 中断
    /// </summary>
    public override void Stop()
    {
        // Damage comes first, while ExecId still holds this play's id, because base.Stop resets it
        // to -1. base.Stop then fires the gimmick-delete callback.
        OnCallbackPieceDelete();
        base.Stop();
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
        m_DeleteEffectObject = null;
        m_Animator = null;

        // 基底終了処理
        base.OnFinish();
    }

    /// <summary>
    /// ボムを食らわせると言われた時
    /// </summary>
    public override void OnCallbackPieceDelete()
    {
        // Without SetPlayInfo there is no board manager, so nothing is damaged.
        if (m_boardManager == null) { return; }

        // Both an animation event and Stop can get here; only the first one deals damage.
        if (m_PieceDeleteFlag) { return; }
        m_PieceDeleteFlag = true;

        // The offsets cover every pair from -1 to 2 except the four with both values 0 or 1. That
        // is the border of a 4x4 square around a 2x2 block whose corner is the pot's index.
        PuzzlePointData index = new PuzzlePointData(m_BoardIndex);

        // Unlike the all-clear, no delete kind argument is passed here.
        m_boardManager.PieceDamagedByBomb(ExecId, index.ShiftBoardIndex(-1, -1), -1);
        m_boardManager.PieceDamagedByBomb(ExecId, index.ShiftBoardIndex(-1, 0), -1);
        m_boardManager.PieceDamagedByBomb(ExecId, index.ShiftBoardIndex(-1, 1), -1);
        m_boardManager.PieceDamagedByBomb(ExecId, index.ShiftBoardIndex(-1, 2), -1);
        m_boardManager.PieceDamagedByBomb(ExecId, index.ShiftBoardIndex(0, -1), -1);
        m_boardManager.PieceDamagedByBomb(ExecId, index.ShiftBoardIndex(0, 2), -1);
        m_boardManager.PieceDamagedByBomb(ExecId, index.ShiftBoardIndex(1, -1), -1);
        m_boardManager.PieceDamagedByBomb(ExecId, index.ShiftBoardIndex(1, 2), -1);
        m_boardManager.PieceDamagedByBomb(ExecId, index.ShiftBoardIndex(2, -1), -1);
        m_boardManager.PieceDamagedByBomb(ExecId, index.ShiftBoardIndex(2, 0), -1);
        m_boardManager.PieceDamagedByBomb(ExecId, index.ShiftBoardIndex(2, 1), -1);
        m_boardManager.PieceDamagedByBomb(ExecId, index.ShiftBoardIndex(2, 2), -1);
    }
}
