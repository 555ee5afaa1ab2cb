/*
 * Item data that carries a StageSelectUIInfo, and the row that shows it: the stage number, the
 * quest text and up to three stars. Each UI part is skipped if it is unassigned.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// EndlessListのデータ
/// </summary>
public class StageSelectEndlessListItemData : EndlessListItemData {
	public StageSelectUIInfo StageSelectUIInfo;
}

/// <summary>
/// EndlessListのアイテムは、作成後で使いまわされます。
/// </summary>
public class StageSelectEndlessListItem : TouchScrollEndlessListItem {

	// ステージ番号
	[SerializeField] private Text		m_StageText;
	// クエストタイトル
	[SerializeField] private Text		m_QuestText;
	// スター
	[SerializeField] private Image[]	m_StarIcons = new Image[3];

	/// <summary>
	/// データ設定
	/// Listから参照されています。
	/// </summary>
	/// <param name="data"></param>
	/// <param name="dataIndex"></param>
	public override void SetData(EndlessListItemData data, int dataIndex)
	{
		base.SetData(data, dataIndex);
		// as yields null for any other data type, and the next access would then throw
		// NullReferenceException.
		StageSelectEndlessListItemData stageData = data as StageSelectEndlessListItemData;

		//ここから個別UIの更新を行う
		var uiInfo = stageData.StageSelectUIInfo;
		// ステージのテキスト更新
		if(m_StageText != null)
		{
			int stageNum = uiInfo.m_StageId;
			// The stage id is padded to four digits, so 7 becomes 0007.
			m_StageText.text = stageNum.ToString("0000");
		}

		// クエストのテキスト更新
		if(m_QuestText != null)
		{
			m_QuestText.text = ""+uiInfo.m_QuestContents;
		}

		// スターのUI更新
		if(m_StarIcons != null)
		{
			for(int i = 0; i < 3; i++)
			{
				if(m_StarIcons[i] == null)
				{
					continue;
				}
				// Stars with an index below m_StarNum are shown, so 2 enables the first two. The
				// array needs at least three slots.
				m_StarIcons[i].enabled = (i < uiInfo.m_StarNum);
			}
		}
	}
}
