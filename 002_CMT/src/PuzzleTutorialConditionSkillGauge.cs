using UnityEngine;

/// <summary>
/// パズルのチュートリアル-スキルゲージを溜めさせる
/// </summary>
public class PuzzleTutorialConditionSkillGauge : PuzzleTutorialConditionBase
{
    /// <summary>
    /// Fraction of a full gauge, 0 to 1, applied when the view is set up.
    /// </summary>
    [Range(0.0f, 1.0f)]
    /// <summary>
    /// 事前に割合分ゲージを溜めておく
    /// </summary>
    public float m_DefaultGauge;

    /// <summary>
    /// 上書きピースのインデックスを保存しておく
    /// -1はなし
    /// </summary>
    public int m_SkillPieceIndexReserve = -1;

    /// <summary>
    /// 表示に関する初期化
    /// </summary>
    public override void SetupView()
    {
        base.SetupView();

        //事前にゲージを確定
        SkillGauge.SetGaugeValueByRate(m_DefaultGauge, false);
    }

    /// <summary>
    /// ピース内に隠れてるスキルピースの駒に上書きフラグをたてる
    /// </summary>
    public override int GetReservedSkillPieceIndex ()
    {
        return m_SkillPieceIndexReserve;
    }

    /// <summary>
    /// スキルゲージがフルになったのを知らせる
    /// </summary>
    public override void OnGaugeMax()
    {
        m_IsAchieved = true;
    }
}
