/*
 * List entry for one world: Init shows the localized area title plus the world id and the world's
 * stars, and OnClicked hands the stored category, map id and world id to the callback from Init,
 * if there is one.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class WorldSelectListNode : MonoBehaviour
{
	[SerializeField] private Text m_Title;
	[SerializeField] private StarViewer m_StarViewer;

	Action<AppDefine.EventType, int, int> m_OnClickedCallback;
	private AppDefine.EventType m_Category = AppDefine.EventType.Normal;
	private int m_MapId = 0;
	private int m_WorldId = 0;

	public void Init(AppDefine.EventType category, int mapId, int worldId, Action<AppDefine.EventType, int, int> onClickedCallback)
	{
		// Init must run before OnClicked; until then the callback is null and a click does
		// nothing.
		m_OnClickedCallback = onClickedCallback;
		m_Category = category;
		m_MapId = mapId;
		m_WorldId = worldId;

		if( this.m_Title != null )
		{
			this.m_Title.text = SystemTextManager.GetText( SystemTextManager.Keywords.area_title ) + this.m_WorldId.ToString();
		}

		if( this.m_StarViewer != null )
		{
			this.m_StarViewer.SetInWorld(m_Category, m_MapId, this.m_WorldId);
		}
	}

	public void OnClicked()
	{
		if (this.m_OnClickedCallback != null)
		{
			this.m_OnClickedCallback.Invoke(m_Category, m_MapId, m_WorldId);
		}
	}
}
