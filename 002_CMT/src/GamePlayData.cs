/*
 * Singleton that holds the session's game-progress data: player, option and temporary puzzle info
 * objects, card sort state, a high score, and a dictionary of objects received from API calls
 * keyed by ApiDataType. Initialize sets up the three info objects and the dictionary;
 * LocalDataLoad and LocalDataSave pass through to each info object's local load and save, and
 * Release saves on teardown. Lookup helpers read typed entries from the dictionary and return 0 or
 * an empty string when an entry is absent. PlayerInfo reads apiData through this singleton, so
 * replacing or clearing entries here changes what its getters return.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;


/// <summary>
/// ゲーム進行に関わるデータを管理
/// </summary>
public class GamePlayData : SingletonMonoBehaviour<GamePlayData>
{
	//プレイヤー情報
	private PlayerInfo m_PlayerInfo = new PlayerInfo();
	public PlayerInfo Player{
		get{ return m_PlayerInfo;}
	}
	
	//オプション情報
	private OptionInfo m_OptionInfo = new OptionInfo();
	public OptionInfo Option{
		get{ return m_OptionInfo;}
	}

	//リザルトで使うデータ.ローカルには保存しない.仮ステージ用.
	private PuzzleTempPlayInfo m_PuzzleTempInfo = new PuzzleTempPlayInfo();
	public PuzzleTempPlayInfo PuzzleTemp{
		get{ return m_PuzzleTempInfo;}
	}
	
	private List<int> _sortedCardIds = new List<int>();
	public List<int> sortedCardIds
	{ 
		get{ return _sortedCardIds; }
		set{ _sortedCardIds = value; }
	}
	
	private InfinityPuzzleCardSorting.SortParam.SortType _cardSortType;
	public InfinityPuzzleCardSorting.SortParam.SortType cardSortType
	{ 
		get{ return _cardSortType; }
		set{ _cardSortType = value; }
	}
	
	private int m_HighScore;
	public int HighScore
	{
		get{ return m_HighScore; }
		set{ m_HighScore = value; }
	}

	/// <summary>
	/// api通信で得られたデータ
	/// </summary>
	public Dictionary<ApiDataType, System.Object> apiData
	{ get; private set; }

	/// <summary>
	/// データの上書き
	/// </summary>
	/// <param name="type"></param>
	/// <param name="obj"></param>
	public void UpdateApiData(ApiDataType type, object obj)
	{
		// Indexer assignment adds the key when it is absent or replaces the stored object; apiData
		// must already exist, which Initialize or ClearApiData ensures.
		apiData[type] = null;
		apiData[type] = obj;
	}

	/// <summary>
	/// リストからデータを取り出す
	/// </summary>
	/// <param name="type"></param>
	/// <returns></returns>
	public object GetApiData(ApiDataType type)
	{
		// Unlike the other readers, this one tolerates apiData being null and returns null for a
		// missing type.
		if(apiData == null) return null;
		
		if(apiData.ContainsKey(type))
		{
			return apiData[type];
		}
		return null;
	}

	/// <summary>
	/// apiデータのクリア
	/// </summary>
	public void ClearApiData()
	{
		if(apiData != null)apiData.Clear();
		apiData = null;
		// A fresh dictionary with the same comparer replaces the old one, so later lookups see no
		// API data until UpdateApiData is called again.
		apiData = new Dictionary<ApiDataType, object>(new ApiDataTypeCompare());
	}

	// 比較メソッドクラス
	private class ApiDataTypeCompare : IEqualityComparer<ApiDataType>
	{
		//2つのオブジェクトが等しいのかを判定する
		public bool Equals(ApiDataType x, ApiDataType y)
		{
			return x == y;
		}

		//ハッシュ関数
		public int GetHashCode(ApiDataType obj)
		{
			// The enum's integer value is used directly as the hash, and equality is plain enum
			// comparison.
			return (int)obj;
		}
	}
	
	//初期化
	protected override void Initialize ()
	{

		m_PlayerInfo.Initialize();
		m_OptionInfo.Initialize();
		m_PuzzleTempInfo.Initialize();
		// Disabling the component stops Unity from calling its per-frame callbacks; the object
		// only serves as a data holder.
		enabled = false;
		apiData = new Dictionary<ApiDataType, object>(new ApiDataTypeCompare());
	}

	protected override void Release()
	{
		// Saves all local data whenever the singleton is released.
		LocalDataSave();
	}

	/// <summary>
	/// ゲーム情報のクリア
	/// </summary>
	public void LocalDataClear()
	{
		// The platform ID is read before PlayerPrefs.DeleteAll wipes it, then restored after
		// re-initialization so the device keeps the same ID.
		string pId = m_PlayerInfo.GetPlatformId();
		PlayerPrefs.DeleteAll();
		CryptographicProtection.CleraLocalMemoryUUId();
		
		
		m_PlayerInfo.Initialize();
		m_PlayerInfo.UpdatePlatformId(pId);
		m_OptionInfo.Initialize();
		m_PuzzleTempInfo.Initialize();
		// Writes the fresh defaults, including the restored platform ID, back to PlayerPrefs.
		this.LocalDataSave();
		VillainsEncounter.DeleteData();
		NewsUtil.DeleteSavedData();
		
	}

	/// <summary>
	/// ゲーム情報の読み込み
	/// </summary>
	public void LocalDataLoad()
	{
		m_PlayerInfo.LocalLoad();
		m_OptionInfo.LocalLoad();
		m_PuzzleTempInfo.LocalLoad();
		VillainsEncounter.LocalLoad();
	}
	
	/// <summary>
	/// ゲーム情報の保存
	/// </summary>
	public void LocalDataSave()
	{
		m_PlayerInfo.LocalSave(false);
		m_OptionInfo.LocalSave(false);
		m_PuzzleTempInfo.LocalSave(false);
		// Each info object is stored with LocalSave(false), then one PlayerPrefs.Save writes
		// everything to disk.
		PlayerPrefs.Save();
	}
	
	public int GetUserItemNum(int obj_id)
	{
		if( apiData.ContainsKey(ApiDataType.user_item_data) )
		{
			UserItemData userItemData = (UserItemData)apiData[ApiDataType.user_item_data];
			// Rounds the ID down to its 10000 block to pick the category; for example 20003
			// becomes 20000 and is matched against the ItemType with that value. IDs whose block
			// matches no case, or a missing user_item_data entry, give 0.
			switch ( (ItemType)(obj_id - (obj_id % 10000)) )
			{
				case ItemType.Normal:	return userItemData.NormalCount( (NormalItem)obj_id );
				case ItemType.Puzzle:	return userItemData.PuzzleItemCount( (PuzzleItem)obj_id );
				case ItemType.Ticket:	return userItemData.TicketCount( (TicketItem)obj_id );
				case ItemType.Medal:	return userItemData.MedalCount( (MedalItem)obj_id );
			}
		}
		return 0;
	}
	
	/// <summary>
	/// ユーザー名を複数のデータから取得
	/// </summary>
	/// <returns></returns>
	public string GetUserName()
	{
		UserInfo userinfo = null;
		// Without user_info there is no name at all, so an empty string is returned.
		if( !apiData.ContainsKey(ApiDataType.user_info) ) return string.Empty;
		userinfo = (UserInfo)apiData[ApiDataType.user_info];
		
		UserProfile userprofile = null;
		// Without a profile, the in-game user name is used.
		if( !apiData.ContainsKey(ApiDataType.user_profile) ) return userinfo.user_name;
		userprofile = (UserProfile)apiData[ApiDataType.user_profile];
		
		// name_type selects which stored name to show; any value other than the three listed cases
		// gives an empty string.
		switch((ProfileWindow.UserProfileType)userprofile.name_type)
		{
			case ProfileWindow.UserProfileType.GAME:	return userinfo.user_name;
			case ProfileWindow.UserProfileType.FACEBOOK:	return userprofile.fb_name;
			case ProfileWindow.UserProfileType.TWITTER:	return userprofile.tt_name;
		}
		return string.Empty;
	}

	/// <summary>
	/// Plain flag with a property wrapper; nothing in this class reads it.
	/// </summary>
	protected bool isAppEnd = false;
	public bool IsAppEnd {
		get {
			return this.isAppEnd;
		}
		set {
			isAppEnd = value;
		}
	}

	protected string userIdForClose = string.Empty;
	public string UserIdForClose {
		get {
			return this.userIdForClose;
		}
		set {
			userIdForClose = value;
		}
	}
}
