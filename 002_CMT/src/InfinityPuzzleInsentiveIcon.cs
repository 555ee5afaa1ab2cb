/*
 * Fills one reward icon with its picture and amount, and, where present, its required score and
 * received mark. The list overload looks up the reward contents in master data by event and reward
 * id and shows only the first entry. The notice overload uses the contents it carries. Both feed
 * SetObject, which loads the picture and writes the amount.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 無限ぱずるのスコア報酬 (インセンティブ) 1 つ分のアイコンと個数。
/// スコア報酬の一覧の行 (RewardInfo) と、次の報酬の通知 (EventNextRewardScore.Reward) のどちらからでも出せる。
/// </summary>
public class InfinityPuzzleInsentiveIcon : MonoBehaviour
{
	[SerializeField] private Image _RewardIcon;
	[SerializeField] private Text _Amount;
	[SerializeField] private Text _Score;			// 必要スコア (無い表示もある)
	[SerializeField] private GameObject _Received;	// 受け取り済みの印 (無い表示もある)

	private ThumbnailLoader _loader;

	/// <summary>
	/// スコア報酬の行から。報酬の中身はイベントのスコア報酬マスターの最初のものを出す。
	/// </summary>
	public void Setup(EventScoreRewardInfoList.RewardInfo rewardInfo)
	{
		// A missing row hides the whole icon instead of showing stale values.
		if (rewardInfo == null)
		{
			gameObject.SetActive(false);
			return;
		}

		List<EventScoreRewardObjectMasterData> objs = EventScoreRewardObjectMasterData.GetData(rewardInfo.event_id, rewardInfo.reward_id);
		if (objs != null && objs.Count > 0)
		{
			SetObject(objs[0].obj_kind, objs[0].obj_id, objs[0].obj_value);
		}
		else
		{
			// With no master entry the amount text stays empty, since a value of 0 writes no text.
			SetObject((int)ObjKind.NONE, 0, 0);
		}

		if (_Score != null)
		{
			// Adds group separators, e.g. 12345 becomes 12,345.
			_Score.text = string.Format("{0:#,0}", rewardInfo.score);
		}
		if (_Received != null)
		{
			_Received.SetActive(rewardInfo.is_received);
		}
	}

	/// <summary>
	/// 次の報酬の通知から (中身はそのまま載っている)。
	/// </summary>
	public void Setup(EventNextRewardScore.Reward reward)
	{
		if (reward == null)
		{
			gameObject.SetActive(false);
			return;
		}

		SetObject(reward.obj_kind, reward.obj_id, reward.obj_value);
		if (_Received != null)
		{
			_Received.SetActive(false);
		}
	}

	private void SetObject(int objKind, int objId, int objValue)
	{
		if (_RewardIcon != null)
		{
			// One loader is made on first use and reused by later calls on the same icon.
			if (_loader == null)
			{
				_loader = new ThumbnailLoader();
				_loader.SetTarget(_RewardIcon);
			}
			// パーツ (260) は小さいパーツ画像、ほかは種類の画像 (NextInsentiveObject と同じ)
			if (objKind == (int)ObjKind.Parts)
			{
				_loader.LoadThumbnail(AppDefine.PresentKind.PartsSmall, AppDefine.ItemCategory.None, objId, false);
			}
			else
			{
				_loader.LoadThumbnail((ObjKind)objKind, objId);
			}
		}
		if (_Amount != null)
		{
			// For example, 5 shows x5, and 0 or less leaves the text empty.
			_Amount.text = objValue > 0 ? string.Format("x{0}", objValue) : string.Empty;
		}
	}
}
