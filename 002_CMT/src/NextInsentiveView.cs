/*
 * Lists the next rewards a player can still claim for one event, or shows a completion label once
 * none are left. Setup reads the event's reward list from GamePlayData's API data and keeps the
 * unreceived entries, ordered by ascending point. For each one, up to MAX_REWARD, it clones the
 * _Original template under this object's HorizontalLayoutGroup. Awake must run before Setup, since
 * it caches the layout group that Setup writes to.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;

public class NextInsentiveView : MonoBehaviour
{
	[SerializeField] GameObject _Original;
	[SerializeField] GameObject _InsentiveCompleteLabel;
	[SerializeField] GameObject _TxtRewardLabel;
	[SerializeField] Text _NoInsentiveGet;
	[SerializeField] Text _InsentiveGet;
	[SerializeField] Sprite[] _txtReward;

	private enum RewardType
	{
		Reward,
		Comp
	}

	private HorizontalLayoutGroup _HLG;

	private int _EventId;

	//毎回新しいのが増えない限り変えなくていいので４しちぇいるっす。
	private const int MAX_REWARD = 4;

	void Awake()
	{
		_InsentiveCompleteLabel.SetActive(false);
		_HLG = GetComponent<HorizontalLayoutGroup>();
	}

	public void Active( bool flag )
	{
		gameObject.SetActive(flag);
	}

	public void Setup(int eventId)
	{
		_EventId = eventId;

		List<EventRewardReceiveInfo> data = new List<EventRewardReceiveInfo>();
		InsentiveData (ref data);

		if (data.Count > 0) {
			var isFive = IsInsentiveLeftOverFive();

				if(_TxtRewardLabel != null) _TxtRewardLabel.SetActive(true);
			if(_InsentiveCompleteLabel != null) _InsentiveCompleteLabel.SetActive(false);

			_HLG.childAlignment = TextAnchor.UpperLeft;

			// Caps the row at MAX_REWARD: with 6 unreceived rewards, 4 clones are made, and with 2
			// the loop breaks when i reaches 2.
			for (int i = 0; i < MAX_REWARD; i++) {
				if (i == data.Count)
					break;

				GameObject obj = Instantiate(_Original);
				// Parenting under this object lets the layout group place the clone; scale and
				// anchored position are reset so each clone starts at unit scale and zero offset.
				obj.transform.SetParent(transform);
				obj.transform.localScale = Vector3.one;
				obj.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
				obj.SetActive(true);

				NextInsentiveObject cItemObj = obj.GetComponent<NextInsentiveObject>();
				cItemObj.Setup(_EventId, data[i].reward_id, data[i] );
			}
		} else {
			data = null;
			// With nothing left to list, the template is hidden and the row is centered under the
			// completion label.
			_Original.SetActive(false);
			_HLG.childAlignment = TextAnchor.UpperCenter;

			if(_TxtRewardLabel != null) _TxtRewardLabel.SetActive(false);
			if(_InsentiveCompleteLabel != null) _InsentiveCompleteLabel.SetActive(true);
		}
	}

	private void InsentiveData(ref List<EventRewardReceiveInfo> data)
	{
		if (SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData.ContainsKey(ApiDataType.event_reward_info_list))
		{

			Dictionary<int, object> info = (Dictionary<int, object>)SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData[ApiDataType.event_reward_info_list];
			// The dictionary indexer needs an entry for _EventId; a null stored value casts to
			// null, which the next check handles.
			EventRewardReceiveInfoList eventitem = (EventRewardReceiveInfoList)info[_EventId];

			if (eventitem != null && eventitem.single != null) {
				//未取得のインセンティブの内、ポイントが低い順に並べ替え
				var dataList = eventitem.single.Where(x => x.is_received == false).OrderBy(x => x.point);

				foreach (var item in dataList) {
					data.Add(item);
				}
			}
		}
	}

	private bool IsInsentiveLeftOverFive()
	{
		bool inInsentiveLeftOverFive = false;
		if (SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData.ContainsKey(ApiDataType.event_reward_info_list))
		{

			Dictionary<int, object> info = (Dictionary<int, object>)SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData[ApiDataType.event_reward_info_list];
			EventRewardReceiveInfoList eventitem = (EventRewardReceiveInfoList)info[_EventId];

			if (eventitem != null && eventitem.single != null) {
				var dataList = eventitem.single.Where(x => x.is_received == false);

				// True once at least five unreceived rewards remain: 5 gives true, 4 gives false.
				if(dataList != null && dataList.Count() >= 5) {
					inInsentiveLeftOverFive = true;
				}
			}
		}
		return inInsentiveLeftOverFive;
	}
}
