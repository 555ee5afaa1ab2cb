/*
 * Plays the all-clear effect by damaging pieces in growing square rings around the starting piece,
 * not by per-frame animation. Play hands control to a coroutine. Every 0.1 seconds the coroutine
 * damages the border of the next larger square. It adds a bomb score for each piece the board
 * manager reports as hit. After nine rings it calls OnCallbackEnd to end the effect.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// 全消し発生
/// </summary>
public class AllDeleteAnimator : PieceDeleteAnimator
{
    // デフォルトのピース削除種別 (一応変更出来る手段用意したけど、基本これ)
    protected override PuzzleSetting.ObjectDeleteKind DefaultPieceDeleteKind
    {
        get
        {
            // Default delete kind. PieceDamagedByBomb passes PieceDeleteKind to the board manager.
            return PuzzleSetting.ObjectDeleteKind.AllBomb;
        }
    }

    /// <summary>
    /// 想定位置の特別設定
    /// </summary>
    public override void SetPlayInfo(BasePiece piece, BasePiece.PieceColor targetColor, int convergeTargetIndex, Action m_cbForDelPiece)
    {
        base.SetPlayInfo(piece, targetColor, convergeTargetIndex, m_cbForDelPiece);
    }

    /// <summary>
    /// 再生
    /// </summary>
    public override void Play(float totalTime, float playSpeed = 1.0f, int loopCount = -1, float delayTime = 0f)
    {
        // Whatever loop count the caller gives is dropped, and -1 goes to the base instead.
        loopCount = -1;
        base.Play(totalTime, playSpeed, loopCount, delayTime);

        // UpdateAnimation is empty, so all visible work happens in this coroutine while the base
        // playback runs.
        StartCoroutine(OnAllDelete());
    }

    /// <summary>
    /// アニメーション制御
    /// </summary>
    protected override void UpdateAnimation(float deltaTime, float playRate)
    {
    }

    /// <summary>
    /// 全消しエフェクトコールバック
    /// IEnumerator型は継承もオーバーライドもException出すので、特殊化
    /// </summary>
    private IEnumerator OnAllDelete()
    {
        // Turns m_PieceIndex into grid coordinates so each ring can be built from x/y offsets.
        int x = PuzzlePointData.GetLineX(m_PieceIndex);
        int y = PuzzlePointData.GetLineY(m_PieceIndex);

        WaitForSeconds wait = new WaitForSeconds(0.1f);
        // Ring i is the border of the square from (x-i, y-i) to (x+i, y+i), with i from 0 to 8.
        // The last ring is the edge of a 17x17 square. At i = 0 both loops only hit (x, y).
        for (int i = 0; i < (3 * 3); i++)               // 3個1セットで9回
        {
            // Top and bottom rows. For example, x=3, y=3, i=1 visits (2..4, 2) and (2..4, 4).
            for (int l = x - i, R = x + i; l <= R; ++l) // 左右
            {
                PieceDamagedByBomb(PuzzlePointData.GetBoardIndexByPoint(l, y - i));
                PieceDamagedByBomb(PuzzlePointData.GetBoardIndexByPoint(l, y + i));
            }
            // Left and right columns. The corners were already hit by the row loop, so each corner
            // gets two calls per ring.
            for (int u = y - i, d = y + i; u <= d; ++u) // 上下
            {
                PieceDamagedByBomb(PuzzlePointData.GetBoardIndexByPoint(x - i, u));
                PieceDamagedByBomb(PuzzlePointData.GetBoardIndexByPoint(x + i, u));
            }
            yield return wait; // 0.1秒位間を開ける
        }

        // Runs only after all nine rings are done.
        OnCallbackEnd();
    }

    /// <summary>
    /// ピースを爆破した時
    /// </summary>
    /// <param name="index">対象爆弾ピースのボード上の位置</param>
    private void PieceDamagedByBomb(int index)
    {
        // The BOMB score of 1 is added only when the board manager returns true for this index.
        if(m_boardManager.PieceDamagedByBomb(ExecId, index, -1, PieceDeleteKind))
        {
            // スコア加算
            m_boardManager.AddScore(index, ScoreUtils.ScorePointKind.BOMB, 1);
        }
    }
}
