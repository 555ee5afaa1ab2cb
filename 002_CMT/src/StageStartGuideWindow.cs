/*
 * On init, loads the stage start guide prefab from its resource path into the guide layer; the
 * close button closes the window through the popup manager.
 */
using UnityEngine;
using System.Collections.Generic;

public class StageStartGuideWindow : PopupWindowBase {
	[SerializeField]
	private Transform m_GuideLayer;

	public override void Init(Dictionary<int, object> initData) {
		base.Init(initData);

		var obj = SingletonBase<ResourceManager>.GetInstance().LoadPrefab(StageStartGuide.PREFAB_PATH);
		obj.transform.SetParent(m_GuideLayer, false);
	}

	public void OnClickClose() {
		SingletonMonoBehaviour<PopupWindowManager>.GetInstance().CloseWindow();
	}
}
