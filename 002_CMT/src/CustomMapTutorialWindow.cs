/*
 * Popup window for tutorial explanations. Init instantiates the prefab chosen by the PrefabId
 * entry under m_Parent and sizes the parent to fit it plus padding. It also stores the OnClose
 * callback, which runs once the close animation finishes.
 */
using System.Collections.Generic;
using UnityEngine;

public class CustomMapTutorialWindow : PopupWindowBase
{
	[SerializeField] private GameObject[] m_DataPrefab;
	[SerializeField] private RectTransform m_Parent;
	[SerializeField] private float m_PaddingTop;
	[SerializeField] private float m_PaddingBottom;

	private System.Action _CB;

	// ウィンドウオブジェクト作成中に呼び出し - 作成するウィンドウが増えたりレイアウトを変更時はここを修正する
	public override void Init(Dictionary<int, object> initData)
	{
		base.Init(initData);

		// 初期化用のデータがnullなのはおかしいので閉じておく
		if (initData == null)
		{
			this.CloseAndDestroy();
			return;
		}
		// 初期化データを取得
		_CB = (System.Action)initData[(int)PopupCommonNoticeWindow.InputType.OnClose];
		int index = (int)initData[(int)PopupCommonNoticeWindow.InputType.PrefabId];
		ExclusionButton.ReSetAllTouchEnable();
		// An out-of-range index leaves the window open with no content.
		if (IsBoundSafe(index) && m_DataPrefab[index] != null)
		{
			GameObject inst = GameObject.Instantiate(m_DataPrefab[index]) as GameObject;
			inst.transform.SetParent(m_Parent);
			inst.transform.localScale = Vector3.one;
			RectTransform rt = inst.GetComponent<RectTransform>();
			// Example: top 40, bottom 20 and a prefab height of 300 give y = -10 and a parent
			// height of 360.
			rt.localPosition = new Vector3(0,(m_PaddingBottom - m_PaddingTop) * 0.5f,0);
			m_Parent.sizeDelta = new Vector2(m_Parent.sizeDelta.x,rt.sizeDelta.y + m_PaddingBottom + m_PaddingTop);
		}
	}
	
	bool IsBoundSafe(int idx)
	{
		if (m_DataPrefab == null)
		{
			return false;
		}
		
		return (idx >= 0 && idx < m_DataPrefab.Length);
	}

	public void OnTutorialSkip()
	{
		CMT.CustomMapTutorial.Skip();
	}

	protected override void OnCloseAnimationEnd()
	{
		base.OnCloseAnimationEnd();

		if (_CB != null)
			_CB();
	}
}
