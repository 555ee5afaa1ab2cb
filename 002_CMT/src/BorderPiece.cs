/*
 * Defines the border piece, a special piece whose kind is Border. It copies every alpha, layer and
 * push/pop change onto an optional wait animator, so the extra line graphic stays in step with the
 * piece. Deleting it plays the line delete effect, and a forced bomb run deletes it as a line
 * bomb.
 */
using UnityEngine;

// ボーダー
public class BorderPiece : SpecialPiece
{
    [SerializeField]
    PieceWaitAnimator m_LineAnimator = null;

    protected override void InitializeStatus()
    {
        base.InitializeStatus();
        m_kind = PuzzleSetting.BoardBitType.Border;
    }

    public BorderPiece()
        :base()
    {
    }

    protected override void SetAlpha(float alpha)
    {
        base.SetAlpha(alpha);
        if (null != m_LineAnimator)
        {
            m_LineAnimator.SetAlpha(alpha);
        }
    }

    protected override void SetBaseAlpha(float alpha)
    {
        base.SetBaseAlpha(alpha);
        if (null != m_LineAnimator)
        {
            m_LineAnimator.SetBaseAlpha(alpha);
        }
    }

    protected override PieceDeleteAnimator CreateDeleteAnimation(PuzzleSetting.ObjectDeleteKind kindOfDeletedPiece)
    {
        return CreateDeleteAnimation(PieceEffectPrefabList.Ids.LineDelete);
    }

    protected override void DeletePiece(int convergeTargetIndex = -1, PuzzleSetting.ObjectDeleteKind kindOfDeletedPiece = PuzzleSetting.ObjectDeleteKind.None)
    {
        // Passes true as the third argument of the three-argument overload, which this override
        // does not intercept, so the call does not come back here.
        DeletePiece(convergeTargetIndex, kindOfDeletedPiece, true);
    }

    public override bool ForceExecuteBomb(bool isCheck = false)
    {
        // With isCheck true it only reports that the piece can be forced, and deletes nothing.
        if (false == isCheck)
        {
            DeletePiece(-1, PuzzleSetting.ObjectDeleteKind.LineBomb);
        }
        return true;
    }

    public override void ChangeDefaultLayer()
    {
        base.ChangeDefaultLayer();
        if (null != m_LineAnimator)
        {
            m_LineAnimator.ChangeDefaultLayer();
        }
    }

    public override void ChangeLayer(CanvasOrderList.CanvasKind canvasKind)
    {
        base.ChangeLayer(canvasKind);
        if (null != m_LineAnimator)
        {
            m_LineAnimator.ChangeLayer(canvasKind);
        }
    }

    public override void Push()
    {
        base.Push();
        if (null != m_LineAnimator)
        {
            m_LineAnimator.Push();
        }
    }

    public override void Pop()
    {
        base.Pop();
        if (null != m_LineAnimator)
        {
            m_LineAnimator.Pop();
        }
    }
}
