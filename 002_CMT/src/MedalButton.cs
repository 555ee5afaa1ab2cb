/*
 * Button that fills PopupWindowManager.TempInitParam and returns 25 as the ID TransitionButton
 * opens or changes to.
 */
using UnityEngine;

/// <summary>
/// メダルボタン。
/// </summary>
public class MedalButton : TransitionButton
{
    // --------------------------------------------------------------------------------------.
    // Override: TransitionButton
    // --------------------------------------------------------------------------------------.
    /// <summary>
    /// 遷移待機
    /// </summary>
    protected override int PrepareTransition()
    {
        // OnTransition has already cleared the dictionary; the values for keys 2 and 3 must stay
        // until the opened window reads them.
        PopupWindowManager.TempInitParam.Clear();
        PopupWindowManager.TempInitParam.Add(2, 1);
        PopupWindowManager.TempInitParam.Add(3, null);
        return 25;
    }
}
