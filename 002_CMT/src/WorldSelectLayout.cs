/*
 * Shows a world's title and star summary and reports title clicks. Set stores the category, map id
 * and world id, and OnClicked passes that same triple to the optional callback, doing nothing when
 * none was given.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class WorldSelectLayout : MonoBehaviour
{
	[SerializeField] private Text m_Title;
	[SerializeField] private StarViewer m_StarViewer;

	private AppDefine.EventType m_Category = AppDefine.EventType.Normal;
	private int m_ViewMapId = 0;
	private int m_WorldId = 0;
	private Action<AppDefine.EventType, int, int> m_OnClickedTitleCallback;

	public void Set(AppDefine.EventType category, int viewMapId, int worldId, Action<AppDefine.EventType, int, int> onClickedTitleCallback = null)
	{
		m_Category = category;
		m_ViewMapId = viewMapId;
		m_WorldId = worldId;
		m_OnClickedTitleCallback = onClickedTitleCallback;

		if (this.m_Title != null)
		{
			// The title is the localized area title followed by the world id, e.g. id 3 appends
			// "3".
			this.m_Title.text = SystemTextManager.GetText( SystemTextManager.Keywords.area_title ) + this.m_WorldId.ToString();
		}
		if (this.m_StarViewer != null)
		{
			this.m_StarViewer.SetInWorld(m_Category, m_ViewMapId, this.m_WorldId);
		}
	}

	public void OnClicked()
	{
		if (this.m_OnClickedTitleCallback != null)
		{
			this.m_OnClickedTitleCallback.Invoke(m_Category, m_ViewMapId, m_WorldId);
		}
	}
}
