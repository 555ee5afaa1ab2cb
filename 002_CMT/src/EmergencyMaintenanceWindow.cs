/*
 * Popup for an emergency maintenance notice. Init reads optional values from the init dictionary
 * (date string, start and end times, bug and fix texts, and an OK callback). It fills the body
 * text's own format string with them, then sizes the text to its preferred height. Open starts a
 * coroutine that keeps the scroll view pinned to the top while the open animation runs. OnOk runs
 * the stored callback and then closes and destroys the window.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

/** 緊急メンテでのメインメッセージウインドウのクラス */
public class EmergencyMaintenanceWindow : PopupWindowBase
{
	// ************************************************************************
	// このサブクラス内で使用するならば Set/Get で値を渡すこと

	/** 初期化パラメータのキー */
	public class InitParameter : BaseParameter
	{
		/// <summary>
		/// Each key except CallbackOnOk holds a string; CallbackOnOk must hold an Action, or the
		/// cast in Init throws.
		/// </summary>
		public const int Date				= 2;
		public const int FromTime			= 3;
		public const int ToTime				= 4;
		public const int Bugs				= 5;
		public const int Fixes				= 6;
		public const int CallbackOnOk		= 7;
	}

    [SerializeField]
    private ScrollRect _scrollRect;

	private Action _callbackOnOk;

	// ************************************************************************

	public override void Init(Dictionary<int,object> initData)
	{
		base.Init(initData);

		if (initData == null) return;

		// Without a Date key the current time is used; any supplied Date must be readable by
		// DateTime.Parse below, or Init throws.
		var dateStr         = DateTime.Now.ToString("yyyy/MM/dd HH:mm");
		var fromTimeStr		= String.Empty;
		var toTimeStr		= String.Empty;
		var bugs			= String.Empty;
		var fixes			= String.Empty;

		if (initData.ContainsKey(InitParameter.Date))
			dateStr = (string)initData[InitParameter.Date];
		if (initData.ContainsKey(InitParameter.FromTime))
			fromTimeStr = (string)initData[InitParameter.FromTime];
		if (initData.ContainsKey(InitParameter.ToTime))
			toTimeStr = (string)initData[InitParameter.ToTime];
		if (initData.ContainsKey(InitParameter.Bugs))
			bugs = (string)initData[InitParameter.Bugs];
		if (initData.ContainsKey(InitParameter.Fixes))
			fixes = (string)initData[InitParameter.Fixes];
		if (initData.ContainsKey(InitParameter.CallbackOnOk))
			_callbackOnOk = (Action)initData[InitParameter.CallbackOnOk];

		//日付のformat整形
		DateTime date = DateTime.Parse(dateStr);

		// The body text itself is the format string: {0} is month/day, {1} the abbreviated
		// weekday, {2} and {4} the start time, {3} and {5} the end time, {6} the bugs and {7} the
		// fixes.
		m_BodyText.text = string.Format (m_BodyText.text, date.ToString("MM/dd"), date.ToString("ddd"), fromTimeStr, toTimeStr, fromTimeStr, toTimeStr, bugs, fixes);

		// 文字サイズから必要な高さを得る
		m_BodyText.rectTransform.sizeDelta = new Vector2( m_BodyText.rectTransform.sizeDelta.x, m_BodyText.preferredHeight );

		// ContentSizeFitter を使用しているので、LayoutElement でサイズ調節
		m_BodyText.GetComponent<LayoutElement>().preferredHeight = m_BodyText.rectTransform.sizeDelta.y;
	}

	public override void Open(bool isFast = false)
	{
		base.Open( isFast );

		StartCoroutine( this.HoldScroll() );
	}

	// Open 演出中は ScrollRect が、元のサイズで動作していないと誤動作するため、上に固定しておく
	private IEnumerator HoldScroll()
	{
		if (this._scrollRect == null)
			yield break;

		// mAnimationFlag stays true while the open animation plays, so the scroll is reset to the
		// top every frame until the animation ends.
		while(this.mAnimationFlag)
		{
			this._scrollRect.verticalNormalizedPosition = 1f;
			yield return null;
		}
	}

	/** OKボタンを押した */
	public void OnOk()
	{
		// The callback runs before the window is closed, so it still sees the window alive.
		if (_callbackOnOk != null)
			_callbackOnOk();

		CloseAndDestroy();
	}
}
