// Stand-in for the SmartBeat crash-reporting SDK (namespace SmartBeat, class SmartBeat). Written
// from the game's caller (UserInfoResponseParam). Nothing is reported; each call is kept in
// SmartBeat.Calls.
using System.Collections.Generic;

namespace SmartBeat
{
	public static class SmartBeat
	{
		/// <summary>呼ばれた順の記録 ("setUserId(123)")。</summary>
		public static readonly List<string> Calls = new List<string>();

		public static void setUserId(string userId)
		{
			Calls.Add("setUserId(" + userId + ")");
		}
	}
}
