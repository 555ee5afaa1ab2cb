/*
 * Second shovel tutorial step. It needs both a full skill gauge and the shovel use notification,
 * in either order, before it is achieved. After the message closes, it focuses the board in shovel
 * mode on m_TargetIndex, and it reports a reserved skill piece index through
 * GetReservedSkillPieceIndex.
 */
using UnityEngine;

/// <summary>
/// パズルのチュートリアル-シャベルを使わせる２Step目選択部分
/// </summary>
public class PuzzleTutorialConditionUseShovelUse : PuzzleTutorialConditionBase
{
    public int m_TargetIndex;

    /// <summary>
    /// Returned unchanged by GetReservedSkillPieceIndex; the base class returns -1 for no
    /// reservation.
    /// </summary>
    public int m_SkillPieceIndexReserve;

    private bool m_GaugeMax;

    private bool m_UsedShovel;

    /// <summary>
    /// 初期化（パズル画面に入った時に呼ばれる）
    /// </summary>
    public override void Init()
    {
        base.Init();

        // Both flags reset so a retry needs both events again.
        m_GaugeMax = false;
        m_UsedShovel = false;
    }

    /// <summary>
    /// チュートリアルメッセージ画面が外された時に呼ばれる
    /// </summary>
    public override void OnClosedTutorialWindow()
    {
        base.OnClosedTutorialWindow();

        //コマの選択経過を破棄
        //ボードの入れ替えが演出用タイルによって実行できなくなるのを防ぐ
        (SingletonMonoBehaviour<PuzzleUIManager>.GetInstance()).ResetItemButtonFocus();
        (SingletonMonoBehaviour<PuzzleBoardManager>.GetInstance()).ChangePieceLayerOnDefaultView();

        //フォーカスタイルモードに入れてやる
        (SingletonMonoBehaviour<PuzzleBoardManager>.GetInstance()).FocusTutorialShovelModeOn(m_TargetIndex);
    }

    /// <summary>
    /// スキルゲージがフルになったのを知らせる
    /// </summary>
    public override void OnGaugeMax()
    {
        m_GaugeMax = true;

        // Same check as in OnUseShovelUse, so whichever event comes second sets the flag.
        if( m_GaugeMax && m_UsedShovel )
        {
            m_IsAchieved = true;
        }
    }

    /// <summary>
    /// 対象タイルの番号
    /// </summary>
    public override int GetTargetIndex()
    {
        return m_TargetIndex;
    }

    /// <summary>
    /// ピース内に隠れてるスキルピースの駒に上書きフラグをたてる
    /// </summary>
    public override int GetReservedSkillPieceIndex()
    {
        return m_SkillPieceIndexReserve;
    }

    /// <summary>
    /// シャベルで対象のマスがくずれたたときに通知
    /// </summary>
    public override void OnUseShovelUse()
    {
        m_UsedShovel = true;

        if( m_GaugeMax && m_UsedShovel )
        {
            m_IsAchieved = true;
        }
    }
}
