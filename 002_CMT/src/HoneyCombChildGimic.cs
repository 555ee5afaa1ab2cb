/*
 * Second cell of a honey comb, with no animation or delete animation of its own. It is tagged
 * Kind.Comb and can link itself to the HoneyCombGimic at offset (-1, 0). It leaves the board and
 * is destroyed when that body calls OnDestroyedByBody.
 */
using UnityEngine;

public class HoneyCombChildGimic : BaseGimic
{
    // 初期化
    public override void Initialize(int index, PuzzleSetting.BoardBitType bit, BoardObjectData boardInfo)
    {
        base.Initialize(index, bit, boardInfo);
        // 種類を専用マークにしておく
        m_gimicKind = Kind.Comb;
    }

    public override bool TransparentGimic
    {
        get
        {
            return false;
        }
    }

    private HoneyCombGimic m_body;
    /// <summary>
    /// Caches the body once found and registers this cell with it. Returns false while no comb body
    /// sits at that offset.
    /// </summary>
    private bool FindBody()
    {
        if (m_body != null)
        {
            return true;
        }
        int index = PuzzlePointData.ShiftBoardIndex(GetIndex, -1, 0);
        m_body = (HoneyCombGimic)m_boardManager.GetGimicOnBoard(index, PuzzleSetting.BoardBitType.HoneyComb1);
        if (m_body != null)
        {
            m_body.RegisterChild(this);
            return true;
        }
        return false;
    }

    // 現在のライフに合わせたアニメーションを取得
    override protected SpriteAnimeData GetAnimationData(GimicSpriteAnimeDataSet.Kind animationName)
    {
        return null;
    }

    override protected GimicDeleteAnimator CreateDeleteAnimation()
    {
        return null;
    }

    public void OnDestroyedByBody()
    {
        m_board.DeleteGimic(this);
        Destroy(gameObject);
    }
}
