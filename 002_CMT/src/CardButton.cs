/*
 * Changes scene through TransitionButton's ChangeScene path. Before the change it stores two
 * AppSystemManager scene-change parameters: the scene being left and the inspector's map view
 * mode. It also saves the current puzzle stage selection.
 */
using UnityEngine;

/// <summary>
/// カードボタン.
/// </summary>
public class CardButton : TransitionButton
{
    /// <summary>.
    /// カードシーン遷移元
    /// </summary>
    [SerializeField]
    private MapManager.ViewMode m_ViewModeFromCardScene = MapManager.ViewMode.None;

    // --------------------------------------------------------------------------------------.
    // Override: TransitionButton
    // --------------------------------------------------------------------------------------.
    /// <summary>
    /// 遷移待機
    /// </summary>
    protected override int PrepareTransition()
    {
        // TransitionButton.OnTransition uses this ID as a popup kind or as a scene ID, depending
        // on m_TransitionType; any value of zero or more starts a transition.
        return 7;
    }

    /// <summary>
    /// シーン遷移前の準備
    /// </summary>
    protected override void SceneChangeSetting()
    {
        // TransitionButton calls this before ChangeScene, so CurrentScene is still the scene being
        // left when it is stored as parameter 1.
        SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().SetSceneChangeParam(
                1,
                SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().CurrentScene);
        
        SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().SetSceneChangeParam(
                2,
                m_ViewModeFromCardScene);

        // 再戦するためにステージ選択情報を退避しておく
        SingletonBase<PuzzleStageSelectInfo>.GetInstance().MemorizeSelectStageInfo();
    }
}
