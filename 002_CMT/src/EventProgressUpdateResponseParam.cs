/*
 * Unpacks the progress-update response by reading the bool event_progress_update directly from
 * api_return. It keeps the value in the static m_Response, which it also returns.
 */
using System.Collections.Generic;

/// <summary>
/// 最終ステージ情報更新API レスポンス検証
/// </summary>
public class EventProgressUpdateResponseParam : ResponseUnpack
{
	/// <summary>
	/// Shared across all instances and kept between calls. If a later response lacks the key, the
	/// previous Response, or null, is returned unchanged.
	/// </summary>
	public static Response m_Response = null;
	
	public class Response
	{
		public bool event_progress_update { get; set; }
	}

	/// <summary>
	/// レスポンスの展開
	/// </summary>
	/// <param name="api"></param>
	/// <param name="json"></param>
	public override object Unpack(AppDefine.ApiDefine api,string json)
	{
		object data = base.Unpack(api,json);

		if( data == null )
		{
			return null;
		}

		if( IsDict() )
		{
			Dictionary<string, object> dict = m_Data as Dictionary<string, object>;
			Dictionary<string, object> apiReturn = (Dictionary<string, object>)Data.Utility.GetChildAsDict(dict,"api_return");
			if( apiReturn.ContainsKey("event_progress_update") )
			{
				m_Response = new Response();
				// The cast requires the JSON value to be a bool; any other type throws.
				m_Response.event_progress_update = (bool)apiReturn["event_progress_update"];
			}

			return m_Response;
		}

		return null;
	}
}
