/*
 * A pot with a LifeBase of 3. While any honey comb exists it ignores matches, bombs, skills and
 * damage from its parts, so only falling honey balls can hurt it. Balls in flight already count
 * against Life, and each landing removes its ball and applies one hit through DamageSelf.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class HoneyPotGimic : PotGimic
{
    protected override int LifeBase
    {
        get
        {
            return 3;
        }
    }

    public override int Life
    {
        get
        {
            // For example, m_life 3 with one ball in flight gives 2, so SearchPotUnderComb skips
            // the pot once every remaining point is covered.
            return m_life - m_FallHoneyBalls.Count;
        }
    }

    public override bool IsActiveEffect
    {
        get
        {
            return m_FallHoneyBalls.Count > 0;
        }
    }

    public override bool DeletableGimic
    {
        get
        {
            return false;
        }
    }

    private List<HoneyBall> m_FallHoneyBalls = new List<HoneyBall>();

    public override void Initialize(int index, PuzzleSetting.BoardBitType bit, BoardObjectData boardInfo)
    {
        // Cleared first so that no ball from an earlier use lowers Life.
        m_FallHoneyBalls.Clear();
        base.Initialize(index, bit, boardInfo);
    }

    public override void OnMatchedAdjacentPiece(int matchId, int matchIndex, AppUtils.Direction matchDir, BasePiece.PieceColor color)
    {
        if (HoneyCombGimic.IsAnyExistHoneyComb())
        {
            return;
        }
        base.OnMatchedAdjacentPiece(matchId, matchIndex, matchDir, color);
    }

    public override void OnDamagedByBomb(int execId, PuzzleSetting.ObjectDeleteKind kindOfDamagedPiece = PuzzleSetting.ObjectDeleteKind.None)
    {
        if (HoneyCombGimic.IsAnyExistHoneyComb())
        {
            return;
        }
        // The incoming kind is replaced with AreaBomb before it reaches the base.
        base.OnDamagedByBomb(execId, PuzzleSetting.ObjectDeleteKind.AreaBomb);
    }

    public override void OnDamagedBySkill()
    {
        if (HoneyCombGimic.IsAnyExistHoneyComb())
        {
            return;
        }
        base.OnDamagedBySkill();
    }

    public override void OnDamagedFromChildren(int execId, int childIndex, Position position)
    {
        if (HoneyCombGimic.IsAnyExistHoneyComb())
        {
            return;
        }
        base.OnDamagedFromChildren(execId, childIndex, position);
    }

    public override void OnDamagedFromChildren(int childIndex, Position position, int matchId, int matchIndex, AppUtils.Direction matchDir = AppUtils.Direction.None)
    {
        if (HoneyCombGimic.IsAnyExistHoneyComb())
        {
            return;
        }
        base.OnDamagedFromChildren(childIndex, position, matchId, matchIndex, matchDir);
    }

    public void OnInitFallHoney(HoneyBall ball)
    {
        if (m_FallHoneyBalls.Contains(ball))
        {
            return;
        }
        m_FallHoneyBalls.Add(ball);
    }

    public void OnFallHoney(HoneyBall ball)
    {
        // Only a ball registered through OnInitFallHoney can deal damage, and only once, because
        // it is removed here.
        if (!m_FallHoneyBalls.Contains(ball))
        {
            return;
        }

        m_FallHoneyBalls.Remove(ball);

        if (DamageSelf())
        {
            PlayDamageEffect(GetIndex);
            OnEndChargeEffect();
        }
    }

    // 消えた時に呼ばれる
    override protected void OnEndAnimationForDelete()
    {
        m_FallHoneyBalls.Clear();
        base.OnEndAnimationForDelete();
    }

    // ギミック状態を更新
    override protected void UpdateView()
    {
        if (m_PotLayers != null)
        {
            // Layers turn on as life drops. With LifeMax 3 and integer division, layer 1 shows at
            // m_life 2 or less (3*2/3 = 2) and layer 2 at 1 or less (3/3 = 1).
            m_PotLayers.SetActive(1, (m_life <= (LifeMax * 2 / 3)));
            m_PotLayers.SetActive(2, (m_life <= (LifeMax / 3)));
        }
    }
}
