/*
 * Holds the event category, map ID and area info for a world picked on stage select, and starts
 * loading that area's thumbnail sprite from an asset bundle during construction.
 */
using UnityEngine;

//--------------------------------
// ステージ選択画面のワールド選択時に出力される情報
//--------------------------------
public class WorldSelectUIInfo
{
	const string STAGE_SELECT_THUMBNAIL_PATH = "Thumbnail/StageSelect";

	//メンバー変数-----------
	public AppDefine.EventType m_category;
	public int m_MapId;
	public StageSelectWindow.AreaInfo areaInfo;
	public Sprite sprite = null;

	//メソッド-----------
	//コンストラクタ　これで作成
	public WorldSelectUIInfo(AppDefine.EventType category, int map_id, StageSelectWindow.AreaInfo areaInfo_)
	{
		m_category = category;
		m_MapId = map_id;
		areaInfo = areaInfo_;

		// The file name is worldId_areaId; world 2, area 5 gives "2_5" and the bundle path
		// "Thumbnail/StageSelect/2_5".
		var filename = string.Format("{0}_{1}", areaInfo.worldId, areaInfo.areaId);
		var bundlePath = STAGE_SELECT_THUMBNAIL_PATH + "/" + filename;
		SingletonBase<AssetBundleLoadHelper>.GetInstance().Load<Sprite>(bundlePath, filename, STAGE_SELECT_THUMBNAIL_PATH,
			(sprite, success) => {
				// sprite stays null until the load callback reports success; a failure is only
				// logged.
				if(success)
				{
					this.sprite = sprite;
					return;
				}
				Log.e("NoEventBanner:" + bundlePath);
			}
		);
	}
}
