/*
 * Runs the wrapping-bomb delete effect for one piece. SetPlayInfo records the delete kind and
 * prepares a separate NormalDelete effect object. Play starts a wave effect and fetches the
 * affected board indexes, and UpdateAnimation carries out the blast once. Every entry of the
 * fetched index list except the last two gets staggered BombDelayTimer instances, whose
 * OnDelayBomb callbacks damage pieces and count m_DelayBombCounter down; the last two entries are
 * only shaken. OnFinish waits until the blast has run, the wave object is gone, every timed piece
 * is damaged and at least two seconds have passed.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// エリアラッピングボムの砲弾処理.
/// </summary>
public class AreaPieceDeleteAnimator : PieceDeleteAnimator
{
    /// <summary>遅延爆破のインデックス順番毎の遅延時間数.</summary>
    private const float DELAY_TIME = 0.03f;
    /// <summary>崩壊エフェクトインデックス順番毎の遅延時間数.</summary>
    private const float QUAKE_DELAY_TIME = 0.1f;
    /// <summary>崩壊エフェクトの判定数オフセット値.</summary>
    private const int QUAKE_OFFSET = 2;

    //=====================================
    // Protected
    //=====================================
    // 爆破時のエフェクトID
    protected PuzzleSetting.ObjectDeleteKind m_PieceDeleteKind = PuzzleSetting.ObjectDeleteKind.AreaBomb;

    //=====================================
    // Private
    //=====================================
    /// <summary>演出エフェクトの終了カウンタ.</summary>
    private int m_EffectEndCount = 0;
    /// <summary>爆破処理対象データ参照.</summary>
    private AreaPieceDeleteData m_DeleteData = null;
    /// <summary>遅延爆破処理のコライダーカウンタ.</summary>
    private int m_DelayBombCounter = 0;
    /// <summary>Streak対応 エフェクト演出の最小時間.</summary>
    private float m_PlayMinTime = 0.0f;
    /// <summary>バリエイト用 固有の演出用ピースオブジェクト.</summary>
    private PieceDeleteAnimator m_SelfDeleteAnimator = null;
    /// <summary>演出用の波オブジェクト.</summary>
    [SerializeField]
    private GameObject m_SrcWavePrefab = null;
    /// <summary>演出用の波エフェクト再生参照.</summary>
    private AppAnimationBase m_WaveAnimator = null;
    /// <summary>爆破処理を実行したかのフラグ.</summary>
    private bool m_DeleteFlag = false;
    /// <summary>ボード上の演出エフェクトのオブジェクト一覧.</summary>
    private List<GameObject> m_EffectPrefabs = new List<GameObject>();

    //=====================================
    // Properties
    //=====================================
    /// <summary>デフォルトの演出エフェクト.</summary>
    protected override PuzzleSetting.ObjectDeleteKind DefaultPieceDeleteKind { get { return m_PieceDeleteKind; } }
    /// <summary>
    /// ラッピングボムの爆破範囲.
    /// </summary>
    protected virtual int GetAreaRange { get { return 1; } }

    //=====================================
    // PieceDeleteAnimator
    //=====================================
    /// <summary>
    /// 演出に必要な情報を登録.
    /// </summary>
    /// <param name="piece">演出元のピースオブジェクト.</param>
    /// <param name="targetColor">色.</param>
    /// <param name="convergeTargetIndex">収束ターゲット.</param>
    /// <param name="m_cbForDelPiece">演出終了時に呼ばれるコールバック.</param>
    public override void SetPlayInfo(BasePiece piece, BasePiece.PieceColor targetColor, int convergeTargetIndex, System.Action m_cbForDelPiece)
    {
        base.SetPlayInfo(piece, targetColor, convergeTargetIndex, m_cbForDelPiece);

        // Without a piece, whatever kind the field already holds is kept: AreaBomb, unless an
        // earlier call changed it.
        if (piece != null)
        {
            // ピースの種類を登録
            m_PieceDeleteKind = BasePiece.GetDeleteKindByPiece(piece);
        }

        // 個別演出用のピースオブジェクトを生成
        GameObject prefab = SingletonMonoBehaviour<PuzzleAnimeDataList>.GetInstance().EffectList.CreateObject(PieceEffectPrefabList.Ids.NormalDelete);
        // CreateObject may give null; then no separate effect exists and UpdateAnimation skips
        // playing it.
        if (prefab != null)
        {
            // アニメーション再生クラスを受け取る
            m_SelfDeleteAnimator = prefab.GetComponent<PieceDeleteAnimator>();
            // An object without a PieceDeleteAnimator component is destroyed rather than kept,
            // which leaves m_SelfDeleteAnimator null.
            if (m_SelfDeleteAnimator == null)
            {
                GameObject.Destroy(prefab);
            }
            else
            {
                Transform transform = prefab.transform;
                CanvasOrderList.SetObjectParent(CanvasOrderList.CanvasKind.EffectFrontArea, transform, false);
            }

            // 個別演出用ピースの情報を登録
            if (m_SelfDeleteAnimator != null)
            {
                // This call passes -1 and null, so the separate effect has no convergence target
                // and reports nothing back here when it ends.
                m_SelfDeleteAnimator.SetPlayInfo(piece, -1, null);
            }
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
        // ループ値を固定
        loopCount = -1;

        // 再生時間を初期化
        m_PlayMinTime = 2.0f;
        // 遅延爆破ピースカウンタを初期化
        m_DelayBombCounter = 0;
        // 削除フラグを初期化
        m_DeleteFlag = false;

        // Loop count is forced to -1, which the parameter description defines as endless, so the
        // end comes only from OnFinish in UpdateAnimation. The counters and flag above are reset
        // so that a reused animator does not carry state over from its last run.
        base.Play(totalTime, playSpeed, loopCount, delayTime);

        // 波のエフェクトを作成
        if (m_SrcWavePrefab != null)
        {
            GameObject obj = GameObject.Instantiate(m_SrcWavePrefab);
            // アニメーションを持つオブジェクトをキャンバスに登録
            Transform transform = obj.transform;
            CanvasOrderList.SetObjectParent(CanvasOrderList.CanvasKind.EffectFrontArea, transform, false);
            // The view position is divided by 100 to get the transform's local position;
            // BeePieceDeleteAnimator converts the other way with a factor of 100.
            obj.transform.localPosition = (m_ViewPosition * 0.01f);

            // Only a MecanimAnimation is taken as the wave animator. With any other object,
            // m_WaveAnimator stays null, the object is not destroyed here, and it does not hold
            // back OnFinish.
            m_WaveAnimator = obj.GetComponent<MecanimAnimation>();
            if (m_WaveAnimator != null)
            {
                // 終了時処理を登録
                m_WaveAnimator.OnStopEvent = OnStopWave;

                // Plays once. OnStopWave then destroys the object and clears m_WaveAnimator, which
                // is one of the conditions for OnFinish.
                m_WaveAnimator.Play(1.0f, 1.0f, 1, 0.0f);
            }
        }

        // 爆破処理対象のデータを取得
        m_DeleteData = m_boardManager.GetPiecesDamagedByWrappingBomb(m_PieceIndex, GetAreaRange + QUAKE_OFFSET);

        // 演出エフェクトのカウンタを初期化.
        m_EffectEndCount = 0;
    }

    /// <summary>
    /// 実際の演出を再生するメソッド. アニメーションの設定など.
    /// </summary>
    /// <param name="deltaTime">フレーム経過時間.</param>
    /// <param name="playRate">再生進捗率.</param>
    protected override void UpdateAnimation(float deltaTime, float playRate)
    {
        // 再生時間をカウント
        if (m_PlayMinTime > 0.0f)
        {
            // m_PlayMinTime starts at 2.0 in Play, so the effect lasts at least two seconds of
            // summed deltaTime even when every other condition is met early.
            m_PlayMinTime -= deltaTime;
        }

        // 削除.
        if (!m_DeleteFlag && m_EffectEndCount <= 0)
        {
            // エフェクトの再生からボムを再生
            if (m_SelfDeleteAnimator != null)
            {
                // The separate NormalDelete effect is played at double speed.
                m_SelfDeleteAnimator.Play(1.0f, 2.0f, -1, 0.0f);
            }
            // The reference is dropped so that the effect is played only once.
            m_SelfDeleteAnimator = null;

            // 演出対象ピース一覧
            List<int[]> delayPieces = m_DeleteData.m_BombIndexes;
            // m_EffectEndCount is reset to 0 in Play and is only ever decremented, so this branch
            // runs on the first UpdateAnimation call after Play.
            if (delayPieces != null)
            {
                // ここから遅延爆破.
                int delayBombStartIndex = delayPieces.Count - 2;
                // 飛んでいくピースのリスト
                List<int[]> convergePieces = new List<int[]>();

                // 飛んでいくピースの数
                int convergePieceNum = 0;
                // The start index is Count - 2, so only the last two entries are collected. With
                // fewer than two entries the index is negative, and neither timers nor shaking
                // happen.
                if (delayBombStartIndex >= 0)
                {
                    for (int i = delayBombStartIndex; i < delayPieces.Count; i++)
                    {
                        convergePieces.Add(delayPieces[i]);

                        // 飛んでいくピースの数を数える
                        if (delayPieces[i] != null)
                        {
                            // These outer indexes are counted so they can be subtracted from the
                            // total that the timers must damage.
                            convergePieceNum += delayPieces[i].Length;
                        }
                    }
                }

                // 遅延爆破ピースのタイマー処理.
                if (delayBombStartIndex > 0)
                {
                    // Example: m_TotalCount 24 with 16 indexes in the last two entries leaves 8
                    // for the timers. With exactly two entries the start index is 0, this block is
                    // skipped, and the counter stays 0.
                    m_DelayBombCounter = m_DeleteData.m_TotalCount;

                    // 飛んでいくピースの数は引く
                    m_DelayBombCounter -= convergePieceNum;

                    if (m_DelayBombCounter > 0)
                    {
                        for (int i = 0; i < delayBombStartIndex; i++)
                        {
                            if (delayPieces[i] == null)
                            {
                                continue;
                            }

                            for (int j = 0; j < delayPieces[i].Length; j++)
                            {
                                BombDelayTimer delayTimer = new BombDelayTimer();
                                // Entry i fires after (i + 1) * 0.03 s, so entry 0 fires at 0.03 s
                                // and entry 1 at 0.06 s. All indexes within one entry fire
                                // together.
                                delayTimer.Play(delayPieces[i][j], (i + 1) * DELAY_TIME, OnDelayBomb);
                            }
                        }
                    }
                }

                // 崩壊演出.
                if (convergePieces != null)
                {
                    for (int i = 0; i < convergePieces.Count; i++)
                    {
                        if (convergePieces[i] == null)
                        {
                            continue;
                        }

                        for (int j = 0; j < convergePieces[i].Length; j++)
                        {
                            BasePiece basePiece = m_boardManager.GetPieceByIndex(convergePieces[i][j]);
                            // Empty cells and pieces that are not replaceable are left unshaken.
                            // The shake for entry i starts after the last timer step plus i * 0.1
                            // s; with four entries, that is 0.06 s and 0.16 s, and the last
                            // argument is i + 1.
                            if (basePiece == null || basePiece.IsReplaceable() == false)
                            {
                                continue;
                            }

                            // ピースを揺らす.
                            basePiece.Quake(m_PiecePoint, 1, delayBombStartIndex * DELAY_TIME + i * QUAKE_DELAY_TIME, i + 1);
                        }
                    }
                }
            }

            // 爆発済
            m_DeleteFlag = true;
        }
        else if (m_DeleteFlag && m_WaveAnimator == null && m_DelayBombCounter <= 0 && m_PlayMinTime <= 0.0f)
        {
            // When no timers were started, only the wave object and the minimum time hold back
            // this call.
            OnFinish();
        }
    }

    //=====================================
    // Main
    //=====================================
    /// <summary>遅延爆破ピースのタイマーが終了したイベント.</summary>
    private void OnDelayBomb(int pieceIndex)
    {
        // Calls that arrive after the counter reached zero are ignored, so damage stops at the
        // count derived from m_TotalCount.
        if (m_DelayBombCounter <= 0)
        {
            return;
        }

        m_DelayBombCounter--;
        m_boardManager.PieceDamagedByBomb(ExecId, pieceIndex, -1, this.PieceDeleteKind);

        // 最後の一つ.
        if (m_DelayBombCounter <= 0)
        {
            // 削除数を計算（半径×２＋１）の２乗
            int AreaPieceNum = ((GetAreaRange << 1) + 1);
            // The score uses the square of the side length 2r + 1. For the default range of 1 that
            // is 3 * 3 = 9, whatever number of pieces was actually damaged.
            m_boardManager.AddScore(m_PieceIndex, ScoreUtils.ScorePointKind.AreaBomb, AreaPieceNum * AreaPieceNum);
            // The piece-delete callback is reached only here, after the last timed piece, so a run
            // without timers never reaches it through this path.
            OnCallbackPieceDelete();
        }
    }

    /// <summary>ボード上の演出エフェクトの終了イベント.</summary>
    private void OnBoardEffectStop()
    {
        m_EffectEndCount--;
        if (m_EffectEndCount <= 0)
        {
            // Objects are returned to the effect cache under WrapAreaBoard from the end of the
            // list backwards, so RemoveAt never shifts items not yet visited.
            for (int i = m_EffectPrefabs.Count - 1; i >= 0; i--)
            {
                SingletonMonoBehaviour<PuzzleAnimeDataList>.GetInstance().EffectList.CasheObject(PieceEffectPrefabList.Ids.WrapAreaBoard, m_EffectPrefabs[i]);
                m_EffectPrefabs.RemoveAt(i);
            }
            m_EffectPrefabs.Clear();
        }
    }

    /// <summary>
    /// 波のエフェクト終了イベント.
    /// </summary>
    private void OnStopWave()
    {
        // Repeated stop events are ignored. The first one destroys the wave object and clears the
        // reference that UpdateAnimation waits on.
        if (m_WaveAnimator == null)
        {
            return;
        }

        // エフェクトのオブジェクトを削除
        GameObject.Destroy(m_WaveAnimator.gameObject);
        m_WaveAnimator = null;
    }
}
