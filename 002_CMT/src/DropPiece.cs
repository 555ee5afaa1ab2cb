/*
 * Defines the drop object, a colorless piece that cannot be matched and ignores bomb and skill
 * damage. When a fall ends on a goal cell, it scores a drop point and deletes the piece. Its
 * delete notice also updates the drop mission with the piece's kind.
 */
using UnityEngine;

/// <summary>
/// ドロップオブジェクト
/// </summary>
public class DropPiece : BasePiece
{
    public override bool DeletablePiece
    {
        get { return false; }
    }

    public DropPiece()
        : base()
    {
    }

    public override void Initialize(int index, BoardObjectData bit = null, BasePiece.PieceColor col = BasePiece.PieceColor.RandomColor)
    {
        base.Initialize(index, bit, col);
        // Overrides whatever color the base setup chose.
        ThisPieceColor = PieceColor.NoMatch;
    }

    protected override void InitializeStatus()
    {
        // Any bit type other than Drop1 becomes Drop2; the base version is not called.
        if (m_bit.BitType == PuzzleSetting.BoardBitType.Drop1)
        {
            m_kind = PuzzleSetting.BoardBitType.Drop1;
        }
        else
        {
            m_kind = PuzzleSetting.BoardBitType.Drop2;
        }
        m_category = PieceCategory.DropObject;
    }

    protected override PieceDeleteAnimator CreateDeleteAnimation(PuzzleSetting.ObjectDeleteKind kindOfDeletedPiece)
    {
        return null;
    }

    protected override SpriteAnimeData GetAnimationData(PieceAnimeData.Kind animationName)
    {
        return SingletonMonoBehaviour<PuzzleAnimeDataList>.GetInstance().Piece.GetGimicPieceData(m_kind, animationName);
    }

    protected override void OnEndFallCallback()
    {
        base.OnEndFallCallback();

        if ( m_boardManager.IsGoalBoard(GetIndex) )
        {
            // Uses the ColorBomb delete kind; DeletePiece below adds the drop score whatever the
            // kind.
            DeletePiece(-1, PuzzleSetting.ObjectDeleteKind.ColorBomb);
        }
    }

    // ドロップはマッチしない
    public override void OnMatched(int convergeTargetIndex = -1)
    {
    }

    public override bool OnDamagedByBomb(int convergeTargetIndex = -1, PuzzleSetting.ObjectDeleteKind kindOfDamagedPiece = PuzzleSetting.ObjectDeleteKind.None)
    {
        return false;
    }

    public override bool OnDamagedBySkill()
    {
        return false;
    }


    protected override void DeletePiece(int convergeTargetIndex = -1, PuzzleSetting.ObjectDeleteKind kindOfDeletedPiece = PuzzleSetting.ObjectDeleteKind.None)
    {
        m_boardManager.AddScore(GetIndex, ScoreUtils.ScorePointKind.Drop, 1, false);

        DeletePiece(convergeTargetIndex, kindOfDeletedPiece, true);
    }

    protected override void TargetErrorByForcedDelete()
    {
        SingletonBase<RandomPieceFallChecker>.GetInstance().CancelDropByForcedDelete(GetPieceKind);
    }

    public override void NotificationDelete(int index = -1)
    {
        // Returns before both the base call and the mission update while m_IsCheckDeleteOn is set.
        if (m_IsCheckDeleteOn)
        {
            return;
        }
        base.NotificationDelete(index);

        // Counts one drop of this piece's kind at its cell.
        SingletonMonoBehaviour<PuzzleUIManager>.GetInstance().UpdateDropMission(GetIndex, (int)m_kind, 1);
    }
}
