/*
 * Item data that carries a WorldSelectUIInfo, and the horizontal row that shows the world name and
 * the area name. Both names are looked up in master data by worldId and areaId.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// EndlessListのデータ
/// </summary>
public class WorldSelectEndlessListItemData : EndlessListItemData {
	public WorldSelectUIInfo WorldSelectUIInfo;
}

/// <summary>
/// EndlessListのアイテムは、作成後で使いまわされます。
/// </summary>
public class WorldSelectEndlessListItem : HorizonEndlessListItem {

	// ワールドのタイトル
	[SerializeField] private Text m_WorldTitle;
	// エリアのタイトル
	[SerializeField] private Text m_AreaTitle;

	/// <summary>
	/// データ設定
	/// Listから参照されています。
	/// </summary>
	/// <param name="data"></param>
	/// <param name="dataIndex"></param>
	public override void SetData(EndlessListItemData data, int dataIndex)
	{
		base.SetData(data, dataIndex);
		// Both Text fields must be assigned. The area name is wrapped in ＊ marks, and as yields
		// null for any other data type.
		WorldSelectEndlessListItemData stageData = data as WorldSelectEndlessListItemData;

		//ここから個別UIの更新を行う
		var uiInfo = stageData.WorldSelectUIInfo;
		// ワールドを更新
		m_WorldTitle.text = WorldMasterData.GetWorldName(uiInfo.areaInfo.worldId);
		// エリアを更新
		m_AreaTitle.text = "＊"+AreaMasterData.GetData(uiInfo.areaInfo.worldId,uiInfo.areaInfo.areaId).name+"＊";
	}
}
