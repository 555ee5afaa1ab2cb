using System;
using System.Collections.Generic;
using UnityEngine;

public class MinorConfirmWindow : PopupWindowBase
{
	public class InitParameter : PopupWindowBase.BaseParameter
	{
		/// <summary>
		/// Keys Init reads: 2 holds the gem item, 3 the close callback.
		/// </summary>
		public const int ShopGemData = 2;

		public const int Cb = 3;
	}

	private ShopGemData m_Info;

	private Action<ShopGemData, bool> m_OnCloseCallback;

	public override void Init(Dictionary<int, object> initData)
	{
		base.Init(null);
		// A missing key leaves its field null; OnClickOk then passes null or skips the callback.
		if (initData.ContainsKey(2))
		{
			m_Info = (ShopGemData)initData[2];
		}
		if (initData.ContainsKey(3))
		{
			m_OnCloseCallback = (Action<ShopGemData, bool>)initData[3];
		}
	}

	public void OnClickOk()
	{
		if (m_OnCloseCallback != null)
		{
			// OK leaves closing to the callback, passing false.
			m_OnCloseCallback(m_Info, false);
		}
	}

	public void OnClickCancel()
	{
		// Cancel pops one window and never calls the callback.
		SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PopWindow(1);
	}
}
