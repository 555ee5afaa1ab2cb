/*
 * Fills a fixed row of board slots with the listed rewards and ticks them off one at a time as the
 * star count grows; Prepare sets the slots and the progress index, and Check advances it.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class IPCompBoardGaugeArea : MonoBehaviour {
	[SerializeField]
	private IPCompBoardItem[] m_BoardItems;

	private List<int> m_NeedStarNums;
	private int m_NowCheckEndIndex;

	public void Prepare(List<EventRewardInfo> compList, int starNum)
	{
		if (m_BoardItems == null)
		{
			return;
		}

		int viewMax = m_BoardItems.Length;
		if (compList == null || compList.Count < viewMax)
		{
			viewMax = (compList == null) ? 0 : compList.Count;
		}

		int objCount = 0;
		m_NeedStarNums = new List<int>();
		m_NowCheckEndIndex = 0;
		if (compList != null)
		{
			foreach (EventRewardInfo info in compList)
			{
				if (!info.IsRewardListView)
				{
					continue;
				}

				// Entries already reached are drawn ticked; their count becomes the next slot to
				// check, which matches that slot only when NeedNum rises along the list.
				bool isGet = (info.NeedNum <= starNum);
				IPCompBoardItem boardItem = m_BoardItems[objCount];
				if(boardItem != null)
				{
					boardItem.Set(info.PresentObject, info.NeedNum, isGet);
				}
				m_NeedStarNums.Add(info.NeedNum);

				if (isGet)
				{
					m_NowCheckEndIndex++;
				}

				objCount++;
				if (objCount >= viewMax)
				{
					break;
				}
			}
		}

		for(int i = viewMax, max = m_BoardItems.Length; i < max; ++i)
		{
			if (m_BoardItems[i] == null)
			{
				continue;
			}
			m_BoardItems[i].gameObject.SetActive(false);
		}
	}

	public void Check(int starNum)
	{
		if (m_BoardItems == null)
		{
			return;
		}

		if (m_NowCheckEndIndex < 0 || m_NowCheckEndIndex >= m_BoardItems.Length)
		{
			return;
		}

		if (m_NowCheckEndIndex >= m_NeedStarNums.Count)
		{
			return;
		}

		// At most one slot is ticked per call: with needs 3, 6 and 10 and index 1, Check(10) ticks
		// only slot 1.
		if (m_NeedStarNums[m_NowCheckEndIndex] > starNum)
		{
			return;
		}

		if (m_BoardItems[m_NowCheckEndIndex] != null)
		{
			m_BoardItems[m_NowCheckEndIndex].Check();
		}

		m_NowCheckEndIndex++;
	}
}
