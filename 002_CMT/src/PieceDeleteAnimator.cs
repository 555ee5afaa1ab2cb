/*
 * Base class for piece delete effects. It records where and in what colour to draw, plays through
 * AppAnimationBase, and fires the piece-deletion callback at most once. SetPlayInfo must come
 * before Play. Animator events reach OnCallbackPieceDelete and OnCallbackEnd, and OnFinish returns
 * the object to the effect cache under PrefabId. Subclasses supply the drawing in UpdateAnimation.
 */
using UnityEngine;

public class PieceDeleteAnimator : AppAnimationBase
{
    protected PuzzleBoardManager m_boardManager;
    protected BasePiece.PieceColor m_PieceColor;
    protected int m_PieceIndex;

    [SerializeField] protected Animator m_Animator;

    // 演出再生フラグ
    protected bool m_IsPlaying = false;

    // 駒削除コールバック
    protected System.Action m_CallbackForPieceDelete;

    // スキル発動中かどうか
    protected bool m_IsSkill;

    //フローラ演出用情報
    protected Vector3 m_ViewPosition = Vector3.zero;
    protected Vector2 m_PiecePoint = Vector2.zero;
    protected int m_ConvergeTargetIndex = -1;
    protected int m_ExecId = -1;

    public PieceEffectPrefabList.Ids PrefabId { get; set; }

    public bool IsSkill
    {
        get { return m_IsSkill; }
    }

    public int ExecId
    {
        get
        {
            // Fetched lazily from the board manager on first read and reset to -1 by SetPlayInfo
            // and Stop. Each run thus gets one id that stays fixed while it plays.
            if(m_ExecId<0)
            {
                m_ExecId = m_boardManager.GetMatchBombCounter();
            }
            return m_ExecId;
        }
    }

    // 通常消し演出
    protected virtual PuzzleSetting.ObjectDeleteKind DefaultPieceDeleteKind { get { return PuzzleSetting.ObjectDeleteKind.None; } }
    // 消し演出のタイプ
    protected PuzzleSetting.ObjectDeleteKind PieceDeleteKind
    {
        get
        {
            // Skill takes precedence over whatever the subclass returns from
            // DefaultPieceDeleteKind.
            if (IsSkill == true)
            {
                return PuzzleSetting.ObjectDeleteKind.Skill;
            }
            return DefaultPieceDeleteKind;
        }
    }

    //--------------------------------

    public override void Play(float totalTime, float playSpeed = 1.0f, int loopCount = -1, float delayTime = 0.0f)
    {
        m_IsSkill = false;

        base.Play(totalTime, playSpeed, loopCount, delayTime);
    }
    public void Play(bool isSkill, float totalTime, float playSpeed = 1.0f, int loopCount = -1, float delayTime = 0.0f)
    {
        // Play clears m_IsSkill, so the flag has to be set after it; reversing these two lines
        // would always leave it false.
        Play(totalTime, playSpeed, loopCount, delayTime);

        m_IsSkill = isSkill;
    }

    public override void Stop()
    {
        // A delete callback that has not fired yet is invoked here, so stopping early still
        // deletes the piece.
        OnCallbackPieceDelete();

        if (m_Animator != null)
        {
            m_Animator.speed = 0.0f;
        }

        m_IsPlaying = false;
        m_ExecId = -1;
        base.Stop();
    }


    /// <summary>設定</summary>
    public void SetPlayInfo(BasePiece piece, int convergeTargetIndex, System.Action m_cbForDelPiece)
    {
        SetPlayInfo(piece, piece.ThisPieceColor, convergeTargetIndex, m_cbForDelPiece);
    }
    public virtual void SetPlayInfo(BasePiece piece, BasePiece.PieceColor targetColor, int convergeTargetIndex, System.Action m_cbForDelPiece)
    {
        m_boardManager = SingletonMonoBehaviour<PuzzleBoardManager>.GetInstance();
        m_ExecId = -1;
        if (piece != null)
        {
            m_ViewPosition = piece.ThisRenderer.GetLocalPosition();
            // Board positions are scaled by 0.01 for the transform: a view position of (132, -66)
            // puts the object at (1.32, -0.66).
            gameObject.transform.localPosition = m_ViewPosition * 0.01f;

            m_PieceIndex = piece.GetIndex;
            m_PiecePoint.x = piece.GetPositionX;
            m_PiecePoint.y = piece.GetPositionY;
            m_ConvergeTargetIndex = convergeTargetIndex;
        }
        else
        {
            // Without a piece, the converge target cell supplies both the position and the index.
            m_ViewPosition = PuzzlePointData.GetBoardPosition(convergeTargetIndex);
            gameObject.transform.localPosition = m_ViewPosition * 0.01f;

            m_PieceIndex = convergeTargetIndex;
            m_PiecePoint.x = PuzzlePointData.GetLineX(convergeTargetIndex);
            m_PiecePoint.y = PuzzlePointData.GetLineY(convergeTargetIndex);
            m_ConvergeTargetIndex = convergeTargetIndex;
        }

        m_PieceColor = targetColor;

        m_CallbackForPieceDelete = m_cbForDelPiece;
    }

    /// <summary>更新</summary>
    protected override void UpdateAnimation(float deltaTime, float playRate)
    {
        // 派生クラスで
    }

    // エフェクト終了と共にキャシュ
    protected override void OnFinish()
    {
        base.OnFinish();
        // The object goes back to the cache under PrefabId, so that property has to match the
        // prefab this instance came from.
        SingletonMonoBehaviour<PuzzleAnimeDataList>.GetInstance().EffectList.CasheObject(PrefabId, gameObject);
    }

    /// <summary>Animatorの削除コールバック用</summary>
    public virtual void OnCallbackEnd()
    {
        OnFinish();
    }

    /// <summary>Animatorの削除コールバック用</summary>
    public virtual void OnCallbackPieceDelete()
    {
        // デリゲートがあればコール
        if (m_CallbackForPieceDelete != null)
        {
            // Cleared after the call, so the deletion runs once even if both an Animator event and
            // Stop reach here.
            m_CallbackForPieceDelete();
            m_CallbackForPieceDelete = null;
        }
    }

    public void CancelDeleteCallback()
    {
        m_CallbackForPieceDelete = null;
    }

    public void ResetDeleteCallback(System.Action callback)
    {
        m_CallbackForPieceDelete = callback;
    }

    /// <summary>隙間演出待ちのための表示ズレ</summary>
    public virtual void OnRandomChangePosition()
    {
        // override
    }
}
