// Stand-in for the native clipboard plug-in: Clipboard. Written from the game's caller
// (ProfileWindow). There is no system clipboard here; the copied text is kept in Clipboard.Text.
public static class Clipboard
{
	/// <summary>最後にコピーされた文字列。</summary>
	public static string Text { get; private set; }

	public static void Copy(string text)
	{
		Text = text;
	}
}
