/*
 * Singleton holding an inspector-editable table of font styles keyed by StyleType, and applying
 * one to a UI Text. SetAppFontStyleToText looks up the entry through GetAppFontStyle, then sets
 * the size and colour. Every size value except Custom is itself the point size; Custom uses the
 * entry's own size. When the singleton, its table or a matching entry is missing, the text is left
 * unchanged.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// フォントの問題
/// </summary>
public class FontStyleSetting : SingletonMonoBehaviour<FontStyleSetting>
{
	/// <summary>
	/// フォントサイズ設定
	/// </summary>
	public enum SizeType : byte
	{
		/// <summary>
		/// Custom is the marker for using m_CustomSize; every other value is used directly as the
		/// point size, e.g. Large sets fontSize 24.
		/// </summary>
		Custom	= 0,
		Tiny	= 8,
		Small	= 12,
		Midium	= 16,
		Large	= 24,
	}

	/// <summary>
	/// スタイル種別
	/// </summary>
	public enum StyleType
	{
		/// <summary>
		/// Normal has no entry in the default table, so the lookup returns null and a Text given
		/// this style keeps its own size and colour.
		/// </summary>
		Normal		= -1,
		WindowTitle	= 0,		// ウィンドウのタイトル
		WindowButton,			// ウィンドウのボタン
		WindowTextL,			// ウィンドウのテキスト文言(大)
		WindowTextM,			// ウィンドウのテキスト文言(中)
		WindowTextS,			// ウィンドウのテキスト文言(小)
		WindowTextLL,			// ウィンドウのテキスト文言(超大)

		Max,
	}

	/// <summary>
	/// フォントのスタイル情報
	/// </summary>
	[System.Serializable]
	public class AppFontStyle
	{
		public string		m_StyleName		= string.Empty;		// スタイル名（主にデバッグ用）
		public StyleType	m_Style			= StyleType.Normal;	// スタイル種別
		public SizeType		m_SizeType		= SizeType.Custom;	// フォントサイズの種類.
		/// <summary>
		/// Only applied when greater than zero; 0 leaves the text's current size in place.
		/// </summary>
		public int			m_CustomSize	= 0;				// 任意のサイズ
		public Color		m_Color			= Color.black;		// 色

		public AppFontStyle(StyleType style)
		{
			m_StyleName		= style.ToString();
			m_Style			= style;
			m_SizeType		= SizeType.Custom;
			m_CustomSize	= 0;
			m_Color			= Color.black;
		}
	}

	/// <summary>スタイル一覧</summary>
	[SerializeField]
	AppFontStyle[] m_AppFontStyles = new AppFontStyle[]
	{
	 	new AppFontStyle(StyleType.WindowTitle),
		new AppFontStyle(StyleType.WindowButton),
		new AppFontStyle(StyleType.WindowTextL),
		new AppFontStyle(StyleType.WindowTextM),
		new AppFontStyle(StyleType.WindowTextS),
		new AppFontStyle(StyleType.WindowTextLL),
	};

	/// <summary>
	/// フォントにスタイルを適応する
	/// </summary>
	public static void SetAppFontStyleToText(StyleType style,Text text)
	{
		if(text == null)
		{
			return;
		}

		AppFontStyle appFontStyle = GetAppFontStyle(style);
		if(appFontStyle == null)
		{
			return;
		}

		// フォントサイズの指定
		if((byte)appFontStyle.m_SizeType == (byte)SizeType.Custom)
		{
			// 指定のフォントサイズを設定する
			if (appFontStyle.m_CustomSize > 0)
			{
				// With Custom and a size of 0 or less, only the colour below changes.
				text.fontSize	= appFontStyle.m_CustomSize;
			}
		}
		else
		{
			// サイズタイプに沿ったフォントサイズを設定
			text.fontSize = (int)appFontStyle.m_SizeType;
		}

		// 色を設定
		text.color = appFontStyle.m_Color;
	}

	/// <summary>
	/// フォントスタイルを取得
	/// </summary>
	/// <returns>The app font style.</returns>
	public static AppFontStyle GetAppFontStyle(StyleType style)
	{
		// Returns null when no instance exists, which turns every style call into a no-op.
		FontStyleSetting manager = SingletonMonoBehaviour<FontStyleSetting>.GetInstance();

		if(manager == null)
		{
			return null;
		}

		if(manager.m_AppFontStyles == null)
		{
			return null;
		}

		// スタイルの設定を検索
		for(int i=0,max=manager.m_AppFontStyles.Length; i<max; ++i)
		{
			// Null slots, e.g. cleared in the inspector, are skipped rather than stopping the
			// search.
			if(manager.m_AppFontStyles[i] == null)
			{
				continue;
			}

			// A linear scan where the first entry with this style wins if the table holds
			// duplicates.
			if(manager.m_AppFontStyles[i].m_Style == style)
			{
				return manager.m_AppFontStyles[i];
			}
		}

		return null;
	}

	/// <summary>
	/// 初期化処理
	/// </summary>
	protected override void Initialize()
	{
	}

	/// <summary>
	/// 開放処理
	/// </summary>
	protected override void Release()
	{
	}
}
