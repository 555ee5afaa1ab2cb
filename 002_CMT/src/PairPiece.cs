/*
 * Base class for pieces removed in pairs: they ignore matches, bomb damage and skill damage, and
 * are deleted through ExecutePairs. ExecutePairs notifies both pieces and at once hides the
 * partner and marks it deleted. It then deletes this piece toward the partner's cell. When this
 * piece's delete animation ends, it passes that end on to the partner, so both pieces finish
 * together.
 */
using UnityEngine;

public class PairPiece : BasePiece
{
    /// <summary>
    /// The partner found by ExecutePairs; cleared by Initialize and after the delete animation
    /// ends.
    /// </summary>
    protected BasePiece m_pairTarget = null;

    public override bool DeletablePiece
    {
        get { return false; }
    }

    public override void Initialize(int index, BoardObjectData bit = null, PieceColor col = PieceColor.RandomColor)
    {
        base.Initialize(index, bit, col);
        ThisPieceColor = PieceColor.NoMatch;
        m_pairTarget = null;
    }

    protected override void InitializeStatus()
    {
        base.InitializeStatus();
        m_category = PieceCategory.PairObject;
    }

    protected override SpriteAnimeData GetAnimationData(PieceAnimeData.Kind animationName)
    {
        return SingletonMonoBehaviour<PuzzleAnimeDataList>.GetInstance().Piece.GetGimicPieceData(m_kind, animationName);
    }

    protected override PieceDeleteAnimator CreateDeleteAnimation(PuzzleSetting.ObjectDeleteKind kindOfDeletedPiece)
    {
        // pairのanimationは各自で再生する
        return null;
    }

    public override void OnMatched(int convergeTargetIndex = -1)
    {
    }

    public override void OnMatchedAdjacentPiece(int matchId, int matchIndex, AppUtils.Direction matchDir)
    {
    }

    public override bool OnDamagedByBomb(int convergeTargetIndex = -1, PuzzleSetting.ObjectDeleteKind kindOfDamagedPiece = PuzzleSetting.ObjectDeleteKind.None)
    {
        return false;
    }

    public override void OnDamagedAdjucentByBomb(PuzzleSetting.ObjectDeleteKind kindOfDamagedPiece = PuzzleSetting.ObjectDeleteKind.None)
    {
    }

    public override bool OnDamagedBySkill()
    {
        return false;
    }

    /// <summary>
    /// バタフライリストの検索でペアを発見した際に実行する
    /// </summary>
    public override void ExecutePairs(BasePiece cube)
    {
        if (null == cube)
        {
            return;
        }
        NotificationDelete(-1);
        cube.NotificationDelete(-1);

        m_pairTarget = cube;

        // アニメーションを実施しないので削除予約時点で削除
        ((PairPiece)m_pairTarget).DeleteSub();
        // The partner's cell becomes the converge target.
        DeletePiece(m_pairTarget.GetIndex, PuzzleSetting.ObjectDeleteKind.Pair);
    }

    protected override void DeletePiece(int convergeTargetIndex = -1, PuzzleSetting.ObjectDeleteKind kindOfDeletedPiece = PuzzleSetting.ObjectDeleteKind.None)
    {
        // Subclasses add their score before the deletion begins; this base version adds nothing.
        AddScore();

        DeletePiece(convergeTargetIndex, kindOfDeletedPiece, true);
    }

    protected virtual void AddScore()
    {
    }

    protected virtual void DeleteSub()
    {
        // A piece already marked deleted is left as it is.
        if (IsDeleted)
        {
            return;
        }
        IsDeleted = true;
        m_deleteAndCreateDisable = true;
        m_kindOfDeletedPiece = PuzzleSetting.ObjectDeleteKind.Pair;
        SetDrawState(false);
    }

    protected override void OnEndAnimationForDelete()
    {
        base.OnEndAnimationForDelete();
        // Also finishes the partner's delete, since DeleteSub gave the partner no animation of its
        // own.
        if (null != m_pairTarget)
        {
            ((PairPiece)m_pairTarget).OnEndAnimationForDelete();
        }
        m_pairTarget = null;
    }

    

    public override void NotificationDelete(int index = -1)
    {
        if (m_IsCheckDeleteOn)
        {
            return;
        }
        // Always passes -1, whatever index argument was given.
        base.NotificationDelete(-1);

        // delete時にgoalReportが実行される為、
        // delete時に通知する必要がある
        SingletonMonoBehaviour<PuzzleUIManager>.GetInstance().UpdateDropMission(GetIndex, (int)GetPieceKind, 1);
    }
}
