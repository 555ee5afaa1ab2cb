/*
 * Runs a honey comb whose DamageSelf never lowers its life. Each bee that returns counts as a hit
 * and makes the HoneyFallAnimator drop one honey ball onto a pot below. A static list records
 * every live comb, so HoneyPotGimic can ignore ordinary damage while any comb remains, and
 * SearchPotUnderComb picks each ball's target pot. The comb also tracks its child cell and
 * destroys it when the comb's delete animation ends or the comb is forced out.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class HoneyCombGimic : BaseGimic
{
    private List<HoneyCombChildGimic> m_children;

    [SerializeField]
    private HoneyFallAnimator m_HoneyFall = null;

    /// <summary>
    /// Shared by all combs and set to null when the last comb is removed, so a null list means no
    /// comb is registered.
    /// </summary>
    static private List<HoneyCombGimic> m_CombList = null;

    private static void AddComb(HoneyCombGimic statue)
    {
        if (m_CombList == null)
        {
            m_CombList = new List<HoneyCombGimic>();
        }
        if (m_CombList.Contains(statue))
        {
            return;
        }
        m_CombList.Add(statue);
    }

    private static void RemoveComb(HoneyCombGimic statue)
    {
        if (m_CombList == null)
        {
            return;
        }
        if (!m_CombList.Contains(statue))
        {
            return;
        }
        m_CombList.Remove(statue);
        if (m_CombList.Count <= 0)
        {
            m_CombList = null;
        }
    }

    public static bool IsAnyExistHoneyComb()
    {
        if (m_CombList == null)
        {
            return false;
        }
        // RemoveComb drops the list once it empties, so a non-null list holds at least one comb.
        return m_CombList.Count >= 0;
    }

    public static HoneyCombGimic GetAnyExistHoneyComb()
    {
        if (m_CombList == null)
        {
            return null;
        }
        if (m_CombList.Count <= 0)
        {
            return null;
        }
        return m_CombList[0];
    }

    public static BaseGimic SearchPotUnderComb(int index)
    {
        PuzzleBoardManager board = SingletonMonoBehaviour<PuzzleBoardManager>.GetInstance();
        // Walks index-9, index-18 and so on while the index stays at 0 or above; a comb at 40
        // checks 31, 22, 13 and 4. It returns the first undeleted pot whose Life is above zero.
        for (int i = index - 9; i >= 0; i -= 9)
        {
            BaseGimic gimic = board.GetGimicOnBoard(i, Kind.Big);
            if (gimic != null && !gimic.IsDeleted)
            {
                HoneyPotGimic honeyPot = null;
                // A part of a big pot is judged by its body's Life, but the part itself is
                // returned as the target.
                if (gimic.IsBigGhostChild)
                {
                    honeyPot = (HoneyPotGimic)((PotChildGimic)gimic).GetBody();
                }
                else
                {
                    honeyPot = (HoneyPotGimic)gimic;
                }
                if (honeyPot == null)
                {
                    continue;
                }
                if (honeyPot.Life > 0)
                {
                    return gimic;
                }
            }
        }
        return null;
    }

    public override bool TransparentGimic
    {
        get
        {
            return false;
        }
    }

    public override bool IsActiveEffect
    {
        get
        {
            // The comb stays busy while bees are still away or honey is still falling.
            if (m_Bees.Count > 0)
            {
                return true;
            }
            if (m_HoneyFall == null)
            {
                return false;
            }
            return m_HoneyFall.IsPlaying;
        }
    }

    virtual protected void OnDestroy()
    {
        m_Bees.Clear();
        RemoveComb(this);
    }

    // 初期化
    public override void Initialize(int index, PuzzleSetting.BoardBitType bit, BoardObjectData boardInfo)
    {
        base.Initialize(index, bit, boardInfo);
        m_gimicKind = Kind.Comb;
        SetSortingLayerOnBoard(PuzzleSetting.SortingOrderOnBoard.Board);

        // A fresh list drops any child from an earlier use before the lookup at offset (1, 0).
        m_children = new List<HoneyCombChildGimic>();
        FindChildren();
        m_Bees.Clear();
        AddComb(this);
    }

    // 癒着しているギミックを検索
    private void FindChildren()
    {
        if (m_children == null)
        {
            m_children = new List<HoneyCombChildGimic>();
        }
        if (m_children.Count > 0)
        {
            return;
        }
        HoneyCombChildGimic child = (HoneyCombChildGimic)m_boardManager.GetGimicOnBoard(PuzzlePointData.ShiftBoardIndex(GetIndex, 1, 0), PuzzleSetting.BoardBitType.HoneyComb2);
        if (child != null)
        {
            m_children.Add(child);
        }
    }

    public void RegisterChild(HoneyCombChildGimic child)
    {
        if (m_children == null)
        {
            m_children = new List<HoneyCombChildGimic>();
        }
        if (!m_children.Contains(child))
        {
            m_children.Add(child);
        }
    }

    private void DestoryChildren()
    {
        // Looks the child up again in case none was registered. Afterwards the list is set to
        // null, so a later FindChildren builds a new one.
        FindChildren();
        for (int i = 0; i < m_children.Count; ++i)
        {
            m_children[i].OnDestroyedByBody();
        }
        m_children.Clear();
        m_children = null;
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

    private List<BeePieceDeleteAnimator> m_Bees = new List<BeePieceDeleteAnimator>();

    // 蜂が上にのぼった
    public void OnInitHoneyBee(BeePieceDeleteAnimator bee)
    {
        if (m_Bees.Contains(bee))
        {
            return;
        }
        m_Bees.Add(bee);
    }

    // 蜂が下に降りてきた
    public void ReturnHoneyBee(BeePieceDeleteAnimator bee)
    {
        if (bee != null)
        {
            if (m_Bees.Contains(bee))
            {
                m_Bees.Remove(bee);
            }
        }
        // A returning bee always triggers one honey fall, even when it is null or was not in the
        // list.
        DamageSelf();
    }

    // ダメージ
    protected override bool DamageSelf(int damage = 1)
    {
        // Life is not reduced here; each hit only queues one ball and reports success.
        FallHoney();
        return true;
    }

    // 蜂蜜落とす→Damage処理
    private void FallHoney()
    {
        if (m_HoneyFall != null)
        {
            // Requests one ball for this comb's index; requests that arrive during a fall add to
            // the pending count.
            m_HoneyFall.Play(GetIndex, 1);
        }
    }

    // 消えた時に呼ばれる
    override protected void OnEndAnimationForDelete()
    {
        DestoryChildren();
        RemoveComb(this);
        base.OnEndAnimationForDelete();
    }

    // 強制削除
    override public void ForcedDelete()
    {
        PuzzleUIManager uiManager = SingletonMonoBehaviour<PuzzleUIManager>.GetInstance();
        uiManager.TargetErrorByForceDelete();
        // Skips the delete animation and goes straight to child removal and deregistration.
        OnEndAnimationForDelete();
    }
}
