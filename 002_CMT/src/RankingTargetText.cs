/*
 * Keeps ranking target texts and icon file names sent by the server in a static list, and returns
 * them by list position.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class RankingTargetText
{
	private static List<RankingTargetText> m_RankingTargetText = null;
	public RankingTargetText(){}

	public string target_Text{ get; set; }
	public string target_icon_filename{ get ; set; }

	/// <summary>
	/// サーバからのデータセット
	/// </summary>
	public static void SetMasterRecords( IList data )
	{
		m_RankingTargetText = data.Cast<RankingTargetText>().ToList();
	}

	/// <summary>
	/// ランキングのテキスト取得
	/// </summary>
	/// <returns>テキスト</returns>
	/// <param name="rankingTypeID">Ranking type I.</param>
	public static string GetRankingTargetText(int rankingTypeID)
	{
		if (m_RankingTargetText == null)
		{
			return string.Empty;
		}

		// rankingTypeID is used as a zero-based list index, so the row order from the server
		// decides which row each id reads. An index outside 0..Count-1 yields an empty string, as
		// does a list that was never set.
		if (m_RankingTargetText.Count <= rankingTypeID || rankingTypeID < 0)
		{
			return string.Empty;
		}

		return m_RankingTargetText[rankingTypeID].target_Text;
	}

	/// <summary>
	/// ランキングの挑戦画像名取得
	/// </summary>
	/// <returns>挑戦画像名</returns>
	/// <param name="rankingTypeID">Ranking type I.</param>
	public static string GetRankingTargetIconFileName(int rankingTypeID)
	{
		if (m_RankingTargetText == null)
		{
			return string.Empty;
		}
		
		if (m_RankingTargetText.Count <= rankingTypeID || rankingTypeID < 0)
		{
			return string.Empty;
		}
		
		return m_RankingTargetText[rankingTypeID].target_icon_filename;
	}
}
