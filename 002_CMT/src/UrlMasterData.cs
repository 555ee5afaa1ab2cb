using System.Linq;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// リンク先情報
/// </summary>
public struct UrlMasterData
{
	/// <summary>
	/// Stays null until SetMasterRecords runs, and only the first record is ever read.
	/// </summary>
	private static MasterDataTable m_Data;

	/// <summary>
	/// サービス利用規約
	/// </summary>
	public string service_terms { get; set; }

	/// <summary>
	/// 特定商取引法規約
	/// </summary>
	public string tokushoho { get; set; }

	/// <summary>
	/// 特別調印
	/// </summary>
	public string settlement { get; set; }

	/// <summary>
	/// 引き継ぎページ
	/// </summary>
	public string transfer { get; set; }

	/// <summary>
	/// 著作権
	/// </summary>
	public string copyright { get; set; }

	/// <summary>
	/// ヘルプ
	/// </summary>
	public string help { get; set; }

	/// <summary>
	/// 購入ヘルプ
	/// </summary>
	public string gash_detail { get; set; }

	/// <summary>
	/// 購入特典
	/// </summary>
	public string gash_reward { get; set; }
	
	/// <summary>
	/// 最新&イベント情報
	/// </summary>
	public string news_all{ get; set; }

	/// <summary>
	/// 最新情報
	/// </summary>
	public string news { get; set; }

	/// <summary>
	/// サポート
	/// </summary>
	public string inquiry { get; set; }

	/// <summary>
	/// プライバシーポリシー
	/// </summary>
	public string privacy { get; set; }

	/// <summary>
	/// IDヘルプ
	/// </summary>
	public string bnid { get; set; }

	/// <summary>
	/// 引き継ぎ設定
	/// </summary>
	public string link_bnid { get; set; }

	/// <summary>
	/// 引き受けSNS_Facebook
	/// </summary>
	public string link_facebook { get; set; }

	/// <summary>
	/// 引き受けSNS_Twitter
	/// </summary>
	public string link_twitter { get; set; }

	/// <summary>
	/// 解除動画
	/// </summary>
	public string link_remove { get; set; }

	/// <summary>
	/// ガシャバナー
	/// </summary>
	public string gasha_banner { get; set; }

	/// <summary>
	/// イベント情報
	/// </summary>
	public string event_help { get; set; }

	/// <summary>
	/// 年齢制限について
	/// </summary>
	public string age_limit { get; set; }

	/// <summary>
	/// スキル詳細
	/// </summary>
	public string skill_detail { get; set; }

	/// <summary>
	/// ピンバッチヘルプ
	/// </summary>
	public string pinbatch_guide { get; set; }

	/// <summary>
	/// スキルアップヘルプ
	/// </summary>
	public string skillup_guide { get; set; }

	/// <summary>
	/// メダルヘルプ
	/// </summary>
	public string medal_guide { get; set; }

	/// <summary>
	/// ぷよぷやルール説明
	/// </summary>
	public string puzzle_detail { get; set; }

	// インフィニティ始めた方へ
	public string infintiy_puzzle_event_tips { get; set; }
	public string infintiy_puzzle_normal_tips { get; set; }

	// ServiceTerms
	public static string ServiceTeamsURL
	{
		get{ return "https://legal.example/terms/nejp"; }
	}
	
	/// <summary>
	/// Reading DataList[0] throws if the table was given no records, because SetMasterList keeps
	/// DataList null for an empty list.
	/// </summary>
	public static bool IsInit
	{
		get { return m_Data != null && m_Data.DataList[0] != null;	}
	}
	
	/// <summary>
	/// Throws when IsInit would be false, so callers check IsInit first.
	/// </summary>
	public static UrlMasterData Data
	{
		get { return (UrlMasterData)m_Data.DataList[0]; }
	}

	/// <summary>
	/// Each call builds a new table, so an empty list here clears the earlier data instead of
	/// keeping it.
	/// </summary>
	public static void SetMasterRecords(IList data)
	{
		m_Data = new MasterDataTable(MasterDataType.UrlMasterData);
		m_Data.SetMasterList(data.Cast<UrlMasterData>().ToList());
	}
}
