/*
 * Enumerations describing card skills: the skill kind, where it triggers or applies, how targets
 * are chosen, how its effect is delayed, area, color and line variants, and how its gauge fills.
 * Every enum starts at None = 0.
 */
using UnityEngine;

public class CardSkillDefine 
{
    public enum SkillKind
    {
        None = 0,
        Line,
        Area,
        Color,
        Shuffle,
        GimicDelete,
        RandomBomb,
        Gambling,
        RandomInArea,
        ChangePiece,

        /// <summary>
        /// Other sits at 0x100, apart from the sequential kinds numbered 1 to 9.
        /// </summary>
        Other = 0x100,
    }

    public enum SkillExecPosition
    {
        None = 0,
        SkillPiece, // スキル発動したパズルの位置
        RandomPiece, // ランダムにパズルが選ばれる
        FixedPiece, // 固定で選ばれる
        Gimic, // 選ばれたギミックのみ
        All, // 全パズル
        Turn, // ターン初期化時
        Gauge, // ゲージが溜まった時
        Tap, // 任意発動
    }

    public enum SkillExecTarget
    {
        None = 0,
        Fixed, // 固定
        Random, // ランダム
        All, // 全て
        Any, // 固定時設定可能
    }

    public enum SkillExecDelayTiming
    {
        None = 0,
        NoWait,
        Time, // 時間後
        MatchAndFall, // マッチ消去、落下ストップまで
    }

    /// <summary>
    /// Selects how RandomInArea skills choose cells.
    /// </summary>
    public enum RandomInArea
    {
        None = 0,
        RandomNum,// 何マスランダム選択
        RandomArea,// 領域ランダム選択
    }

    public enum SkillColorKind
    {
        None = 0,
        Delete,
        ChangeAtoB,
        ChangeRandom,
    }

    public enum SlillLineKind
    {
        None = 0,
        Stripe,
        Border,
        Cross,
        X,
        StripeN,
        BoarderN,
        SlantingUp,
        SlantingDown,
    }

    public enum SkillGaugeAddKind
    {
        None = 0,
        Piece,// ピースを消した数分加算
        FirstMax,// 溜まりきった状態から加算
    }
}
