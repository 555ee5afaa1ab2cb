// 不足していた定義: Web ビュー (PopupKind.WebView) の初期化キー。ほかの呼び出し側と同じく 0 がタイトル、2 が URL。
public enum InitParameterKeys
{
	WindowTitle		= 0,
	DestinationURL	= 2,
}
