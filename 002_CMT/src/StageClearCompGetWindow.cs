/*
 * Popup for the rewards of a completed stage. Init builds the message from system text, using the
 * drop-stage title or the stage title with the stage id, and fills one reward slot per reward,
 * hiding the extra slots. OnClose passes control to the callback when there is one and otherwise
 * closes and destroys the window.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class StageClearCompGetWindow : PopupWindowBase
{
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
		if (initData.ContainsKey(InitParameter.CallBack))
		{
			this.m_CallBack = (Action)initData[InitParameter.CallBack];
		}
		// The shared builder is cleared before and after use so that no text carries over between
		// users.
		AppUtils.ClearCommonStringBuilder();
		if (SingletonBase<PuzzleStageSelectInfo>.GetInstance().IsDropStage)
		{
			// For a drop stage the drop-stage title fills the placeholder; otherwise the stage
			// title comes first and the stage id fills the placeholder.
			AppUtils.CommonStringBuilder.AppendFormat(SystemTextManager.GetText(SystemTextManager.Keywords.msg_stage_clear_comp), SystemTextManager.GetText(SystemTextManager.Keywords.drop_stage_title));
		}
		else
		{
			AppUtils.CommonStringBuilder.Append(SystemTextManager.GetText(SystemTextManager.Keywords.stage_title));
			AppUtils.CommonStringBuilder.AppendFormat(SystemTextManager.GetText(SystemTextManager.Keywords.msg_stage_clear_comp), SingletonBase<PuzzleStageSelectInfo>.GetInstance().SelectStageId);
		}
		base.SetBodyText(AppUtils.CommonStringBuilder.ToString());
		AppUtils.ClearCommonStringBuilder();
		if (initData.ContainsKey(InitParameter.CompList))
		{
			this.m_CompList = (List<EventRewardInfo>)initData[InitParameter.CompList];
		}
		int compNum = 0;
		if (this.m_CompList != null)
		{
			compNum = this.m_CompList.Count;
		}
		// Slot i shows reward i only while i is below the reward count. Example: 3 slots and 1
		// reward show slot 0 and hide slots 1 and 2. Null slots are skipped.
		for (int i = 0, num = this.m_GetItems.Length; i < num; i++)
		{
			if (this.m_GetItems[i] == null)
			{
				continue;
			}
			if (i >= compNum)
			{
				this.m_GetItems[i].Hide();
				this.m_GetItems[i].gameObject.SetActive(false);
			}
			else
			{
				this.m_GetItems[i].gameObject.SetActive(true);
				this.m_GetItems[i].Show();
				this.m_GetItems[i].Set(this.m_CompList[i].PresentObject);
			}
		}
	}

	public void OnClose()
	{
		// With a callback the window does not close itself here.
		if (this.m_CallBack != null)
		{
			this.m_CallBack();
		}
		else
		{
			base.CloseAndDestroy();
		}
	}

	private List<EventRewardInfo> m_CompList;

	[SerializeField]
	private ResultGetItem[] m_GetItems;

	private Action m_CallBack;

	/// <summary>
	/// new hides the base InitParameter; keys 2 and 3 are read in Init.
	/// </summary>
	public new class InitParameter : PopupWindowBase.BaseParameter
	{
		public const int CompList = 2;

		public const int CallBack = 3;
	}
}
