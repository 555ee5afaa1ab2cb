/*
 * Runs a statue that spans StatueSizeWidth by StatueSizeHeight cells, laid out by the board data's
 * rotation, with one life per covered cell. Its own match, bomb and skill handlers do nothing.
 * Other code instead reports damage on a cell through the static DamagedFromChildren, which every
 * registered statue checks, and a statue that owns that cell crosses it off and takes one hit. At
 * zero life the statue adds score, damages the pieces on all its original cells, leaves the
 * registry and plays a size-based crystal delete animation, whose end updates the statue mission.
 */
using UnityEngine;
using System.Collections.Generic;

public class StatueGimic : BaseGimic
{
    [SerializeField]
    private Transform m_StatueRotatePivot = null;       // 回転する(ギミック基点／通常機種は持っていない)

    /// <summary>
    /// Cells that can still damage the statue; a cell is set to -1 once it has counted, so it
    /// cannot hit twice.
    /// </summary>
    private int[] m_ChildeIndexes = null;               // 子供のインデックス
    /// <summary>
    /// Copy of the full cell list taken at initialisation and kept intact for clearing pieces on
    /// deletion.
    /// </summary>
    private int[] m_BackChildIndexs = null;             // 子供のインデックス

    [SerializeField]
    private int m_StatueSizeWidth = 1;                  // 大きさ(横)

    [SerializeField]
    private int m_StatueSizeHeight = 1;                 // 大きさ(縦)

    /// <summary>
    /// True until PlayDamageEffect hides the renderer; DeletableOnPieceGimic reports this value.
    /// </summary>
    private bool m_IsHide = true;

    /// <summary>
    /// Registry of every initialised statue, set to null once it empties; the static queries treat
    /// null as no statues.
    /// </summary>
    static private List<StatueGimic> m_StatuList = null;

    // 像リストに追加
    private static void AddStatue(StatueGimic statue)
    {
        if (m_StatuList == null)
        {
            m_StatuList = new List<StatueGimic>();
        }
        if (m_StatuList.Contains(statue))
        {
            return;
        }
        m_StatuList.Add(statue);
    }

    // 像リストから削除
    private static void RemoveStatue(StatueGimic statue)
    {
        if (m_StatuList == null)
        {
            return;
        }
        if (!m_StatuList.Contains(statue))
        {
            return;
        }
        m_StatuList.Remove(statue);
        if (m_StatuList.Count <= 0)
        {
            m_StatuList = null;
        }
    }

    // 子供のインデックスへのダメージを全ての像に通知
    public static void DamagedFromChildren(int childIndex)
    {
        if (m_StatuList == null)
        {
            return;
        }
        // Iterates backwards because a statue that dies here calls RemoveStatue and shrinks the
        // list during the loop.
        for (int i = m_StatuList.Count - 1; i >= 0; --i)
        {
            m_StatuList[i].OnDamagedFromChildren(childIndex);
        }
    }

    // 子供のインデックスの強制削除を全ての像に通知
    public static void ForcedDeleteFromChildren(int childIndex)
    {
        if (m_StatuList == null)
        {
            return;
        }
        for (int i = m_StatuList.Count - 1; i >= 0; --i)
        {
            m_StatuList[i].OnForcedDeleteFromChildren(childIndex);
        }
    }

    // いずれかの像の子供かどうか
    public static bool IsAnyChildren(int childIndex)
    {
        if (m_StatuList == null)
        {
            return false;
        }
        for (int i = m_StatuList.Count - 1; i >= 0; --i)
        {
            if (m_StatuList[i].IsChildren(childIndex))
            {
                return true;
            }
        }
        return false;
    }

    // 初期化
    override public void Initialize(int index, PuzzleSetting.BoardBitType bit, BoardObjectData boardInfo)
    {
        base.Initialize(index, bit, boardInfo);

        // 種類を専用マークにしておく
        m_gimicKind = Kind.Statue;

        // SortingLayer変更
        this.SetSortingLayerOnBoard(PuzzleSetting.SortingOrderOnBoard.Statue);

        m_ChildeIndexes = null;                         // 子供のインデックス
        m_BackChildIndexs = null;                       // 子供のインデックス

        m_IsHide = true;

        // 回転方向から背景の傾きを計算
        float angle = CreateChildIndexes(boardInfo) * -90.0f;
        if (m_StatueRotatePivot != null)
        {
            m_StatueRotatePivot.localEulerAngles = new Vector3(0.0f, 0.0f, angle);
        }

        // 削除時用に子供のインデックスを控えておく
        m_BackChildIndexs = (int[])m_ChildeIndexes.Clone();

        AddStatue(this);
    }

    // アルファ値を変更
    protected override void SetAlpha(float alpha)
    {
        // Alpha is applied to GimicRenderer as well as through the base.
        base.SetAlpha(alpha);

        if(GimicRenderer != null)
        {
            GimicRenderer.SetAlpha(alpha);
        }
    }

    protected override void SetBaseAlpha(float alpha)
    {
        base.SetBaseAlpha(alpha);
        
        if (GimicRenderer != null)
        {
            GimicRenderer.SetBaseAlpha(alpha);
        }
    }

    // 子供のインデックスを作る
    private int CreateChildIndexes(BoardObjectData boardInfo)
    {
        m_ChildeIndexes = new int[LifeMax];
        int index = 0;

        // Missing board data counts as RotateDown, which gives no tilt.
        PuzzleSetting.BoardBitType rotateType = PuzzleSetting.BoardBitType.RotateDown;
        if (boardInfo != null)
        {
            rotateType = boardInfo.Rotate;
        }
        // Each branch passes the row and column steps to ShiftBoardIndex in a different order and
        // sign. For a 2x2 statue facing down, the offsets from the statue's own index are (0,0),
        // (1,0), (0,-1) and (1,-1).
        if (rotateType == PuzzleSetting.BoardBitType.RotateLeft)
        {
            for (int t_row=0; t_row<m_StatueSizeHeight; ++t_row)
            {
                for (int t_column=0; t_column<m_StatueSizeWidth; ++t_column)
                {
                    m_ChildeIndexes[index] = PuzzlePointData.ShiftBoardIndex(GetIndex, -t_row, -t_column);
                    ++index;
                }
            }
            return 1;
        }
        else if (rotateType == PuzzleSetting.BoardBitType.RotateRight)
        {
            for (int t_row = 0; t_row < m_StatueSizeHeight; ++t_row)
            {
                for (int t_column = 0; t_column < m_StatueSizeWidth; ++t_column)
                {
                    m_ChildeIndexes[index] = PuzzlePointData.ShiftBoardIndex(GetIndex, t_row, t_column);
                    ++index;
                }
            }
            return 3;
        }
        else if (rotateType == PuzzleSetting.BoardBitType.RotateUp)
        {
            for (int t_row = 0; t_row < m_StatueSizeHeight; ++t_row)
            {
                for (int t_column = 0; t_column < m_StatueSizeWidth; ++t_column)
                {
                    m_ChildeIndexes[index] = PuzzlePointData.ShiftBoardIndex(GetIndex, -t_column, t_row);
                    ++index;
                }
            }
            return 2;
        }
        // RotateDown
        for (int t_row = 0; t_row < m_StatueSizeHeight; ++t_row)
        {
            for (int t_column = 0; t_column < m_StatueSizeWidth; ++t_column)
            {
                m_ChildeIndexes[index] = PuzzlePointData.ShiftBoardIndex(GetIndex, t_column, -t_row);
                ++index;
            }
        }
        return 0;
    }

    // 指定したインデックスが子供かどうか
    private bool IsChildren(int index)
    {
        if (m_ChildeIndexes == null)
        {
            return false;
        }
        for (int i = 0, length = m_ChildeIndexes.Length; i < length; ++i)
        {
            if (m_ChildeIndexes[i] == index)
            {
                return true;
            }
        }
        return false;
    }

    // アニメーションを取得
    override protected SpriteAnimeData GetAnimationData(GimicSpriteAnimeDataSet.Kind animationName)
    {
        // Both bit arguments are this statue's own bit and the life argument is fixed at 0, so the
        // animation depends only on the statue kind.
        return SingletonMonoBehaviour<PuzzleAnimeDataList>.GetInstance().Gimic.CheckGimicBitAndGetData(
            m_gimicBit,
            m_gimicBit,
            0,
            animationName);
    }

    override protected GimicDeleteAnimator CreateDeleteAnimation()
    {
        // Statue1_1 uses the small crystal effect, Statue1_2 the medium one, and every other bit
        // the large one.
        if (m_gimicBit == PuzzleSetting.BoardBitType.Statue1_1)
        {
            return CreateDeleteAnimation(PieceEffectPrefabList.Ids.CrystalSDelete);
        }
        else if (m_gimicBit == PuzzleSetting.BoardBitType.Statue1_2)
        {
            return CreateDeleteAnimation(PieceEffectPrefabList.Ids.CrystalMDelete);
        }
        return CreateDeleteAnimation(PieceEffectPrefabList.Ids.CrystalLDelete);
    }

    // マッチした
    override public void OnMatched()
    {
        // This and the next two overrides return without calling base, so direct matches, bombs
        // and skills leave the statue's life unchanged.
        if (!m_IsHide)
        {
            return;
        }
    }

    // ぶつかったピースからの処理
    override public void OnPieceDamagedByBomb(int execId, PuzzleSetting.ObjectDeleteKind kindOfDamagedPiece = PuzzleSetting.ObjectDeleteKind.None)
    {
        if (!m_IsHide)
        {
            return;
        }
    }

    // ぶつかったピースからの処理
    override public void OnPieceDamagedBySkill()
    {
        if (!m_IsHide)
        {
            return;
        }
    }

    // 自分の子供からの処理
    protected void OnDamagedFromChildren(int childIndex)
    {
        if (m_ChildeIndexes == null)
        {
            return;
        }
        for (int i = 0, length = m_ChildeIndexes.Length; i < length; ++i)
        {
            if (m_ChildeIndexes[i] == childIndex)
            {
                // The cell is crossed off before DamageSelf, so a repeated report for the same
                // index cannot deal a second hit.
                m_ChildeIndexes[i] = -1;
                DamageSelf();
                break;
            }
        }
    }
    private void DeleteOnThePiece()
    {
        foreach (int index in m_BackChildIndexs)
        {
            // Each original cell, including cells already crossed off, gets a skill-kind bomb hit
            // on its piece, and the loop continues whatever the result.
            if (m_boardManager.PieceDamagedByBomb(-1, index, -1, PuzzleSetting.ObjectDeleteKind.Skill))
            {

            }
        }
    }

    // ぶつかったピースからの処理
    protected override bool DamageSelf(int damage = 1)
    {
        Debug.Log("DamageSelf: " + gameObject.name + Life);

        if (!base.DamageSelf(damage))
        {
            return false;
        }

        // HPがなくなったらコンプリート
        if(m_life <= 0)
        {
            // The score kind is GimmicCrystalS for every statue size, and it is counted once per
            // statue.
            m_boardManager.AddScore(GetIndex, ScoreUtils.ScorePointKind.GimmicCrystalS, 1, false);

            DeleteOnThePiece();
            // Leaving the registry here stops further child reports from reaching a statue that is
            // already being deleted.
            RemoveStatue(this);

            // 消えるアニメーション
            IsDeleted = true;
            PlayAnimationForDelete(m_life, true);
        }

        return true;
    }

    // 消えた時に呼ばれる
    override protected void OnEndAnimationForDelete()
    {
        PuzzleUIManager t_uiManager = SingletonMonoBehaviour<PuzzleUIManager>.GetInstance();
        t_uiManager.UpdateStatueMission(GetIndex, 0, 1);

        base.OnEndAnimationForDelete();
    }

    private void PlayDamageEffect(int index)
    {
        if (!m_IsHide)
        {
            return;
        }

        // This is one-way: once revealed, the statue stays unhidden and DeletableOnPieceGimic
        // returns false.
        m_IsHide = false;
        if(GimicRenderer != null)
        {
            GimicRenderer.IsRendererEnable = false;
        }
    }

    // 自分の子供からの処理
    protected void OnForcedDeleteFromChildren(int childIndex)
    {
        if (m_ChildeIndexes == null)
        {
            return;
        }
        for (int i = 0, length = m_ChildeIndexes.Length; i < length; ++i)
        {
            if (m_ChildeIndexes[i] == childIndex)
            {
                // A forced removal only crosses the cell off, so the statue can no longer be
                // damaged through it but loses no life.
                m_ChildeIndexes[i] = -1;
                break;
            }
        }
    }

    // 強制削除
    override public void ForcedDelete()
    {
        PuzzleUIManager t_uiManager = SingletonMonoBehaviour<PuzzleUIManager>.GetInstance();
        t_uiManager.TargetErrorByForceDelete();

        // Goes straight to OnEndAnimationForDelete, so the statue mission is updated without the
        // score or the piece damage done in DamageSelf.
        OnEndAnimationForDelete();
    }

    override public void ChangeLayer(CanvasOrderList.CanvasKind canvasKind)
    {
        // Skill and item areas leave the statue on its current canvas; other kinds move only the
        // renderer, without calling base.
        if (canvasKind == CanvasOrderList.CanvasKind.SkillUsedArea || canvasKind == CanvasOrderList.CanvasKind.ItemUsedArea)
        {
            return;
        }
        if (m_GimicRenderer != null)
        {
            m_GimicRenderer.SetSortingCanvas(canvasKind);
        }
    }

    override protected void SetLife(int life)
    {
        base.SetLife(life);
        PlayAnimation(GimicSpriteAnimeDataSet.Kind.Idle);
    }

    // ライフのベース値
    override protected int LifeBase
    {
        get
        {
            // One life per covered cell, so a 2x3 statue has 6, matching the number of cells that
            // can report damage.
            return m_StatueSizeWidth * m_StatueSizeHeight;
        }
    }

    // 破壊できるかどうか
    override public bool TransparentGimic
    {
        get
        {
            return true;
        }
    }

    // ピースギミック（ギミックが乗ってるかどうか）として判定して壊すか否かを返す
    override public bool DeletableOnPieceGimic
    {
        get
        {
            return m_IsHide;
        }
    }

    // 大きさ(横)
    public int StatueSizeWidth
    {
        get
        {
            return m_StatueSizeWidth;
        }
    }

    // 大きさ(縦)
    public int StatueSizeHeight
    {
        get
        {
            return m_StatueSizeHeight;
        }
    }

    // 回転する(ギミック基点)
    public Transform StatuePivot
    {
        get
        {
            return m_StatueRotatePivot;
        }
    }

    // 像リストから削除
    virtual protected void OnDestroy()
    { 
        // Covers statues destroyed before reaching zero life, which would otherwise stay in the
        // shared list.
        RemoveStatue(this);
    }
}
