/*
 * Base for buttons that open a popup or change scene. OnTransition clears the shared init
 * parameters, asks the subclass for a target ID, and stops if the ID is negative. Otherwise it
 * opens, opens without clearing the log, pushes, or changes scene according to the inspector's
 * transition type. Subclasses fill the parameters in PrepareTransition and set scene-change
 * parameters in SceneChangeSetting, which runs only on the scene-change path.
 */
using UnityEngine;

/// <summary>
/// シーン遷移・ウィンドウを開くボタン.
/// </summary>
public class TransitionButton : ExclusionButton
{
    /// <summary>
    /// Byte-backed; a value outside these members matches no case, so only AfterTransition runs.
    /// </summary>
    public enum TransitionType : byte
    {
        OpenWindow,         // 開く
        OpenWindowWithLog,
        PushWindow,         // 「戻る(右下)」で戻って来れる
        ChangeScene,        // シーンを移動
    }

    /// <summary>
    /// 遷移タイプ
    /// </summary>
    [SerializeField]
    protected TransitionButton.TransitionType m_TransitionType = TransitionType.OpenWindow;

    /// <summary>
    /// 遷移待機
    /// </summary>
    protected virtual int PrepareTransition() { return -1; }

    /// <summary>
    /// 遷移後処理
    /// </summary>
    protected virtual void AfterTransition() {}

    /// <summary>
    /// シーン遷移前の準備
    /// </summary>
    protected virtual void SceneChangeSetting() {}

    public virtual void OnTransition()
    {
        // Cleared before PrepareTransition, so subclasses start from an empty dictionary and
        // whatever they add is what the window receives.
        PopupWindowManager.TempInitParam.Clear();
        int _openId = PrepareTransition();
        // The base PrepareTransition returns -1, so a subclass that does not override it does
        // nothing, and AfterTransition is skipped as well.
        if (_openId < 0)
        {
            // 遷移先なし
            return;
        }

        switch (m_TransitionType)
        {
            case TransitionButton.TransitionType.OpenWindow:
                {
                    SingletonMonoBehaviour<PopupWindowManager>.GetInstance().OpenWindow((PopupWindowManager.PopupKind)_openId, PopupWindowManager.TempInitParam, PopupWindowManager.WindowBackType.Default);
                }
                break;
            case TransitionButton.TransitionType.OpenWindowWithLog:
                {
                    SingletonMonoBehaviour<PopupWindowManager>.GetInstance().OpenWindowWithoutClearLog((PopupWindowManager.PopupKind)_openId, PopupWindowManager.TempInitParam, PopupWindowManager.WindowBackType.Default);
                }
                break;
            case TransitionButton.TransitionType.PushWindow:
                {
                    SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PushWindow((PopupWindowManager.PopupKind)_openId, PopupWindowManager.TempInitParam, PopupWindowManager.WindowBackType.Default);
                }
                break;
            case TransitionButton.TransitionType.ChangeScene:
                {
                    // The open window is closed and the subclass parameters are set before the
                    // scene change starts.
                    SingletonMonoBehaviour<PopupWindowManager>.GetInstance().CloseWindow();
                    SceneChangeSetting();

                    // ID 8 goes through GachaUtils.CheckMentenanceAndChangeScene instead of
                    // AppSystemManager.ChangeScene; every other ID is cast straight to a SceneId.
                    if (_openId == 8)
                    {
                        // ガシャに関しては若干特殊
                        GachaUtils.CheckMentenanceAndChangeScene(null);
                    }
                    else
                    {
                        SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().ChangeScene((AppSystemManager.SceneId)_openId);
                    }
                }
                break;
        }

        // Runs after any of the four paths, including a scene change, but never when
        // PrepareTransition returned a negative ID.
        AfterTransition();
    }
}
