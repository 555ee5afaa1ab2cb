/*
 * Confirms leaving a puzzle stage: No pops this popup, Yes has PuzzleManager retire the stage and
 * then closes the window through PopupWindowManager.
 */
using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// 撤退ウィンドウ
/// </summary>
public class PuzzleRetireWindow : PopupWindowBase
{
    /// <summary>
    /// 開く
    /// </summary>
    public override void Open(bool isFast = false)
    {
        base.Open(isFast);
    }

    /// <summary>
    /// 「いいえ」ボタン
    /// </summary>
    public void OnNo()
    {
        SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PopWindow();
    }

    /// <summary>
    /// 「はい」ボタン
    /// </summary>
    public void OnRetireStage()
    {
        SingletonMonoBehaviour<PuzzleManager>.GetInstance().RetireStage();
        SingletonMonoBehaviour<PopupWindowManager>.GetInstance().CloseWindow();
    }
}
