/*
 * Tutorial step achieved as soon as OnSelectShovel is called; SetupView keeps the base shuffle
 * setup and then focuses the MagicalRod item button.
 */
using UnityEngine;

/// <summary>
/// パズルのチュートリアル-シャベル選択に成功する
/// </summary>
public class PuzzleTutorialConditionSelectShovel : PuzzleTutorialConditionBase
{
    /// <summary>
    /// 表示に関する初期化
    /// </summary>
    public override void SetupView()
    {
        base.SetupView();

        (SingletonMonoBehaviour<PuzzleBoardManager>.GetInstance()).FocusTutorialItemButtonModeOn(PuzzleItemView.ItemType.MagicalRod);
    }

    /// <summary>
    /// シャベルを選択した時に通知
    /// </summary>
    public override void OnSelectShovel()
    {
        m_IsAchieved = true;
    }
}
