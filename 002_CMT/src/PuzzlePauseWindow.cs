/*
 * Pause popup shown during a puzzle. The continue button closes the pause menu through
 * PuzzleManager and destroys the window, while the retire, retry and star-detail buttons push
 * their own popups on top of it. Init adds a sound-setting instance under m_Sound. The button
 * checker is set up before opening and cleared after the close animation ends.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;


/// <summary>
/// Puzzleポーズウインドウ
/// </summary>
public class PuzzlePauseWindow : PopupWindowBase
{
    /// <summary>
    /// ミッションボード貼り付けていくもの
    /// </summary>
    [SerializeField]
    Transform m_MissionBoardParent = null;

    /// <summary>
    /// 表示ミッションボード
    /// </summary>
    GameObject m_ViewMissionBoard = null;

    /// <summary>
    /// ハイスコアの数字
    /// </summary>
    [SerializeField]
    NumberViewer m_HighScoreNumber = null;

    /// <summary>
    /// ボタン制御
    /// </summary>
    [SerializeField]
    PuzzleWindowButtonViewChecker m_ButtonViewChecker = null;

    // BB2-527に併せて追加
    [SerializeField]
    GameObject m_Sound = null;

    /// <summary>
    /// Prefab instantiated under m_Sound in Init; nothing is added unless both fields are set.
    /// </summary>
    [SerializeField]
    GameObject m_SoundSetting = null;

    /// <summary>
    /// 星画像
    /// </summary>
    [SerializeField]
    Image [] m_StarOnImage = new Image[3];

    protected override void OnDestroy()
    {
        if( m_ViewMissionBoard != null )
        {
            // The mission board object, if set, is destroyed along with the window.
            Destroy(m_ViewMissionBoard);
        }

        m_ViewMissionBoard = null;
        base.OnDestroy();
    }

    public override void Init(Dictionary<int, object> initData)
    {
        base.Init(initData);

        if( m_Sound != null && m_SoundSetting != null )
        {
            // Each Init call adds another instance; SetParent with false keeps the prefab's local
            // layout instead of its world position.
            GameObject soundSetting = Instantiate<GameObject>(m_SoundSetting);
            soundSetting.transform.SetParent(m_Sound.transform, false);
        }
    }

    public override void Open(bool isFast = false)
    {
        if( m_ButtonViewChecker != null )
        {
            m_ButtonViewChecker.CheckActiveButton(false, false, false);
        }

        base.Open(isFast);
    }

    protected override void OnCloseAnimationEnd()
    {
        if( m_ButtonViewChecker != null )
        {
            m_ButtonViewChecker.Clear();
        }

        base.OnCloseAnimationEnd();
    }

    /// <summary>
    /// 続けるボタン
    /// </summary>
    public void OnContinue()
    {
        // PuzzleManager closes the pause menu before the window destroys itself.
        SingletonMonoBehaviour<PuzzleManager>.GetInstance().ClosePauseMenu();
        CloseAndDestroy();
    }

    /// <summary>
    /// ステージ選択に戻るボタン
    /// </summary>
    public void OnBackStageSelect()
    {
        // Pushed on top, leaving the pause window beneath; the retire window's No button calls
        // PopWindow.
        SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PushWindow(PopupWindowManager.PopupKind.PuzzleRetire, null);
    }

    /// <summary>
    /// もう一度挑戦するボタン
    /// </summary>
    public void OnRetryStage()
    {
        SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PushWindow(PopupWindowManager.PopupKind.PuzzleRetry, null);
    }

    /// <summary>
    /// スター達成条件の詳細ボタン
    /// </summary>
    public void OnOpenStarDetail()
    {
        SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PushWindow(PopupWindowManager.PopupKind.StarDetail, null);
    }
}
