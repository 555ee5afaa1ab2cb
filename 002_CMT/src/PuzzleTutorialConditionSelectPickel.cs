/*
 * Tutorial step achieved as soon as OnSelectPickel is called; SetupView keeps the base shuffle
 * setup and then focuses the MagicalShovel item button.
 */
using UnityEngine;

/// <summary>
/// パズルのチュートリアル-つるはし選択に成功する
/// </summary>
public class PuzzleTutorialConditionSelectPickel : PuzzleTutorialConditionBase
{
    /// <summary>
    /// 表示に関する初期化
    /// </summary>
    public override void SetupView()
    {
        base.SetupView();

        (SingletonMonoBehaviour<PuzzleBoardManager>.GetInstance()).FocusTutorialItemButtonModeOn(PuzzleItemView.ItemType.MagicalShovel);
    }

    /// <summary>
    /// つるはしを選択した時に通知
    /// </summary>
    public override void OnSelectPickel()
    {
        m_IsAchieved = true;
    }
}
