/*
 * Creates one FriendHighScoreNode per ranking entry under a parent transform, and can remove its
 * own GameObject when there is nothing to show. Show stores whether that removal is allowed, and
 * Set checks the data and the prefab before building nodes.
 */
using UnityEngine;

public class FriendHighScoreView : MonoBehaviour
{
	private const int RANKING_MAX = 3;
	private const int NEED_DATA_NUM = 3;

	[SerializeField]
	private Transform m_NodeParent;
	[SerializeField]
	private GameObject m_NodeSrcPrefab;

	//================================================================================
	// リファレンス
	//================================================================================
	private GameObject[] m_NodeObjects; // 生成したランキングのぼたん

	private bool m_IsNodataDestroy = false;

	public void Show(AppDefine.EventType eventType, int eventId, int stageId, bool isNodataDestroy)
	{
		m_IsNodataDestroy = isNodataDestroy;
	}

	private void Set(RankingInfo[] infos)
	{
		// Null or empty data, a missing prefab, or fewer than NEED_DATA_NUM entries all stop here,
		// each through AutoDestroy.
		if (infos == null || infos.Length <= 0) 
		{
			AutoDestroy();

			return;
		}

		if (m_NodeSrcPrefab == null)
		{
			AutoDestroy();

			return;
		}

		int length = infos.Length;

		if ( length < NEED_DATA_NUM )
		{
			AutoDestroy();

			return;
		}

		m_NodeObjects = new GameObject[length];

		for (int i = 0; i < length; i++)
		{
			m_NodeObjects[i] = Instantiate(m_NodeSrcPrefab) as GameObject;

			if (m_NodeObjects[i] == null)
			{
				continue;
			}

			FriendHighScoreNode node = m_NodeObjects[i].GetComponent<FriendHighScoreNode>();
			if (node != null)
			{
				node.Set(infos[i]);
			}

			if (m_NodeParent != null)
			{
				// Passing false keeps the prefab's local layout instead of its world position.
				m_NodeObjects[i].transform.SetParent(m_NodeParent, false);
			}
		}
	}

	private void AutoDestroy()
	{
		if( ! m_IsNodataDestroy )
		{
			return;
		}

		m_IsNodataDestroy = false;

		Destroy( gameObject );
	}
}
