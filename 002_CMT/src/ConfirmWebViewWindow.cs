using System.Collections.Generic;

/// <summary>
/// Webページを見せて確認を取るポップアップ (PopupKind.ConfirmWebView, プレハブ ConfirmWebViewWindow)
/// OptionWindow は戻るボタンの文言を 7、決定ボタンの文言を 8、決定時の処理を 9 で渡す。
/// WebViewWindow のキー (SNSLinkSettingWindow が渡す 3, 4, 5) もそのまま読む。
/// </summary>
public class ConfirmWebViewWindow : WebViewWindow
{
	public class ConfirmParam : WebViewWindow.InitParameter
	{
		public const int NegativeText	= 7;	// 戻るボタンの文言 (string)
		public const int PositiveText	= 8;	// 決定ボタンの文言 (string)
		public const int OnOK			= 9;	// 決定時の処理 (Action)
	}

	public override void Init(Dictionary<int, object> initData)
	{
		if (initData != null)
		{
			// このウィンドウのキーを WebViewWindow のキーに移して渡す
			initData = new Dictionary<int, object>(initData);
			Move(initData, ConfirmParam.NegativeText, kInit_Param_Index_Negative_Text);
			Move(initData, ConfirmParam.PositiveText, kInit_Param_Index_Positive_Text);
			Move(initData, ConfirmParam.OnOK, kInit_Param_Index_OnOK);
		}
		base.Init(initData);
	}

	private static void Move(Dictionary<int, object> initData, int from, int to)
	{
		object value;
		if (initData.TryGetValue(from, out value))
		{
			initData[to] = value;
		}
	}
}
