/*
 * Classifies one HTTP response packet into a RESPONSE_STATE. The packet's JSON is parsed once in
 * the constructor. Validate then stores data from the server fields and checks flags in a fixed
 * order, returning the first match, with several decisions read from the integer retry field. The
 * public helpers read the same parsed dictionary to expose partial maintenance flags, maintenance
 * texts and the daily-change case.
 */
using System.Collections;

using UnityEngine;

using Data;

/// <summary>
/// レスポンス判定パーサクラス
/// </summary>
public class ResponseHandler
{
	//dictionaryKey
	private const string ERROR_CODE 		= "error_code";			//エラーコード　エラーなら0 エラー00 正常10000
	private const string REVIEW_VERSION 	= "is_review_version";	//testversion か　例:1.9.3.0
	private const string ENABLE_VERSION 	= "is_enable_version";	//使用可能か　アップデートのあるときはfalse のはず
	private const string BUNDLE_VERSION 	= "bundle_version";		//アセットのバージョン
	private const string RETRY		 		= "retry";				//再試行　なしで接続続行1以上でエラーステートに移動
	private const string MAINTENANCE 		= "maintenance";		//メンテナンス中か　1でメンテ中
	private const string MAINTENANCE_DETAIL = "maintenance_text";   //詳細情報 ニュースで使用

	private HTTPPacket m_PacketToValidate;

	private static int	nCnt = 0;

	public ResponseHandler(HTTPPacket packet)
	{
		m_PacketToValidate = packet;
		m_PacketToValidate.DeserializeJson();
	}

	/// <summary> レスポンス時の種類 </summary>
	/// <remarks> NETWORK_STATE参照 </remarks>
	public RESPONSE_STATE Validate()
	{
		// A transport error takes precedence over anything in the body.
		if (!string.IsNullOrEmpty(m_PacketToValidate.error))
		{
			return RESPONSE_STATE.NO_RESPONSE;
		}

		if (string.IsNullOrEmpty((string)m_PacketToValidate.response))
		{
			return RESPONSE_STATE.INVALID_JSON;
		}

		IDictionary dict = m_PacketToValidate.GetJsonDict();

		if (dict == null)
		{
			return RESPONSE_STATE.INVALID_JSON;
		}
		// Server time and app-close data are stored before classification, so they apply even to
		// maintenance and error responses.
		GetData(dict);

		IsAssetBundleUpdate( dict );

		// The order of these checks settles overlaps: a maintenance response with retry 1 returns
		// MAINTENANCE, not FAIL_AND_RETRYABLE.
		if( IsMaintenanceMode( dict ) )
		{
			return RESPONSE_STATE.MAINTENANCE;
		}

		if (IsUpdateVersionExists(dict))
		{
			return RESPONSE_STATE.VERSION_UPDATE;
		}

		if (IsForceToTitle(dict))
		{
			return RESPONSE_STATE.FORCE_TO_TITLE;
		}

		if (IsNeglect(dict))
		{
			return RESPONSE_STATE.NEGLECT_FOR_DUPLICATE;
		}

		if (IsRetryAble(dict))
		{
			return RESPONSE_STATE.FAIL_AND_RETRYABLE;
		}

		if (IsRetryProhibited(dict))
		{
			return RESPONSE_STATE.FAIL_AND_RETRY_PROHIBITED;
		}
		
		if (IsForceToTitleDailyChange(dict))
		{
			return RESPONSE_STATE.FORCE_TO_TITLE_DAILY_CHANGE;			
		}

		// Success needs error_code 10000 or retry 6; a response that matches nothing above ends as
		// NONE.
		if (IsResponseSucceed(dict) || IsServerOK(dict))
		{
			// アセットバンドル更新
			if (IsAssetBundleUpdate(dict))
			{
				return RESPONSE_STATE.ASSET_BUNDLE_UPDATE;
			}

			// 通常
			return RESPONSE_STATE.NORMAL;
		}
			
		return RESPONSE_STATE.NONE;
	} //RESPONSE_STATE Validate()


	private bool IsMaintenanceMode( IDictionary dict )
	{
		// Only the character at index 1 of the maintenance string is used, so any digit above 0
		// there means maintenance.
		string maintenanse = GetMaintenanseState(dict, false);
		return int.Parse(maintenanse) > 0;
	}

	/// <summary>ニュース表示用のメンテナンスフラグの取得</summary>
	public void FetchPartialMaintenanceModes( out bool[] flags )
	{
		IDictionary dict = m_PacketToValidate.GetJsonDict();
		string res = GetMaintenanseState(dict, true);
		flags = GetPartialMaintenanseStates(res);
	}

	private bool IsUpdateVersionExists( IDictionary dict )
	{
		// A false is_enable_version means the client must update.
		bool isEnableVersion = Utility.CastChildWith<bool>(dict, ENABLE_VERSION);
		return !isEnableVersion;
	}

	private bool IsForceToTitle( IDictionary dict )
	{
		int retry = (int) Utility.CastChildWith<long>(dict, RETRY);
		return retry == 3;
	}

	private bool IsNeglect( IDictionary dict )
	{
		int retry = (int) Utility.CastChildWith<long>(dict, RETRY);
		return retry == 4;
	}

	private bool IsRetryAble( IDictionary dict )
	{
		int retry = (int) Utility.CastChildWith<long>(dict, RETRY);
		return retry == 1;
	}

	/// <summary>リトライ不能のエラーか</summary>
	private bool IsRetryProhibited(IDictionary dict)
	{
		int retry = (int)Utility.CastChildWith<long>(dict, RETRY);
		return retry == 2;
	}
	
	/// <summary>デイリー更新でリセットがかかった場合のエラーか</summary>
	public bool IsForceToTitleDailyChange()
	{
		return IsForceToTitleDailyChange(m_PacketToValidate.GetJsonDict());
	}
	private bool IsForceToTitleDailyChange(IDictionary dict)
	{
		int retry = (int)Utility.CastChildWith<long>(dict, RETRY);
		return retry == 5;
	}

	/// <summary>サーバーが正常と判定したかどうか</summary>
	private bool IsServerOK(IDictionary dict)
	{
		int retry = (int)Utility.CastChildWith<long>(dict, RETRY);
		return retry == 6;
	}

	//@Attention: アプリサーバと照らしあわせてチェック
	private bool IsResponseSucceed( IDictionary dict )
	{
		//TUT_Scene.Start()内にてサーバー側にてエラーコードを送りだしている。
		//このような記述がある為に初期値が曖昧。
		//初期値チェック出来過ぎるので一度 false で処理するべき
		long errorCode = Utility.CastChildWith<long>(dict, ERROR_CODE);
		if( errorCode == 0 )
		{
			return false;
		}

		return errorCode == 10000;
	}

	// アセットバンドルアップデート判断
	private bool IsAssetBundleUpdate( IDictionary dict )
	{
		// The value is read straight from the dictionary and cast to string before
		// AssetBundleProcessor compares it.
		string bundle_version = (string) dict[BUNDLE_VERSION];

		return AssetBundleProcessor.IsAssetUpdated(bundle_version);
	}

	/// <summary>
	/// 取得情報
	/// </summary>
	/// <param name="dict"></param>
	private void GetData( IDictionary dict )
	{
		//サーバー時間取得
		if (dict.Contains("server_date_time"))
		{
			AppServerTimer.Instance.UpdateServerDate(DateUtils.GetDateTimeFromString((string)dict["server_date_time"]));
		}

		//アプリ終了判定取得
		if (dict.Contains("is_app_close"))
		{
			SingletonMonoBehaviour<GamePlayData>.GetInstance().IsAppEnd = (bool)dict["is_app_close"];
		}

		//アプリ終了判定が立っているユーザーのID。アプリ終了まで取っておいて、終了時にこのIDのユーザー情報を送信してアプリを落とす。
		if (dict.Contains("crypted_user_id"))
		{
			SingletonMonoBehaviour<GamePlayData>.GetInstance().UserIdForClose = (string)dict["crypted_user_id"];
		}
	}

	/// <summary>
	/// メンテンナンスフラグを配列で取得する
	/// </summary>
	/// <param name="flags"></param>
	/// <returns></returns>
	private bool[] GetPartialMaintenanseStates(string flags)
	{
		// One slot per partial flag character, and a non-digit counts as off; example: "01" gives
		// false, true.
		bool[] states = new bool[2]; //現在はduel ,gasha
		for (int i = 0; i < states.Length; i++)
		{
			int outInt;
			if (int.TryParse(flags[i].ToString(), out outInt))
			{
				states[i] = outInt > 0;
			}
			else
			{
				states[i] = false;
			}
		}

		return states;
	}

	private string GetMaintenanseState(IDictionary dict ,bool isPartial )
	{
		string maintenanse = Utility.CastChildWith<string>(dict, MAINTENANCE);
		int state = 1;
		string result = string.Empty;

		if(isPartial)
		{
			state += 2;
			// Partial mode reads indices 3 and 5, so a maintenance string "a1b0c1" gives "1" for
			// the main flag and "01" for the partial flags.
			for(; state < 6; state += 2)
			{
				result += maintenanse[state];
			}
			return result;
		}

		result += maintenanse[state];

		return result;
	}

	public string[] GetMaintenanseDetail()
	{
		IDictionary dict			   = m_PacketToValidate.GetJsonDict();
		IList		maintenanceDetails = Utility.GetChildAsList(dict, MAINTENANCE_DETAIL);
        // Takes items 1, 3 and 5 of maintenance_text and skips the even positions.
        int         idx                = 1;

		string[] details = new string[3];
        for( int i = 0; i < details.Length; ++i )
        {
            details[i] = (string)maintenanceDetails[idx];
            idx += 2;
        }

		return details;
	}
}
