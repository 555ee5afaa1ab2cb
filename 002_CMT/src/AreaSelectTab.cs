/*
 * A tab bound to one fixed area, 1 to 3, that shows a "world-area" caption and blocks its own
 * touch while selected.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class AreaSelectTab : ExclusionButton
{
    private WorldListNode m_WorldNode;

    [SerializeField]
    private Text m_CaptionText;
    [SerializeField]
    private StarViewer m_StarViewer;

    [SerializeField, Range(1, 3)]
    private int m_AreaId = 1;

    public void Set(WorldListNode worldNode, AppDefine.EventType category, int viewMapId, int worldId)
    {
        m_WorldNode = worldNode;
        if (m_CaptionText != null)
            m_CaptionText.text = worldId + "-" + m_AreaId;
    }
    
	public void ChangeSelect(int areaId)
	{
        // Example: with m_AreaId 2, ChangeSelect(2) turns touch off and ChangeSelect(1) turns it
        // back on.
        SetTouchActive(m_AreaId != areaId);
	}
	
	public void OnSelectTab()
	{
    }
}
