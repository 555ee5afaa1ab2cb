/*
 * Lists the point rewards of one event in a popup. SetupUI shows the total point, then reads that
 * event's receive info from the event_reward_info_list dictionary and sorts it by point threshold.
 * It picks the header sprite based on whether the highest reward has been received, then fills
 * InsentiveList. A missing point record, a missing dictionary entry or an empty list leaves the
 * list hidden.
 */
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class PointInsentiveWindow : PopupWindowBase
{
	/// <summary>
	/// The values index _TotalPointTxt, so the array needs the Point sprite at 0 and the GetAll
	/// sprite at 1.
	/// </summary>
	private enum TotalPointType
	{
		Point,
		GetAll
	}

	[UnityEngine.SerializeField] private Text _TotalPoint;
	[UnityEngine.SerializeField] private InsentiveList _ListView;
	[UnityEngine.SerializeField] private UnityEngine.UI.Image _TotalPointTxtImg;
	[UnityEngine.SerializeField] private UnityEngine.Sprite[] _TotalPointTxt;
	private int _EventId;

	public override void Init(Dictionary<int, object> initData) {
		base.Init(initData);
		if(initData == null) {
			CloseAndDestroy();
			return;
		}

		_EventId = (int) initData[999];
		ResetUI();

		StartCoroutine(SetupUI());
	}

	private void ResetUI() {
		_TotalPoint.text = "0";
		_ListView.gameObject.SetActive(false);
	}

	private IEnumerator SetupUI() {
		EventPointInfo pointInfo = SingletonBase<EventInfoManager>.GetInstance().GetEventPoint(_EventId);
		if(pointInfo == null) {
			yield break;
		}

		_TotalPoint.text = string.Format("{0}", pointInfo.total_point);
		yield return new UnityEngine.WaitForSeconds(0.15f);

		List<EventRewardReceiveInfo> receiveInfo = null;
		if(SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData.ContainsKey(ApiDataType.event_reward_info_list)) {
			Dictionary<int, object> _ReceiveInfo = (Dictionary<int, object>) SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData[ApiDataType.event_reward_info_list];
			EventRewardReceiveInfoList list = (EventRewardReceiveInfoList) _ReceiveInfo[_EventId];
			if(list != null && list.single != null) {
				// Sorted ascending by point, so the last entry has the highest threshold. If that
				// entry is received, the GetAll sprite is used.
				var result = list.single.OrderBy(x => x.point);
				// An empty list stops here, and the list view stays hidden as ResetUI left it.
				if(result.Count() <= 0) {
					yield break;
				}
				receiveInfo = new List<EventRewardReceiveInfo>();
				foreach(var ret in result) {
					receiveInfo.Add(ret);
				}
				UnityEngine.Sprite sprite;
				if(receiveInfo[ receiveInfo.Count -1 ].is_received ){
					sprite = _TotalPointTxt[ (int)TotalPointType.GetAll ];
				}
				else{
					sprite = _TotalPointTxt[ (int)TotalPointType.Point ];
				}

				_TotalPointTxtImg.GetComponent<Image>().sprite = sprite;
				// The image takes the sprite's own pixel size, so the two header sprites can
				// differ in size.
				_TotalPointTxtImg.GetComponent<UnityEngine.RectTransform>().sizeDelta = new UnityEngine.Vector2(	sprite.rect.width, sprite.rect.height );

				_ListView.Prepare(_EventId, receiveInfo);
			}
		}
	}
}
