// 不足していた定義: お知らせ (PopupKind.NewsWindow) に渡す初期化キー。
// 番号は InformationNode がお知らせを開くときのキー: 0 タイトル、2 URL、5 幅、6 高さ、7 ボタン (1 = 閉じる)。
public static class NewsWindowUI
{
	public enum MODE
	{
		TITLE		= 0,
		URL			= 2,
		WIDTH		= 5,
		HEIGHT		= 6,
		BUTTON_TYPE	= 7,
	}

	public enum ButtonType
	{
		CLOSE	= 1,
	}
}
