/*
 * Describes one reward slot: its id, the kind of condition that unlocks it, the required count,
 * what is given (an item kind, id and count, or an ObjectSet), a text, a received flag, a received
 * date and whether the present board lists it. Four constructors cover item-based and
 * ObjectSet-based entries. The static Convert and Converts methods map mission, present, stage,
 * event-point, score and ranking records into entries. Callers then ask IsEnableGet with a current
 * count and call Getting once the reward is claimed. Because this is a struct, a list element read
 * through an indexer is a copy, so calling Getting on it leaves the stored element unchanged.
 */
using System;
using System.Collections.Generic;

[Serializable]
public struct EventRewardInfo
{
	/// <summary>
	/// Item-based entry: present_object stays null, so ItemNum falls back to itemNum, and the slot
	/// starts unreceived and listed on the board.
	/// </summary>
	public EventRewardInfo(int _id, CompKind kind, int starNum, AppDefine.PresentKind pKind, int itemId, int itemNum)
	{
		comp_id = _id;
		comp_kind = (int)kind;
		need_num = starNum;
		object_kind = (int)pKind;
		item_id = itemId;
		item_num = itemNum;

		presetn_text = null;
		present_object = null;
		get_date = string.Empty;		// 空文字（ボード以外）
		is_get = false;
		pickup_flag = 1;				// 共通なので全部 贈物ボード表示対象
	}

	/// <summary>
	/// Like the constructor above, but the received flag is derived: starNum 5 with checkNum 7
	/// gives is_get true, while checkNum 4 gives false.
	/// </summary>
	public EventRewardInfo(int _id, CompKind kind, int starNum, AppDefine.PresentKind pKind, int itemId, int itemNum, int checkNum)
	{
		comp_id = _id;
		comp_kind = (int)kind;
		need_num = starNum;
		object_kind = (int)pKind;
		item_id = itemId;
		item_num = itemNum;

		present_object = null;
		presetn_text = null;
		get_date = string.Empty;	// 空文字（ボード以外）
		is_get = (starNum <= checkNum);
		pickup_flag = 1;			// 共通なので全部 贈物ボード表示対象
	}

	/// <summary>
	/// ObjectSet-based entry: the item fields are zeroed, so ItemNum reads the count from pObject,
	/// and isRewardlistView becomes pickup_flag 1 or 0.
	/// </summary>
	public EventRewardInfo(int _id, CompKind kind, int starNum, ObjectSet pObject, string text, bool isGet, string getDate, bool isRewardlistView)
	{
		comp_id = _id;
		comp_kind = (int)kind;
		need_num = starNum;
		object_kind = 0;
		item_id = 0;
		item_num = 0;

		present_object = pObject;
		presetn_text = text;
		get_date = getDate;
		is_get = (isGet);
		pickup_flag = isRewardlistView ? 1 : 0;
	}

	/// <summary>
	/// ObjectSet-based entry with no text and no date that starts unreceived; the ranking Converts
	/// passes the rank here as needNum.
	/// </summary>
	public EventRewardInfo(int _id, CompKind kind, ObjectSet pObject, int needNum)
	{
		comp_id = _id;
		comp_kind = (int)kind;
		need_num = needNum;
		object_kind = 0;
		item_id = 0;
		item_num = 0;

		present_object = pObject;
		presetn_text = null;
		get_date = string.Empty;		// 空文字（ボード以外）
		is_get = false;
		pickup_flag = 1;				// 共通なので全部 贈物ボード表示対象
	}

	/// <summary>
	/// IPマスター生成.
	/// </summary>
	/// <param name="info"></param>
	/// <returns></returns>
	public static EventRewardInfo Convert(EventMissionInfo info)
	{
		MissionInfo mission = info.mission;
		// The required count comes from check_3, the board listing from check_4 being nonzero, and
		// the received state from the wrapping info.
		ObjectSet obj = new ObjectSet(mission.obj_kind, mission.obj_id, mission.obj_value);

		// リストに表示するのは 星
		EventRewardInfo result = new EventRewardInfo(mission.id, CompKind.Star, mission.check_3, obj, mission.text, info.is_received, mission.reward_date, (mission.check_4 == 0) ? false : true);
		return result;
	}

	/// <summary>
	/// 受け取り済みのもの用.
	/// </summary>
	/// <param name="info"></param>
	/// <param name="kind"></param>
	/// <param name="needNum"></param>
	/// <returns></returns>
	public static EventRewardInfo Convert(PresentInfo info, CompKind kind, int needNum)
	{
		// Builds an entry already marked received and listed, with an empty date and the present's
		// comment as text; needNum and kind come from the caller.
		ObjectSet obj = new ObjectSet(info.obj);
		EventRewardInfo result = new EventRewardInfo(info.id, kind, needNum, obj, info.comment, true, string.Empty, true);
		return result;
	}

	/// <summary>
	/// ステージクリアボードマスター生成.
	/// </summary>
	/// <param name="objects"></param>
	/// <param name="stageId"></param>
	/// <returns></returns>
	public static List<EventRewardInfo> Converts(List<StageMissionObjectMasterData> objects, int stageId)
	{
		// Unlike the other Converts overloads, a null list yields an empty list rather than null,
		// and each entry is marked received with stageId as its required count.
		List<EventRewardInfo> result = new List<EventRewardInfo>();

		if(objects != null)
		{
			for (int i = 0, imax = objects.Count; i < imax; ++i)
			{
				ObjectSet obj = new ObjectSet(objects[i].obj_kind, objects[i].obj_id, objects[i].obj_value);
				result.Add(new EventRewardInfo(objects[i].id, CompKind.Stage, stageId, obj, string.Empty, true, string.Empty, objects[i].pickup_flag == 0 ? false : true));
			}
		}

		return result;
	}

	/// <summary>
	/// イベントポイント達成報酬用.
	/// </summary>
	/// <param name="info"></param>
	/// <returns></returns>
	public static List<EventRewardInfo> Converts(EventRewardReceiveInfo info)
	{
		// A null info, a missing object list or an empty one all return null, so callers must
		// check for null rather than for an empty list.
		if(info == null)
		{
			return null;
		}

		List<EventPointRewardObjectMasterData> objects = EventPointRewardObjectMasterData.GetData(info.event_id, info.reward_id);
		if(objects == null)
		{
			return null;
		}

		int objectCnt = objects.Count;
		if(objectCnt <= 0)
		{
			return null;
		}

		List<EventRewardInfo> result = new List<EventRewardInfo>();
		for(int i = 0; i < objectCnt; i++)
		{
			ObjectSet obj = new ObjectSet(objects[i].obj_kind, objects[i].obj_id, objects[i].obj_value);

			// The point total is formatted into the text, so every object of the same reward
			// shares one text and one required count.
			string str = string.Format(SystemTextManager.GetText(SystemTextManager.Keywords.mst_event_point_reward_detail), info.point);

			EventRewardInfo EventReward = new EventRewardInfo(
				objects[i].reward_id,
				EventRewardInfo.CompKind.Drop,
				info.point,
				obj,
				str,
				info.is_received,
				info.reward_date,
				true
				);
			result.Add(EventReward);
		}

		return result;
	}

	/// <summary>
	/// イベントスコア達成報酬用.
	/// </summary>
	/// <param name="info"></param>
	/// <returns></returns>
	public static List<EventRewardInfo> Converts(EventScoreRewardInfoList.RewardInfo info)
	{
		if(info == null)
		{
			return null;
		}

		List<EventScoreRewardObjectMasterData> objects = EventScoreRewardObjectMasterData.GetData(info.event_id, info.reward_id);
		if(objects == null)
		{
			return null;
		}

		int objectCnt = objects.Count;
		if(objectCnt <= 0)
		{
			return null;
		}

		List<EventRewardInfo> result = new List<EventRewardInfo>();
		for(int i = 0; i < objectCnt; i++)
		{
			ObjectSet obj = new ObjectSet(objects[i].obj_kind, objects[i].obj_id, objects[i].obj_value);

			// Score rewards carry no text; the score itself is the required count.
			string str = null;

			EventRewardInfo EventReward = new EventRewardInfo(
				objects[i].reward_id,
				EventRewardInfo.CompKind.Drop,
				info.score,
				obj,
				str,
				info.is_received,
				info.reward_date,
				true
				);
			result.Add(EventReward);
		}

		return result;
	}

	/// <summary>
	/// イベントランキング報酬用.
	/// </summary>
	/// <param name="info"></param>
	/// <returns></returns>
	public static List<EventRewardInfo> Converts(EventRewardPopupInfo info)
	{
		if (info == null)
		{
			return null;
		}

		List<EventRewardPopupInfo.Obj> objList = info.reward;
		if (objList == null)
		{
			return null;
		}

		int objectCnt = objList.Count;
		if (objectCnt <= 0)
		{
			return null;
		}

		List<EventRewardInfo> retList = new List<EventRewardInfo>();
		for (int i = 0; i < objectCnt; i++)
		{
			ObjectSet obj = new ObjectSet(objList[i].obj_kind, objList[i].obj_id, objList[i].obj_value);

			// Ranking objects have no id of their own, so the loop index becomes CompId and the
			// rank becomes NeedNum; for example, the third object at rank 5 gets CompId 2 and
			// NeedNum 5.
			EventRewardInfo EventReward = new EventRewardInfo(
				i,
				EventRewardInfo.CompKind.Drop,
				obj,
				info.rank);
			retList.Add(EventReward);
		}

		return retList;
	}

	/// <summary>
	/// ステージ報酬用.
	/// </summary>
	/// <param name="info"></param>
	/// <returns></returns>
	public static List<EventRewardInfo> Converts(StageRewardListInfo info)
	{
		if (info == null)
		{
			return null;
		}

		List<StageMissionObjectMasterData> objects = StageMissionObjectMasterData.GetData(info.reward_id);
		if (objects == null)
		{
			return null;
		}

		int objectCnt = objects.Count;
		if (objectCnt <= 0)
		{
			return null;
		}

		List<EventRewardInfo> result = new List<EventRewardInfo>();
		for (int i = 0; i < objectCnt; i++)
		{
			// Objects with type 0 are left out, so the result can hold fewer entries than the
			// master data, or none at all while still being a non-null list.
			if (objects[i].type == 0)
			{
				continue;
			}

			ObjectSet obj = new ObjectSet(objects[i].obj_kind, objects[i].obj_id, objects[i].obj_value);

			// The text is formatted with the stage id, which also serves as the required count.
			string str = string.Format(SystemTextManager.GetText(SystemTextManager.Keywords.mst_stage_clear_comp_detail), info.stage_id);

			EventRewardInfo EventReward = new EventRewardInfo(
				objects[i].id,
				EventRewardInfo.CompKind.Stage,
				info.stage_id,
				obj,
				str,
				info.is_received,
				info.reward_date,
				objects[i].pickup_flag == 0 ? false : true
				);
			result.Add(EventReward);
		}

		return result;
	}

	/// <summary>
	/// 完了条件の種類.
	/// </summary>
	public enum CompKind
	{
		None = 0,			// 無し(イベント終了後のネバギバ交換)
		Star = 1,			// スターを集める
		Stage = 2,			// ステージをクリア
		Drop = 3,			// ポイントを集める
		Max
	}

	/// <summary>
	/// 報酬スロットに対応したID.
	/// </summary>
	private int comp_id { get; set; }
	public int CompId { get { return comp_id; } }

	/// <summary>
	/// 完了条件の種類.
	/// </summary>
	private int comp_kind { get; set; }
	public CompKind Kind { get { return (CompKind)comp_kind; } }

	/// <summary>
	/// 受け取りを行うための必要要数.
	/// </summary>
	private int need_num { get; set; }
	public int NeedNum { get { return need_num; } }

	/// <summary>
	/// 階層進行特殊対応.
	/// </summary>
	private ObjectSet present_object { get; set; }
	public ObjectSet PresentObject { get { return present_object; } }

	/// <summary>
	/// Unlike the other fields, this one is publicly settable, so a caller can change the text
	/// after construction.
	/// </summary>
	public string presetn_text { get; set; }

	private int object_kind { get; set; }
	public AppDefine.PresentKind ObjectKind { get { return (AppDefine.PresentKind)object_kind; } }

	private int item_id { get; set; }
	public int ItemId { get { return item_id; } }

	private int item_num { get; set; }
	/// <summary>
	/// ObjectSet-based entries report the object's obj_value, since their item_num is zero;
	/// item-based entries report item_num.
	/// </summary>
	public int ItemNum { get { return ((present_object != null) ? present_object.obj_value : item_num); } }

	/// <summary>
	/// 獲得日時.
	/// </summary>
	/// <returns></returns>
	private string get_date { get; set; }
	public string GetDate { get { return get_date; } }

	/// <summary>
	/// ネバギバボードでの受け取り済みか.
	/// </summary>
	private bool is_get { get; set; }
	public bool IsGet { get { return is_get; } }

	/// <summary>
	/// 贈物ボード表示フラグ.
	/// </summary>
	public int pickup_flag { get; set; }
	/// <summary>
	/// Any nonzero pickup_flag counts as listed, since the flag is publicly settable and need not
	/// stay 0 or 1.
	/// </summary>
	public bool IsRewardListView { get { return pickup_flag == 0 ? false : true; } }

	/// <summary>
	/// 指定の現在値で受け取り可能か.
	/// </summary>
	/// <param name="currentNum"></param>
	/// <returns></returns>
	public bool IsEnableGet(int currentNum)
	{
		// Reaching the threshold is not enough: with NeedNum 10, a current count of 9 returns
		// false, and 10 returns true only while the entry is unreceived.
		if (currentNum < NeedNum)
		{
			//　まだ必要数未満
			return false;
		}

		//　既に報酬受け取り済み
		return !IsGet;
	}

	/// <summary>
	/// 受け取り状態を受け取り済みにする.
	/// </summary>
	public void Getting() { is_get = true; }
}
