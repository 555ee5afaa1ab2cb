/*
 * Static helpers that load prefabs from a per-event asset bundle through AssetBundleLoadHelper and
 * pass the result to a caller callback. The bundle path is the event id padded to four digits, so
 * event 12 gives "IP/IP0012". The asset name comes from a per-method constant. The callback runs
 * when the load finishes, even if it failed; failures give the callback null, as do board prefabs
 * without their component, so callers must handle null.
 */
using UnityEngine;
/// <summary>
/// IPに入ってるリソースを読み込むためユーティリティ
/// </summary>
public class IPResourceLoadUtils
{
	// IPリソースパス(IPID)
	private const string IPRESOURCE_PATH = "IP/IP{0:D4}";
	// SUBMAP名(番号)
	private const string SUBMAP_NAME = "IPSubMap{0:D2}";
	// SUBMAPチェンジ表示用アセットバンドル名
	private const string SUBMAP_SELECT_NAME = "SubMapChangeArea";
	// 追加イベントボード用アセットバンドル名
	private const string COMP_BOARD_NAME = "IPCompBoard{0:D4}";

    /// <summary>
    /// 追加イベントボード
    /// </summary>
    /// <param name="eventId"></param>
    /// <param name="parent">格納先</param>
    /// <param name="callback">コールバック</param>
	public static void LoadCompBoard(int eventId, Transform parent, OnIPResourceLoadUtils<IPCompBoard> callback)
	{
		// The asset name also embeds the event id, so event 7 loads asset "IPCompBoard0007" from
		// bundle "IP/IP0007".
		SingletonBase<AssetBundleLoadHelper>.GetInstance().Load<GameObject>(string.Format(IPRESOURCE_PATH,eventId),string.Format(COMP_BOARD_NAME,eventId),
			(GameObject data,bool result)=>{
				IPCompBoard script = null;
				if(result)
				{
					GameObject obj = data as GameObject;
					script = obj.GetComponent<IPCompBoard>();
					// An object without IPCompBoard is destroyed, and the callback gets null
					// instead of an object it cannot use.
					if(script == null)
					{

						Object.Destroy(obj);
					}
					else
					{
						if(parent != null)
						{
							// Passing false for worldPositionStays keeps the prefab's local layout
							// under the new parent.
							obj.transform.SetParent(parent,false);
						}
					}
				}
				if(callback != null)
				{
					callback(script);
				}
			}
		);
	}
    /// <summary>
    /// サブマップ移動用ボード
    /// </summary>
    /// <param name="eventId"></param>
    /// <param name="parent">格納先</param>
    /// <param name="callback">コールバック</param>
    public static void LoadSubMapChangeArea(int eventId, Transform parent, OnIPResourceLoadUtils<IPSubMapChangeArea> callback)
	{
		SingletonBase<AssetBundleLoadHelper>.GetInstance().Load<GameObject>(string.Format(IPRESOURCE_PATH,eventId),SUBMAP_SELECT_NAME,
			(GameObject data,bool result)=>{
				IPSubMapChangeArea script = null;
				if(result)
				{
					GameObject obj = data as GameObject;
					script = obj.GetComponent<IPSubMapChangeArea>();
					if(script == null)
					{

						Object.Destroy(obj);
					}
					else
					{
						if(parent != null)
						{
							obj.transform.SetParent(parent,false);
						}
					}
				}
				if(callback != null)
				{
					callback(script);
				}
			}
		);
	}

    /// <summary>
    /// サブマップ
    /// </summary>
    /// <param name="eventId"></param>
    /// <param name="subMapId">サブマップ番号</param>
    /// <param name="callback">コールバック</param>
    public static void LoadSubMap(int eventId, int subMapId, OnIPResourceLoadUtils<GameObject> callback)
	{
		// The sub map number is padded to two digits, so subMapId 3 requests "IPSubMap03"; the
		// GameObject is returned without any component check.
		SingletonBase<AssetBundleLoadHelper>.GetInstance().Load<GameObject>(string.Format(IPRESOURCE_PATH,eventId),string.Format(SUBMAP_NAME,subMapId),
			(GameObject data,bool result)=>{
				// On a failed load, any object that came back is destroyed and null is passed on.
				if(!result)
				{
					if(data != null)
					{
						Object.Destroy(data);
						data = null;
					}
				}
				if(callback != null)
				{
					callback(data);
				}
			}
		);
	}

}
