/*
 * A popup that instantiates one of several content prefabs under a content parent and runs a
 * one-time callback after its close animation. Init lets the base handle the title and body first,
 * then reads the callback and the prefab index.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 共通のお知らせポップアップ
/// PrefabId 番目の中身を表示して、閉じ終わったら OnClose を呼ぶ。
/// </summary>
public class PopupCommonNoticeWindow : PopupWindowBase
{
	/// <summary>
	/// 初期化キー
	/// </summary>
	public enum InputType
	{
		OnClose		= 2,	// 閉じ終わった時の処理 (Action)
		PrefabId	= 3,	// 表示する中身の番号 (int)
	}

	[SerializeField]
	private GameObject[]	m_NoticePrefabs	= null;		// 中身
	[SerializeField]
	private Transform		m_Content		= null;		// 中身の親

	private Action			m_OnClose		= null;
	private GameObject		m_Notice		= null;

	public override void Init(Dictionary<int, object> initData)
	{
		base.Init(initData);

		if (initData == null)
		{
			return;
		}

		object value;
		if (initData.TryGetValue((int)InputType.OnClose, out value))
		{
			// A value of another type becomes null, so no callback runs.
			m_OnClose = value as Action;
		}
		// Only a boxed int matches; a long or an enum value shows nothing.
		if (initData.TryGetValue((int)InputType.PrefabId, out value) && value is int)
		{
			SetNotice((int)value);
		}
	}

	private void SetNotice(int prefabId)
	{
		// The earlier content is destroyed first, so repeated Init calls do not stack content.
		if (m_Notice != null)
		{
			Destroy(m_Notice);
			m_Notice = null;
		}
		// An out-of-range index or an empty slot leaves the window with no content.
		if (m_NoticePrefabs == null || prefabId < 0 || prefabId >= m_NoticePrefabs.Length || m_NoticePrefabs[prefabId] == null)
		{
			return;
		}

		// Falls back to the window's own transform. Passing false keeps the prefab's local
		// transform values.
		m_Notice = Instantiate(m_NoticePrefabs[prefabId], m_Content != null ? m_Content : transform, false);
	}

	protected override void OnCloseAnimationEnd()
	{
		base.OnCloseAnimationEnd();

		// The callback runs once, after the base hook.
		Action callback = m_OnClose;
		m_OnClose = null;
		if (callback != null)
		{
			callback();
		}
	}
}
