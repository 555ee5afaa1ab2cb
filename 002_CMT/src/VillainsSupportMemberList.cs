/*
 * Scroll list of support members. SetList rebuilds the nodes from a FriendInfo list and stores the
 * reload callback that OnReload calls.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class VillainsSupportMemberList : MonoBehaviour {
	[SerializeField]
	private GameObject m_NodePrefab;
	[SerializeField]
	private AppScrollRect m_ScrollRect;

	private Action m_OnReloadCallback = null;


	public void SetList(List<FriendInfo> listData,Action OnSelectedCallback,Action OnReloadCallback) {
		// The callback is stored before the early returns, so OnReload works even when the list is
		// empty or no prefab is set.
		m_OnReloadCallback = OnReloadCallback;

		if (m_NodePrefab == null) {
			return;
		}
		// A null or empty list returns before ClearAll and leaves the existing nodes in place.
		if ((listData == null) || (listData.Count <= 0)) {
			return;
		}

		m_ScrollRect.ClearAll(true);

		for (int i = 0, max = listData.Count; i < max; i++) {
			GameObject node = GameObject.Instantiate(m_NodePrefab, Vector3.zero, Quaternion.identity) as GameObject;
			if (node == null) {
				continue;
			}
			m_ScrollRect.AddNode(node);

			SupportMemberNode memberNode = node.GetComponent<SupportMemberNode>();
			if (memberNode != null) {
				memberNode.Init(0, listData[i], OnSelectedCallback);
			}
		}

		// After the rebuild, the view goes back to the first page.
		m_ScrollRect.SetViewPage(0,false);

	}
	public void ScrollLock(bool flag) {
		if (m_ScrollRect != null) {
			m_ScrollRect.IsAutoScrollLock = flag;
		}
	}

	public void OnReload() {
		if (m_OnReloadCallback != null) {
			m_OnReloadCallback();
		}
	}

}
