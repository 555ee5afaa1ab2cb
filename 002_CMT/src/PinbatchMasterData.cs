/*
 * Stores pin badge master rows in a static table. Rows can be looked up by id and level, by parent
 * pinbatch_id, or through the current user's owned badges held in GamePlayData's API data. Every
 * lookup returns a value-type record. When nothing is found, the result is a record with id 0 and
 * pinbatch_id 0 rather than null.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Data;

/// <summary>
/// ピンバッジマスターデータ
/// </summary>
public struct PinbatchMasterData
{
	/// <summary>
	/// Stays null until SetMasterRecords runs, so DataList and DataMax must not be read before
	/// that.
	/// </summary>
	static MasterDataTable m_Table;
	
	/// <summary>
	/// マスターデータ一覧取得
	/// </summary>
	public static List<PinbatchMasterData> DataList
	{
		get
		{
			return m_Table.DataList as List<PinbatchMasterData>;
		}
	}
	
	/// <summary>
	/// 最大インデックス取得
	/// </summary>
	public static int DataMax
	{
		get
		{
			return m_Table.DataMax;
		}
	}
	
	/// <summary>
	/// マスターデータテーブルをセット
	/// </summary>
	public static void SetMasterRecords( IList data )
	{
		// A fresh table is created on every call, so each load replaces the previous rows.
		m_Table = new MasterDataTable (MasterDataType.PinbatchMasterData);
		m_Table.SetMasterList(data.Cast<PinbatchMasterData>().ToList());
	}
	
	/// <summary>
	/// 指定キーのピンバッジマスターデータ取得（ユーザーごとの最新のピンバッジ情報）
	/// 無かった場合は空データ
	/// </summary>
	/// <param name="_id">ID</param>
	public static PinbatchMasterData GetMasterDataInUserPinbatchList( int _id )
	{
		if(SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData != null && SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData.ContainsKey( AppDefine.ApiDataType.pinbatch ))
		{
			List<UserPinbatch> _uth = (List<UserPinbatch>)SingletonMonoBehaviour<GamePlayData>.GetInstance().GetApiData( AppDefine.ApiDataType.pinbatch );
			if(_uth != null)
			{
				UserPinbatch _user_pinbatch = null;
				// Takes the first owned entry with this id. The user's level for that entry then
				// selects the matching master row.
				foreach(UserPinbatch upb in _uth)
				{
					if(upb.id == _id)
					{
						_user_pinbatch = upb;
						break;
					}
				}

				if(_user_pinbatch != null)
				{
					return GetMasterDataByLevel(_user_pinbatch.id, _user_pinbatch.level);
				}
			}
		}
		// Callers can test for id == 0 to detect that the user does not own the badge or that no
		// row matched.
		return new PinbatchMasterData() { id = 0, pinbatch_id = 0 };
	}
		
	/// <summary>
	/// 指定キーのピンバッジマスターデータ取得
	/// 無かった場合は空データ
	/// </summary>
	/// <param name="_id">ID</param>
	/// <param name="_level">レベル</param>
	public static PinbatchMasterData GetMasterDataByLevel( int _id, int _level )
	{
		List<PinbatchMasterData> list = DataList;
		if(list != null && _id>0)
		{
			// Both id and level must match. For example, a request for id 3 at level 2 passes over
			// the id 3 level 1 row.
			for(int i=0, max=list.Count; i<max; i++)
			{
				if(list[i].id == _id)
				{
					if(list[i].level == _level)
						return list[i];
				}
			}
		}
		return new PinbatchMasterData() { id = 0, pinbatch_id = 0 };
	}
	
	/// <summary>
	/// 指定キーのピンバッジマスターデータ取得
	/// 無かった場合は空データ
	/// </summary>
	/// <param name="_pinbatch_id">ピンバッジID</param>
	public static PinbatchMasterData GetMasterDataByPinbatchId( int _pinbatch_id )
	{
		List<PinbatchMasterData> list = DataList;
		// Returns the first row under this parent id, whatever its level.
		if(list != null && _pinbatch_id>0)
		{
			for(int i=0, max=list.Count; i<max; i++)
			{
				if(list[i].pinbatch_id == _pinbatch_id)
				{
					return list[i];
				}
			}
		}
		return new PinbatchMasterData() { id = 0, pinbatch_id = 0 };
	}
	
	/// <summary>
	/// ID
	/// </summary>
	public int id { get; set; }
	
	/// <summary>
	/// name
	/// </summary>
	public string name { get; set; }
	
	/// <summary>
	/// name概要
	/// </summary>
	public string description { get; set; }
	
	/// <summary>
	/// 親ID(特と歴史のみ)
	/// </summary>
	public int pinbatch_id { get; set; }
	
	/// <summary>
	/// レベル(特のみ)
	/// </summary>
	public int level { get; set; }
	
	/// <summary>
	/// レベル（日本語）
	/// </summary>
	public string detail{ get; set; }
}
