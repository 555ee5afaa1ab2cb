/*
 * Shows a popup list of the map parts for one location, split into owned parts and shop products,
 * and lets the player preview, place, remove or buy a part there. Init reads the location,
 * owned-object and shop data and builds one node per candidate part into four lists: new products,
 * new owned parts, products and owned parts. SortNodeList then orders those lists in the content
 * by SortId, in that group order. A node click goes through SetSelectingNode, which previews the
 * part on the target location and marks it seen, and then through
 * UpdateFooterButtonBySelectingNode. Apply, purchase and cancel start coroutines that send a
 * request, poll ApiDataManager until it is idle, then apply or reset the target, pop the window
 * and call the close callback with the location ID and whether anything changed. Seen product IDs
 * are saved in the local player data, while seen owned-part IDs are sent to the server.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections;
using System.Collections.Generic;

public class CustomPartsListWindow : PopupWindowBase
{
	/// <summary>
	/// Keys that Init looks up in its init dictionary; each key is optional, and a missing key
	/// leaves the matching field unset.
	/// </summary>
	public new class InitParameter : PopupWindowBase.BaseParameter
	{
		public const int LocationId = 2 ;
		public const int TargetLocation = 3 ;
		public const int OnCloseCallback = 4 ;
	}

	[SerializeField]
	private GameObject _originalNodePrefab ;
	[SerializeField]
	private Transform _content ;
	[SerializeField]
	private GameObject _shopButton ;
	[SerializeField]
	private GameObject _partsListButton ;
	[SerializeField]
	private GameObject _applyButton ;
	[SerializeField]
	private GameObject _purchaseButton ;
	[SerializeField]
	private GameObject _removeButton ;
	[SerializeField]
	private TouchScrollRect _touchScrollRect ;
	[SerializeField]
	private Text _filterText;

	/// <summary>
	/// True from Open until the open animation ends; while it is set, ScrollRockUntilOpenEnd pins
	/// the list's horizontal scroll at the start.
	/// </summary>
	private bool isScrollRock ;

	// 場所ID.
	private int _locationId ;
	/// <summary>
	/// Master data for _locationId, loaded in Init; it supplies the title Name, the part Type
	/// listed here, and the MapId and LocationId sent in updates.
	/// </summary>
	private MapLocationMasterData _myData ;
	/// <summary>
	/// Location object that receives the previews (SetTempParts), the apply (AppryParts) and the
	/// reset (ResetParts); most paths skip these calls when it is null.
	/// </summary>
	private CustomMapObjectLocation _target ;

	// 所持しているパーツのノードリスト.
	private List<CustomPartsListNode> _possessionParts = new List<CustomPartsListNode>() ;
	// ショップで購入可能なパーツのリスト.
	private List<CustomPartsListNode> _products = new List<CustomPartsListNode>() ;
	// NEWパーツのリスト
	private List<CustomPartsListNode> _newParts = new List<CustomPartsListNode>() ;
	// ショップで購入可能かつ新着のパーツのリスト
	private List<CustomPartsListNode> _newProducts = new List<CustomPartsListNode>() ;

	// 選択中のノード.
	private CustomPartsListNode _selectingNode ;
	/// <summary>
	/// Set when the installed selected node is clicked again while Removable is true; Apply then
	/// sends _removeSeriesParts' obj_id instead of the node's ID, and the footer shows only the
	/// remove button.
	/// </summary>
	private bool _removeNodeState ;

	// フィルタ状態
	private List<int> _filterState = new List<int>() ;

	// 設置部品（系統問わず
	private CustomMapObject _removeSeriesParts;
	/// <summary>
	/// True only when Init found a series-1 object with a positive obj_value whose type has a
	/// master location matching this location.
	/// </summary>
	private bool Removable { get { return _removeSeriesParts != null; } }
	private bool _isShopMode;

	// 既に確認済みの商品ID一覧.
	private List<int> _checkedPartsProductIdList = null ;
	// 今回確認した商品ID一覧.
	private List<int> _additionalCheckedProductIdList = new List<int>() ;

	// 今回確認したパーツID一覧.
	private List<int> _additionalCheckedPartsIdList = new List<int>() ;

	// 終了時コールバック用.
	System.Action<int, bool> _onCloseCallback ;

	protected override void Awake()
	{
		base.Awake() ;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy() ;
	}

	public override void Init( Dictionary<int,object> initData )
	{
		base.Init( initData ) ;

		if( initData != null )
		{
			if( initData.ContainsKey( (int)InitParameter.LocationId ) )
			{
				_locationId = (int)initData[ (int)InitParameter.LocationId ] ;
			}

			if( initData.ContainsKey( (int)InitParameter.TargetLocation ) )
			{
				_target = (CustomMapObjectLocation)initData[ (int)InitParameter.TargetLocation ] ;
			}

			if( initData.ContainsKey( (int)InitParameter.OnCloseCallback ) )
			{
				_onCloseCallback = (System.Action<int, bool>)initData[ (int)InitParameter.OnCloseCallback ] ;
			}
		}

		// 確認済みの新着お知らせのリストを取得する
		LoadCheckedProductIdList() ;

        _myData = MapLocationMasterData.GetMasterData( _locationId ) ;

        // Both lists are cached API data cast to their list types; the owned-object list holds the
        // quantity (obj_value) and is_new flag for each part.
        var customObjectList = (List<CustomMapObject>)GamePlayData.GetInstance().GetApiData( ApiDataType.map_object_list ) ;
        var customLocationList = (List<CustomMapLocation>)GamePlayData.GetInstance().GetApiData( ApiDataType.map_location_list ) ;

        // 設置されている系統奇物を探してくる
        var serialParts = customObjectList.FindAll( t =>
        {
            // Objects without master data are left out; only master SeriesId 1 counts as a series
            // part here, whatever its quantity.
            var data = MapLocationObjectMasterData.GetMasterData( t.obj_id ) ;
            if( data == null ){ return false; }
            return data.SeriesId == 1;    // 系統奇物
        } ) ;

        // 系統奇物は設置されていれば全てのセレクト画面でリリースにする
        _removeSeriesParts = serialParts.Find( t =>
        {
            // Find returns the first match or null, and null makes Removable false; a match needs
            // a positive quantity and a master location of its type equal to this location.
            if( 0 >= t.obj_value ){ return false; }
            var masters = MapLocationMasterData.GetMasterDataAllByType( t.map_object_type ) ;
            if( masters == null){ return false; }
            return masters.FindIndex( u=>u.LocationId == _myData.LocationId ) >= 0 ;
        } ) ;

        if( m_TitleText != null )
        {
            m_TitleText.text = _myData.Name ;
        }

        //ショップで購入可能なパーツの取得
        ShopData shopData = ( ShopData )GamePlayData.GetInstance().apiData[ ApiDataType.item_shop_data ] ;
        // Shop items are only consulted for parts the player does not own, in the shop branch
        // below.
        List<ShopItemData> products = shopData.FetchShopItems( ShopID.PartsShop );


		// Cleared so that the first installed owned node found in the loop can become the initial
		// selection.
		_selectingNode = null ;

        // パーツのリストを生成する 
        if( _originalNodePrefab != null && _content != null && _myData != null && customObjectList != null )
        {
			// Each master part of this location's type yields at most one node: an owned node if
			// its quantity is positive, a shop node if the parts shop lists it, or none at all.
			List<MapLocationObjectMasterData> _objData = MapLocationObjectMasterData.GetMasterDataByType( _myData.Type ) ;
			for( int i = 0 ; i < _objData.Count ; i ++ )
			{
				int index = customObjectList.FindIndex( t =>
				{
					// An entry with obj_value 0 or less is not a match, so such a part falls
					// through to the shop branch.
					return t.obj_id == _objData[ i ].Id
						&& 0 < t.obj_value ; // 数量が0以下のパーツは所持していないものとして場合は所持リストには登録しない.
				} ) ;

				if( index >= 0 ) // 所持しているパーツのノード
				{
					// 系統奇物はノーマルで置かれている場合に一覧に出ない設定が必要
					int SerialKigoIndex = serialParts.FindIndex( t =>
					{
						return t.obj_id == _objData[ i ].Id ;
					} ) ;
					// Owned series parts get no node at all, neither owned nor shop.
					if ( SerialKigoIndex >= 0 )
					{
						// 既に系統奇物設置済み
						continue ;
					}

					GameObject noew = GameObject.Instantiate( _originalNodePrefab ) ;
					CustomPartsListNode node = noew.GetComponent<CustomPartsListNode>() ;
					if( node != null )
					{
						var find = customLocationList.FindIndex( t =>
						{
							return t.obj_id == _objData[ i ].Id 		// このパーツID
								&& t.location_id == _myData.LocationId ;// 選択した場所ID
						} ) ;

						// Installed means a location record ties this part ID to this location ID.
						bool installed = find >= 0 ;
						node.Init( _objData[ i ], installed, true, OnClickNodeEvent, OnCheckPartsDetail ) ;
						node.ShowAndSetEnableInstallableText( false ) ;
						// The new badge shows only when the server flags the part as new and it is
						// not already placed here.
						node.SetisNewFlg( customObjectList[ index ].is_new && !installed ) ;

						if( customObjectList[ index ].is_new && !installed )
						{
							_newParts.Add( node ) ;
						}
						else 
						{
							// Installed parts go to the owned list even when flagged new, and
							// their IDs are queued to be sent as seen when the window closes.
							_possessionParts.Add( node ) ;

                            // 設置済みで未確認新着は、リストを開いただけで確認済みにする.
							if( customObjectList[ index ].is_new 
								&& installed 
								&& !_additionalCheckedPartsIdList.Contains(customObjectList[index].obj_id ) )
							{
								_additionalCheckedPartsIdList.Add( customObjectList[ index ].obj_id ) ;
							}
						}

						// Once the tutorial is done, the first installed node in master order
						// becomes the selection; it shows the remove text in its off state when
						// Removable, and the installed text otherwise.
						if( CMT.CustomMapTutorial.IsDone && _selectingNode == null && installed )
						{
							_selectingNode = node ;
							_removeNodeState = false ;
							if( Removable )
							{
								_selectingNode.ShowAndSetEnableRemoveText( _removeNodeState ) ;
							}
							else
							{
								_selectingNode.SetEnableInstalledText( true ) ;
							}
						}
					}
				}
				else //ショップで購入
				{
					// A part that is neither owned nor sold in the parts shop produces no node.
					ShopItemData item = products.Find( t =>
					{
						return t.obj_id == _objData[ i ].Id ;
					} ) ;

					if( item != null )
					{
						GameObject noew = GameObject.Instantiate( _originalNodePrefab ) ;
						CustomPartsListNode node = noew.GetComponent<CustomPartsListNode>() ;
						if( node != null )
						{
							bool cecked = _checkedPartsProductIdList.Contains( item.id ) ;
							// Example: an item with pickup_flag 1 whose id is not in the locally
							// saved seen list is new, so its node goes to _newProducts; with
							// pickup_flag 0 it always goes to _products.
							bool isNew = item.pickup_flag == 1 && !cecked ;

							// Shop nodes are created as not installed and switched to shop mode;
							// IsProduct on these nodes drives the footer and the purchase checks.
							node.Init( _objData[ i ], false, true, OnClickNodeEvent, OnCheckPartsDetail ) ;
							node.SetShopMode( true ) ;
							node.SetisNewFlg( isNew ) ;

							if( isNew )
							{
								_newProducts.Add( node ) ;
							}
							else 
							{
								_products.Add( node ) ;
							}
						}

					}
				}
			}
		}

		// Ascending by SortId: SortId 3 against 7 gives -4, so the node with SortId 3 comes first.
		_newProducts.Sort( ( t, u ) =>
		{
			return t.SortId - u.SortId ;
		}) ;

		_newParts.Sort( ( t, u ) =>
		{
			return t.SortId - u.SortId ;
		}) ;

		_possessionParts.Sort( ( t, u ) =>
		{
			return t.SortId - u.SortId ;
		}) ;

		_products.Sort( ( t, u ) =>
		{
			return t.SortId - u.SortId ;
		}) ;

		// 表示位置を並びを調整.
		if(	_content != null )
		{
			// Parenting in group order (new products, new parts, products, owned parts) with
			// worldPositionStays false keeps each prefab's local layout under the content.
			for( int i = 0 ; i < _newProducts.Count ; i ++ )
			{
				_newProducts[ i ].transform.SetParent( _content , false ) ;
			}

			for( int i = 0 ; i < _newParts.Count ; i ++ )
			{
				_newParts[ i ].transform.SetParent( _content , false ) ;
			}

			for( int i = 0 ; i < _products.Count ; i ++ )
			{
				_products[ i ].transform.SetParent( _content , false ) ;
			}

			for( int i = 0 ; i < _possessionParts.Count ; i ++ )
			{
				_possessionParts[ i ].transform.SetParent( _content , false ) ;
			}
		}

		// ソート.
		SortNodeList() ;

		// 「すべて」フィルタ
		List<int> filterList = new List<int>() ;
		// Indices 0 and 1 are the only filter values OnUpdateFilter reads, so this list selects
		// everything.
		for( int i = 0 ; i < 2 ; i ++ )
		{
			filterList.Add( i ) ;
		}

		// Shows the new and owned nodes and the _products nodes, and sets the filter label to its
		// "all" text.
		OnUpdateFilter( filterList ,true ) ;

		// Runs after the filter, so it decides the final visibility of the _products nodes: shown
		// after the tutorial, hidden during it.
		if( CMT.CustomMapTutorial.IsDone )
		{
			foreach( CustomPartsListNode node in _products )
			{
				node.gameObject.SetActive( true ) ;
			}
		}
		else
		{
			// チュートリで購入アイテムを陳列する前に「しかし」で押して再度入ってくるとこっち
			foreach( CustomPartsListNode node in _products )
			{
				node.gameObject.SetActive( false ) ;
			}
		}

		// Initial footer state: only apply is shown until a node is selected.
		if( _applyButton != null )
		{
			_applyButton.SetActive( true ) ;
		}

		if( _purchaseButton != null )
		{
			_purchaseButton.SetActive( false ) ;
		}

		if( _removeButton != null )
		{
			_removeButton.SetActive( false ) ;
		}

		if( !CMT.CustomMapTutorial.IsDone )
		{
			// チュートリ前に閉じると一覧が出たままになるのを防ぐ
			ExclusionButton.SetAllTouchEnable( false ) ;
		}

		// Clears any purchase lock, so node clicks are accepted from the start.
		m_PurchaseFlg = false ;
	}

	/// <summary>
	/// Shop mode shows the _products nodes and the purchase and owned-list buttons; owned mode
	/// shows the new and owned nodes and the apply and shop buttons.
	/// </summary>
	private void SetShopMode( bool enable )
	{
		_isShopMode = enable ;

		foreach( CustomPartsListNode node in _newParts )
		{
			node.gameObject.SetActive( !_isShopMode ) ;
		}

		foreach( CustomPartsListNode node in _possessionParts )
		{
			node.gameObject.SetActive( !_isShopMode ) ;
		}

		foreach( CustomPartsListNode node in _products )
		{
			node.gameObject.SetActive( _isShopMode ) ;
		}

		if( _shopButton != null )
		{
			_shopButton.SetActive( !_isShopMode ) ;
		}

		if( _partsListButton != null )
		{
			_partsListButton.SetActive( _isShopMode ) ;
		}

		if( _applyButton != null )
		{
			_applyButton.SetActive( !_isShopMode ) ;
		}

		if( _purchaseButton != null )
		{
			_purchaseButton.SetActive( _isShopMode ) ;
		}

		// 買ったパーツは何もせずに戻ると現在地に出ない
		if( !_isShopMode && _selectingNode != null && _selectingNode.IsProduct )
		{
			// Leaving shop mode with a product still selected drops the selection and resets the
			// target's preview; touch stays locked until ResetParts reports that it has finished.
			_selectingNode = null ;
			_removeNodeState = false ;
			SetTouchEnable( false ) ;
			_target.ResetParts( () =>
			{
				SetTouchEnable( true ) ;
			} ) ;
		}
	}

	/// <summary>
	/// Re-sorts each group and writes sibling indices group by group. Example: with 2 new products,
	/// 1 new part and 3 products, the new products get indices 0–1, the new part 2, the products
	/// 3–5 and the owned parts 6 onward.
	/// </summary>
	private void SortNodeList()
	{
		if( _possessionParts == null || _products == null || _newParts == null || _newProducts == null )
		{
			return ;
		}

		_newProducts.Sort( ( t, u ) =>
		{
			return t.SortId - u.SortId ;
		}) ;

		_newParts.Sort( ( t, u ) =>
		{
			return t.SortId - u.SortId ;
		}) ;

		_possessionParts.Sort( ( t, u ) =>
		{
			return t.SortId - u.SortId ;
		}) ;

		_products.Sort( ( t, u ) =>
		{
			return t.SortId - u.SortId ;
		}) ;

		for( int i = 0 ; i < _newProducts.Count ; i ++ )
		{
			_newProducts[ i ].transform.SetSiblingIndex( i ) ;
		}

		for( int i = 0 ; i < _newParts.Count ; i ++ )
		{
			_newParts[ i ].transform.SetSiblingIndex( i + _newProducts.Count ) ;
		}

		for( int i = 0 ; i < _products.Count ; i ++ )
		{
			_products[ i ].transform.SetSiblingIndex( i + _newProducts.Count + _newParts.Count ) ;
		}

		for( int i = 0 ; i < _possessionParts.Count ; i ++ )
		{
			_possessionParts[ i ].transform.SetSiblingIndex( i + _newProducts.Count + _newParts.Count + _products.Count ) ;
		}
	}

	private IEnumerator UpdateCheckedPartsIdList( System.Action callback )
	{
		// Returns without calling the callback when nothing is queued; OnClickCancelButton only
		// starts this coroutine when the list is not empty.
		if( _additionalCheckedPartsIdList.Count <= 0 )
		{
			yield break ;
		}

		var connection = new Connections() ;
		int packetNumber = connection.UpdateCheckedMapObjectIdList( _additionalCheckedPartsIdList ) ;
		// Waits CONNECTION_WAIT seconds per check while the API manager is busy, then one more
		// frame before reading the packet result.
		while( ApiDataManager.GetInstance().IsBusy )
		{
			yield return new WaitForSeconds( ApiDataManager.CONNECTION_WAIT ) ;
		}

		yield return new WaitForEndOfFrame() ;

		connection = null ;

		// 確認済み更新に失敗したら保存しない.
		if( HTTP.PacketSuccession( packetNumber ) == false )
		{
			if( callback != null )
			{
				callback() ;
			}

			yield break ;
		}

		// Cleared only on success; on failure the IDs stay queued, but the callback above still
		// runs so the closing flow carries on.
		_additionalCheckedPartsIdList.Clear() ;

		if( callback != null )
		{
			callback() ;
		}
	}

	private IEnumerator UpdateMapLocation( int mapId, int locationId, int objectId, System.Action<bool> callback )
	{
		// During the tutorial no request is sent and success is reported, so callers apply the
		// change locally.
		if( !CMT.CustomMapTutorial.IsDone )
		{
			if( callback != null )
			{
				callback( true ) ;
			}

			yield break ;
		}

		// 新着パーツを設置したら、確認済みに
		var data_list = ( List<CustomMapObject> )GamePlayData.GetInstance().GetApiData( ApiDataType.map_object_list ) ;
		// The selection can be null, for example when removing with nothing selected; then no part
		// is added to the seen list.
		CustomMapObject data = _selectingNode == null ? null : data_list.Find( t => { return t.obj_id == _selectingNode.Data.Id ; } ) ;
		if( data != null  && data.is_new && !_additionalCheckedPartsIdList.Contains( data.obj_id )  )
		{
			_additionalCheckedPartsIdList.Add( data.obj_id ) ;
		}

		var connection = new Connections() ;
		int packetNumber = 0 ;
		// When there are seen part IDs, the location update and the seen flags go out in one
		// request.
		if( _additionalCheckedPartsIdList.Count > 0 )
		{
			packetNumber = connection.UpdateMapLocationWithNewFlag( mapId, locationId, objectId, _additionalCheckedPartsIdList ) ;
		}
		else
		{
			packetNumber = connection.UpdateMapLocation( mapId, locationId, objectId ) ;
		}

		while( ApiDataManager.GetInstance().IsBusy )
		{
			yield return new WaitForSeconds( ApiDataManager.CONNECTION_WAIT ) ;
		}

		yield return new WaitForEndOfFrame() ;

		connection = null ;

		// 更新に失敗したら適用できない、適用後の状態を見せられない.
		if( HTTP.PacketSuccession( packetNumber ) == false )
		{
			if( callback != null )
			{
				callback( false ) ;
			}

			yield break ;
		}

		// The seen IDs went out with the location update, so they are dropped only after that
		// request succeeds.
		_additionalCheckedPartsIdList.Clear() ;

		if( callback != null )
		{
			callback( true ) ;
		}
	}

	private IEnumerator PurchaseParts( int id, System.Action<bool> callback )
	{
		// Touch stays locked for the whole request and is restored on both outcomes before the
		// callback runs.
		SetTouchEnable( false ) ;

		var connection = new Connections() ;
		int packetNumber = connection.PaymentParts( id, 1 ) ;
		while( ApiDataManager.GetInstance().IsBusy )
		{
			yield return new WaitForSeconds( ApiDataManager.CONNECTION_WAIT ) ;
		}

		yield return new WaitForEndOfFrame() ;

		// A cancelled packet counts as a failure and reports false.
		if( HTTP.PacketCanceled( packetNumber ) || HTTP.PacketSuccession( packetNumber ) == false )
		{
			SetTouchEnable( true ) ;
			if( callback != null )
			{
				callback( false ) ;
			}

			yield break ;
		}

		SetTouchEnable( true ) ;

		if( callback != null )
		{
			callback( true ) ;
		}
	}

	private void OnPurchaseConfirmForGem( object data )
	{
		ShopItemData item = (ShopItemData)data;
		// Starts the gem purchase at retry count 0 and hands its result to OnEndPurchaceParts, the
		// same handler as the direct purchase.
		SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().RegisterCoroutine( PurchasePartsForGem( item,0, OnEndPurchaceParts )) ;
	}

	/// <summary>
	/// Confirm popup returned by PushWindow; its touch is turned back on when the last retry fails.
	/// </summary>
	private PopupWindowBase _purchaseConfirmWindow ;

	/// <summary>
	/// time counts the attempts so far: a failure at 0 or 1 registers a new attempt with time + 1,
	/// so at most three requests are sent. After the third failure the callback is not called.
	/// </summary>
	private IEnumerator PurchasePartsForGem( ShopItemData data, int time,System.Action<bool> callback )
	{
		var connection = new Connections() ;
		int packetNumber = connection.PaymentParts( data.id, 1 ) ;

		while( ApiDataManager.GetInstance().IsBusy )
		{
			yield return new WaitForSeconds( ApiDataManager.CONNECTION_WAIT ) ;
		}

		yield return new WaitForEndOfFrame() ;

		connection = null ;

        // 通信が強制キャンセルされて遷移しようとしている状態である
        if ( HTTP.PacketCanceled( packetNumber ) )
        {
            // A cancelled packet ends the coroutine with no callback and no retry.
            yield break;
        }

		//2回リトライして失敗していたらダメ
		if( HTTP.PacketSuccession( packetNumber ) == false )
		{
			if(time >= 2)
			{
			    if( _purchaseConfirmWindow != null )
			    {
					_purchaseConfirmWindow.SetTouchEnable(true);
			    }
				yield break ;
			}else{
				SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().RegisterCoroutine( PurchasePartsForGem( data,time+1,callback ) ) ;
				yield break ;
			}
		}

		if( callback != null )
		{
			callback( true ) ;
		}
	}

	/// <summary>
	/// True from a successful purchase until the location update and apply finish; the node click
	/// handlers ignore input while it is set.
	/// </summary>
	private bool m_PurchaseFlg = false ;

	/// <summary>
	/// On false it returns at once, and touch was already restored by PurchaseParts. On true it
	/// places the bought part, which it reads from _selectingNode, at this location, applies it on
	/// the target and shows a result popup.
	/// </summary>
	private void OnEndPurchaceParts( bool result )
	{
		if( !result )
		{
			return ;
		}

		SetTouchEnable( false ) ;
		m_PurchaseFlg = true ;

		StartCoroutine( UpdateMapLocation( _myData.MapId, _locationId, _selectingNode.Data.Id, ( rslt ) =>
		{
			// If the update fails or there is no target, it unlocks and stops without a popup, and
			// the window stays open.
			if( rslt == false || _target == null )
			{
				SetTouchEnable( true ) ;
				m_PurchaseFlg = false ;
				return ;
			}

			_target.AppryParts( () =>
			{
				SetTouchEnable( true ) ;
				m_PurchaseFlg = false ;

				// TempInitParam is shared by every popup, so it is cleared before keys 0 (title),
				// 1 (message) and 2 (OK action) are filled in.
				PopupWindowManager.TempInitParam.Clear() ;
				PopupWindowManager.TempInitParam.Add( 0, "購入結果" ) ;
				PopupWindowManager.TempInitParam.Add( 1, string.Format( "{0}を購入しました。", _selectingNode.ProductData.name ) ) ;
				// The OK action closes the result popup and reports a change for this location.
				PopupWindowManager.TempInitParam.Add( 2,(System.Action)(()=>{
					SingletonMonoBehaviour<PopupWindowManager>.GetInstance().CloseWindow( ) ;
					if( _onCloseCallback != null )
					{
						_onCloseCallback( _locationId, true ) ;
					}
				}) ) ;
				SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PushWindow(
					PopupWindowManager.PopupKind.Ok,
					PopupWindowManager.TempInitParam,
					PopupWindowManager.WindowBackType.Default ) ;
			} ) ;
		} ) ) ;
	}

	public override void Open( bool isFast = false )
	{
		base.Open( isFast ) ;

		isScrollRock = true;
	}

	protected override void OnOpenAnimationEnd()
	{
		base.OnOpenAnimationEnd();

		isScrollRock = false;
	}

	public void ScrollRockUntilOpenEnd()
	{
		// Does nothing once the open animation has ended or when no scroll rect is assigned;
		// otherwise it forces horizontal position 0.
		if( !isScrollRock )
		{
			return ;
		}

		if( _touchScrollRect == null )
		{
			return;
		}

		_touchScrollRect.horizontalNormalizedPosition = 0f;

	}

	// 確認済みの新着お知らせのリストを取得する
	private void LoadCheckedProductIdList()
	{
		var player = GamePlayData.GetInstance().Player ;
		// This list object is kept and appended to by SaveCheckedProductIdList, so the IDs seen
		// this session only join it on save.
		_checkedPartsProductIdList = player.GetCheckedPartsProductIdList() ;

		_additionalCheckedProductIdList.Clear() ;
	}

	// 確認済みの新着お知らせのリストを保存する
	private void SaveCheckedProductIdList()
	{
		// Nothing is written when no product was seen this session.
		if( _additionalCheckedProductIdList == null || _additionalCheckedProductIdList.Count <= 0 )
		{
			return ;
		}

		// The seen IDs are merged into the loaded list, the whole list is written back through the
		// player, and the pending list is emptied.
		_checkedPartsProductIdList.AddRange( _additionalCheckedProductIdList.ToArray() ) ;

		var player = GamePlayData.GetInstance().Player ;
		player.SaveCheckedPartsProductIdList( _checkedPartsProductIdList ) ;

		_additionalCheckedProductIdList.Clear() ;
	}

	#region ButtonEvent
	/// <summary>
	/// Saves the seen products first. A selected product makes this act as cancel. The tutorial
	/// tree is applied locally and closes at once. Otherwise it sends the chosen part ID, unless
	/// that ID is already placed here.
	/// </summary>
	public void OnClickApplyButton()
	{
		// ここでセーブ
		SaveCheckedProductIdList() ;

		// 購入モードの場合は購入モードやめて戻る（購入は購入ボタンから）
		if( _selectingNode != null && _selectingNode.IsProduct )
		{
			OnClickCancelButton() ;
			return ;
		}

		if( !CMT.CustomMapTutorial.IsDone && _selectingNode != null && _selectingNode.Data.Id == CMT.CMT_10.BLANCO_TREE_ID )
		{
			if(_target != null)
			{
				_target.AppryParts( null ) ;
			}
			SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PopWindow( 1 ) ;
			if( _onCloseCallback != null )
			{
				_onCloseCallback( _locationId, true ) ;
			}

			return ;
		}

		int id = 0 ;
		// With no selection or in remove state, the series part's ID is used when Removable;
		// otherwise nothing can change and it cancels.
		if( _selectingNode == null || _removeNodeState )
		{
			if( Removable )
			{
				id = _removeSeriesParts.obj_id ;
			}
			else
			{
				OnClickCancelButton() ;
				return ;
			}
		}
		else
		{
			id = _selectingNode.Data.Id ;
		}

		var customMapLocationList = ( List<CustomMapLocation> )GamePlayData.GetInstance().GetApiData( ApiDataType.map_location_list ) ;
		// Example: the location record holds obj_id 12; a selected node with ID 12 leads to cancel
		// and a reset of the preview, while ID 15 sends UpdateMapLocation with 15. No record at
		// all also sends an update.
		CustomMapLocation data = customMapLocationList.Find( t => { return t.location_id == _locationId ; } ) ;

		// 同じボタンを押したら戻る.
		if( data == null || id != data.obj_id )
		{
			SetTouchEnable( false ) ;

			StartCoroutine( UpdateMapLocation( _myData.MapId, _locationId, id, ( result ) =>
			{
				// The target is applied only on success, but the window is popped and the callback
				// reports true either way.
				if( result && _target != null )
				{
					_target.AppryParts( null ) ;
				}

				SetTouchEnable( true ) ;

				SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PopWindow( 1 ) ;

				if( _onCloseCallback != null )
				{
					_onCloseCallback( _locationId, true ) ;
				}
			} ) ) ;
		}
		else // 変更なしで戻る.
		{
			OnClickCancelButton() ;
			return ;
		}
	}

	public void OnClickPurchaseButton()
	{
		// Only a selected product can be bought; in any other case a prompt is shown.
		if( _selectingNode == null || _selectingNode.IsProduct == false )
		{
            PopupWindowManager.TempInitParam.Clear();
            PopupWindowManager.TempInitParam.Add(1, "購入するパーツを選んでください。");
			SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PushWindow(
				PopupWindowManager.PopupKind.Ok,
				PopupWindowManager.TempInitParam,
				PopupWindowManager.WindowBackType.Default ) ;

			return ; 
		}

		// purchase_kind 110 is checked against GetPecosValue and bought directly with no confirm
		// popup.
		if( _selectingNode.ProductData.purchase_kind == 110 )	// 400.ペコス
		{
			if( GamePlayData.GetInstance().Player.GetPecosValue() < _selectingNode.ProductData.purchase_value )	// 所持する400.ペコスの数
			{
                PopupWindowManager.TempInitParam.Clear();
                PopupWindowManager.TempInitParam.Add( 1, "ペコスが足りません" ) ;
				SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PushWindow(
					PopupWindowManager.PopupKind.Ok,
					PopupWindowManager.TempInitParam,
					PopupWindowManager.WindowBackType.Default ) ;

				return ;
			}

			StartCoroutine( PurchaseParts( _selectingNode.ProductData.id, OnEndPurchaceParts ) ) ;
		}
		else if( _selectingNode.ProductData.purchase_kind == 120 )	// 410.ジュエルゲージ
		{
			// purchase_kind 120 is checked against GetTotalGemValue; when short, a LackGem popup
			// is shown, otherwise a confirm popup that calls OnPurchaseConfirmForGem. Any other
			// kind does nothing.
			if( GamePlayData.GetInstance().Player.GetTotalGemValue() < _selectingNode.ProductData.purchase_value )	// 所持する410.ジュエルゲージの数
			{
				PopupWindowManager.TempInitParam.Clear() ;
				SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PushWindow(
					PopupWindowManager.PopupKind.LackGem,
					PopupWindowManager.TempInitParam,
					PopupWindowManager.WindowBackType.Default ) ;

				return ;
			}

			PopupWindowManager.TempInitParam.Clear() ;
			PopupWindowManager.TempInitParam.Add( 0, _selectingNode.ProductData ) ;
			PopupWindowManager.TempInitParam.Add( 1, ObjKind.Parts ) ;
			PopupWindowManager.TempInitParam.Add( 2, (System.Action<object>)OnPurchaseConfirmForGem ) ;

			_purchaseConfirmWindow = SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PushWindow(
				PopupWindowManager.PopupKind.PurchaseConfirm, 
				PopupWindowManager.TempInitParam,
				PopupWindowManager.WindowBackType.Default ) ;
		}
	}

	public void OnClickCancelButton()
	{
		// Ignored during the tutorial, so the window cannot be closed this way then.
		if( !CMT.CustomMapTutorial.IsDone )
		{
			return ;
		}

		// ここでセーブ
		SaveCheckedProductIdList() ;

		// When part IDs are queued as seen, they are sent first, and closing continues in the
		// callback whether or not the send succeeded.
		if( _additionalCheckedPartsIdList.Count > 0 )
		{
			StartCoroutine( UpdateCheckedPartsIdList( () =>
			{
				// キャンセルの場合は戻るだけ.
				if( _target == null )
				{
					SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PopWindow( 1 ) ;
					if( _onCloseCallback != null )
					{
						_onCloseCallback( _locationId, false ) ;
					}

					return ;
				}

				// The target's preview is reset before the window pops, and the callback reports
				// no change.
				_target.ResetParts( () =>
				{
					SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PopWindow( 1 ) ;

					if( _onCloseCallback != null )
					{
						_onCloseCallback( _locationId, false ) ;
					}
				} ) ;
			} ) ) ;
		}
		// キャンセルの場合は戻るだけ.
		else if( _target == null )
		{
			SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PopWindow( 1 ) ;
			if( _onCloseCallback != null )
			{
				_onCloseCallback( _locationId, false ) ;
			}
			return ;
		}
		else
		{
			_target.ResetParts( () =>
			{
				SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PopWindow( 1 ) ;

				if( _onCloseCallback != null )
				{
					_onCloseCallback( _locationId, false ) ;
				}
			} ) ;
		}
	}

	public void OnClickFilterButton()
	{
		PopupWindowManager.TempInitParam.Clear() ;
		// The popup gets the current filter list and OnUpdateFilter, which it calls with the new
		// list and an all-selected flag.
		PopupWindowManager.TempInitParam.Add( 2, _filterState ) ;
		PopupWindowManager.TempInitParam.Add( 3, (System.Action<List<int>, bool>)OnUpdateFilter ) ;
		SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PushWindow(
			PopupWindowManager.PopupKind.CustomPartsListFilter,
			PopupWindowManager.TempInitParam,
			PopupWindowManager.WindowBackType.Default ) ;
	}

	private void OnUpdateFilter( List<int> filterState, bool isAll )
	{
		// The list reference from the popup is stored as is and is passed back the next time the
		// filter opens.
		_filterState = filterState ;

		// 所持部品
		bool enable = _filterState.Contains( 0 ) ;
		foreach( CustomPartsListNode node in _newParts )
		{
			node.gameObject.SetActive( enable ) ;
		}

		foreach( CustomPartsListNode node in _possessionParts )
		{
			node.gameObject.SetActive( enable ) ;
		}

		// ショップ商品
		enable = _filterState.Contains( 1 ) ;
		foreach( CustomPartsListNode node in _products )
		{
			node.gameObject.SetActive( enable ) ;
		}

		if( _filterText != null )
		{
			if( isAll )
			{
				_filterText.text = SystemTextManager.GetText( SystemTextManager.Keywords.filter_text_all ) ;
			}
			else
			{
				_filterText.text = SystemTextManager.GetText( SystemTextManager.Keywords.filter_text_not_all ) ;
			}
		}
	}

	public void OnClickShopButton()
	{
		SetShopMode( true ) ;
	}

	public void OnClickPartsListButton()
	{
		SetShopMode( false ) ;
	}

	public void OnClickNodeEvent( CustomPartsListNode node )
	{
		// 購入後の購入確認を閉じると前のWindowでタッチされて呼ばれる.
		if( m_PurchaseFlg )
		{
			return ;
		}

		SetSelectingNode( node ) ;

		UpdateFooterButtonBySelectingNode() ;
	}

	public void OnCheckPartsDetail( CustomPartsListNode node )
	{
		// 購入後の購入確認を閉じると前のWindowでタッチされて呼ばれる.
		if( m_PurchaseFlg )
		{
			return ;
		}

		UpdateIsNewState( node ) ;
	}
	#endregion

	#region Private
	// 選択ノードを変更する
	private void SetSelectingNode( CustomPartsListNode node )
	{
		// Clicking the selected node again toggles remove state, but only for an installed node
		// when Removable; otherwise it returns with nothing changed. Clicking another node resets
		// remove state and moves the highlight to it.
		int tempId = 0 ;
		if( _selectingNode == node )// 再度選択したのは今のところ設置部品を解除する時だけ.
		{
			if( _selectingNode.Installed && Removable )
			{
				_removeNodeState = !_removeNodeState ;
				_selectingNode.ShowAndSetEnableRemoveText( _removeNodeState ) ;
				if( _removeNodeState )
				{
					// In remove state the preview shows the series part's ID; toggled back, it
					// shows the node's own ID.
					tempId = _removeSeriesParts.obj_id ;
				}
				else
				{
					tempId = _selectingNode.Data.Id ;
				}
			}
			else
			{
				return ;
			}
		}
		else
		{
			_removeNodeState = false ;

			// Clears the previous node's state text: the remove text only when Removable, the
			// installable text for a part that is not installed.
			if( _selectingNode != null )
			{
				if( _selectingNode.Installed )
				{
					if( Removable )
					{
						_selectingNode.ShowAndSetEnableRemoveText( _removeNodeState ) ;
					}
				}
				else
				{
					_selectingNode.ShowAndSetEnableInstallableText( false ) ;
				}
			}

			_selectingNode = node ;
			if( _selectingNode.Installed )
			{
				if( Removable )
				{
					_selectingNode.ShowAndSetEnableRemoveText( _removeNodeState ) ;
				}
			}
			else
			{
				_selectingNode.ShowAndSetEnableInstallableText( true ) ;
			}
			tempId = _selectingNode.Data.Id ;
		}

		if( _target != null)
		{
			// The preview part ID and this location's ID go to the target; without a target, only
			// the list changes.
			_target.SetTempParts( tempId, _myData.LocationId ) ;
        }

		// A change of selection also marks the node as seen.
		UpdateIsNewState( _selectingNode ) ;
	}

	// 新着表示状態を更新
	private void UpdateIsNewState( CustomPartsListNode node )
	{
		// 新着お知らせの場合
		if( node.IsProduct && node.ProductData.pickup_flag == 1 )
		{
			// Product nodes with pickup_flag 1 lose the new badge and their ID is queued for the
			// local save.
			if( _checkedPartsProductIdList.Contains( node.ProductData.id ) == false ||
				_additionalCheckedProductIdList.Contains( node.ProductData.id ) == false )
			{
				_additionalCheckedProductIdList.Add( node.ProductData.id ) ;
				node.SetisNewFlg( false ) ;
			}
		}

		var customObjectList = ( List<CustomMapObject> )GamePlayData.GetInstance().GetApiData( ApiDataType.map_object_list ) ;
		CustomMapObject data = customObjectList.Find( t => { return t.obj_id == node.Data.Id ; } ) ;
		// Owned, non-product parts with a positive quantity that the server flags as new are
		// queued once to be sent as seen.
		if( data != null && !node.IsProduct && data.obj_value > 0 && data.is_new && !_additionalCheckedPartsIdList.Contains( data.obj_id ) )
		{
			_additionalCheckedPartsIdList.Add( data.obj_id ) ;
			node.SetisNewFlg( false ) ;
		}
	}

	// 選択ノードの状態に合わせてフッターUIを切り替える
	private void UpdateFooterButtonBySelectingNode()
	{
		// Remove state shows only the remove button; otherwise apply shows for owned parts and
		// purchase for products. The else branch reads _selectingNode, which SetSelectingNode has
		// set before OnClickNodeEvent calls this.
		if( _removeNodeState )
		{
			if( _applyButton != null )
			{
				_applyButton.SetActive( false ) ;
			}

			if( _purchaseButton != null )
			{
				_purchaseButton.SetActive( false ) ;
			}

			if( _removeButton != null )
			{
				_removeButton.SetActive( true ) ;
			}
		}
		else
		{
			if( _applyButton != null )
			{
				_applyButton.SetActive( !_selectingNode.IsProduct ) ;
			}

			if( _purchaseButton != null )
			{
				_purchaseButton.SetActive( _selectingNode.IsProduct ) ;
			}

			if( _removeButton != null )
			{
				_removeButton.SetActive( false ) ;
			}
		}
	}
	#endregion
}
