/*
 * Shows one reward: its thumbnail, its amount as "x" followed by the value, and a point cost when
 * receive info is given. One Setup reads the reward's master data by event and reward id. The
 * other takes a reward object directly and always leaves the cost blank.
 */
using UnityEngine;
using UnityEngine.UI;

public class NextInsentiveObject : MonoBehaviour
{
	[SerializeField] private Image _RewardIcon;
	[SerializeField] private Text _Cost;
	[SerializeField] private Text _Amount;
	protected EventPointRewardObjectMasterData _ObjData;
	protected EventRewardReceiveInfo _RewardData;
	
	public void Setup(int eventId, int rewardId, EventRewardReceiveInfo rewardInfo)
	{
		// Only the first master entry for the event and reward is used; an empty result throws
		// here.
		_ObjData = EventPointRewardObjectMasterData.GetData(eventId, rewardId)[0];
		ThumbnailLoader loader = new ThumbnailLoader();
		loader.SetTarget(_RewardIcon);
		// Kind 260 is loaded as a small parts thumbnail with no item category; other kinds load by
		// ObjKind.
		if (_ObjData.obj_kind != 260)
		{
			loader.LoadThumbnail((ObjKind)_ObjData.obj_kind, _ObjData.obj_id);
		}
		else
		{
			loader.LoadThumbnail(AppDefine.PresentKind.PartsSmall, AppDefine.ItemCategory.None, _ObjData.obj_id, false);
		}
		// An object value of 3 shows as "x3".
		_Amount.text = string.Format("x{0}", _ObjData.obj_value);
		_RewardData = rewardInfo;
		if (_RewardData != null)
		{
			// Without receive info the cost is left blank.
			_Cost.text = string.Format("{0}", _RewardData.point);
		}
		else
		{
			_Cost.text = string.Empty;
		}
	}

	public void Setup(EventNextRewardInfo.RewardObj info)
	{
		ThumbnailLoader loader = new ThumbnailLoader();
		loader.SetTarget(_RewardIcon);
		if (info.obj_kind != 260)
		{
			loader.LoadThumbnail((ObjKind)info.obj_kind, info.obj_id);
		}
		else
		{
			loader.LoadThumbnail(AppDefine.PresentKind.PartsSmall, AppDefine.ItemCategory.None, info.obj_id, false);
		}
		_Cost.text = string.Empty;
		_Amount.text = string.Format("x{0}", info.obj_value);
	}

	public void Reset()
	{
		_RewardIcon.sprite = null;
		_Cost.text = string.Empty;
		_Amount.text = string.Empty;
	}
}
