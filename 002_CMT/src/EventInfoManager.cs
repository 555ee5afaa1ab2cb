/*
 * Keeps the game's event data. It reads and merges server results that GamePlayData.apiData caches
 * under ApiDataType keys, and it tracks open and active events through the static ActiveEventInfo
 * store. OnFetchEventInfoList clears that store and starts a coroutine. The coroutine registers
 * each active event and the first active shop, loads event stage master data, and then runs the
 * active-event and weekly-schedule requests one after another before it invokes the callback. The
 * Fetch methods start coroutines that send a request and poll until ApiDataManager is no longer
 * busy, while the Update methods merge lists into apiData by id. m_ConnectCount is raised and
 * lowered around each such coroutine, so IsConnection reports any pending work.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using AppDefine;
using EventType = AppDefine.EventType;

/// <summary>
/// イベント情報管理クラス
/// </summary>
public class EventInfoManager : SingletonBase<EventInfoManager> {

	/// <summary>
	/// Count of running server coroutines. Each starter increments it and each coroutine decrements
	/// it when it ends, so overlapping or nested requests stack instead of clearing one another.
	/// </summary>
	int					m_ConnectCount;				// サーバー処理中カウント
	bool				m_IsAppearVillains;			// バトラー出現フラグ
	const float			VILLAINS_APPEAR_SECONDS = 3600f;

	//=============================================================================
	// アクセサ
	//=============================================================================
	/// <summary>
	/// マネージャーが動作(サーバー通信)中か
	/// </summary>
	public bool IsConnection {
		// True while any counted coroutine is still running. During OnFetchEventInfoListCoroutine
		// the nested active-event coroutine adds its own count, so the value can reach two.
		get { return m_ConnectCount > 0; }
	}

	//=============================================================================
	// 共通
	//=============================================================================
	/// <summary>
	/// 初期化
	/// </summary>
	protected override void Initialize () {
		// 通信中フラグ
		m_ConnectCount = 0;
	}

	/// <summary>
	/// リリース
	/// </summary>
	public override void Release () {
		// ゲーム情報削除
		ClearEventInfo ();
		// 通信中フラグ
		m_ConnectCount = 0;

		// Clears the static ActiveEventInfo store and resets the counter before the base singleton
		// teardown runs.
		base.Release ();
	}

	/// <summary>
	/// イベント情報取得
	/// </summary>
	/// <param name="eType">イベント情報タイプ</param>
	/// <returns>EventInfo(なければnull)</returns>
	public EventInfo GetActiveEventInfo( EventType eType ) {
		
		
		// Maps the AppDefine.EventType category onto the matching EventInfo.Type and delegates to
		// the overload below. Any category not listed falls through to null.
		switch( eType) {
		case EventType.IP:			return GetActiveEventInfo( global::EventInfo.Type.IP );
		case EventType.Drop:		return GetActiveEventInfo( global::EventInfo.Type.Drop );
		case EventType.Villains:	return GetActiveEventInfo( global::EventInfo.Type.Villains );
		case EventType.Point:		return GetActiveEventInfo( global::EventInfo.Type.Point );
		case EventType.Infinity:	return GetActiveEventInfo( global::EventInfo.Type.Infinity );
		}
		
		return null;
	}
	/// <summary>
	/// Reads the ActiveEventInfo store, not apiData, and returns the event even when it is not
	/// open. Returns null if OnFetchEventInfoListCoroutine has not registered an event of that
	/// type.
	/// </summary>
	public EventInfo GetActiveEventInfo( EventInfo.Type eType ) {
		
		ActiveEventInfo active_event = ActiveEventInfo.GetActiveEventInfo( eType );
		
		if ( active_event == null ) {
			return null;
		}
		
		return active_event.m_EventInfo;
	}
	/// <summary>
	/// Performs the same lookup, but returns the ActiveEventInfo wrapper only when IsEventOpen is
	/// true, so callers get null for closed events as well as missing ones.
	/// </summary>
	public ActiveEventInfo GetOpenEventInfo( EventInfo.Type eType ) {
		
		ActiveEventInfo active_event = ActiveEventInfo.GetActiveEventInfo( eType );
		
		if ( active_event != null && active_event.IsEventOpen ) {
			return active_event;
		}
		
		return null;
	}
	/// <summary>
	/// イベント情報一覧取得
	/// </summary>
	/// <returns>辞書(なければnull)</returns>
	public Dictionary<int, EventInfo> GetEventInfoList() {
		// apiData stores untyped objects. The cast assumes UpdateEventInfoList stored a Dictionary
		// keyed by event id, and a key holding null yields null.
		if (SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData.ContainsKey(ApiDataType.event_info)) {
			return (Dictionary<int, EventInfo>)SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData[ApiDataType.event_info];
		}
		return null;
	}
	/// <summary>
	/// イベント情報取得 1個
	/// </summary>
	/// <param name="type">EventInfo.Type</param>
	/// <returns>EventInfo(なければnull)</returns>
	public EventInfo GetEventInfo(EventInfo.Type type) {
		var eventInfos = GetEventInfoList ();
		// FirstOrDefault on a dictionary yields a default KeyValuePair whose Value is null when no
		// entry has the type, so the method returns null. When several entries share the type, the
		// first one in enumeration order wins.
		return eventInfos != null ? eventInfos.FirstOrDefault (x => x.Value.type == ((int)type)).Value : null;
	}
	/// <summary>
	/// ショップ情報一覧取得
	/// </summary>
	/// <returns>辞書(なければnull)</returns>
	public Dictionary<int, EventShopInfo> GetEventShopList() {
		// Unlike the other getters, this one has no ContainsKey check and relies on GetApiData for
		// a missing key. UpdateEvetnShopList fills the value it reads.
		return (Dictionary<int, EventShopInfo>)SingletonMonoBehaviour<GamePlayData>.GetInstance().GetApiData(ApiDataType.event_shop_list);
	}


	/// <summary>
	/// ソート用
	/// </summary>
	/// <param name="a1">1つ目</param>
	/// <param name="a2">2つ目</param>
	/// <returns>差分</returns>
	int SortByNeedNum(EventRewardInfo a1, EventRewardInfo a2) {
		// Comparison for List.Sort that orders entries by ascending NeedNum. For example, NeedNum
		// 10 against 30 gives -20, so the 10 entry comes first.
		return a1.NeedNum - a2.NeedNum;
	}
	/// <summary>
	/// イベント報酬一覧の取得
	/// </summary>
	/// <param name="category">AppDefine.EventType</param>
	/// <param name="index">ピッカーのインデックス</param>
	/// <returns>List<EventRewardInfo></returns>
	public List<EventRewardInfo> GetEventRewardList( EventType category, int index ) {
		// The list starts empty and is always returned non-null. Categories without a case, such
		// as Villains and Infinity, return it empty.
		List<EventRewardInfo> list = new List<EventRewardInfo>();
		
		switch (category) {
		case EventType.IP:
			// For IP events, picker index 0 shows stage missions and any other index shows stage
			// clear rewards.
			if (index == 0) {
				if (SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData.ContainsKey(ApiDataType.ipstage_mission_list)) {
					// Reads missions merged by UpdateIPEventStageMissionList, keyed by mission id.
					// Each mission converts to exactly one reward row.
					Dictionary<int, EventMissionInfo> missions = (Dictionary<int, EventMissionInfo>)SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData[ApiDataType.ipstage_mission_list];
					
					if (missions != null) {
						foreach (KeyValuePair<int, EventMissionInfo> mission in missions) {
							list.Add(EventRewardInfo.Convert(mission.Value));
						}
						if (list != null) {
							// Orders missions by their required count, because dictionary order
							// follows insertion and not NeedNum.
							list.Sort(SortByNeedNum);
						}
					}
				}
				
			}
			else {
				if (SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData.ContainsKey(ApiDataType.ipstage_reward_info_list)) {
					Dictionary<int, StageRewardListInfo> rewards = (Dictionary<int, StageRewardListInfo>)SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData[ApiDataType.ipstage_reward_info_list];
					
					if (rewards != null) {
						foreach (KeyValuePair<int, StageRewardListInfo> reward in rewards) {
							// A single stage entry can expand into several reward rows. Stage
							// rewards are not sorted, so they keep the order of the dictionary
							// built by UpdateIPEventStageRewardList.
							List<EventRewardInfo> li = EventRewardInfo.Converts(reward.Value);
							if (li != null && li.Count > 0) {
								list.AddRange(li.ToArray());
							}
						}
					}
				}
			}
			break;
		case EventType.Drop:
			if (SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData.ContainsKey(ApiDataType.event_reward_info_list)) {
				var activeEvents = GetActiveEventInfo(category);
				// This cache is keyed by event id and holds EventRewardReceiveInfoList values
				// stored as object. UpdateDropEventPointRewardList fills it.
				Dictionary<int, object> rewards = (Dictionary<int, object>)SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData[ApiDataType.event_reward_info_list];
				// Gives an empty list if no Drop event is active or no rewards are cached for its id. Index 0
				// shows grouped rewards, 1 shows single rewards, and any other index gives an
				// empty list.
				EventRewardReceiveInfoList rewardInfo = (activeEvents != null && rewards.ContainsKey(activeEvents.id)) ? (EventRewardReceiveInfoList)rewards[activeEvents.id] : null;
				if (index == 0) {
					if (rewardInfo != null && rewardInfo.group != null) {
						foreach (EventRewardReceiveInfo grouped in rewardInfo.group) {
							List<EventRewardInfo> li = EventRewardInfo.Converts(grouped);
							if (li != null && li.Count > 0) {
								list.AddRange(li.ToArray());
							}
						}
					}
				}
				else if (index == 1) {
					if (rewardInfo != null && rewardInfo.single != null) {
						foreach (EventRewardReceiveInfo single in rewardInfo.single) {
							List<EventRewardInfo> li = EventRewardInfo.Converts(single);
							if (li != null && li.Count > 0) {
								list.AddRange(li.ToArray());
							}
						}
					}
				}
				else {

				}
			}
			// Drop rewards from either picker tab are ordered by ascending NeedNum. An empty list
			// is sorted harmlessly.
			if (list != null) {
				list.Sort(SortByNeedNum);
			}
			break;
		case EventType.Point:
			if (SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData.ContainsKey(ApiDataType.event_reward_info_list)) {
				// The Point rewards share the Drop rewards' cache, so the lookup depends on the
				// active Point event's id.
				var activeEvents = GetActiveEventInfo(category);
				Dictionary<int, object> rewards = (Dictionary<int, object>)SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData[ApiDataType.event_reward_info_list];
				// Handles a missing event or missing rewards the same way as the Drop case. The point list is not sorted, so it
				// keeps the server's order.
				EventRewardReceiveInfoList rewardInfo = (activeEvents != null && rewards.ContainsKey(activeEvents.id)) ? (EventRewardReceiveInfoList)rewards[activeEvents.id] : null;
				if (rewardInfo != null && rewardInfo.single != null) {
					foreach (EventRewardReceiveInfo single in rewardInfo.single) {
						List<EventRewardInfo> li = EventRewardInfo.Converts(single);
						if (li != null && li.Count > 0) {
							list.AddRange(li.ToArray());
						}
					}
				}
			}
			break;
		}
		return list;
	}
	/// <summary>
	/// IPイベントのステージクリア報酬の取得
	/// </summary>
	/// <param name="stage_id">ステージID</param>
	/// <returns>報酬ID(なければ0)</returns>
	public int GetIPStageMissionObjectId(int stage_id) {
		// Looks up the stage's reward_id in the cache that UpdateIPEventStageRewardList builds.
		// Returns 0 when the cache key, the dictionary or the stage is missing.
		if(SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData.ContainsKey(ApiDataType.ipstage_reward_info_list)) {
			Dictionary<int, StageRewardListInfo> rewards = (Dictionary<int, StageRewardListInfo>)SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData[ApiDataType.ipstage_reward_info_list];
			
			if(rewards != null && rewards.ContainsKey(stage_id)) {
				return rewards[stage_id].reward_id;
			}
		}
		return 0;
	}
	/// <summary>
	/// イベントステージ報酬一覧を取得する
	/// </summary>
	/// <param name="event_id">イベントID</param>
	/// <param name="stage_id">ステージID</param>
	/// <param name="rewards">獲得した報酬</param>
	/// <returns>報酬一覧(2つ)</returns>
	public List<EventRewardInfo>[] GetIPEventStageRewardLists(int event_id, int stage_id, List<PresentInfo> rewards) {
		// Always returns a two-element array of non-null lists. Slot 1 receives rows with
		// IsRewardListView set and slot 0 receives the rest. A null rewards argument returns both
		// lists empty.
		List<EventRewardInfo>[] resultList = new List<EventRewardInfo>[2];
		resultList[0] = new List<EventRewardInfo>();
		resultList[1] = new List<EventRewardInfo>();

		if (rewards == null) {
			return resultList;
		}

		// Loads the master mission objects for this event and stage, then keeps only those the
		// player actually received.
		List<StageMissionObjectMasterData> masterList = StageMissionMasterData.GetMissionObjects(
			3, event_id, stage_id);

		if(masterList != null) {
			List<EventRewardInfo> convertList = EventRewardInfo.Converts(masterList, stage_id);
			if(convertList != null) {

				// A master row is kept when at least one granted present matches obj_kind, obj_id
				// and obj_value together. For example, a present with kind 2, id 10 and value 5
				// matches a row with 2/10/5 but not a row with 2/10/3. One present may match
				// several rows.
				for(int i = 0, max= convertList.Count; i < max; i++) {
					bool isMatch = false;
					
					for(int c = 0, count = rewards.Count; c < count; c++) {
						//お宝種類が同じ？
						if(rewards[c].obj.obj_kind == convertList[i].PresentObject.obj_kind) {
							//同じID？
							if(rewards[c].obj.obj_id == convertList[i].PresentObject.obj_id) {
								if(rewards[c].obj.obj_value == convertList[i].PresentObject.obj_value) {
									isMatch = true;
									break;
								}
							}
						}
					}
					
					// Skips rows that no granted present matched, so each output list holds only
					// rewards that were really earned.
					if(!isMatch) continue;
					
					if(convertList[i].IsRewardListView) {
						resultList[1].Add(convertList[i]);
					}
					else {
						resultList[0].Add(convertList[i]);
					}
				} //endfor
			} //endif
		} //endif
		
		return resultList;
	}


	/// <summary>
	/// イベントポイント取得
	/// </summary>
	/// <param name="event_id">イベントID</param>
	/// <returns>EventPointInfo(なければnull)</returns>
	public EventPointInfo GetEventPoint( int event_id ) {
		// Returns the cached point record for the event id, or null when the event_point cache or
		// that id is missing. UpdateEventPoint fills the cache.
		Dictionary<int, EventPointInfo> list = null;
		if (SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData.ContainsKey(ApiDataType.event_point)) {
			list = (Dictionary<int, EventPointInfo>)SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData[ApiDataType.event_point];
		}
		if (list == null) {
			return null;
		}
		if (list.ContainsKey(event_id)) {
			return list[event_id];
		}
		return null;
	}

	/// <summary>
	/// イベント情報削除
	/// </summary>
	void ClearEventInfo() {
		// Empties the static ActiveEventInfo store, so GetActiveEventInfo and GetOpenEventInfo
		// return null until the fetch coroutine registers events again.
		ActiveEventInfo.ClearEventInfo();
	}

	//=============================================================================
	// イベント情報取得
	//=============================================================================
	/// <summary>
	/// サーバーからイベント情報取得
	/// </summary>
	/// <param name="callback">通信終了時のコールバック</param>
	public void OnFetchEventInfoList( Action callback ) {
		// The store is cleared synchronously before the coroutine is queued, so events that ended
		// do not survive a refresh even while the coroutine is still waiting.
		ClearEventInfo ();
		SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().RegisterCoroutine(OnFetchEventInfoListCoroutine(callback));
	}

	/// <summary>
	/// サーバーからイベント情報取得処理
	/// </summary>
	/// <param name="callback">通信終了時のコールバック</param>
	/// <returns>IEnumerator</returns>
	IEnumerator OnFetchEventInfoListCoroutine( Action callback=null ) {
		// Counts this coroutine itself. The nested coroutines started below add their own counts
		// on top.
		m_ConnectCount++;
		Dictionary<int, EventInfo> event_infos = GetEventInfoList();
		if( event_infos != null ){
			// Walks the event_info cache already in apiData. This coroutine re-derives active
			// state from it and does not request it again.
			foreach (KeyValuePair<int, EventInfo> info in event_infos) {
                if (info.Value.IsActive)
                {
                    // Registers the event in ActiveEventInfo under its type before the master data
                    // load, so lookups by type work while the load is pending.
                    ActiveEventInfo.UpdateActiveEvent((EventInfo.Type)info.Value.type, info.Value);

                    // AssetBundle取得待ち
	                while (!SingletonDontDestroyMonoBehaviour<ApiConnectManager>.GetInstance().IsAssetBundlePrepared)
	                {
	                    // Blocks until asset bundles are prepared, because the stage master
	                    // records below are loaded after that point. Events are processed one at a
	                    // time.
	                    yield return null;
	                }
                    // イベントステージマスタデータ取得
                    yield return StageMasterData.AddEventStageMasterRecords(info.Value.EventCategory, info.Value.id, true);
                }
            }
        }

		// ショップ情報取得
		Dictionary<int,EventShopInfo> event_shop_infos = GetEventShopList ();
		if( event_shop_infos != null ){
			// Only the first active shop in enumeration order is registered, and it is always
			// attached to the Point event type.
			foreach( KeyValuePair<int,EventShopInfo> v in event_shop_infos ){
				if ( v.Value.IsActive ) {
					ActiveEventInfo.UpdateActiveShop( global::EventInfo.Type.Point, v.Value );
					break;
				}
			}
		}


        // 特殊スキルチェック
        SingletonBase<PuzzleStageSelectInfo>.GetInstance().CheckSpecialSkillUsed();

        //==============================================================
        // 確定
        //==============================================================

        yield return SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().RegisterCoroutine(OnFetchActiveEventInfomation());

		// The active-event initial info request and then the weekly schedule request run after
		// registration and shop setup are complete, and both come before the callback.
		yield return SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().RegisterCoroutine(OnFetchPuzzleScheduleWeeklyInfo());
		

		// コールバック
		if( callback != null ){
			callback();
		}
		// The counter drops only after the callback returns, so IsConnection is still true inside
		// the callback.
		m_ConnectCount--;
	}

	/// <summary>
	/// イベント情報更新
	/// </summary>
	/// <param name="list">List<EventInfo></param>
	public void UpdateEventInfoList( List<EventInfo> list ) {
		// Merges the incoming events into the cached dictionary by id. Existing ids are replaced
		// and new ids are added. A null or empty list leaves event_infos null, which is then
		// passed to UpdateApiData.
		Dictionary<int, EventInfo> event_infos = null;
		if ( list != null && list.Count > 0 ) {
			
			if (SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData.ContainsKey(ApiDataType.event_info)) {
				event_infos = (Dictionary<int, EventInfo>)SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData[ApiDataType.event_info];
			}
			else {
				// Creates the key with a null value so the apiData entry exists before
				// UpdateApiData runs. A new dictionary is built just below.
				SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData.Add(ApiDataType.event_info, null);
			}
			
			if (event_infos == null) {
				event_infos = new Dictionary<int, EventInfo>();
			}
			
			for(int i = 0, max = list.Count; i < max; i++) {
				// Null entries are skipped instead of throwing on .id.
				if (list[i] == null) {
					continue;
				}
				int game_id = list[i].id;


				if (event_infos.ContainsKey(game_id)) {
					event_infos[game_id] = list[i];
				}
				else {
					event_infos.Add(game_id, list[i]);
				}
			}
		}
		SingletonMonoBehaviour<GamePlayData>.GetInstance().UpdateApiData(ApiDataType.event_info, event_infos);

        // 特殊スキルチェック
        SingletonBase<PuzzleStageSelectInfo>.GetInstance().CheckSpecialSkillUsed();
    }



	//=============================================================================
	// IPイベントステージ報酬一覧取得
	//=============================================================================
	public void FetchIPStageRewardList(int game_id) {
		// The counter is raised before the coroutine is queued, so IsConnection turns true as soon
		// as this method returns.
		m_ConnectCount++;
		SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().RegisterCoroutine(OnFetchIPEventStageRewardList(game_id));
	}

	IEnumerator OnFetchIPEventStageRewardList(int game_id) {
		WaitForEndOfFrame wait = new WaitForEndOfFrame();

		Connections connection = new Connections();
		// The request returns a packet number. The coroutine then waits, polling every
		// CONNECTION_WAIT seconds until ApiDataManager is idle, plus one end of frame.
		int packetNumber = connection.FetchIPStageRewardList(game_id);

		while(SingletonMonoBehaviour<ApiDataManager>.GetInstance().IsBusy) {
			yield return new WaitForSeconds(ApiDataManager.CONNECTION_WAIT);
		}
		yield return wait;

		if(HTTP.PacketSuccession(packetNumber)) {
			//成功
		}

		m_ConnectCount--;
	}
	/// <summary>
	/// Merges stage reward entries into the cache keyed by stage_id, replacing entries whose stage
	/// repeats. A null or empty list returns without touching apiData.
	/// </summary>
	public void UpdateIPEventStageRewardList(List<StageRewardListInfo> list) {
		if(list == null || list.Count <= 0) {
			return;
		}
		
		Dictionary<int, StageRewardListInfo> ipstage_reward_list = null;
		if(SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData.ContainsKey(ApiDataType.ipstage_reward_info_list)) {
			ipstage_reward_list = (Dictionary<int, StageRewardListInfo>)SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData[ApiDataType.ipstage_reward_info_list];
		}
		else {
			SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData.Add(ApiDataType.ipstage_reward_info_list, null);
		}
		
		if(ipstage_reward_list == null) {
			ipstage_reward_list = new Dictionary<int, StageRewardListInfo>();
		}
		
		for(int i = 0, max = list.Count; i < max; i++) {
			if(list[i] == null) {
				continue;
			}
			
			int stage_id = list[i].stage_id;
			
			if(ipstage_reward_list.ContainsKey(stage_id)) {
				ipstage_reward_list[stage_id] = list[i];
			}
			else {
				ipstage_reward_list.Add(stage_id, list[i]);
			}
		}
		
		SingletonMonoBehaviour<GamePlayData>.GetInstance().UpdateApiData(ApiDataType.ipstage_reward_info_list, ipstage_reward_list);
	}


	//=============================================================================
	// IPイベントステージミッション一覧取得
	//=============================================================================
	public void FetchIPEventStageMissionList(int game_id) {
		m_ConnectCount++;
		SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().RegisterCoroutine(OnFetchIPEventStageMissionList(game_id));
	}
	
	/// <summary>
	/// Makes two calls in sequence, received missions and then unreceived ones. Both callbacks
	/// append to the shared list, and each wait on IsBusy keeps the calls from overlapping. A
	/// failed call contributes nothing, and the combined list is merged at the end.
	/// </summary>
	IEnumerator OnFetchIPEventStageMissionList(int game_id) {
		WaitForEndOfFrame wait = new WaitForEndOfFrame();
		List<EventMissionInfo> list = new List<EventMissionInfo>();
		Connections connection = new Connections();
		
		//-------------------------------
		//受取済み
		//-------------------------------
		//通信
		connection.EventMissionList_Receive(true, game_id, (List<MissionInfo> _infos, bool isError) => {
			// 受け取り済みミッション状態取得に成功した
			if (!isError && _infos != null) {
				for(int i = 0, max = _infos.Count; i < max; i++) {
					EventMissionInfo ex_info = new EventMissionInfo();
					ex_info.mission = _infos[i];
					// Marks these missions as received. The second call below marks its missions
					// as not received.
					ex_info.is_received = true;
					list.Add(ex_info);
				}
			}
			else {
				//失敗
			}
		});
		while(SingletonMonoBehaviour<ApiDataManager>.GetInstance().IsBusy) {
			yield return new WaitForSeconds(ApiDataManager.CONNECTION_WAIT);
		}
		yield return wait;

		
		//-------------------------------
		//未受取
		//-------------------------------
		//通信
		connection.EventMissionList_Receive(false, game_id, (List<MissionInfo> _infos, bool isError) => {
			// 未受け取りミッション状態取得に成功した
			if (!isError && _infos != null) {
				for(int i = 0, max = _infos.Count; i < max; i++) {
					EventMissionInfo ex_info = new EventMissionInfo();
					ex_info.mission = _infos[i];
					ex_info.is_received = false;
					list.Add(ex_info);
				}
				
			}
			else {
				//失敗
			}
		});
		while(SingletonMonoBehaviour<ApiDataManager>.GetInstance().IsBusy) {
			yield return new WaitForSeconds(ApiDataManager.CONNECTION_WAIT);
		}
		yield return wait;
		
		//===============================
		//ミッションEvent_Infoに格納する
		//===============================
		UpdateIPEventStageMissionList(list);

		m_ConnectCount--;
	}
	/// <summary>
	/// Merges missions into the ipstage_mission_list cache keyed by mission id. A null or empty
	/// list returns without any change.
	/// </summary>
	public void UpdateIPEventStageMissionList(List<EventMissionInfo> list) {
		if(list == null || list.Count <= 0) {
			return;
		}
		
		Dictionary<int, EventMissionInfo> ipstage_mission_list = null;
		if(SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData.ContainsKey(ApiDataType.ipstage_mission_list)) {
			ipstage_mission_list = (Dictionary<int, EventMissionInfo>)SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData[ApiDataType.ipstage_mission_list];
		}
		else {
			SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData.Add(ApiDataType.ipstage_mission_list, null);
		}
		
		if(ipstage_mission_list == null) {
			ipstage_mission_list = new Dictionary<int, EventMissionInfo>();
		}
		
		for(int i = 0, max = list.Count; i < max; i++) {
			if(list[i] == null) {
				continue;
			}

			//通常のミッションは保持しておかなくていい
			if(list[i].mission.check_1 != 8) {
				continue;
			}

			int id = list[i].mission.id;
			
			if(ipstage_mission_list.ContainsKey(id)) {
				ipstage_mission_list[id] = list[i];
			}
			else {
				ipstage_mission_list.Add(id, list[i]);
			}
		}
		
		SingletonMonoBehaviour<GamePlayData>.GetInstance().UpdateApiData(ApiDataType.ipstage_mission_list, ipstage_mission_list);
	}


	//=============================================================================
	// ポイントイベントのポイント報酬一覧を取得する
	//=============================================================================
	public void FetchDropEventPointRewardList(int game_id) {
		// Counter is raised before the coroutine is queued. OnFetchDropEventPointRewardList lowers
		// it after its request completes.
		m_ConnectCount++;
		SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().RegisterCoroutine(OnFetchDropEventPointRewardList(game_id));
	}
	IEnumerator OnFetchDropEventPointRewardList(int game_id) {
		WaitForEndOfFrame wait = new WaitForEndOfFrame();
		
		Connections connection = new Connections();
		// Sends the point reward request and waits until ApiDataManager is idle. The body of the
		// success check is empty, so the result is not read here.
		int packetNumber = connection.FetchDropPointRewardList(game_id);
		
		while(SingletonMonoBehaviour<ApiDataManager>.GetInstance().IsBusy) {
			yield return new WaitForSeconds(ApiDataManager.CONNECTION_WAIT);
		}
		yield return wait;
		
		if(HTTP.PacketSuccession(packetNumber)) {
			//成功
		}
		
		m_ConnectCount--;
	}
	/// <summary>
	/// Ensures the cache key exists, then reuses the cached dictionary, or a new one if the cached
	/// value is null, and stores the list under its event id.
	/// </summary>
	public void UpdateDropEventPointRewardList(EventRewardReceiveInfoList list) {
		if(!SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData.ContainsKey(ApiDataType.event_reward_info_list)) {
			SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData.Add(ApiDataType.event_reward_info_list, null);	
		}

		Dictionary<int, object> event_reward_list = new Dictionary<int, object>();
		
		Dictionary<int, object> src = (Dictionary<int, object>)SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData[ApiDataType.event_reward_info_list];
		if(src != null) {
			event_reward_list = src;
		}
		
		if(list != null && list.single != null && list.single.Count != 0) {
			// The event id is taken from the first single entry. A list with no single entries is
			// not stored, and the dictionary is written back unchanged.
			int eventID = list.single[0].event_id;
			if(!event_reward_list.ContainsKey(eventID)) {
				event_reward_list.Add(eventID, list);
			}
			else {
				event_reward_list[eventID] = null;
				event_reward_list[eventID] = list;
			}
		}
		
		SingletonMonoBehaviour<GamePlayData>.GetInstance().UpdateApiData(ApiDataType.event_reward_info_list, event_reward_list);
	}
	
	//=============================================================================
	// アクティブなイベントの初回情報を取得する
	//=============================================================================
	IEnumerator OnFetchActiveEventInfomation() {
		// Checks EventInfo.Type values 0 through 5 in order and sends one request per open event.
		// Each request is awaited before the next one starts.
		m_ConnectCount++;
		
		Connections connection = new Connections();
		int packetNumber = -1;
		int length = 6;
		for( int i = 0; i < length; i++ ) {
			
			ActiveEventInfo info = ActiveEventInfo.GetActiveEventInfo((EventInfo.Type)i);
			if (info == null) {
				continue;
			}
			
			if (!info.IsEventOpen) {
				continue;
			}
			
			// An open and active event requests its initial info. An event that is open but not
			// active only refreshes its points and shop.
			switch (info.IsEventActive) {
			case true:
				EventType type = EventType.IP;
				// Maps the server's numeric event type onto AppDefine.EventType, so a type of 4
				// sends EventType.Point. Other values reach continue, which skips to the next loop
				// index and sends nothing.
				switch(info.m_EventInfo.type) {
				case 1:	type = EventType.Drop;	break;
				case 2:	type = EventType.IP;	break;
				case 3:	type = EventType.Villains;	break;
				case 4:	type = EventType.Point;	break;
				case 5:	type = EventType.Infinity;	break;
				default:
					continue;
				}
				
				packetNumber = connection.FetchActiveEventInitInfo( type, info.GetEventId(), info.GetShopId() );
				break;
			case false:
				packetNumber = connection.FetchEventPoint( info.GetEventId(), info.GetShopId() );
				break;
			}
			
			while(SingletonMonoBehaviour<ApiDataManager>.GetInstance().IsBusy) {
				yield return new WaitForSeconds(ApiDataManager.CONNECTION_WAIT);
			}
			yield return new WaitForEndOfFrame();
			// If the request was canceled, the remaining event types are not queried.
			if (packetNumber >= 0 && HTTP.PacketCanceled( packetNumber )) {
				// イベントが崩れたので終了
				break;
			}
		}
		
		m_ConnectCount--;
	}

	/// <summary>
	/// Requests the weekly puzzle schedule with a fixed argument and waits for ApiDataManager to
	/// become idle. The response is not read here.
	/// </summary>
	IEnumerator OnFetchPuzzleScheduleWeeklyInfo() {
		m_ConnectCount++;
		
		Connections connection = new Connections();
		int packetNumber = connection.FetchPuzzleScheduleWeekly(
			7);
		
		while (SingletonMonoBehaviour<ApiDataManager>.GetInstance().IsBusy) {
			yield return new WaitForSeconds(ApiDataManager.CONNECTION_WAIT);
		}
		yield return new WaitForEndOfFrame();
		connection = null;
		
		m_ConnectCount--;
	}

	/// <summary>
	/// ポイント更新
	/// </summary>
	/// <param name="point">ポイント</param>
	public void UpdateEventPoint( EventPointInfo point ) {
		// Null points are ignored. Otherwise the record is stored under its game_id, replacing any
		// earlier one, and an empty dictionary is created on first use.
		if ( point == null ) {
			return;
		}
		if (!SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData.ContainsKey(ApiDataType.event_point)) {
			SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData.Add(ApiDataType.event_point, new Dictionary<int, EventPointInfo>());
		}
		Dictionary<int, EventPointInfo> list = (Dictionary<int, EventPointInfo>)SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData[ApiDataType.event_point];
		
		if (list.ContainsKey(point.game_id)) {
			list[point.game_id] = point;
		}
		else {
			list.Add (point.game_id, point);
		}
		
		SingletonMonoBehaviour<GamePlayData>.GetInstance().UpdateApiData(ApiDataType.event_point, list);
	}

	/// <summary>
	/// EVENTの情報（現在ポイント、次にもらえるもの、最後にもらえるもの）
	/// </summary>
	/// <returns>EventNextRewardInfo(なければnull)</returns>
	public EventNextRewardInfo GetEventNextReward()
	{
		// Returns the cached next-reward info, or null before UpdateEventNextReward has stored
		// any.
		if (!SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData.ContainsKey(ApiDataType.event_next_reward_point))
		{
			return null;
		}
		
		return (EventNextRewardInfo)SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData[ApiDataType.event_next_reward_point];
	}

	/// <summary>
	/// EVENTの情報をApiDataへ登録
	/// </summary>
	/// <param name="info">EventNextRewardInfo</param>
	public void UpdateEventNextReward(EventNextRewardInfo info)
	{
		// Stores the info directly under its key with no dictionary or id, so each call overwrites
		// the previous value. Null is ignored.
		if (info == null)
		{
			return;
		}
		
		if (!SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData.ContainsKey(ApiDataType.event_next_reward_point)) 
		{
			SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData.Add(ApiDataType.event_next_reward_point, info);
		}
		else
		{
			SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData[ApiDataType.event_next_reward_point] = info;
		}
	}

	//ビットが0かどうか（bitが0なら初回、0でなければ二回目以降）
	public bool IsViewFirstInfomation(int event_id) {

		// Bit 0 of step records that the first information has been viewed. For example, step 6
		// (binary 110) has bit 0 clear, so the method returns true. A missing point record returns
		// false.
		EventPointInfo info = GetEventPoint(event_id);

		if (info == null) {
			return false;
		}
		return (info.step & 1) == 0;
	}
	//ステップを更新する
	public void DoneFirstInfomation(int event_id) {

		// Returning early when the flag is already set or no record exists avoids a server call.
		// For example, step 6 becomes 7 and is sent.
		if (!IsViewFirstInfomation(event_id)) {
			return;
		}
		EventPointInfo info = GetEventPoint (event_id);

		int step = info.step;
		step |= 1;

		// The local step is not changed here. OnUpdateEventProgress writes it only after the
		// server confirms the update.
		UpdateEventProgress (event_id, step);

	}
	//ヘルプ
	public bool IsViewFirstHelp(int event_id) {
		EventPointInfo info = GetEventPoint(event_id);

		if (info == null) {
			return false;
		}
		// Bit 1 tracks the first help view. For example, step 1 has bit 1 clear, so this returns
		// true and DoneFirstHelp would send 3.
		return (info.step & 2) == 0;
	}
	public void DoneFirstHelp(int event_id) {
		if (!IsViewFirstHelp(event_id)) {
			return;
		}
		EventPointInfo info = GetEventPoint(event_id);
		
		int step = info.step;
		step |= 2;
		
		UpdateEventProgress(event_id, step);
	}

	//ピース段数
	public int GetEventProgressStep(int event_id) {
		EventPointInfo info = GetEventPoint(event_id);
		// The step count lives in the bits above the low four flag bits. For example, step 53
		// (binary 110101) gives 53 >> 4 = 3.
		return (int)(info.step >> 4 & 0xffffffffL);
	}
	public void UpdateEventProgressStep(int event_id, int step) {
		EventPointInfo info = GetEventPoint(event_id);

		// Shifts the new count above the four flag bits and keeps the current flags. For example,
		// a count of 3 with info.step 5 gives 48 | 5 = 53.
		int value = unchecked((int)((uint)step << 4 & 0xfffffff0 | info.step & 15));
		
		UpdateEventProgress(event_id, value);
	}

	//イベントの進行更新
	private void UpdateEventProgress(int game_id, int step) {
		// Every progress write goes through the server, counted in m_ConnectCount.
		m_ConnectCount++;
		SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().RegisterCoroutine(OnUpdateEventProgress(game_id, step));
	}

	private IEnumerator OnUpdateEventProgress(int game_id, int step) {
		WaitForEndOfFrame wait = new WaitForEndOfFrame();
		Connections connection = new Connections();
		connection.UpdateEventProgress(game_id, step);
		
		while(SingletonMonoBehaviour<ApiDataManager>.GetInstance().IsBusy) {
			yield return new WaitForSeconds(ApiDataManager.CONNECTION_WAIT);
		}
		yield return wait;
		
		// The cached step is overwritten only when the static response reports
		// event_progress_update. Otherwise the local value keeps its old bits.
		if (EventProgressUpdateResponseParam.m_Response != null && EventProgressUpdateResponseParam.m_Response.event_progress_update) {
			EventPointInfo update = GetEventPoint(game_id);
			update.step = step;
			UpdateEventPoint(update);
		}
		m_ConnectCount--;
	}

	//=============================================================================
	// ヘルプ
	//=============================================================================
	/// <summary>
	/// ヘルプウィンドウを開く
	/// </summary>
	/// <param name="eventId">イベントID</param>
	/// <param name="isPush">タイトルのプッシュコールをするか</param>
	/// <param name="isNewLayer">親レイヤーを持っていない</param>
	public void OpenHelp(int eventId, bool isPush, bool isNewLayer=false) {
		// Builds the help URL from the event id. A category id of -1 is never used on this path.
		OpenHelpInternal(UrlMasterData.Data.event_help, eventId, -1, isPush, isNewLayer);
	}

	/// <summary>
	/// ヘルプウィンドウを開く（カテゴリID指定）
	/// </summary>
	/// <param name="baseUrl">基準Url</param>
	/// <param name="categoryId">カテゴリID</param>
	/// <param name="isPush">タイトルのプッシュコールをするか</param>
	/// <param name="isNewLayer">親レイヤーを持っていない</param>
	public void OpenHelpWithCategory(string baseUrl, int categoryId, bool isPush, bool isNewLayer = false) {
		// Passing -1 as the event id makes OpenHelpInternal build the URL from the category.
		OpenHelpInternal(baseUrl, -1, categoryId, isPush, isNewLayer);
	}

	/// <summary>
	/// ヘルプウィンドウを開く共通処理
	/// </summary>
	/// <param name="baseUrl">基準Url</param>
	/// <param name="eventId">イベントID</param>
	/// <param name="categoryId">カテゴリID</param>
	/// <param name="isPush">タイトルのプッシュコールをするか</param>
	/// <param name="isNewLayer">親レイヤーを持っていない</param>
	private void OpenHelpInternal(
		string baseUrl, 
		int eventId, 
		int categoryId, 
		bool isPush, 
		bool isNewLayer)
	{
		// URL作成
		string	url;
		// -1 is the value that selects the category-based URL. Any other event id is bound into
		// the URL.
		if ( eventId != -1 ) {
			url = UrlHelper.DefaultBindWithId( baseUrl, eventId );
		} else {
			url = UrlHelper.DefaultBindWithCategory( baseUrl, categoryId );
		}
		Debug.Log("OpenHelp: url:" + url);

		// URLを元にウィンドウを開く
		PopupWindowManager.TempInitParam.Clear();
		PopupWindowManager.TempInitParam.Add( 2, url );
		PopupWindowManager.TempInitParam.Add( 0, SystemTextManager.GetText( SystemTextManager.Keywords.btn_ip_help ) );
		PopupWindowManager.TempInitParam.Add( 3, null );
		PopupWindowManager.TempInitParam.Add( 4, SystemTextManager.GetText( SystemTextManager.Keywords.btn_close ) );
		// isPush takes precedence over isNewLayer. When both are false, the window opens on the
		// current layer.
		if ( isPush ) {
			SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PushWindow( PopupWindowManager.PopupKind.WebView, PopupWindowManager.TempInitParam, PopupWindowManager.WindowBackType.Default );
		} else if (isNewLayer) {
			SingletonMonoBehaviour<PopupWindowManager>.GetInstance().OpenWithNewLayer( PopupWindowManager.PopupKind.WebView, PopupWindowManager.TempInitParam, PopupWindowManager.WindowBackType.Default );
		} else {
			SingletonMonoBehaviour<PopupWindowManager>.GetInstance().OpenWindow( PopupWindowManager.PopupKind.WebView, PopupWindowManager.TempInitParam, PopupWindowManager.WindowBackType.Default );
		}
	}

	/// <summary>
	/// Replaces the whole shop list instead of merging it. A null or empty list stores null. Ids
	/// must be unique, because Dictionary.Add throws on a repeated key.
	/// </summary>
	public void UpdateEvetnShopList( List<EventShopInfo> list ) {
		Dictionary<int, EventShopInfo> event_infos = null;
		if ( list != null && list.Count > 0 ) {
			// Clears the stored shop list before the new dictionary is built, and the final
			// UpdateApiData call stores the new one.
			SingletonMonoBehaviour<GamePlayData>.GetInstance().UpdateApiData(ApiDataType.event_shop_list, null);
			event_infos = new Dictionary<int, EventShopInfo>();
			
			for(int i = 0, max = list.Count; i < max; i++) {
				if (list[i] == null) {
					continue;
				}
				event_infos.Add (list[i].id, list[i] );
			}
		}
		SingletonMonoBehaviour<GamePlayData>.GetInstance().UpdateApiData(ApiDataType.event_shop_list, event_infos);
	}

}
