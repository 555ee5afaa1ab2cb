using UnityEngine;

/// <summary>
/// Button that moves to the gacha scene, leaving parameters that say where it came from and which
/// gacha type to show first.
/// </summary>
public class GachaButton : TransitionButton
{
    [SerializeField]
    private MapManager.ViewMode m_ViewModeFromGashaScene = MapManager.ViewMode.None;

    [SerializeField, Header("ガチャ画面遷移時、最初に表示するガチャタイプの設定")]
    private GachaExchangeWindow.GachaType m_GachaType = GachaExchangeWindow.GachaType.Premium;

    protected override int PrepareTransition()
    {
        return (int)GachaPanel.PanelType.GashaPageList;
    }

    protected override void SceneChangeSetting()
    {
        // Records the current scene so the gacha scene knows which scene to go back to.
        SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().SetSceneChangeParam(
            (int)SceneChangeKey.FromOtherScene, SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().CurrentScene
        );
        SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().SetSceneChangeParam((int)SceneChangeKey.FromGashaSceneMapView, m_ViewModeFromGashaScene);
        SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().SetSceneChangeParam((int)SceneChangeKey.FromOtherSceneGashaType, m_GachaType);
        // Stores the selected stage so it can be restored on return.
        PuzzleStageSelectInfo.GetInstance().MemorizeSelectStageInfo();
    }
}
