/*
 * Asks the player to confirm a point exchange. Init reads the event id, the shop item and a
 * confirm action from keys 998, 999 and 1000. SetupUI shows the item name, the event point before
 * and after the cost, and the item thumbnail. A null item closes the window at once.
 */
using System;
using UnityEngine.UI;
using System.Collections.Generic;

public class PointItemExchangeConfirmWindow : PopupWindowBase
{
	[UnityEngine.SerializeField] private Text _ItemName;
	[UnityEngine.SerializeField] private Image _ItemIcon;
	[UnityEngine.SerializeField] private Text _BeforePoint;
	[UnityEngine.SerializeField] private Text _AfterPoint;

	private int _EventId;
	private ShopItemData _Data;
	private Action _OnConfirm;

	public override void Init(Dictionary<int, object> initData) {
		base.Init(initData);
		if(initData == null) {
			CloseAndDestroy();
			return;
		}

		_EventId = (int)initData[998];
		_Data = (ShopItemData)initData[999];
		_OnConfirm = (Action) initData[1000];

		Reset();
		SetupUI();
	}

	private void Reset() {
		_BeforePoint.text = string.Empty;
		_AfterPoint.text = string.Empty;
		_ItemName.text = string.Empty;
	}

	private void SetupUI() {
		EventPointInfo pointInfo = SingletonBase<EventInfoManager>.GetInstance().GetEventPoint(_EventId);
		if(_Data == null) {
			CloseAndDestroy();
			return;
		}

		MapLocationObjectMasterData masterData = MapLocationObjectMasterData.GetMasterData(_Data.obj_id);
		if(_Data != null) {
			_ItemName.text = _Data.name;
		} else {
			_ItemName.text = string.Empty;
		}

		if(pointInfo != null) {
			// The n0 format adds digit grouping with no decimals, following the current culture.
			// For example, 12500 points and a cost of 3000 show as 12,500 and 9,500.
			_BeforePoint.text = string.Format("{0:n0}", pointInfo.event_point);
			_AfterPoint.text = string.Format("{0:n0}", (pointInfo.event_point - _Data.purchase_value));
		} else {
			_BeforePoint.text = "0";
			_AfterPoint.text = "0";
		}

		ThumbnailLoader loader = new ThumbnailLoader();
		loader.SetTarget(_ItemIcon);
		// Parts items load the small parts thumbnail; every other kind loads by its ObjKind.
		if(_Data.obj_kind != (int) ObjKind.OBJ_PARTS) {
			loader.LoadThumbnail((ObjKind) _Data.obj_kind, _Data.obj_id);
		} else {
			loader.LoadThumbnail(AppDefine.PresentKind.PartsSmall, AppDefine.ItemCategory.None, _Data.obj_id);
		}
	}

	/// <summary>
	/// The window closes whether or not an action was given.
	/// </summary>
	public void OnConfirm() {
		if(_OnConfirm != null) {
			_OnConfirm();
		}
		
		CloseAndDestroy();
	}
}
