/*
 * A bound stone that loses life when it is matched, bombed or hit by a skill, or when its piece is
 * hit by a skill. After each accepted hit it plays its delete animation for the new life. SetLife
 * restarts the idle animation so the sprite follows the current life.
 */
using UnityEngine;

public class StoneGimic : BaseBindGimic
{
    ////////////////////////////////////////////////////////////////////////////
    // 初期化
    override public void Initialize(int index, PuzzleSetting.BoardBitType bit, BoardObjectData boardInfo)
    {
        base.Initialize(index, bit, boardInfo);

        // 種類を専用マークにしておく
        m_gimicKind = Kind.Stone;

        // SortingLayer変更
        this.SetSortingLayerOnBoard(PuzzleSetting.SortingOrderOnBoard.Stone);

        // アニメーション開始
        PlayAnimation(GimicSpriteAnimeDataSet.Kind.Idle);
    }

    // 現在のライフに合わせたアニメーションを取得
    override protected SpriteAnimeData GetAnimationData(GimicSpriteAnimeDataSet.Kind animationName)
    {
        return SingletonMonoBehaviour<PuzzleAnimeDataList>.GetInstance().Gimic.GetData(
            PuzzleSetting.BoardBitType.Stone,
            m_life - LifeBase,
            animationName);
    }

    ////////////////////////////////////////////////////////////////////////////
    // 生成時のアニメーションを作る
    override protected PieceGenerateAnime CreateGenerateAnimation()
    {
        // Uses the same generate effect as StonePlateGimic.
        return CreateGenerateAnimation(PieceEffectPrefabList.Ids.InfinitePuzzleAttack);
    }

    // 消す時のアニメーションを作る
    override protected GimicDeleteAnimator CreateDeleteAnimation()
    {
        return CreateDeleteAnimation(PieceEffectPrefabList.Ids.StoneDelete);
    }

    ////////////////////////////////////////////////////////////////////////////
    // マッチした
    override public void OnMatched()
    {
        DamageSelf();                                   // ダメージ処理
    }

    // ピースにふれられた
    override public void OnDamagedByBomb(int execId, PuzzleSetting.ObjectDeleteKind kindOfDamagedPiece = PuzzleSetting.ObjectDeleteKind.None)
    {
        // The damaging piece kind is ignored, so any bomb deals one hit.
        DamageSelf();                                   // ダメージ処理
    }

    // スキルを使用
    override public void OnDamagedBySkill()
    {
        DamageSelf();                                   // ダメージ処理
    }

    // ピースにふれた
    override public void OnPieceDamagedBySkill()
    {
        DamageSelf();                                   // ダメージ処理
    }

    // ダメージ
    protected override bool DamageSelf(int damage = 1)
    {
        if (!base.DamageSelf(damage))
        {
            return false;
        }
        // Runs after every accepted hit, not only the last, and passes the remaining life.
        PlayAnimationForDelete(m_life);
        return true;
    }

    // ライフを設定
    override protected void SetLife(int life)
    {
        base.SetLife(life);
        PlayAnimation(GimicSpriteAnimeDataSet.Kind.Idle);
    }
}
