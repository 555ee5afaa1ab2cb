/*
 * Changes scene from a button, recording the scene to come back to and the map view mode as
 * AppSystemManager scene-change parameters, then saving the stage selection. Unlike CardButton, it
 * never records a puzzle scene as the origin. In that case it picks the IP map or the normal map
 * from the selected event type.
 */
using UnityEngine;

/// <summary>
/// ガシャボタン.
/// </summary>
public class GashaButton : TransitionButton
{
    /// <summary>
    /// ガシャシーン遷移元
    /// </summary>
    [SerializeField]
    private MapManager.ViewMode m_ViewModeFromGashaScene = MapManager.ViewMode.None;

    // --------------------------------------------------------------------------------------.
    // Override: TransitionButton
    // --------------------------------------------------------------------------------------.
    /// <summary>
    /// 遷移待機
    /// </summary>
    protected override int PrepareTransition()
    {
        // The value 8 matters: in the ChangeScene path, TransitionButton sends ID 8 through
        // GachaUtils.CheckMentenanceAndChangeScene instead of a plain ChangeScene.
        return 8;
    }

    /// <summary>
    /// シーン遷移前の準備
    /// </summary>
    protected override void SceneChangeSetting()
    {
        var _scene = SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().CurrentScene;
        // Example: leaving a puzzle scene while the selected event type is IP stores IPMap as
        // parameter 1; a non-IP event stores NormalMap. Outside puzzle scenes the current scene is
        // kept.
        if (SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().IsPuzzleScene())
        {
            if (SingletonBase<PuzzleStageSelectInfo>.GetInstance().SelectEventType == AppDefine.EventType.IP)
            {
                _scene = AppSystemManager.SceneId.IPMap;
            }
            else
            {
                _scene = AppSystemManager.SceneId.NormalMap;
            }
        }
        SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().SetSceneChangeParam(
                1,
                _scene);
        
        SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().SetSceneChangeParam(
                2,
                m_ViewModeFromGashaScene);

        // 再戦するためにステージ選択情報を退避しておく
        SingletonBase<PuzzleStageSelectInfo>.GetInstance().MemorizeSelectStageInfo();
    }
}
