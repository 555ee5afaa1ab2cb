/*
 * Keeps one PagePoint per page under a parent and marks the current page's point as selected.
 */
using UnityEngine;
using System.Collections.Generic;

public class PagePointViewer : MonoBehaviour
{
	[SerializeField]
	private Transform m_PointParent;
	[SerializeField]
	private GameObject m_PointPrefab;

	private int m_ViewPage = 0;
	private int m_PageNum = 0;

	private List<PagePoint> m_Points = new List<PagePoint>();

	public void Init(int pageNum)
	{
		if(pageNum <= 0)
		{
			Delete();

			return;
		}

		// Resizing reuses existing points: going from 5 pages to 3 destroys the last two, and
		// going from 3 to 5 instantiates two more.
		for (int i = m_PageNum - 1; i >= pageNum; --i)
		{
			if (m_Points[i] == null)
			{
				continue;
			}

			GameObject obj = m_Points[i].gameObject;
			m_Points.RemoveAt(i);
			Object.Destroy(obj);
		}

		if (m_PointPrefab != null)
		{
			for (int i = m_PageNum; i < pageNum; i++)
			{
				GameObject obj = Object.Instantiate(m_PointPrefab);
				obj.transform.SetParent(m_PointParent, false);

				m_Points.Add(obj.GetComponent<PagePoint>());
			}
		}
		
		// Resetting to -1 makes the following SelectPage(0) always refresh every point.
		m_ViewPage = -1;
		m_PageNum = pageNum;

		SelectPage(0);
	}

	public void Delete()
	{
		for (int i = m_PageNum - 1; i >= 0; i--)
		{
			if (m_Points[i] == null)
			{
				continue;
			}

			Object.Destroy(m_Points[i].gameObject);
		}

		m_Points.Clear();

		m_ViewPage = 0;
		m_PageNum = 0;
	}
	
	public void SelectPage(int page)
	{
		if(m_ViewPage == page)
		{
			return;
		}

		for (int i = 0; i < m_PageNum; ++i)
		{
			if (m_Points[i] == null)
			{
				continue;
			}

			// A page outside 0 to m_PageNum - 1 leaves every point unselected.
			m_Points[i].Selected( i == page );
		}

		m_ViewPage = page;
	}
}
