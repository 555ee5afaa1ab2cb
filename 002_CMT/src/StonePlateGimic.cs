/*
 * A stone plate with one life for StonePlate1 and two for any other bit, which never joins
 * matches. It is damaged by adjacent matches, by bombs on its cell, and by skills on itself or its
 * piece. Bombs on adjacent pieces count only when they are color bombs. Each accepted hit plays
 * the delete animation for the remaining life, and SetLife restarts the idle animation.
 */
using UnityEngine;

public class StonePlateGimic : BaseBindGimic
{
    // ################ プロパティ ################

    // ライフのベース値（継承先で上書きして使う）
    override protected int LifeBase
    {
        get
        {
            if(m_gimicBit == PuzzleSetting.BoardBitType.StonePlate1)
            {
                return 1;
            }
            // Any bit other than StonePlate1 falls through to 2, including StonePlate2.
            return 2;
        }
    }

    // ピース以外のギミックと合わせてマッチが起こらないか
    public override bool NoMatchGimic
    {
        get
        {
            return true;
        }
    }

    // ################ public関数 ################
    ////////////////////////////////////////////////////////////////////////////
    // 初期化
    override public void Initialize(int index, PuzzleSetting.BoardBitType bit, BoardObjectData boardInfo)
    {
        base.Initialize(index, bit, boardInfo);

        // 種類を専用マークにしておく
        m_gimicKind = Kind.StonePlate;

        // SortingLayer変更
        this.SetSortingLayerOnBoard(PuzzleSetting.SortingOrderOnBoard.StonePlate);
    }

    // 現在のライフに合わせたアニメーションを取得
    override protected SpriteAnimeData GetAnimationData(GimicSpriteAnimeDataSet.Kind animationName)
    {
        // The lookup chooses between the two plate bits and uses m_life directly, while StoneGimic
        // offsets it by LifeBase.
        return SingletonMonoBehaviour<PuzzleAnimeDataList>.GetInstance().Gimic.CheckGimicBitAndGetData(
            PuzzleSetting.BoardBitType.StonePlate1,
            PuzzleSetting.BoardBitType.StonePlate2,
            m_life,
            animationName);
    }

    ////////////////////////////////////////////////////////////////////////////
    // 生成時のアニメーションを作る
    override protected PieceGenerateAnime CreateGenerateAnimation()
    {
        return CreateGenerateAnimation(PieceEffectPrefabList.Ids.InfinitePuzzleAttack);
    }

    // 消す時のアニメーションを作る
    override protected GimicDeleteAnimator CreateDeleteAnimation()
    {
        return CreateDeleteAnimation(PieceEffectPrefabList.Ids.StonePlateDelete);
    }

    // ################ override関数 ################

    // 隣接ピースがマッチした
    override public void OnMatchedAdjacentPiece(int matchId, int matchIndex, AppUtils.Direction matchDir, BasePiece.PieceColor color)
    {
        // An adjacent match of any color deals one hit; the match details are not used.
        DamageSelf();                                   // ダメージ処理
    }

    // ピースにふれられた
    override public void OnDamagedByBomb(int execId, PuzzleSetting.ObjectDeleteKind kindOfDamagedPiece = PuzzleSetting.ObjectDeleteKind.None)
    {
        // Any bomb kind on the plate's own cell deals one hit, while blasts on neighbouring cells
        // are filtered below.
        DamageSelf();                                   // ダメージ処理
    }

    // 隣接ピースにふれられた
    override public void OnDamagedAdjucentPieceByBomb(int execId, PuzzleSetting.ObjectDeleteKind kindOfDamagedPiece = PuzzleSetting.ObjectDeleteKind.None)
    {
        // Other kinds of neighbouring bomb leave the plate untouched.
        if(kindOfDamagedPiece == PuzzleSetting.ObjectDeleteKind.ColorBomb)
        {
            DamageSelf();                                   // ダメージ処理
        }
    }

    // スキルを使用
    override public void OnDamagedBySkill()
    {
        DamageSelf();                                   // ダメージ処理
    }

    // ピースがスキルを使用
    override public void OnPieceDamagedBySkill()
    {
        DamageSelf();                                   // ダメージ処理
    }

    // 削る(ダメージ)
    protected override bool DamageSelf(int damage = 1)
    {
        if(!base.DamageSelf(damage))
        {
            return false;
        }
        // Runs after every accepted hit, so a two-life plate hit twice plays the delete animation
        // twice.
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
