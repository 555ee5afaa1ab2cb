/*
 * Scene-change button that records a map scene and the inspector view mode as scene-change
 * parameters, then saves the stage selection. Its OnTransition blocks the change while a puzzle
 * check is running or a scene fade is playing.
 */
using UnityEngine;

/// <summary>
/// マイカードボタン.
/// </summary>
public class MyCardButton : TransitionButton
{
    /// <summary>
    /// マイカードシーン遷移元
    /// </summary>
    [SerializeField]
    private MapManager.ViewMode m_ViewModeFromMyCardScene = MapManager.ViewMode.None;

    // --------------------------------------------------------------------------------------.
    // Override: TransitionButton
    // --------------------------------------------------------------------------------------.
    /// <summary>
    /// 遷移待機
    /// </summary>
    protected override int PrepareTransition()
    {
        return 7;
    }

    /// <summary>
    /// シーン遷移前の準備
    /// </summary>
    protected override void SceneChangeSetting()
    {
        // Unlike CardButton, the stored origin is always a map: NormalMap unless the selected
        // event type is IP.
        AppSystemManager.SceneId _scene = AppSystemManager.SceneId.NormalMap;
        if (SingletonBase<PuzzleStageSelectInfo>.GetInstance().SelectEventType == AppDefine.EventType.IP)
        {
            // IPコラボならIPマップ
            _scene = AppSystemManager.SceneId.IPMap;
        }

        SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().SetSceneChangeParam(
                1,
                _scene);
        
        SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().SetSceneChangeParam(
                2,
                m_ViewModeFromMyCardScene);

        // 再戦するためにステージ選択情報を退避しておく
        SingletonBase<PuzzleStageSelectInfo>.GetInstance().MemorizeSelectStageInfo();
    }

    public override void OnTransition()
    {
        // Both guards return before the base method runs, so nothing is prepared or cleared while
        // either condition holds.
        if (MapUtils.isCheckGoToPuzzle) { return; }        // 処理中なら入らせない
        if (SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().IsPlaySceneFade()) { return; }        // シーン遷移中はとびだせない

        // The base runs the whole flow: PrepareTransition returns 7, and on the ChangeScene path
        // SceneChangeSetting above runs before the scene changes.
        base.OnTransition();
    }
}
