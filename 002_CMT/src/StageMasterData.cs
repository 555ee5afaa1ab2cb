#pragma warning disable 0219
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Linq;

#pragma warning restore 0219

/// <summary>
/// Stage masterdata.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public struct StageMasterData
{
	/// <summary>
	/// Bundle names are passed straight to the loader; the event forms take the event id padded to
	/// four digits, so event 7 becomes "...0007".
	/// </summary>
	private const string INFINITY_STAGE_MASTER_NAME = "InfinityStageMasterData";	//!< infinity ステージマスタアセットバンドル名
	private const string IP_STAGE_MASTER_NAME = "IPStageMasterData{0:D4}";			//!< IP ステージマスタアセットバンドル名
	private const string VILLAINS_STAGE_MASTER_NAME = "VillainsStageMasterData{0:D4}";		//!< villains ステージマスタアセットバンドル名

	//cstr
	public StageMasterData(int cid, int eid, int wid, int aid, int sid, string mo_name, List<int> mo_conditions, string qname, List<int> qprogress,
						   string advname, string stname, string tname, List<int> comp_f)
	{
		// A struct constructor must assign every field, so the defaults below are set here too.
		// Only color, difficulty, the first clear flag and best_chara_id get fixed values, and
		// comp_f is not stored.
		category_id	= cid;
		event_id	= eid;
		world_id	= wid;
		area_id		= aid;
		stage_id	= sid;
		map_object_name			= mo_name;
		map_object_conditions	= mo_conditions;
		quest_name		= qname;
		quest_progress	= qprogress;
		adv_file_name	= advname;
		stage_file_name	= stname;
		tutorial_name	= tname;
		color		= -1;
		difficulty	= 1;
		is_first_clear_return	= true;
		best_chara_id		= 1;
	}

	//!< マスターストック
	static Dictionary<int, StageMasterList> m_StageMasterDictionary = null;

	/// <summary>
	/// SetMasterRecords
	/// </summary>
	/// <param name="data">マスターデータ</param>
	public static void SetMasterRecords( IList data )
	{
		// The dictionary is cleared rather than replaced, so lists kept by callers from GetList
		// still point at the old data but it no longer answers lookups. Event sets loaded earlier
		// are dropped as well and must be loaded again.
		if( m_StageMasterDictionary != null ){
			m_StageMasterDictionary.Clear();
		}
		AddMasterRecords( data );
	}

	private static void AddMasterRecords( IList data )
	{
		// 無効なデータ
		if( data == null || data.Count <= 0 ) {return;}
		// AddMasterRecords can run before SetMasterRecords through the infinity loader, so the
		// dictionary is created lazily here too.
		if( m_StageMasterDictionary == null )
		{
			m_StageMasterDictionary = new Dictionary<int, StageMasterList>();
		}

		// カテゴリー分け
		Dictionary<int, List<StageMasterData>> category_list = new Dictionary<int, List<StageMasterData>>();
		foreach( StageMasterData record in data )
		{
			// Records from every Normal-type category share one key, so Normal, Drop and Point
			// stages land in the same list.
			int key = ConvertDictionaryKey(record.category_id, record.event_id);
			if( !category_list.ContainsKey(key) )
			{
				category_list[key] = new List<StageMasterData>();
			}
			category_list[key].Add(record);
		}
		// 情報をストックしておく
		foreach( KeyValuePair< int, List<StageMasterData> > param in category_list )
		{
			StageMasterList list = new StageMasterList();
			list.Init(param.Value);
			// Add throws if the key already exists. Callers must make sure the key is not stored
			// yet; AddInfinityStageMasterRecords checks this before calling.
			m_StageMasterDictionary.Add(param.Key, list);
		}
		category_list.Clear();
	}

	/// <summary>
	/// 無限湖ステージマスター情報を設定する。
	/// 既に設定済みかチェックする
	/// </summary>
	public static IEnumerator AddInfinityStageMasterRecords( bool isAsync )
	{
		// ストック情報がなければ確保
		if( m_StageMasterDictionary == null )
		{
			m_StageMasterDictionary = new Dictionary<int, StageMasterList>();
		}

		// The infinity stages are stored under the Particle category with event 0, and later
		// lookups must use that same pair.
		int categoryKey		= (int)AppDefine.EventType.Particle;
		int eventKey		= 0;
		int key = ConvertDictionaryKey(categoryKey, eventKey);

		// マスターデータが既にあれば
		if( m_StageMasterDictionary.ContainsKey(key) ){
			yield break;
		}

		AssetBundleLoader loader	= null;
		TextAsset masterText		= null;

		// アセットバンドルからロードする場合
		if( isAsync ){
			loader = new AssetBundleLoader();
			loader.Init("Data/MasterData/Server", null);
			// 読み込み待ち
			while( loader.IsLoading ){
				// Waits one frame per check while the bundle loads. A loader that never finishes
				// keeps this coroutine running.
				yield return null;
			}

			// 取得
			masterText = loader.LoadText(INFINITY_STAGE_MASTER_NAME);
		}
		else{
			masterText = SingletonBase<ResourceManager>.GetInstance().LoadTextAsset("Data/MasterData/Server/" + INFINITY_STAGE_MASTER_NAME);
		}
		
		// A missing or empty asset leaves nothing stored, so the next call will try to load it
		// again.
		if( masterText != null && !string.IsNullOrEmpty(masterText.text) ){
			// マスターデータを保存
			string text	= masterText.text.Trim();
			IList data	= (IList)MasterDataHelper.LoadMasterRecords(text, "StageMasterData");

			AddMasterRecords(data);
		}

		// 1フレーム待ち
		yield return new WaitForEndOfFrame();
		if( loader != null ){
			loader.UnLoad();
		}
		loader = null;
	}
	/// <summary>
	/// イベントステージマスター情報を設定
	/// 既に設定済みかチェックする
	/// </summary>
	/// <param name="category">イベントカテゴリー</param>
	/// <param name="event_id">イベント番号</param>
	public static IEnumerator AddEventStageMasterRecords( AppDefine.EventType category, int event_id, bool isAsync )
	{
		// ストック情報がなければ確保
		if( m_StageMasterDictionary == null )
		{
			m_StageMasterDictionary = new Dictionary<int, StageMasterList>();
		}

		int key = ConvertDictionaryKey((int)category, event_id);

		// マスターデータが既にあれば
		if( m_StageMasterDictionary.ContainsKey(key) ){
			yield break;
		}

		// ファイル名
		string file_name	= string.Empty;
		// Only Villains and IP have event files; any other category leaves file_name empty and
		// stores nothing.
		if( category== AppDefine.EventType.Villains )
		{
			file_name	= string.Format(VILLAINS_STAGE_MASTER_NAME, event_id);
		}
		else if( category== AppDefine.EventType.IP )
		{
			file_name	= string.Format(IP_STAGE_MASTER_NAME, event_id);
		}

		// ファイル名の指定がなければ終了
		if( string.IsNullOrEmpty(file_name) ){
			yield break;
		}

		AssetBundleLoader loader	= null;
		TextAsset masterText		= null;

		// アセットバンドルからロードする場合
		if( isAsync ){
			loader = new AssetBundleLoader();
			loader.Init("Data/MasterData/Server", null);
			// 読み込み待ち
			while( loader.IsLoading ){
				yield return null;
			}

			// 取得
			masterText = loader.LoadText(file_name);
		}
		else{
			masterText = SingletonBase<ResourceManager>.GetInstance().LoadTextAsset("Data/MasterData/Server/" + file_name);
		}
        
		if( masterText != null && !string.IsNullOrEmpty(masterText.text) ){
			// マスターデータを保存
			string text	= masterText.text.Trim();
			// The result is cast to List<StageMasterData>, so the helper has to return that
			// concrete list type for this event data.
			IList data = (IList)MasterDataHelper.LoadMasterRecords(text, "StageMasterData");
            if (data != null)
            {
                StageMasterList list = new StageMasterList();

                // テキスト化、リストに保存
                list.Init((List<StageMasterData>)data);

                // This uses the indexer rather than Add, so it overwrites an entry that was stored
                // while this coroutine was waiting on the loader.
                m_StageMasterDictionary[key] = list;
            }
		}

		// 1フレーム待ち
		yield return new WaitForEndOfFrame();
		if( loader != null ){
			loader.UnLoad();
		}
		loader = null;
	}

	//--------------------------------------------------------------------------
	/// <summary>
	/// 通常ノーマルステージを使用するイベント
	/// </summary>
	/// <returns><c>true</c>使用している<c>false</c>使用していない。</returns>
	/// <param name="category">イベントカテゴリ</param>
	public static bool IsUsedNormalStageEvent( AppDefine.EventType category )
	{
		if( category == AppDefine.EventType.Normal ||
			category == AppDefine.EventType.Drop ||
			category == AppDefine.EventType.Point	)
		{
			return true;
		}
		return false;
	}
	/// <summary>
	/// カテゴリーチェック
	/// </summary>
	/// <returns>The check category.</returns>
	/// <param name="category">カテゴリID</param>
	public static int ConvertCheckCategory( int category )
	{
		// Drop and Point events reuse the Normal stage set, so their category is folded into
		// Normal.
		if( IsUsedNormalStageEvent((AppDefine.EventType)category) )
		{
			return (int)AppDefine.EventType.Normal;
		}
		return category;
	}

	// データキー生成
	public static int ConvertDictionaryKey( int cid, int eid )
	{
		cid = ConvertCheckCategory(cid);
		// カテゴリIDがノーマルステージ(2)ならイベントID(event_id)は0に
		if( cid == (int)AppDefine.EventType.Normal )
		{
			eid = 0;
		}

		// Key = category * 10000 + event. For example category 5 with event 12 gives 50012. Events
		// of 10000 or more would collide with the next category.
		return (cid * 10000) + eid;
	}

	/// <summary>
	/// リストを取得
	/// </summary>
	/// <param name="category">Category.</param>
	/// <param name="eventId">Event identifier.</param>
	public static StageMasterList GetList( AppDefine.EventType category, int eventId )
	{
		if( m_StageMasterDictionary == null )
		{
			return null;
		}
		int key = ConvertDictionaryKey( (int)category, eventId );
		if( m_StageMasterDictionary.ContainsKey(key) )
		{
			return m_StageMasterDictionary[key];
		}
		return null;
	}

	/// <summary>
	/// 解放ステージをマスターデータに設定
	/// </summary>
	public static void SetReleaseNormalStageLimit()
	{
		// マスターデータがなければ
		if( m_StageMasterDictionary == null ){
			return;
		}

		// ゲームの進行状況
		SceneInfo app_data	= (SceneInfo)SingletonMonoBehaviour<GamePlayData>.GetInstance().GetApiData(ApiDataType.scene_info);
		// 進行情報がなければ
		if( app_data == null ){
			return;
		}

		// The name says card_id, but this is the dictionary key of the Normal stage list.
		int card_id		= StageMasterData.ConvertDictionaryKey( (int)AppDefine.EventType.Normal, 0 );
		// ノーマルステージを格納しているものがあれば
		if( m_StageMasterDictionary.ContainsKey(card_id) )
		{
			// 解放ステージの設定
			m_StageMasterDictionary[card_id].SetReleaseStageLimit( app_data.last_stage_id );
		}
	}

	/// <summary>
	/// ステージデータを取得
	/// </summary>
	/// <returns>The data.</returns>
	/// <param name="category">カテゴリ</param>
	/// <param name="stageId">ステージID</param>
	public static StageMasterData GetData( AppDefine.EventType category, int eventId, int stageId )
	{
		StageMasterList list = GetList(category, eventId);
		if( list == null )
		{
			// With no list loaded, this returns a default struct whose stage_id is 0. Callers test
			// stage_id <= 0 to detect a missing stage.
			return new StageMasterData();
		}
		return list.GetData(stageId);
	}

	// 各項目の数を取得
	// ワールド数
	public static int GetWorldNum( AppDefine.EventType category, int eventId )
	{
		StageMasterList list = GetList(category, eventId);
		if( list == null )
		{
			return 0;
		}
		return list.world_num;
	}
	// 総エリア数を取得
	public static int GetTotalAreaNum( AppDefine.EventType category, int eventId )
	{
		StageMasterList list = GetList(category, eventId);
		if( list == null )
		{
			return 0;
		}
		return list.GetTotalAreaNum();
	}
	// 開放エリア数（ワールドで共通）
	public static int GetOpenedAreaNum( AppDefine.EventType category, int eventId )
	{
		StageMasterList list = GetList(category, eventId);
		if( list == null )
		{
			return 0;
		}
		return list.opened_area_num;
	}

	/// <summary>
	/// ワールド内のエリア数を取得
	/// </summary>
	/// <returns>The area number.</returns>
	/// <param name="category">Category.</param>
	/// <param name="worldId">World identifier.</param>
	public static int GetAreaNum( AppDefine.EventType category, int eventId, int worldId )
	{
		if( worldId <= 0 )
		{
			return 0;
		}
		StageMasterList list = GetList(category, eventId);
		if( list == null )
		{
			return 0;
		}
		return list.GetAreaNumInWorld(worldId);
	}

	/// <summary>
	/// エリア内のステージ数を取得
	/// </summary>
	/// <returns>The stage number.</returns>
	/// <param name="category">Category.</param>
	/// <param name="worldId">World identifier.</param>
	/// <param name="areaId">Area identifier.</param>
	public static int GetStageNum( AppDefine.EventType category, int eventId, int worldId, int areaId )
	{
		if( worldId <= 0 || areaId <= 0 )
		{
			return 0;
		}
		StageMasterList list = GetList(category, eventId);
		if( list == null )
		{
			return 0;
		}
		return list.GetStageNumInArea(worldId, areaId);
	}

	/// <summary>
	/// ステージ連番のエリアIDから最初のステージIDを取得
	/// </summary>
	/// <returns>The first stage identifier in serial area.</returns>
	/// <param name="category">Category.</param>
	/// <param name="eventId">Event identifier.</param>
	/// <param name="serialAreaId">Serial area identifier.</param>
	public static int GetFirstStageIdInSerialArea(AppDefine.EventType category, int eventId, int serialAreaId)
	{
		StageMasterList list = GetList(category, eventId);

		// ここを通ることはないと思うが…
		if( list == null || serialAreaId <= 0 )
		{
			return 0;
		}

		return list.GetFirstStageInArea(serialAreaId);
	}

	/// <summary>
	/// ステージ連番のエリアIDから最後のステージIDを取得
	/// </summary>
	/// <returns>The last stage identifier in serial area.</returns>
	/// <param name="category">Category.</param>
	/// <param name="eventId">Event identifier.</param>
	/// <param name="serialAreaId">Serial area identifier.</param>
	public static int GetLastStageIdInSerialArea(AppDefine.EventType category, int eventId, int serialAreaId)
	{
		StageMasterList list = GetList(category, eventId);
		
		// ここを通ることはないと思うが…
		if( list == null || serialAreaId <= 0 )
		{
			return 0;
		}

		return list.GetLastStageInArea(serialAreaId);
	}

	/// <summary>
	/// ステージからワールドIDを取得する
	/// </summary>
	/// <returns>The world identifier.</returns>
	/// <param name="category">Category.</param>
	/// <param name="stageId">Stage identifier.</param>
	public static int GetWorldId( AppDefine.EventType category, int eventId, int stageId )
	{
		StageMasterList list = GetList(category, eventId);
		if( list == null )
		{
			return 0;
		}
		return list.GetData(stageId).world_id;
	}

	/// <summary>
	/// ステージからエリアIDを取得する
	/// </summary>
	/// <returns>The area identifier.</returns>
	/// <param name="category">Category.</param>
	/// <param name="stageId">Stage identifier.</param>
	/// <param name="isTotalSerial">カテゴリー内の連番にするかどうか</param>
	public static int GetAreaId( AppDefine.EventType category, int eventId, int stageId, bool isTotalSerial )
	{
		StageMasterList list = GetList(category, eventId);

		// 情報がなければ
		if( list == null ){
			return 0;
		}
		// カテゴリー内の連番で返す
		else if( isTotalSerial )
		{
			return list.GetAreaNumToStageInCategory(stageId);
		}
		return list.GetData(stageId).area_id;
	}

	// ワールド内の指定した番号のステージIDを取得
	public static int GetStageId( AppDefine.EventType category, int eventId, int worldId, int areaId, int index )
	{
		StageMasterList list = GetList(category, eventId);
		
		if( list == null )
		{
			return 0;
		}

		int firstStageId = list.GetFirstStageInArea( worldId, areaId);
		// Assumes the stage ids in an area are consecutive; index 0 gives the first stage. The
		// index is not checked against the stage count.
		return firstStageId + index;
	}

	public static bool GetLimitStageId( AppDefine.EventType category, int eventId, int worldId, out int min_stage_id, out int max_stage_id )
	{
		// These defaults are what the out values hold when false is returned.
		min_stage_id	= 1;
		max_stage_id	= 9999;

		StageMasterList list = GetList(category, eventId);
		
		if( list == null )
		{
			return false;
		}

		// ワールドの最初のステージ
		min_stage_id	= list.GetFirstStageInArea(worldId, 1);
		
		// ワールドの最後のステージ
		max_stage_id	= list.GetLastStageInArea(worldId, list.GetAreaNumInWorld(worldId) );

		return true;
	}

	/// <summary>
	/// エリアの最初と最後のステージIDを取得
	/// </summary>
	/// <returns>The limit stage identifier.</returns>
	/// <param name="category">Category.</param>
	/// <param name="eventId">Event identifier.</param>
	/// <param name="worldId">World identifier.</param>
	/// <param name="areaId">Area identifier.</param>
	/// <param name="min_stage_id">Minimum stage identifier.</param>
	/// <param name="max_stage_id">Max stage identifier.</param>
	public static bool GetLimitStageId( AppDefine.EventType category, int eventId, int worldId, int areaId, out int min_stage_id, out int max_stage_id )
	{
		min_stage_id	= 1;
		max_stage_id	= 9999;

		StageMasterList list = GetList(category, eventId);
		
		if( list == null )
		{
			return false;
		}

		min_stage_id	= GetFirstStageIdInArea(category, eventId, worldId, areaId);
		max_stage_id	= GetLastStageIdInArea(category, eventId, worldId, areaId);

		return true;
	}

	/// <summary>
	/// 開放済みのエリア内の最初と最後のステージIDを取得
	/// </summary>
	/// <returns>The opened limit stage identifier.</returns>
	/// <param name="category">Category.</param>
	/// <param name="eventId">Event identifier.</param>
	/// <param name="worldId">World identifier.</param>
	/// <param name="areaId">Area identifier.</param>
	/// <param name="min_stage_id">Minimum stage identifier.</param>
	/// <param name="max_stage_id">Max stage identifier.</param>
	public static bool GetOpenedLimitStageId( AppDefine.EventType category, int eventId, int worldId, int areaId, out int min_stage_id, out int max_stage_id )
	{
		min_stage_id	= 1;
		max_stage_id	= 9999;

		StageMasterList list = GetList(category, eventId);
		
		if( list == null )
		{
			return false;
		}

		min_stage_id	= GetFirstStageIdInArea(category, eventId, worldId, areaId);
		max_stage_id	= GetLastOpenedStageIdInArea(category, eventId, worldId, areaId);

		return true;
	}

	/// <summary>
	/// ゲームプレイ可能な最後のステージIDを取得
	/// </summary>
	/// <returns>The last enable play stage identifier.</returns>
	/// <param name="category">Category.</param>
	/// <param name="eventId">Event identifier.</param>
	public static int GetLastEnablePlayStageId( AppDefine.EventType category, int eventId )
	{
		// The world count is used as the id of the last world, which assumes world ids run from 1
		// to N. The same holds for areas.
		int	world_id	= GetWorldNum( category, eventId );
		int	area_id		= GetAreaNum( category, eventId, world_id );

		int min_stage_id, max_stage_id;
		if( GetOpenedLimitStageId(category, eventId, world_id, area_id, out min_stage_id, out max_stage_id) )
		{
			return max_stage_id;
		}
		return 0;
	}

	/// <summary>
	/// エリア内の最後のステージIDを取得
	/// </summary>
	/// <returns>The last stage identifier in area.</returns>
	/// <param name="category">Category.</param>
	/// <param name="eventId">Event identifier.</param>
	/// <param name="stageId">Stage identifier.</param>
	public static int GetLastStageIdInArea( AppDefine.EventType category, int eventId, int stageId )
	{
		StageMasterData data = GetData(category, eventId, stageId);
		if( data.stage_id <= 0 )
		{
			return 0;
		}

		return GetLastStageIdInArea(category, eventId, data.world_id, data.area_id);
	}
	/// <summary>
	/// エリア内の最後のステージIDを取得
	/// </summary>
	/// <returns>The last stage identifier in area.</returns>
	/// <param name="category">カテゴリー</param>
	/// <param name="eventId">イベントID</param>
	/// <param name="worldId">ワールドID</param>
	/// <param name="areaId">エリアID</param>
	public static int GetLastStageIdInArea( AppDefine.EventType category, int eventId, int worldId, int areaId )
	{
		StageMasterList list = GetList(category, eventId);
		if( list == null )
		{
			return 0;
		}
		return list.GetLastStageInArea(worldId, areaId);
	}

	/// <summary>
	/// 開放済みの最後のステージを取得
	/// </summary>
	/// <returns>The last opened stage identifier in area.</returns>
	/// <param name="category">Category.</param>
	/// <param name="eventId">Event identifier.</param>
	/// <param name="worldId">World identifier.</param>
	/// <param name="areaId">Area identifier.</param>
	public static int GetLastOpenedStageIdInArea( AppDefine.EventType category, int eventId, int worldId, int areaId )
	{
		StageMasterList list = GetList(category, eventId);
		if( list == null )
		{
			return 0;
		}
		return list.GetLastOpenedStageInArea(worldId, areaId);
	}

	/// <summary>
	/// ワールド内の最後のステージIDを取得
	/// </summary>
	/// <returns>The last stage identifier in world.</returns>
	/// <param name="category">Category.</param>
	/// <param name="worldId">World identifier.</param>
	public static int GetLastStageIdInWorld( AppDefine.EventType category, int eventId, int worldId )
	{
		StageMasterList list = GetList(category, eventId);
		if( list == null )
		{
			return 0;
		}
		return list.GetLastStageInWorld(worldId);
	}

	/// <summary>
	/// エリアの最後のステージかどうか
	/// </summary>
	/// <returns><c>true</c>, if last stage identifier in area was ised, <c>false</c> otherwise.</returns>
	/// <param name="category">Category.</param>
	/// <param name="stageId">Stage identifier.</param>
	public static bool IsLastStageIdInArea( AppDefine.EventType category, int eventId, int stageId )
	{
		int lastId = GetLastStageIdInArea(category, eventId, stageId);
		return ( lastId == stageId );
	}

	/// <summary>
	/// ワールド内の最後のステージかどうか
	/// </summary>
	/// <returns><c>true</c>, if last stage identifier in world was ised, <c>false</c> otherwise.</returns>
	/// <param name="category">Category.</param>
	/// <param name="stageId">Stage identifier.</param>
	public static bool IsLastStageIdInWorld( AppDefine.EventType category, int eventId, int stageId )
	{
		StageMasterData data = GetData(category, eventId, stageId);
		if( data.stage_id <= 0 )
		{
			return false;
		}

		int lastId = GetLastStageIdInWorld(category, eventId, data.world_id);
		return ( lastId == stageId );
	}

	/// <summary>
	/// ステージからエリアの最初のステージIDを取得する
	/// </summary>
	/// <returns>The first stage identifier in area.</returns>
	/// <param name="stageId">Stage identifier.</param>
	public static int GetFirstStageIdInArea( AppDefine.EventType category, int eventId, int stageId )
	{
		StageMasterData data = GetData(category, eventId, stageId);
		if( data.stage_id <= 0 )
		{
			return 0;
		}
		return GetFirstStageIdInArea( category, eventId, data.world_id, data.area_id );
	}
	/// <summary>
	/// エリア内の最初のステージIDを取得
	/// </summary>
	/// <returns>The first stage identifier in area.</returns>
	/// <param name="category">カテゴリー</param>
	/// <param name="worldId">ワールドID</param>
	/// <param name="areaId">エリアID</param>
	public static int GetFirstStageIdInArea( AppDefine.EventType category, int eventId, int worldId, int areaId )
	{
		StageMasterList list = GetList(category, eventId);
		if( list == null )
		{
			return 0;
		}
		return list.GetFirstStageInArea(worldId, areaId);
	}
	/// <summary>
	/// ワールド内の最初のステージIDを取得
	/// </summary>
	/// <returns>The first stage identifier in world.</returns>
	/// <param name="category">Category.</param>
	/// <param name="worldId">World identifier.</param>
	public static int GetFirstStageIdInWorld( AppDefine.EventType category, int eventId, int worldId )
	{
		StageMasterList list = GetList(category, eventId);
		if( list == null )
		{
			return 0;
		}
		return list.GetFirstStageInWorld(worldId);
	}

	/// <summary>
	/// ワールド内の総スター数を取得
	/// </summary>
	/// <returns>The total star in world.</returns>
	/// <param name="category">Category.</param>
	/// <param name="eventId">Event identifier.</param>
	/// <param name="worldId">World identifier.</param>
	public static int GetTotalStarInWorld( AppDefine.EventType category, int eventId, int worldId )
	{
		int min_stage_id, max_stage_id;
		if( GetLimitStageId(category, eventId, worldId, out min_stage_id, out max_stage_id) )
		{
			// Each stage is worth 3 stars and the ids are assumed consecutive. For example stages
			// 11 to 20 give (20-11+1)*3 = 30.
			return ( max_stage_id - min_stage_id + 1 ) * 3;
		}
		return 0;
	}

	/// <summary>
	/// エリア内の総スター数を取得
	/// </summary>
	/// <returns>The total star in area.</returns>
	/// <param name="category">Category.</param>
	/// <param name="eventId">Event identifier.</param>
	/// <param name="worldId">World identifier.</param>
	/// <param name="areaId">Area identifier.</param>
	public static int GetTotalStarInArea( AppDefine.EventType category, int eventId, int worldId, int areaId )
	{
		int min_stage_id, max_stage_id;
		if( GetLimitStageId(category, eventId, worldId, areaId, out min_stage_id, out max_stage_id) )
		{
			// This uses the same 3-stars-per-stage count as the world total, over the area's first
			// and last stage ids.
			return ( max_stage_id - min_stage_id + 1 ) * 3;
		}
		return 0;
	}


	//--------------------------------------
	public int category_id{ get; set; }					//!< イベントカテゴリ
	public int event_id{ get; set; }					//!< クエストグループID

	public int world_id{ get; set; }					//!< ワールドID
	public int area_id{ get; set; }						//!< エリアID
	public int stage_id{ get; set; }					//!< ステージID

	public string map_object_name{ get; set; }			//!< 背景パーツ
	public List<int> map_object_conditions{ get; set; }	//!< 背景条件 map_object_conditions

	public string quest_name{ get; set; }				//!< 問題名
	public List<int> quest_progress{ get; set; }		//!< 問題条件 quest_progress

	public string adv_file_name{ get; set; }			//!< Advファイル名前
	public string stage_file_name{ get; set; }			//!< ステージファイル名前
	public string tutorial_name{ get; set; }			//!< チュートリアル名
		
	public int color{ get; set; }						//!< 色
	public int difficulty{ get; set; }					//!< 難易度
	public bool is_first_clear_return{ get; set; }		//!< 初回で報酬もらえる
	public int best_chara_id{ get; set; }				//!< 超オススメキャラ
}
