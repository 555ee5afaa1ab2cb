/*
 * Delete effect for a turn-plus piece. It plays the Animator state once, and when the object is
 * pushed back into the cache it grants the piece's extra turns through the puzzle UI. SetPlayInfo
 * records how many turns the piece adds, and OnPlayPlusTurnEffect hands them over once and zeroes
 * the count. Push and Pop hide and restore the child renderers using the enabled flags captured in
 * Awake.
 */
using UnityEngine;

/// <summary>ターンプラスの消し演出用アニメーションスクリプト</summary>
public class TurnPlusDeleteAnimator : PieceDeleteAnimator
{
    private Renderer[] m_Renderers = null;
    private bool[] m_BackRendererEnables = null;

    int m_PlusTurnValue = 0;

    protected virtual void Awake()
    {
        InitializeRenderers();
    }

    /// <summary>駒のカラーを決定して、表示を初期化</summary>
    public override void SetPlayInfo(BasePiece piece, BasePiece.PieceColor targetColor, int convergeTargetIndex, System.Action m_cbForDelPiece)
    {
        base.SetPlayInfo(piece, targetColor, convergeTargetIndex, m_cbForDelPiece);

        if(piece != null && piece.GetPieceKind == PuzzleSetting.BoardBitType.TurnPlus)
        {
            // Only a TurnPlus piece supplies a value; for other pieces or a null piece the
            // previous count is kept.
            m_PlusTurnValue = ((TurnPlusPiece)piece).PlusTurnValue;
        }
    }

    public override void Play(float totalTime, float playSpeed = 1.0f, int loopCount = -1, float delayTime = 0.0f)
    {
        // PlaySpeed は変更しない
        playSpeed = 1.0f;
        base.Play(totalTime, playSpeed, loopCount, delayTime);
    }

    /// <summary>更新</summary>
    protected override void UpdateAnimation(float deltaTime, float playRate)
    {
        // Runs only on the first update after Play, starting "BirdDeleteFx" from its beginning at
        // the stored play speed.
        if (m_IsPlaying == false)
        {
            if (m_Animator != null)
            {
                m_Animator.speed = m_PlaySpeed;
                // Start削除
                m_Animator.Play("BirdDeleteFx", 0, 0.0f);
            }

            m_IsPlaying = true;
        }
    }

    /// <summary>隙間演出待ちのための表示ズレ</summary>
    public override void OnRandomChangePosition()
    {
        // 変更しない
    }

    /// <summary>プラスした消化ターンの演出を再生</summary>
    public void OnPlayPlusTurnEffect()
    {
        // Zero or negative counts do nothing. The count is cleared even when no PuzzleUIManager
        // exists, so the turns are granted at most once.
        if(m_PlusTurnValue <= 0)
        {
            return;
        }
        if (SingletonMonoBehaviour<PuzzleUIManager>.IsExist == true)
        {
            SingletonMonoBehaviour<PuzzleUIManager>.GetInstance().AddMoveWithEffect(m_PieceIndex, m_PlusTurnValue);
        }
        m_PlusTurnValue = 0;
    }

    public void Push()
    {
        if (m_Animator != null)
        {
            m_Animator.enabled = false;
        }

        if (m_Renderers == null || m_Renderers.Length <= 0)
        {
            return;
        }

        for (int i = 0, imax = m_Renderers.Length; i < imax; i++)
        {
            m_Renderers[i].enabled = false;
        }

        // Reached only when the object has cached renderers, because the early return above skips
        // it otherwise.
        OnPlayPlusTurnEffect();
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

        for (int i = 0, imax = m_Renderers.Length; i < imax; i++)
        {
            // Flags captured in Awake are restored, so renderers disabled by default stay off.
            m_Renderers[i].enabled = m_BackRendererEnables[i];
        }
    }

    private void InitializeRenderers()
    {
        if (m_Renderers != null)
        {
            return;
        }

        System.Collections.Generic.List<Renderer> renderers = new System.Collections.Generic.List<Renderer>(gameObject.GetComponentsInChildren<Renderer>());

        if (0 < renderers.Count)
        {
            m_Renderers = renderers.ToArray();

            m_BackRendererEnables = new bool[m_Renderers.Length];
            for (int i = 0, imax = m_BackRendererEnables.Length; i < imax; i++)
            {
                m_BackRendererEnables[i] = m_Renderers[i].enabled;
            }
        }
        renderers.Clear();
        renderers = null;
    }
}
