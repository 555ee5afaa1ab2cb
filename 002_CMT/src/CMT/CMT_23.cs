/// <summary>
/// Webviewお知らせ
/// </summary>
using UnityEngine;
namespace CMT
{
	/// <summary>
	/// Step 23 (FINISH_INFO_WEBVIEW): Init only sets the relative page path.
	/// </summary>
	public class CMT_23 : ShowWebview
	{
		protected override void Init()
		{
			_Url = "/game/info/index/map_guide";
		}
	}
}
