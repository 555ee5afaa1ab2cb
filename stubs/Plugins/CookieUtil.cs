// Stand-in for the native cookie plug-in: CookieUtil. Written from the game's callers (OptionWindow,
// SNSLinkSettingWindow), which reset the web view's cookies before opening one. There is no web
// view here; the resets are counted in CookieUtil.ResetCount.
public static class CookieUtil
{
	public static int ResetCount { get; private set; }

	public static void Reset()
	{
		ResetCount++;
	}
}
