/*
 * Shows a butterfly delete effect placed halfway between a piece and its convergence target.
 * SetPlayInfo fills the board fields itself instead of calling the base, Play forces speed 1, and
 * the first UpdateAnimation call starts the "ButterflyDelete" animator state once. Push and Pop
 * hide the effect and restore it, using the renderer enabled states captured in Awake.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// チョコぱふぇの削除演出.
/// </summary>
public class ButterFlyDeleteAnimator : PieceDeleteAnimator
{
    private AppRenderer m_ThisRenderer;
    private Renderer[] m_Renderers = null;
    private bool[] m_BackRendererEnables = null;
    private bool m_IsVertical = false;

    /// <summary>
    /// A subclass that overrides Awake must call this one; otherwise Push and Pop find no
    /// renderers.
    /// </summary>
    protected virtual void Awake()
    {
        m_ThisRenderer = this.gameObject.GetComponent<AppRenderer>();
        this.InitializeRenderers();
    }

    /// <summary>
    /// 演出に必要な情報を登録.
    /// </summary>
    /// <param name="piece">演出元のピースオブジェクト.</param>
    /// <param name="targetColor">色.</param>
    /// <param name="convergeTargetIndex">収束ターゲット.</param>
    /// <param name="m_cbForDelPiece">演出終了時に呼ばれるコールバック.</param>
    public override void SetPlayInfo(BasePiece piece, BasePiece.PieceColor targetColor, int convergeTargetIndex, Action m_cbForDelPiece)
    {
        // 基本処理は継承先のメソッドで実行する.
        m_boardManager = SingletonMonoBehaviour<PuzzleBoardManager>.GetInstance();

        // 表示位置を登録.
        if (piece != null)
        {
            // Example: a piece at (0, 0) and a target at (100, 50) give a view position of (50,
            // 25), keeping the piece's z.
            Vector3 pos = piece.ThisRenderer.GetLocalPosition();
            // 削除するピースの位置
            Vector3 targetPos = PuzzlePointData.GetBoardPosition(convergeTargetIndex);

            // ２つのピースの中点に移動させる
            m_ViewPosition = new Vector3(pos.x + (targetPos.x - pos.x) / 2, pos.y + (targetPos.y - pos.y) / 2, pos.z);

            if (m_ThisRenderer != null)
            {
                m_ThisRenderer.SetLocalPosition(m_ViewPosition);
            }

            // Equal x values mean the two pieces share a column.
            m_IsVertical = pos.x == targetPos.x;

            // Without a piece, the index and convergence target keep their old values; only the
            // color and callback below are stored.
            m_PieceIndex = piece.GetIndex;
            m_ConvergeTargetIndex = convergeTargetIndex;
        }

        m_PieceColor = targetColor;
        m_CallbackForPieceDelete = m_cbForDelPiece;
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
        // アニメーションのスピードを確定
        playSpeed = 1.0f;
        base.Play(totalTime, playSpeed, loopCount, delayTime);
    }

    /// <summary>
    /// 実際の演出を再生するメソッド. アニメーションの設定など.
    /// </summary>
    /// <param name="deltaTime">フレーム経過時間.</param>
    /// <param name="playRate">再生進捗率.</param>
    protected override void UpdateAnimation(float deltaTime, float playRate)
    {
        // メインアニメーションを再生
        if (!m_IsPlaying)
        {
            if (m_Animator != null)
            {
                m_Animator.speed = this.m_PlaySpeed;
                // The m_IsPlaying flag restarts the state from time 0 only on the first update,
                // not on every frame.
                m_Animator.Play("ButterflyDelete", 0, 0.0f);
            }
            m_IsPlaying = true;
        }
    }

    /// <summary>
    /// Empty override: the base behavior for this call does not run, so the midpoint placement
    /// stays.
    /// </summary>
    public override void OnRandomChangePosition()
    {
    }

    /// <summary>
    /// 描画しない
    /// </summary>
    public void Push()
    {
        if (m_Animator != null)
        {
            m_Animator.enabled = false;
        }

        // When Awake found no renderers the arrays stay null, and only the animator is toggled.
        if (m_Renderers == null || m_Renderers.Length <= 0)
        {
            return;
        }

        for (int i = 0, max = m_Renderers.Length; i < max; i++)
        {
            m_Renderers[i].enabled = false;
        }
    }

    public void Pop()
    {
        if (m_Animator != null)
        {
            m_Animator.enabled = true;
        }

        if (m_Renderers == null || m_Renderers.Length <= 0)
        {
            return;
        }

        for (int i = 0, max = m_Renderers.Length; i < max; i++)
        {
            // Each renderer goes back to its state at Awake rather than being forced on, so
            // renderers that started disabled stay hidden.
            m_Renderers[i].enabled = m_BackRendererEnables[i];
        }
    }

    private void InitializeRenderers()
    {
        // Runs only once; a later call keeps the arrays built by the first.
        if (m_Renderers != null) { return; }

        // 表示先にレンダラーを登録する.
        List<Renderer> _render = new List<Renderer>(this.gameObject.GetComponentsInChildren<Renderer>());
        if (_render.Count > 0)
        {
            m_Renderers = _render.ToArray();
            m_BackRendererEnables = new bool[m_Renderers.Length];
            for (int i = 0, max = m_BackRendererEnables.Length; i < max; i++)
            {
                m_BackRendererEnables[i] = m_Renderers[i].enabled;
            }
        }
        _render.Clear();
        _render = null;
    }

}
