/*
 * Hands area-tab setup and selection to each serialized AreaSelectTab and skips empty slots. Set
 * configures every tab with the world data and then applies the selection, so the tab whose own
 * area equals areaId ends up untouchable; ChangeSelect later reapplies only the selection.
 */
using UnityEngine;

public class AreaSelectLayout : MonoBehaviour
{
    [SerializeField]
    private AreaSelectTab[] m_AreaSelectTabs;

    /// <summary>
    /// Initialize.
    /// </summary>
    /// <param name="worldNode"></param>
    /// <param name="viewMapId"></param>
    /// <param name="worldId"></param>
    /// <param name="areaId"></param>
    public void Set(WorldListNode worldNode, AppDefine.EventType category, int viewMapId, int worldId, int areaId)
	{
		int cnt = m_AreaSelectTabs.Length;
		for(int i = 0; i < cnt; i++)
		{
			// Unassigned inspector slots are skipped rather than dereferenced.
			if( m_AreaSelectTabs[i] == null ) { continue; }

			m_AreaSelectTabs[i].Set(worldNode, category, viewMapId, worldId);
			m_AreaSelectTabs[i].ChangeSelect(areaId);
		}
	}

    /// <summary>
    /// Changes the select.
    /// </summary>
    /// <param name="areaId"></param>
	public void ChangeSelect(int areaId)
	{
		int cnt = m_AreaSelectTabs.Length;
		for(int i = 0; i < cnt; i++)
		{
			if( m_AreaSelectTabs[i] == null ) { continue; }
			m_AreaSelectTabs[i].ChangeSelect(areaId);
		}
	}
}
