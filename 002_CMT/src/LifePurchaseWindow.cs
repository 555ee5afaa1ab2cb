/*
 * Shows a popup with two life purchase nodes, built from the normal and the infinity info, inside
 * a scroll view. Init builds the nodes. Open has each node run its count check and locks
 * auto-scroll at page 0 until the open animation ends. Picking a node pushes a confirm popup that
 * carries that node's info through the shared TempInitParam dictionary.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// ライフ購入モーダル
/// </summary>
public class LifePurchaseWindow : PopupWindowBase
{
	[SerializeField]
	private AppScrollRect m_ScrollRect;
	[SerializeField]
	private GameObject m_NodePrefab;

	private List<LifePurchaseNode> m_NodeList;

	/// <summary>
	/// When isPush is true, this window is stacked on the current one; otherwise it opens without
	/// clearing the window log. Either way it receives whatever TempInitParam holds at this moment.
	/// </summary>
	public static void ConnectAndOpen(bool isPush)
	{
		AppSystemManager.GetInstance().TouchEventOff();
		AppSystemManager.GetInstance().TouchEventOn();

		if (isPush)
		{
			PopupWindowManager.GetInstance().PushWindow(PopupWindowManager.PopupKind.LifePurchase, PopupWindowManager.TempInitParam);
		}
		else
		{
			PopupWindowManager.GetInstance().OpenWindowWithoutClearLog(PopupWindowManager.PopupKind.LifePurchase, PopupWindowManager.TempInitParam);
		}
	}

	public override void Init(Dictionary<int, object> initData)
	{
		base.Init(initData);

		// With null init data no nodes are built, so m_NodeList stays null and Open skips the node
		// loop.
		if (initData == null)
		{
			return;
		}

		CreateList();
	}

	private void CreateList()
	{
		if (m_NodePrefab == null)
		{
			return;
		}

		m_NodeList = new List<LifePurchaseNode>();

		var node = CreateAnadAddNode(LifePurchaseInfo.NormalInfo);
		if (node != null)
		{
			m_NodeList.Add(node);
		}

		node = CreateAnadAddNode(LifePurchaseInfo.InfinityInfo);
		if (node != null)
		{
			m_NodeList.Add(node);
		}
	}

	private LifePurchaseNode CreateAnadAddNode(LifePurchaseInfo info)
	{
		if (m_NodePrefab == null)
		{
			return null;
		}

		var obj = Instantiate(m_NodePrefab, Vector3.zero, Quaternion.identity) as GameObject;
		if (m_ScrollRect != null)
		{
			m_ScrollRect.AddNode(obj);
		}
		var node = obj.GetComponent<LifePurchaseNode>();
		if (node == null)
		{
			return null;
		}

		node.Init(this, info);
		return node;
	}

    /// <summary>
    /// 開く（アニメーション開始）
    /// </summary>
    public override void Open(bool isFast = false)
	{
		if (m_NodeList != null)
        {
            int cnt = m_NodeList.Count;
            for (int i = 0; i < cnt; i++)
            {
                m_NodeList[i].CheckOverNum();
            }
        }

		if (m_ScrollRect != null)
		{
			m_ScrollRect.IsAutoScrollLock = true;
			m_ScrollRect.SetViewPage(0, false);
		}

		base.Open(isFast);
	}

    /// <summary>
    /// 完全に開いた時に実行されるハンドラ
    /// </summary>
    protected override void OnOpenAnimationEnd()
	{
		base.OnOpenAnimationEnd();

		if (m_ScrollRect != null)
		{
			m_ScrollRect.IsAutoScrollLock = false;
		}
	}

	public void OnPurchase(LifePurchaseInfo info)
	{
		// The shared TempInitParam is cleared first so that leftover keys do not reach the confirm
		// window; key 2 carries the chosen info.
		PopupWindowManager.TempInitParam.Clear();
		PopupWindowManager.TempInitParam.Add(2, info);
		PopupWindowManager.GetInstance().PushWindow(PopupWindowManager.PopupKind.LifePurchaseConfirm, PopupWindowManager.TempInitParam);
	}

	public void OnClose()
	{
		PopupWindowManager.GetInstance().PopWindow();
	}

	public void OnRequestFriend()
	{

	}
}
