/*
 * Defines the butterfly pair piece. It reuses the pair matching and deletion flow and adds its own
 * delete effect, its own scoring and its own forced-delete handling.
 */
using UnityEngine;

// バタフライ
public class ButterFlyPiece : PairPiece
{
    protected override void InitializeStatus()
    {
        base.InitializeStatus();
        m_kind = PuzzleSetting.BoardBitType.ButterFly;
    }

    public ButterFlyPiece()
        : base()
    {
    }

    protected override PieceDeleteAnimator CreateDeleteAnimation(PuzzleSetting.ObjectDeleteKind kindOfDeletedPiece)
    {
        return CreateDeleteAnimation(PieceEffectPrefabList.Ids.ButterFlyDelete);
    }

    protected override void AddScore()
    {
        Vector3 basePos = ThisRenderer.GetLocalPosition();

        if ( null != m_pairTarget )
        {
            basePos.x += ( m_pairTarget.ThisRenderer.GetLocalPosition().x - basePos.x ) * 0.5f;
            basePos.y += ( m_pairTarget.ThisRenderer.GetLocalPosition().y - basePos.y ) * 0.5f;
        }
        m_boardManager.AddScore(basePos ,ScoreUtils.ScorePointKind.Pair, 1, false);
    }

    protected override void TargetErrorByForcedDelete()
    {
        SingletonBase<RandomPieceFallChecker>.GetInstance().CancelDropByForcedDelete(GetPieceKind);
    }
}
