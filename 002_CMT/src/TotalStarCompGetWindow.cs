/*
 * Popup for total-star rewards, one reward per page. Each OnClose plays the close animation.
 * Afterwards OnCloseAnimationEnd opens the next page after 0.5 s, or on the last page calls the
 * callback or destroys the window. m_IsNextPage marks closes started by OnClose, so only those
 * advance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TotalStarCompGetWindow : PopupWindowBase
{
	protected override void Awake()
	{
		base.Awake();
		this.m_CompPageIndex = 0;
		this.m_CompPageNum = 0;
		this.m_IsEndPage = false;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
	}

	public override void Init(Dictionary<int, object> initData)
	{
		base.Init(initData);
		if (initData == null)
		{
			return;
		}
		if (initData.ContainsKey(InitParameter.CompList))
		{
			this.m_CompList = (List<EventRewardInfo>)initData[InitParameter.CompList];
		}
		if (initData.ContainsKey(InitParameter.CallBack))
		{
			this.m_CallBack = (Action)initData[InitParameter.CallBack];
		}
		if (this.m_CompList != null)
		{
			// One page per reward.
			this.m_CompPageNum = this.m_CompList.Count;
		}
		this.SetPage(0);
	}

	protected override void OnCloseAnimationEnd()
	{
		base.OnCloseAnimationEnd();
		// Closes not started by OnClose do not advance.
		if (!this.m_IsNextPage)
		{
			return;
		}
		this.m_IsNextPage = false;
		if (this.m_IsEndPage)
		{
			if (this.m_CallBack != null)
			{
				this.m_CallBack();
			}
			else
			{
				base.CloseAndDestroy();
			}
		}
		else
		{
			// A 0.5 s pause between closing one page and reopening the same window with the next.
			SimpleTimer simpleTimer = new SimpleTimer();
			simpleTimer.OnStopEvent = new Action(this.OnNextOpen);
			simpleTimer.Play(0.5f);
		}
	}

	private void OnNextOpen()
	{
		this.SetPage(this.m_CompPageIndex + 1);
		// The same instance reopens with the content of the new page.
		base.Open(false);
	}

	private void SetPage(int index)
	{
		if (index < 0)
		{
			index = 0;
		}
		if (index >= this.m_CompPageNum)
		{
			// Clamped: with 3 rewards, index 5 becomes 2.
			index = this.m_CompPageNum - 1;
		}
		this.m_CompPageIndex = index;
		EventRewardInfo eventRewardInfo = this.m_CompList[this.m_CompPageIndex];
		AppUtils.ClearCommonStringBuilder();
		// The message format is filled with the reward's NeedNum.
		AppUtils.CommonStringBuilder.AppendFormat(SystemTextManager.GetText(SystemTextManager.Keywords.msg_star_get_comp), eventRewardInfo.NeedNum);
		base.SetBodyText(AppUtils.CommonStringBuilder.ToString());
		AppUtils.ClearCommonStringBuilder();
		if (this.m_ItemName != null)
		{
			this.m_ItemName.text = ObjectDataGetUtils.GetName((ObjKind)eventRewardInfo.PresentObject.obj_kind, eventRewardInfo.PresentObject.obj_id, false);
		}
		if (this.m_ItemDetail != null)
		{
			this.m_ItemDetail.text = eventRewardInfo.presetn_text;
		}
		if (this.m_IconViewer != null)
		{
			this.m_IconViewer.SetIcon(eventRewardInfo.PresentObject);
		}
		if (this.m_ItemNum != null)
		{
			this.m_ItemNum.text = eventRewardInfo.ItemNum.ToString();
		}
		// Example: with 3 pages, index 2 is the last, so the next close ends the sequence.
		this.m_IsEndPage = (this.m_CompPageIndex >= this.m_CompPageNum - 1);
	}

	public void OnClose()
	{
		// Set before Close so that OnCloseAnimationEnd sees it.
		this.m_IsNextPage = true;
		base.Close(false);
	}

	private List<EventRewardInfo> m_CompList;

	[SerializeField]
	private Text m_ItemName;

	[SerializeField]
	private Text m_ItemDetail;

	[SerializeField]
	private ItemIconViewer m_IconViewer;

	[SerializeField]
	private Text m_ItemNum;

	private Action m_CallBack;

	private int m_CompPageIndex;

	private int m_CompPageNum;

	private bool m_IsEndPage;

	private bool m_IsNextPage;

	public new class InitParameter : PopupWindowBase.BaseParameter
	{
		public const int CompList = 2;

		public const int CallBack = 3;
	}
}
