// Stand-in for the Adjust Unity SDK (namespace com.adjust.sdk): Adjust and AdjustEvent. Written from
// the game's caller (StartupMapSceneManager). Nothing is sent; each tracked event's token is kept
// in Adjust.TrackedEvents.
using System.Collections.Generic;

namespace com.adjust.sdk
{
	public class AdjustEvent
	{
		internal readonly string m_EventToken;

		public AdjustEvent(string eventToken)
		{
			m_EventToken = eventToken;
		}
	}

	public static class Adjust
	{
		/// <summary>trackEvent に渡されたイベントトークン(呼ばれた順)。</summary>
		public static readonly List<string> TrackedEvents = new List<string>();

		public static void trackEvent(AdjustEvent adjustEvent)
		{
			if (adjustEvent == null) return;
			TrackedEvents.Add(adjustEvent.m_EventToken);
		}
	}
}
