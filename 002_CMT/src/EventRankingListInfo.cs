/*
 * Holds one event ranking response as settable properties: the overall and friend ranking lists, a
 * total count, the event's ranking info and the player's own ranking entry.
 */
using UnityEngine;
using System.Collections.Generic;
using MiniJSON;

/// <summary>
/// イベントランキング一覧情報クラス
/// </summary>
public class EventRankingListInfo {
	//=============================================================================
	//フィールド
	//=============================================================================
	public List<RankingInfo> all { get; set; }	// 総合ランキング
	public int count { get; set; }				// total_counts
	public EventRankingInfo info { get; set; }	// イベント情報
	public RankingInfo my { get; set; }			// 自分のランキング
	public List<RankingInfo> friend { get; set; }	// フレンドランキング
}
