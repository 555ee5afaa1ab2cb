/*
 * Renders one entry of the looping location list. UpdateNode stores the InitInfo and page
 * position, and ReUpdate repaints from the stored InitInfo. A repaint shows the icon at its
 * sprite's texture size, writes the location name and decides the new-badge from the parts master
 * data of the location's Type. The badge shows when a part outside SeriesId 1 is in
 * map_object_list with obj_value above zero and is_new set while no location has it placed, or
 * else when the parts shop lists any part of that Type with pickup_flag 1. Clicks forward this
 * node to the InitInfo callback.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

public class CustomLocationListNode : MonoBehaviour, SnapScrollRectLoop.ILoopNode
{
	public class InitInfo
	{
		public MapLocationMasterData data;
		public Sprite icon;
		public Action<CustomLocationListNode> onClickCallback;
	}

	private const float DUMMY_ICON_SPACE = 128f;

	[SerializeField]
	private Image _icon;
	[SerializeField]
	private Text _text;
	[SerializeField]
	private GameObject _newIcon;

	private InitInfo _initInfo;
	private Action<CustomLocationListNode> _onClickCallback;
	/// <summary>
	/// Page position given by the scroller; the list compares it with its own current index on
	/// click.
	/// </summary>
	private int _positionIndex;

	public MapLocationMasterData Data { get { return _initInfo.data; } }

	public void UpdateNode(object info, int positionIndex)
	{
		_positionIndex = positionIndex;

		// An object that is not an InitInfo leaves _initInfo null, and the repaint then does
		// nothing.
		_initInfo = info as InitInfo;

		UpdateByInitInfo();
	}

	public void ReUpdate()
	{
		UpdateByInitInfo();
	}

	private void UpdateByInitInfo()
	{
		if (_initInfo == null)
		{
			return;
		}

		if (_icon != null && _initInfo.icon != null)
		{
			_icon.gameObject.SetActive(true);
			_icon.sprite = _initInfo.icon;

			RectTransform iconSize = _icon.transform as RectTransform;
			// The Image takes the sprite's texture rect size, so a 96x64 sprite gives a 96x64
			// icon.
			iconSize.sizeDelta = new Vector2(_initInfo.icon.textureRect.width, _initInfo.icon.textureRect.height);
		}
		else
		{
			_icon.gameObject.SetActive(false);
		}
		
		if (_text != null)
		{
			_text.text = _initInfo.data.Name;
		}

		bool showNew = false;

		List<CustomMapLocation> customLocationList = SingletonMonoBehaviour<GamePlayData>.GetInstance().GetApiData(ApiDataType.map_location_list) as List<CustomMapLocation>;
		List<CustomMapObject> customMapObjectList = SingletonMonoBehaviour<GamePlayData>.GetInstance().GetApiData(ApiDataType.map_object_list) as List<CustomMapObject>;
		// Keeps only entries with obj_value above zero before the is_new check.
		customMapObjectList = customMapObjectList.FindAll(t => t.obj_value > 0);

		var dataList = MapLocationObjectMasterData.GetMasterDataByType(_initInfo.data.Type);

		foreach (var data in dataList)
		{
			if (1 == data.SeriesId) //基本セットは除く
				continue;

			//すでに設置されている場合はスルー
			var isSetting = customLocationList.FindIndex(t => t.obj_id == data.Id) >= 0;

			//プレゼントボックスの着せ替えデータリストに入っている＆news
			var customIndex = customMapObjectList.FindIndex(t => t.obj_id == data.Id && t.is_new == true);
			if (customIndex >= 0 && !isSetting)
			{
				showNew = true;
				break;
			}
		}

		//プレゼントボックスに着せ替えデータがなかったら、ショップの着せ替えデータをチェック
		if (!showNew)
		{
			ShopData shopData = SingletonMonoBehaviour<GamePlayData>.GetInstance().GetApiData(ApiDataType.item_shop_data) as ShopData;
			if (shopData != null)
			{
				List<ShopItemData> shopPartsList = shopData.FetchShopItems(ShopID.PartsShop);
				foreach (var parts in shopPartsList)
				{
					var partMaster = dataList.Find(t => t.Id == parts.obj_id);
					if (partMaster != null)
					{
						// Only a pickup_flag of exactly 1 turns the badge on.
						if (1 == parts.pickup_flag)
						{
							showNew = true;
							break;
						}
					}
				}
			}
		}

		if (_newIcon != null)
		{
			_newIcon.SetActive(showNew);
		}
	}

	public void SetPositionIndex(int positionIndex)
	{
		_positionIndex = positionIndex;
	}

	public int GetPositionIndex()
	{
		return _positionIndex;
	}

	public void OnClickNode()
	{
		if (_initInfo != null && _initInfo.onClickCallback != null)
		{
			_initInfo.onClickCallback(this);
		}
	}
}
