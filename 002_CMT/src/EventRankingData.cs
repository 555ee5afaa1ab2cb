/*
 * Keeps event ranking state in one instance stored in GamePlayData's apiData. It holds the
 * player's own rank per event and up to four ranking lists indexed by view type. SetRankingList
 * fills the slot for the current ranking_view_type, so that property must be set before calling
 * it. GetRankingList reads a slot back.
 */
using System.Collections.Generic;
using UnityEngine;

public class EventRankingData
{
	/// <summary>
	/// Slots 0 and 1 hold the self and friend lists built below. Other view types hold the server's
	/// list as given.
	/// </summary>
	private List<RankingInfo>[] ranking_info_list = new List<RankingInfo>[4];

	public EventRankingData ()
	{
		
	}

	/// <summary>
	/// Creates and stores the instance on the first call, so later calls return the same object
	/// while apiData keeps it.
	/// </summary>
	public static EventRankingData GetInstance()
	{
		if (!SingletonMonoBehaviour<GamePlayData>.GetInstance ().apiData.ContainsKey (ApiDataType.ranking_set_event))
		{
			SingletonMonoBehaviour<GamePlayData>.GetInstance ().apiData[ApiDataType.ranking_set_event] = new EventRankingData ();
		}
		return (EventRankingData)SingletonMonoBehaviour<GamePlayData>.GetInstance ().apiData [ApiDataType.ranking_set_event];
	}
	
	public List<EventRankingListInfo> my_ranks{get;set;}

	/// <summary>
	/// Entries with null info are skipped. Returns null if my_ranks is unset or no event_id
	/// matches.
	/// </summary>
	public EventRankingListInfo GetMyRank(int event_id)
	{
		if (my_ranks == null)
		{
			return null;
		}
		
		for (int i = 0, max = my_ranks.Count; i < max; i++)
		{
			if (my_ranks[i].info == null)
			{
				continue;
			}
			if (my_ranks[i].info.event_id == event_id)
			{
				return my_ranks[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Replaces the my field of the event's existing entry, or adds the entry when its event is not
	/// listed yet.
	/// </summary>
	public void UpdateMyRank(EventRankingListInfo list)
	{
		if (list == null)
		{
			return;
		}
		
		if (my_ranks == null)
		{
			my_ranks = new List<EventRankingListInfo>();
			my_ranks.Add(list);
			return;
		}

		for (int i = 0, max = my_ranks.Count; i < max; i++)
		{
			if (my_ranks[i].info == null)
			{
				continue;
			}
			if (my_ranks[i].info.event_id == list.info.event_id)
			{
				my_ranks[i].my = list.my;
				return;
			}
		}
		my_ranks.Add(list);
	}
	
	public EventRankingWindow.ViewType ranking_view_type{ get; set; }

	/// <summary>
	/// Nulls every slot, so GetRankingList returns null for each view until the next SetRankingList
	/// fills it.
	/// </summary>
	public void ClearRankingListInfo()
	{
		for (int i = 0, max = ranking_info_list.Length; i < max; i++)
		{
			ranking_info_list[i] = null;	
		}
	}

	public void SetRankingList(EventRankingListInfo list)
	{
		if(ranking_view_type == EventRankingWindow.ViewType.Self)
		{
			UpdateMyRankingList(list);
		}
		else if(ranking_view_type == EventRankingWindow.ViewType.Friend)
		{
			UpdateFriendRankingList(list);
		}
		else
		{
			// Stores list.all itself, so the in-place sort also reorders the caller's list.
			ranking_info_list[(int)ranking_view_type] = list.all;
			
			if(ranking_info_list[(int)ranking_view_type] != null)
			{
				ranking_info_list[(int)ranking_view_type].Sort(SortByRank);
				ranking_info_list[(int)ranking_view_type].ForEach(l => Debug.Log("なまえは:"+l.name+"rankは"+l.rank));
			}
		}
	}

	void UpdateFriendRankingList(EventRankingListInfo list)
	{
		if(ranking_info_list[1] == null)
		{
			ranking_info_list[1] = new List<RankingInfo>();
		}
		ranking_info_list[1].Clear();
		// A null list leaves the friend slot empty, not null.
		if (list == null)
		{
			return;
		}
		
		ranking_info_list[1].Add(list.my);
		if (list.friend == null) 
		{
			return;			
		}	
		
		List<RankingInfo> rankFriends = new List<RankingInfo>(list.friend);	
		rankFriends.Sort(SortByRank);

		// Takes up to 26 friends ranked below the player, nearest first. After reversing, it takes
		// up to 3 ranked above, also nearest first. Equal ranks are left out. For example, my rank
		// 10 with friend ranks 2, 5, 8, 9 and 12 ends as 5, 8, 9, 10, 12.
		int addNum = 0;
		rankFriends.ForEach(l => { 
			if (l.rank - list.my.rank > 0 && addNum < 26) 
			{
				ranking_info_list[1].Add (l);
				addNum++;
			}
		});
		
		addNum = 0;
		rankFriends.Reverse();
		rankFriends.ForEach(l => { 
			if (list.my.rank - l.rank > 0 && addNum < 3) 
			{
				ranking_info_list[1].Add (l);
				addNum++;
			}
		});
		
		ranking_info_list[1].Sort(SortByRank);		
	}
	
	void UpdateMyRankingList(EventRankingListInfo list)
	{
		if (list == null || list.my == null)
		{
			return;
		}
		
		if(ranking_info_list[0] == null)
		{
			ranking_info_list[0] = new List<RankingInfo>();
		}
		ranking_info_list[0].Clear();
		
		ranking_info_list[0].Add(list.my);
		// Keeps entries 1 to 3 ranks above and 1 to 16 below the player. For example, rank 20
		// keeps ranks 17 to 19 and 21 to 36.
		list.all.ForEach(l => {
								int rankDiff = list.my.rank - l.rank;
								if(rankDiff > 0 && rankDiff <= 3)
								{
									ranking_info_list[0].Add(l);
								}
		});
		list.all.ForEach(l => {
								int rankDiff = l.rank - list.my.rank;
								if(rankDiff > 0 && rankDiff <= 16)
								{
									ranking_info_list[0].Add(l);
								}
		});
																		
		ranking_info_list[0].Sort(SortByRank);
		
		// Only info and my are copied, so UpdateMyRank records this event's own rank and nothing
		// else.
		EventRankingListInfo myRankingData = new EventRankingListInfo();
		myRankingData.info = list.info;
		myRankingData.my = list.my;
		UpdateMyRank(myRankingData);
	}
	
	public List<RankingInfo> GetRankingList(EventRankingWindow.ViewType viewType)
	{
		return ranking_info_list[(int)viewType];
	}
	
	/// <summary>
	/// Orders by ascending rank. A null on either side compares as equal.
	/// </summary>
	int SortByRank(RankingInfo a, RankingInfo b)
	{
		if(a == null)
		{
			return 0;
		}
		if(b == null)
		{
			return 0;
		}
		return a.rank - b.rank;
	}
}
