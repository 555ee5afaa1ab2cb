/*
 * Links each event, keyed by category and event ID, to the special skills that particular cards
 * have during it. Records sit in a static table filled through SetMasterRecords. GetMasterData
 * picks a record by both keys, and IsHaveSpecialSkill and GetHaveSpecialSkillIds then search that
 * record's cards for one card ID. Each EventSpecialSkillCardData pairs a card ID with its list of
 * skill IDs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// イベントスペシャルスキルカードデータ
/// </summary>
public class EventSpecialSkillCardData
{
	public EventSpecialSkillCardData() { }

	public int card_id { get; set; } // カードID

	public List<int> special_skill_ids { get; set; } // スキルIDの配列
}

public partial struct EventSpecialSkillMasterData
{
	private static MasterDataTable m_Table = new MasterDataTable(MasterDataType.EventSpecialSkillMasterData);

	public static List<EventSpecialSkillMasterData> DataList{ get{ return (List<EventSpecialSkillMasterData>)m_Table.DataList; } }
	public static int DataMax{ get{ return m_Table.DataMax; } }

	/// <summary>
	/// マスターリストのセット
	/// </summary>
	/// <param name="data">Data.</param>
	public static void SetMasterRecords(IList data)
	{
		m_Table.SetMasterList(data.Cast<EventSpecialSkillMasterData>().ToList());
	}

	/// <summary>
	/// マスターデータの取得
	/// </summary>
	/// <returns>マスターデータ.</returns>
	/// <param name="category">カテゴリー</param>
	/// <param name="eventId">Event identifier.</param>
	public static EventSpecialSkillMasterData GetMasterData(AppDefine.EventType category, int eventId)
	{
		var list = DataList;
		if(list != null)
		{
			for( int i = 0, size = list.Count; i < size; i++)
			{
				// The scan runs in list order, so when two records share a category and event ID
				// only the first is ever returned.
				if(list[i].Category == category)
				{
					if(list[i].EventId == eventId)
					{
						return list[i];
					}
				}
			}
		}
		// The not-found record has null cards, so IsHaveSpecialSkill on it is false for every
		// card.
		var mdata = new EventSpecialSkillMasterData();
		mdata.category_id = 0;
		mdata.event_id = -1;
		return mdata;
	}
}

//--------------------------------------
// プロパティ
//--------------------------------------
public partial struct EventSpecialSkillMasterData
{
	public int category_id { get; set; } // カテゴリーID
	public AppDefine.EventType Category { get { return (AppDefine.EventType)this.category_id; } }

	public int event_id { get; set; } // イベントID
	public int EventId { get { return this.event_id; } }

	public List<EventSpecialSkillCardData> cards { get; set; } // カード毎のスペシャルスキル

	/// <summary>
	/// スペシャルスキルを持っているかどうか
	/// </summary>
	/// <param name="cardId"></param>
	/// <returns></returns>
	public bool IsHaveSpecialSkill(int cardId)
	{
		// A card whose entry has a non-null but empty skill list still counts as having a special
		// skill.
		if (GetHaveSpecialSkillIds(cardId) == null)
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// 対象のカードのスペシャルスキルIDを取得
	/// </summary>
	/// <param name="cardId"></param>
	/// <returns></returns>
	public List<int> GetHaveSpecialSkillIds(int cardId)
	{
		if (cards == null || cards.Count <= 0)
		{
			return null;
		}

		foreach(EventSpecialSkillCardData data in cards)
		{
			if (data.card_id == cardId)
			{
				// The stored list itself is returned, so changes made by the caller alter the
				// master record.
				return data.special_skill_ids;
			}
		}

		return null;
	}
}
