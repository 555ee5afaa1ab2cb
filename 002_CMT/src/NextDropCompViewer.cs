/*
 * Shows the next reward: its icon, its count as "+n", the points still needed, and a cap label.
 * One overload reads a server reward entry; the other reads EventRewardInfo and computes the
 * points left from the current total. Null, empty or non-positive input goes to Hide, which turns
 * every part off and resets the stored count.
 */
using UnityEngine;
using UnityEngine.UI;

public class NextDropCompViewer : MonoBehaviour
{
	private const string ITEM_NUM_FORMAT = "+{0}";
	/// <summary>
	/// N0 adds group separators and no decimals, e.g. 12345 becomes "12,345" where the culture uses
	/// commas.
	/// </summary>
	private const string NEED_NUM_FORMAT = "{0:N0}";

	[SerializeField] private ItemIconViewer m_IconViewer;
	[SerializeField] private Text m_ItemNum;
	[SerializeField] private Text m_NeedNum;
	private int m_ViewNeedNum;
	[SerializeField] private Text m_CapText;

	public void Show(EventNextRewardInfo.Reward next)
	{
		if (next == null || next.reward == null || next.reward.Count <= 0)
		{
			Hide();
			return;
		}

		// Only the first reward entry is displayed; any others are ignored.
		EventNextRewardInfo.RewardObj info = next.reward[0];

		// アイコン画像
		if (m_IconViewer != null)
		{
			m_IconViewer.Show();
			m_IconViewer.SetIcon(new ObjectSet(info.obj_kind, info.obj_id, info.obj_value));
		}

		// 報酬個数
		if (m_ItemNum != null)
		{
			m_ItemNum.enabled = true;
			m_ItemNum.text = string.Format(ITEM_NUM_FORMAT, info.obj_value);
		}

		// 残り
		m_ViewNeedNum = next.rest_point;
		if (m_NeedNum != null)
		{
			m_NeedNum.enabled = true;
			m_NeedNum.text = string.Format(NEED_NUM_FORMAT, m_ViewNeedNum);
		}

		// キャップ文字
		if (m_CapText != null)
		{
			m_CapText.enabled = true;
		}
	}

	public void Show(EventRewardInfo info, int currentTotalDrop)
	{
		// A CompId of zero or below means there is no next reward to show.
		if (info.CompId <= 0)
		{
			Hide();
			return;
		}

		// アイコン画像
		if(m_IconViewer != null)
		{
			m_IconViewer.Show();
			m_IconViewer.SetIcon(info.PresentObject);
		}

		// 報酬個数
		if(m_ItemNum != null)
		{
			m_ItemNum.enabled = true;
			m_ItemNum.text = string.Format(ITEM_NUM_FORMAT, info.ItemNum);
		}

		// 残り
		m_ViewNeedNum = info.NeedNum - currentTotalDrop;
		// The count above is need minus current, e.g. 500 - 320 = 180. It is not clamped, so a
		// total above the need shows a negative number.
		if(m_NeedNum != null)
		{
			m_NeedNum.enabled = true;
			m_NeedNum.text = string.Format(NEED_NUM_FORMAT, m_ViewNeedNum);
		}

		// キャップ文字
		if(m_CapText != null)
		{
			m_CapText.enabled = true;
		}
	}

	/// <summary>
	/// Turns parts off instead of deactivating the object, so either Show call can turn them back
	/// on.
	/// </summary>
	public void Hide()
	{
		// アイコン画像
		if(m_IconViewer != null)
			m_IconViewer.Hide();

		// 報酬個数
		if(m_ItemNum != null)
			m_ItemNum.enabled = false;

		// 残り
		m_ViewNeedNum = 0;
		if(m_NeedNum != null)
			m_NeedNum.enabled = false;

		// キャップ文字
		if(m_CapText != null)
			m_CapText.enabled = false;
	}
}
