/*
 * Defines the plain colored piece, which can be matched and targeted by color or synthesis
 * effects. Bomb and skill damage set m_IsDeleteBySkill only while the base call runs. So if
 * NotificationDelete runs during that call, its skill gauge animation knows whether a skill caused
 * the deletion. Item deletions add an extra score.
 */
using UnityEngine;
using System;

using Random = UnityEngine.Random;

/// <summary>
/// ノーマルピース
/// </summary>
public class NormalPiece : BasePiece
{
    /// <summary>
    /// True only while an OnDamagedBySkill base call, or an OnDamagedByBomb base call with the
    /// Skill kind, is running; it is reset to false right after.
    /// </summary>
    protected bool m_IsDeleteBySkill;

    public NormalPiece()
        : base()
    {
    }

    public override bool IsTargetOfColorOrSynthsize
    {
        get { return true; }
    }

    public override bool MatchableObject
    {
        get { return true; }
    }

    public override void Initialize(int index, BoardObjectData bit = null, PieceColor col = PieceColor.RandomColor)
    {
        base.Initialize(index, bit, col);

        m_IsDeleteBySkill = false;
    }

    protected override PieceDeleteAnimator CreateDeleteAnimation( PuzzleSetting.ObjectDeleteKind kindOfDeletedPiece )
    {
        if ( PuzzleSetting.ObjectDeleteKind.Skill == kindOfDeletedPiece ){
            return CreateDeleteAnimation( PieceEffectPrefabList.Ids.NormalDeleteBySkill );
        } else {
            return CreateDeleteAnimation( PieceEffectPrefabList.Ids.NormalDelete );
        }
    }

    protected override void OnEndFallCallback()
    {
        base.OnEndFallCallback();
    }

    public override bool OnDamagedByBomb(int convergeTargetIndex = -1, PuzzleSetting.ObjectDeleteKind kindOfDamagedPiece = PuzzleSetting.ObjectDeleteKind.None)
    {
        if (IsDeleted)
        {
            return false;
        }
        // Bomb damage counts as skill damage only when the damage kind is Skill.
        m_IsDeleteBySkill = (PuzzleSetting.ObjectDeleteKind.Skill == kindOfDamagedPiece);
        bool result = base.OnDamagedByBomb(convergeTargetIndex, kindOfDamagedPiece);
        m_IsDeleteBySkill = false;
        return result;
    }

    public override bool OnDamagedBySkill()
    {
        if (IsDeleted)
        {
            return false;
        }
        m_IsDeleteBySkill = true;
        bool result = base.OnDamagedBySkill();
        m_IsDeleteBySkill = false;
        return result;
    }

    protected override void DeletePiece(int convergeTargetIndex = -1, PuzzleSetting.ObjectDeleteKind kindOfDeletedPiece = PuzzleSetting.ObjectDeleteKind.None)
    {
        if (PuzzleSetting.ObjectDeleteKind.Item == kindOfDeletedPiece)
        {
            // Item deletions score ItemNormal; other kinds add no score here.
            m_boardManager.AddScore(GetIndex, ScoreUtils.ScorePointKind.ItemNormal, 1, false);
        }
        
        // Passes false, where the other pieces shown pass true to this overload.
        DeletePiece(convergeTargetIndex, kindOfDeletedPiece, false);
    }

    public override void NotificationDelete(int index = -1)
    {
        if (m_IsCheckDeleteOn)
        {
            return;
        }
        base.NotificationDelete(index);

        // Checks this piece's color against the stage's skill colors; that result and the skill
        // flag shape the gauge animation at the board cell.
        bool hit = SingletonBase<SelectStageColorChecker>.GetInstance().IsHitPieceColorForSkill(GetPieceColorIndex(ThisPieceColor));
        SkillGaugeUpAnimator.CreateAndPlay(PuzzlePointData.GetBoardPosition(GetIndex), 1.0f, m_IsDeleteBySkill, hit);
    }

    protected override void PlayAnimationForDelete(bool spDelete, int convergeTargetIndex = -1, PuzzleSetting.ObjectDeleteKind kindOfDeletedPiece = PuzzleSetting.ObjectDeleteKind.None, bool disable = true)
    {
        base.PlayAnimationForDelete(spDelete, convergeTargetIndex, kindOfDeletedPiece, disable);
        
        SetDrawState(true);

    }

}
