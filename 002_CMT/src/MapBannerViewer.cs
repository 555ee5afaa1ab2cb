/*
 * Runs a carousel of map banners from the map_banner API list with at most three MapBannerNode
 * pages. The middle page (DEFAULT_VIEW_INDEX) shows the current banner and the outer pages show
 * the previous and next ones, wrapping around the list. After each snap the nodes are refilled and
 * the scroller is put back on the middle page, so scrolling can go on in either direction. With
 * one banner only one node is made and the cursors stay hidden. A timer scrolls one page forward
 * after m_AutoScrollTime and restarts on every page update.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class MapBannerViewer : SingletonMonoBehaviour<MapBannerViewer>
{
	const int BANNER_NODE_MAX = 3;
	const int DEFAULT_VIEW_INDEX = 1;

	[SerializeField]
	private AppScrollRect m_ScrollRect;
	[SerializeField]
	private PagePointViewer m_PagePoint;
	[SerializeField]
	private GameObject m_NodeSrcPrefab;
	/// <summary>
	/// Slot i shows banner current + (i - 1): slot 0 the previous, slot 1 the current, slot 2 the
	/// next; slots not created stay null.
	/// </summary>
	private MapBannerNode[] m_Banners = new MapBannerNode[BANNER_NODE_MAX];
	[SerializeField]
	private ExclusionButton[] m_Cursors = new ExclusionButton[2];

	private List<News> m_BannerNews;
	private int m_BannerNewsNum;
	private int m_CurrentBannerNewsIndex;
	
	[SerializeField]
	private float m_AutoScrollTime = 30f;
	private SimpleTimer m_AutoScrollTimer = new SimpleTimer();

	protected override void Initialize()
	{
		if (m_ScrollRect != null)
		{
			m_ScrollRect.AddSnapScrollEndEvent(OnSnapScrollEnd);
			m_ScrollRect.enabled = false;

		}

		ClearBannerView();
	}

	protected override void Release()
	{
		CancelAutoScroll();

		if (m_ScrollRect != null)
		{
			m_ScrollRect.ClearAll(true);
		}

		m_Banners = null;
		m_BannerNewsNum = 0;
		m_CurrentBannerNewsIndex = 0;
	
		MapBannerNode.ClearBannerCache();
	}

	public void PrepareBannerView()
	{
		ClearBannerView();

		if (!SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData.ContainsKey(ApiDataType.map_banner))
		{
			return;
		}
	
		// ID順に入っていることが前提
		var news_banner = SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData[ApiDataType.map_banner] as List<News>;
		if (news_banner == null || news_banner.Count <= 0)
		{
			return;
		}

		if (m_ScrollRect == null) 
		{
			return;
		}

		m_ScrollRect.enabled = true;
		m_BannerNews = news_banner;
		m_BannerNewsNum = news_banner.Count;
		m_CurrentBannerNewsIndex = 0;

		if (1 < m_BannerNewsNum && m_Cursors != null) {
			for (int i = 0; i < 2; ++i) {
				m_Cursors[i].Show();
			}
		}

		if (m_NodeSrcPrefab != null)
		{
			for (int i = 0; i < BANNER_NODE_MAX; i++)
			{
				// With a single banner only slot 0 is created; ShiftBannerNewsIndex returns
				// indices unchanged for one banner, so that slot still shows banner 0.
				if (i != 0 && m_BannerNewsNum <= 1)
				{
					continue;
				}

				// 複製
				GameObject newObj = GameObject.Instantiate(m_NodeSrcPrefab) as GameObject;
				m_Banners[i] = newObj.GetComponent<MapBannerNode>();
				m_ScrollRect.AddNode(newObj);
			}
		}

		if (m_PagePoint != null) 
		{
			m_PagePoint.Init(m_BannerNewsNum);
		}

		UpdateViewPage(m_CurrentBannerNewsIndex);
	}
	
	private void ClearBannerView()
	{
		if (m_ScrollRect != null)
		{
			m_ScrollRect.ClearAll(true);
			m_ScrollRect.enabled = false;
		}

		for (int i = 0; i < BANNER_NODE_MAX; i++)
		{
			m_Banners[i] = null;
		}

		if (m_PagePoint != null) 
		{
			m_PagePoint.Delete();
		}

		m_BannerNews = null;
		m_BannerNewsNum = 0;
		m_CurrentBannerNewsIndex = 0;

		if (m_Cursors != null) {
			for (int i = 0; i < 2; ++i) {
				m_Cursors[i].Hide();
			}
		}
	}
	
	private void OnSnapScrollEnd(int indexH, int indexV)
	{
		Log.i("@@@ OnSnapScrollEndEvent(" + indexH + ")");
		// Landing on page 2 moves forward one and page 0 back one, e.g. with 4 banners and current
		// 3, page 2 gives Shift(3, 1) = 0; settling on the middle page changes nothing.
		if (indexH != DEFAULT_VIEW_INDEX && m_Banners[indexH] != null)
		{
			UpdateViewPage(ShiftBannerNewsIndex(m_CurrentBannerNewsIndex, indexH - DEFAULT_VIEW_INDEX));
		}
	}

	private void UpdateViewPage(int selectBannerIndex)
	{
		// Wraps by one step only: -1 becomes the last banner and the count becomes 0.
		if (selectBannerIndex < 0)
		{
			selectBannerIndex = m_BannerNewsNum - 1 ;
		}
		
		if (selectBannerIndex >= m_BannerNewsNum)
		{
			selectBannerIndex = 0;
		}

		m_CurrentBannerNewsIndex = selectBannerIndex;
		if (m_PagePoint != null) 
		{
			m_PagePoint.SelectPage(m_CurrentBannerNewsIndex);
		}

		//banner表示
		for (int i = 0; i < BANNER_NODE_MAX; i++)
		{
			if (m_Banners[i] == null)
			{
				continue;
			}

			Log.i(" @@ UpdateViewPage:" + ShiftBannerNewsIndex(selectBannerIndex, i - DEFAULT_VIEW_INDEX) + "(" + selectBannerIndex + ")");
			m_Banners[i].SetBanner(m_BannerNews[ShiftBannerNewsIndex(selectBannerIndex, i - DEFAULT_VIEW_INDEX)]);
		}

		if (m_ScrollRect != null)
		{
			m_ScrollRect.SetViewPage(DEFAULT_VIEW_INDEX);
		}

		SetAutoScroll();
	}

	private int ShiftBannerNewsIndex(int index, int shift)
	{
		if (m_BannerNewsNum <= 1)
		{
			return index;
		}

		// Large shifts are reduced modulo the count keeping their sign: with 5 banners a shift of
		// -7 becomes -2, and from index 1 that gives -1, wrapped to 4.
		if (Mathf.Abs(shift) >= m_BannerNewsNum)
		{
			int sign = 1;
			if (shift < 0)
			{
				sign = -1;
			}

			shift = (Mathf.Abs(shift) % m_BannerNewsNum) * sign;
		}

		index += shift;

		if (index < 0)
		{
			index += m_BannerNewsNum;
		}

		if (index >= m_BannerNewsNum)
		{
			index -= m_BannerNewsNum;
		}

		return index;
	}

	public void OnShiftBannerNews(int shift)
	{
		// Cursor presses are ignored while an animated snap is running.
		if (m_ScrollRect != null && m_ScrollRect.IsSnapAutoScrolling)
		{
			return;
		}

		if (m_ScrollRect != null)
		{
			// Animates to the neighbouring page; the banner contents change in OnSnapScrollEnd
			// when the snap lands.
			m_ScrollRect.SetViewPage(DEFAULT_VIEW_INDEX + shift, true);
		}
		else
		{
			int nextIndex = ShiftBannerNewsIndex(m_CurrentBannerNewsIndex, shift);
			UpdateViewPage(nextIndex);
		}
	}

	void SetAutoScroll() 
	{
		CancelAutoScroll();

		// 自動スクロール
		m_AutoScrollTimer.OnStopEvent = OnAutoScroll;
		m_AutoScrollTimer.Play(m_AutoScrollTime);
	}

	/// <summary>
	/// The timer is only restarted by UpdateViewPage, so if this skips because a snap is running,
	/// the next auto scroll waits until a snap lands off the middle page.
	/// </summary>
	void OnAutoScroll() 
	{
		CancelAutoScroll();

		if (m_ScrollRect == null)
		{
			return;
		}

		if (m_ScrollRect.IsSnapAutoScrolling)
		{
			return;
		}

		m_ScrollRect.SetViewPage(DEFAULT_VIEW_INDEX + 1, true);
	}

	void CancelAutoScroll()
	{
		m_AutoScrollTimer.OnStopEvent = null;
		m_AutoScrollTimer.Stop();
	}
}
