/*
 * Tutorial step that waits for OnUsePickel. When the tutorial message closes, it clears item
 * button focus and restores the default piece layer, then focuses the board on m_TargetIndex,
 * which GetTargetIndex also reports.
 */
using UnityEngine;

/// <summary>
/// パズルのチュートリアル-つるはしを使わせる
/// </summary>
public class PuzzleTutorialConditionUsePickel : PuzzleTutorialConditionBase
{
    /// <summary>
    /// Tile index set in the inspector, used both for the board focus and as the GetTargetIndex
    /// result.
    /// </summary>
    public int m_TargetIndex;
    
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
        (SingletonMonoBehaviour<PuzzleBoardManager>.GetInstance()).FocusTutorialModeOn(m_TargetIndex);
    }

    /// <summary>
    /// つるはしを使ったのを通知
    /// </summary>
    public override void OnUsePickel()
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
