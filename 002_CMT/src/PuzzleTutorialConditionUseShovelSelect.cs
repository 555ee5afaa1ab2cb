/*
 * First shovel tutorial step. After the message closes, the board is focused on m_TargetIndex. The
 * step counts as achieved only when a shovel release on the board follows the select notification,
 * and Init clears both flags for a fresh attempt.
 */
using UnityEngine;

/// <summary>
/// パズルのチュートリアル-シャベルを使わせる１Step目選択部分
/// </summary>
public class PuzzleTutorialConditionUseShovelSelect : PuzzleTutorialConditionBase
{
    public int m_TargetIndex;
    /// <summary>
    /// Set by OnUseShovelSelect; a release reported before it leaves the step unachieved.
    /// </summary>
    private bool m_Selected;

    /// <summary>
    /// 初期化（パズル画面に入った時に呼ばれる）
    /// </summary>
    public override void Init()
    {
        base.Init();

        m_Selected = false;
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
        (SingletonMonoBehaviour<PuzzleBoardManager>.GetInstance()).FocusTutorialModeOn(m_TargetIndex);
    }

    /// <summary>
    /// シャベルのステップ１を選択を行ったた時に通知
    /// </summary>
    public override void OnUseShovelSelect()
    {
        m_Selected = true;
    }

    /// <summary>
    /// シャベルで対象のマスがくずれたたときに通知
    /// </summary>
    public override void OnReleasedBoardByShovel()
    {
        // Release without a prior select is ignored rather than clearing anything.
        if( m_Selected )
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
}
