/// <summary>
/// ガチャ便利関数
/// </summary>
public class GachaUtils
{
    public GachaUtils()
    {
    }

    /// <summary>
    /// メンテナンス要求、ガチャ画面へ遷移
    /// </summary>
    /// <param name="callback">コールバック</param>
    public static void CheckMentenanceAndChangeScene(BoolParameterDel callback)
    {
        // 現在のscene=Gachaなら何もしない
        var current_scene = SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().CurrentScene;
        // When the player is already in the gacha scene, the method returns at once and the
        // callback is never called.
        if (current_scene == AppSystemManager.SceneId.Gacha)
        {
            return;
        }

        // An empty request serves as a server round-trip before the scene change. On error the
        // callback gets false and the scene stays as it is.
        var connections = new Connections();

        // 適当なリクエスト
        connections.RequestEmpty(new CallbackReceiveOneData<bool>(
            (bool obj, bool isError) =>
            {
                // エラーならガチャシーンに行かないでコールバックだけ
                if (isError)
                {
                    if (null != callback)
                    {
                        callback(false);
                    }
                    return;
                }

                // The callback runs with true before the return scene is worked out and the scene
                // changes.
                if (null != callback)
                {
                    callback(true);
                }

                // 戻り先設定
                var back_scene = SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().CurrentScene;
                // パズル補正
                if (SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().IsPuzzleScene())
                {
                    // From a puzzle scene the return target becomes a map: IPMap for IP events,
                    // NormalMap for any other event type.
                    if (SingletonBase<PuzzleStageSelectInfo>.GetInstance().SelectEventType != AppDefine.EventType.IP)
                    {
                        back_scene = AppSystemManager.SceneId.NormalMap;
                    }
                    else
                    {
                        back_scene = AppSystemManager.SceneId.IPMap;
                    }
                }
                // シーン切り替え
                AppSystemManager.GetInstance().SetSceneChangeParam(1, back_scene);
                AppSystemManager.GetInstance().ChangeScene(AppSystemManager.SceneId.Gacha);
            }
        ));
    }
}
