/*
 * Fills one row of the event reward list from its EventRewardInfo: the required count, the reward
 * icon and count, the text, and the received mark.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// イベント報酬一覧 (EventRewardEndlessList) の 1 行: 必要数、報酬のアイコンと個数、説明、受け取り済みの印
/// </summary>
public class EventRewardEndlessListItem : EndlessListItem
{
	// 必要数 (ポイント・スター・ステージ)
	[SerializeField]
	private Text m_NeedNum;
	// 報酬アイコン
	[SerializeField]
	private ItemIconViewer m_IconViewer;
	// 報酬の個数
	[SerializeField]
	private Text m_ItemNum;
	// 説明
	[SerializeField]
	private Text m_Text;
	// 受け取り済み
	[SerializeField]
	private GameObject m_GetMark;

	public override void SetData(EndlessListItemData data, int dataIndex)
	{
		// The base call runs first so the row keeps its data and index before the fields are
		// drawn.
		base.SetData(data, dataIndex);

		// The cast throws if the list passes data of any other item type.
		EventRewardInfo info = ((EventRewardEndlessListItemData)data).RewardInfo;
		m_NeedNum.text = info.NeedNum.ToString();
		m_IconViewer.SetIcon(info.PresentObject);
		m_ItemNum.text = info.ItemNum.ToString();
		// A null text shows as blank instead of keeping the previous row's text when rows are
		// reused.
		m_Text.text = info.presetn_text ?? string.Empty;
		m_GetMark.SetActive(info.IsGet);
	}
}
