/*
 * On OK, closes the event-end notice; if the current scene is not the normal map, it selects a new
 * normal stage and changes to the normal map scene.
 */
using UnityEngine;

/** イベント終了のお知らせウインドウのクラス */
public class EventEndInfoWindow : PopupWindowBase
{
	// ************************************************************************
	/** 「OK」ボタンを押した */
	public void OnOk()
	{
		CloseAndDestroy();

		// 起動時以外はマップシーンへの遷移に失敗しているわけなので、マップシーンへ遷移する
		if(AppSystemManager.SceneId.NormalMap != SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().CurrentScene)
		{
			SingletonBase<PuzzleStageSelectInfo>.GetInstance().SetSelectNewNormalStage();
			SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().ChangeScene(AppSystemManager.SceneId.NormalMap);
		}
	}
}
