/*
 * Tutorial step achieved when any skill use is reported; unlike the tool steps, it focuses the
 * board on m_TargetIndex in SetupView, right after the base shuffle setup.
 */
using UnityEngine;

/// <summary>
/// パズルのチュートリアル-スキルを使わせる
/// </summary>
public class PuzzleTutorialConditionUseSkill : PuzzleTutorialConditionBase
{
    public int m_TargetIndex;

    public override void SetupView()
    {
        base.SetupView();

        //フォーカスタイルモードに入れてやる
        (SingletonMonoBehaviour<PuzzleBoardManager>.GetInstance()).FocusTutorialModeOn(m_TargetIndex);
    }

    /// <summary>
    /// スキルが使われた時に通知
    /// </summary>
    public override void OnUsedSkill()
    {
        m_IsAchieved = true;
    }

    /// <summary>
    /// 対象タイルの番号
    /// </summary>
    public override int GetTargetIndex()
    {
        return m_TargetIndex;
    }
}
