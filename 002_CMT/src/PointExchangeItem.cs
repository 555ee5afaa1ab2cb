/*
 * Shows one row of the point exchange list: cost, amount, remaining exchanges, the exchange button
 * and a thumbnail. Setup decides whether the button is visible, first from the exchange limit and
 * then from the player's current point. Setup with isUpdate refreshes the texts and buttons but
 * keeps the icon and skips the thumbnail load. DoExchange hands the row's data to the OnExchange
 * callback, and ShowDetail opens the parts detail popup for the item.
 */
using UnityEngine;
using System;
using Facebook.Unity;

public class PointExchangeItem : MonoBehaviour
{
	[SerializeField] private GameObject _Exchanged;
	[SerializeField] private UnityEngine.UI.Text _Cost;
	[SerializeField] private UnityEngine.UI.Text _LeftAmount;
	[SerializeField] private UnityEngine.UI.Image _Icon;
	[SerializeField] private GameObject _BtnExchange;
	[SerializeField] private GameObject _BtnDetail;
	[SerializeField] private UnityEngine.UI.Text _ExchangeAmount;

	private ThumbnailLoader _loader;
	private ShopItemData _data;

	/// <summary>
	/// Set by the owning list; it is read only inside this class, by DoExchange.
	/// </summary>
	public Action<ShopItemData> OnExchange
	{
		private get;
		set;
	}

	/// <summary>
	/// With isUpdate the icon sprite is kept, so a refresh does not blank the thumbnail.
	/// </summary>
	public void 	Reset(bool isUpdate = false) {
		_Exchanged.SetActive(false);
		_Cost.text = "0";
		_LeftAmount.text = string.Empty;
		if(!isUpdate) {
			_Icon.sprite = null;
		}
	}

	public void 	Setup(ShopItemData data, int currentPoint, bool isUpdate = false) {
		Reset(isUpdate);
		_data = data;
		if(_data == null) {
			return;
		}

		_Cost.text = string.Format("x{0}", _data.purchase_value);
		_ExchangeAmount.text = string.Format("x{0}", _data.obj_value);

		// limit_current of 0 or less marks the item as exchanged; otherwise the remaining count is
		// shown.
		if(_data.limit_current <= 0) {
			_Exchanged.SetActive(true);
		} else {
			_LeftAmount.text = string.Format("あと{0}回", _data.limit_current);
		}

		// limit 0 means no exchange cap: the button shows, and the exchanged mark and the count
		// text are cleared.
		if(data.limit != 0) {
			_BtnExchange.SetActive(_data.limit_current > 0);
		} else {
			_BtnExchange.SetActive(true);
			_Exchanged.SetActive(false);
			_LeftAmount.text = string.Empty;
		}
		// The point check can only hide a button that is already visible. For example, 500 points
		// against a cost of 600 gives -100 and hides it.
		if(_BtnExchange.activeSelf) {
			_BtnExchange.SetActive(currentPoint - _data.purchase_value >= 0);
		}

		if(_loader == null) {
			_loader = new ThumbnailLoader();
			_loader.SetTarget(_Icon);
		}

		if(isUpdate) {
			return;
		}

		// Non-parts icons are sized 100 square and hide the detail button. Parts icons are sized
		// 128 and leave the detail button as it was.
		if(_data.obj_kind != (int) ObjKind.OBJ_PARTS) {
			_Icon.GetComponent<RectTransform>().sizeDelta = new Vector2(100.0f, 100.0f);
			_loader.LoadThumbnail((ObjKind) _data.obj_kind, _data.obj_id);
			_BtnDetail.SetActive(false);
		} else {
			_Icon.GetComponent<RectTransform>().sizeDelta = new Vector2(128.0f, 128.0f);
			_loader.LoadThumbnail(AppDefine.PresentKind.PartsSmall, AppDefine.ItemCategory.None, _data.obj_id);
		}
	}

	public void 	DoExchange() {
		if(OnExchange != null) {
			OnExchange(_data);
		}
	}

	public void 	ShowDetail() {
		PopupWindowManager.TempInitParam.Clear();
		PopupWindowManager.TempInitParam.Add(2, _data.obj_id);
		PopupWindowManager.TempInitParam.Add(3, 1);
		SingletonMonoBehaviour<PopupWindowManager>.GetInstance().OpenWithNewLayer(PopupWindowManager.PopupKind.CustomPartsDetail, PopupWindowManager.TempInitParam);
	}
}
