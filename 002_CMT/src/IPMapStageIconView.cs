/*
 * Per-slot settings on a stage placeholder: whether reward icons sit on the right or left and
 * their offset. IPSubMap reads them when placing the real icon and links that icon back here.
 */
using UnityEngine;

public class IPMapStageIconView : MonoBehaviour
{
	public enum RewardIconView
	{
		Right,
		Left,
	}

	[HeaderAttribute("報酬アイコンの表示位置を左右で選択")]
	[SerializeField]private RewardIconView m_rewardIconView = RewardIconView.Right;

	[HeaderAttribute("報酬アイコンの表示位置の調整")]
	[SerializeField]private Vector3 m_rewardIconViewAdjust = Vector3.zero;

	[SerializeField]private IPMapStageIcon m_ipMapStageIcon;

	public RewardIconView GetRewardIconView()
	{
		return m_rewardIconView;
	}

	public Vector3 GetRewardIconviewAsjust()
	{
		return m_rewardIconViewAdjust;
	}

	public void SetIPMapStageIcon(IPMapStageIcon iPMapStageIcon)
	{
		m_ipMapStageIcon = iPMapStageIcon;
	}
}
