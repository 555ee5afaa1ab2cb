/*
 * Sends the player to the gacha scene. PrepareTransition returns the gacha scene id.
 * SceneChangeSetting stores the current scene as the target id, plus the inspector's view mode and
 * starting gacha type, and records the selected stage info.
 */
using UnityEngine;

public class GachaButton : TransitionButton
{
    [SerializeField]
    private MapManager.ViewMode m_ViewModeFromGashaScene = MapManager.ViewMode.None;

    [SerializeField, Header("ガチャ画面遷移時、最初に表示するガチャタイプの設定")]
    private GachaExchangeWindow.GachaType m_GachaType = GachaExchangeWindow.GachaType.Premium;

    protected override int PrepareTransition()
    {
        // ChangeScene でこの番号 (= SceneId.Gacha) はメンテナンス確認を経てガチャシーンへ行く
        return (int)AppSystemManager.SceneId.Gacha;
    }

    protected override void SceneChangeSetting()
    {
        // The scene being left is stored so the gacha side knows where it came from.
        SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().SetSceneChangeParam(
            (int)AppSystemManager.SceneChangeParam.Scene_TargetId, SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().CurrentScene
        );
        SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().SetSceneChangeParam((int)AppSystemManager.SceneChangeParam.ViewMode, m_ViewModeFromGashaScene);
        SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().SetSceneChangeParam((int)AppSystemManager.SceneChangeParam.Scene_SubId, m_GachaType);
        PuzzleStageSelectInfo.GetInstance().MemorizeSelectStageInfo();
    }
}
