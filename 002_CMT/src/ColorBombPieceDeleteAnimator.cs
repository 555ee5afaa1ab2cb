/*
 * Plays the color bomb delete: an optional NormalDelete effect, then one line to each board piece
 * of the bomb's color. UpdateAnimation does nothing; the work starts when OnDeletePieceByColor is
 * called. When the bomb's own effect ends, OnSelfDeleteEnd collects the matching pieces, reserves
 * them and launches a ColorBombLineAnimator to each one. Each arrival blinks its target, and the
 * end of the blink damages and scores it. m_DeletePieceCount counts the targets down, and
 * OnCallbackEnd runs when it reaches zero or when there are no targets.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// RAINBOWおじの削除演出.
/// </summary>
public class ColorBombPieceDeleteAnimator : PieceDeleteAnimator
{
    // 色ボム爆破時のエフェクトID
    protected override PuzzleSetting.ObjectDeleteKind DefaultPieceDeleteKind { get { return PuzzleSetting.ObjectDeleteKind.ColorBomb; } }

    private PieceDeleteAnimator m_SelfDeleteAnimator = null;

    private List<int> m_DeletePieceIndexes = null;

    private int m_DeletePieceCount = 0;

    /// <summary>
    /// 演出に必要な情報を登録.
    /// </summary>
    /// <param name="piece">演出元のピースオブジェクト.</param>
    /// <param name="targetColor">色.</param>
    /// <param name="convergeTargetIndex">収束ターゲット.</param>
    /// <param name="m_cbForDelPiece">演出終了時に呼ばれるコールバック.</param>
    public override void SetPlayInfo(BasePiece piece, BasePiece.PieceColor targetColor, int convergeTargetIndex, Action m_cbForDelPiece)
    {
        base.SetPlayInfo(piece, targetColor, convergeTargetIndex, m_cbForDelPiece);

        // The effect is created only for a piece of the ColorBomb kind, and only if none is held
        // yet. An effect already held is registered again below with the new piece.
        if (m_SelfDeleteAnimator == null && piece != null && piece.IsSameKind(PuzzleSetting.BoardBitType.ColorBomb))
        {
            // 個別演出用のピースオブジェクトを生成.
            GameObject prefab = SingletonMonoBehaviour<PuzzleAnimeDataList>.GetInstance().EffectList.CreateObject(PieceEffectPrefabList.Ids.NormalDelete);
            if (prefab != null)
            {
                // アニメーション再生クラスを受け取る
                m_SelfDeleteAnimator = prefab.GetComponent<PieceDeleteAnimator>();
                if (m_SelfDeleteAnimator == null)
                {
                    GameObject.Destroy(prefab);
                }
                else
                {
                    Transform transform = prefab.transform;
                    CanvasOrderList.SetObjectParent(CanvasOrderList.CanvasKind.EffectFrontArea, transform, false);
                }
            }
        }

        // 個別演出用ピースの情報を登録.
        if (m_SelfDeleteAnimator != null)
        {
            // Its end callback is OnSelfDeleteEnd, so the lines start only after the bomb's own
            // effect ends.
            m_SelfDeleteAnimator.SetPlayInfo(piece, targetColor, -1, OnSelfDeleteEnd);
        }
    }

    /// <summary>
    /// 演出を再生.
    /// </summary>
    /// <param name="totalTime">総再生時間.</param>
    /// <param name="playSpeed">再生スピード比率.</param>
    /// <param name="loopCount">ループ回数. -1=永久ループ.</param>
    /// <param name="delayTime">再生までの待ち時間.</param>
    public override void Play(float totalTime, float playSpeed = 1.0f, int loopCount = -1, float delayTime = 0.0f)
    {
        // Cleared so that OnLineReached ignores arrivals until OnSelfDeleteEnd builds a new list.
        m_DeletePieceIndexes = null;
        m_DeletePieceCount = 0;

        // ループ値を固定
        loopCount = -1;

        // ベースクラス処理.
        base.Play(totalTime, playSpeed, loopCount, delayTime);
    }

    protected override void UpdateAnimation(float deltaTime, float playRate)
    {
    }

    /// <summary>
    /// 色一致ピースを削除.
    /// </summary>
    public void OnDeletePieceByColor()
    {
        // 個別演出用のピースをアニメーション再生.
        if (m_SelfDeleteAnimator != null)
        {
            m_SelfDeleteAnimator.Play(1.0f, 2.0f, -1, 0.0f);
        }
        else
        {
            // 無い時は直接処理.
            OnSelfDeleteEnd();
        }
    }

    /// <summary>
    /// ボムが終了.
    /// </summary>
    private void OnSelfDeleteEnd()
    {
        // Cleared first, so a later OnDeletePieceByColor call goes straight to this method.
        m_SelfDeleteAnimator = null;

        // 色一致ピースを取得.
        m_DeletePieceIndexes = m_boardManager.GetPieceIndexsDamagedByColorBomb(m_PieceColor);

        m_DeletePieceCount = 0;
        if (m_DeletePieceIndexes != null)
        {
            m_DeletePieceCount = m_DeletePieceIndexes.Count;
        }

        // 自分のビジュアルを消す.
        BasePiece selfPiece = m_boardManager.GetPieceByIndex(this.m_PieceIndex);
        if (selfPiece != null)
        {
            // Hidden only when the board already marks the piece as deleted and it is still the
            // color bomb.
            if (selfPiece.IsDeleted && selfPiece.IsColorBomb)
            {
                selfPiece.DrawState(false);
            }
        }
        
        if (m_DeletePieceCount <= 0)
        {
            // ターゲットが無い時.
            this.OnCallbackEnd();
            return;
        }

        // ライン指示.
        for (int i = 0; i < m_DeletePieceCount; i++)
        {
            BasePiece basePiece = m_boardManager.GetPieceByIndex(m_DeletePieceIndexes[i]);
            // 削除予定フラグを立てる
            if (basePiece != null)
            {
                basePiece.ReserveDeletePiece();
            }

            // The loop index is the line index, so OnLineReached finds its target at the same
            // position in m_DeletePieceIndexes.
            ColorBombLineAnimator.CreateAndPlay(i, m_ViewPosition, PuzzlePointData.GetBoardPosition(m_DeletePieceIndexes[i]), this.OnLineReached);
        }
    }

    /// <summary>
    /// ラインが到達.
    /// </summary>
    /// <param name="lineIndex">到達したラインのインデックス.</param>
    private void OnLineReached(int lineIndex)
    {
        if (m_DeletePieceIndexes == null)
        {
            return;
        }

        // データ生成で２度飛んでこないようにしているが保険で.
        if (m_DeletePieceIndexes[lineIndex] < 0)
        {
            return;
        }

        BasePiece targetPiece = m_boardManager.GetPieceByIndex(m_DeletePieceIndexes[lineIndex]);
        // A vanished or recolored target counts as done without damage or score (a recolored one's reservation ends).
        if (targetPiece == null)
        {
            this.CountDownTargetPiece();
            return;
        }
        else if (targetPiece.IsSameColor(m_PieceColor) == false)
        {
            targetPiece.EndReserveDelete();
            this.CountDownTargetPiece();
            return;
        }

        // 点滅演出を再生.
        targetPiece.BlinkOn(0.0f, 0.0f, 0.5f, OnDamagedBomb, 128.0f, 200.0f);
        // Marking the slot -1 makes any second arrival for this line return at the negative-index
        // check.
        m_DeletePieceIndexes[lineIndex] = -1;
    }
    /// <summary>
    /// 点滅演出が終了.
    /// </summary>
    /// <param name="targetPiece">点滅演出対象のピースオブジェクト.</param>
    private void OnDamagedBomb(BasePiece targetPiece)
    {
        if (targetPiece == null)
        {
            return;
        }
        // The reservation ends before damage is applied, and each piece adds 1 point under
        // ScorePointKind.ColorBomb.
        targetPiece.EndReserveDelete();

        // 爆破ダメージ処理.
        this.m_boardManager.PieceDamagedByBomb(ExecId, targetPiece.GetIndex, -1, this.PieceDeleteKind);
        m_boardManager.AddScore(targetPiece.GetIndex, ScoreUtils.ScorePointKind.ColorBomb, 1);

        this.CountDownTargetPiece();
    }
    /// <summary>
    /// カウンタ減算.
    /// </summary>
    private void CountDownTargetPiece()
    {
        m_DeletePieceCount--;
        // Example: 3 targets give a count of 3, and OnCallbackEnd runs when the third target is
        // damaged, found gone or found recolored.
        if (m_DeletePieceCount <= 0)
        {
            this.OnCallbackEnd();
        }
    }
}
