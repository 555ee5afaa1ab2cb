/*
 * Displays one entry in the custom parts list. Init stores the master data, install state and
 * callbacks, then UpdateNode fills the name and thumbnail and hides every footer object.
 * Afterwards the owner picks a footer state with SetShopMode or one of the three text methods;
 * those three return at once while the node is a shop product, and each turns off the footer
 * objects it does not show. Clicks go to the owner's callbacks, and a node tagged
 * CMT.UIInteract.TAG also reaches OnTutorialSelect.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

/// <summary>
/// カスタムパーツリストのパーツ
/// </summary>
public class CustomPartsListNode : MonoBehaviour
{
    #region SerializeField
    [SerializeField]
    private Text _name = default(Text);             // 名称
    [SerializeField]
    private Image _icon = default(Image);           // アイコン
    [SerializeField]
    private GameObject _textBase = default(GameObject);		// 文字ベース
    [SerializeField]
    private GameObject _installableObj = default(GameObject);  // 設置可能表示オブジェクト
    [SerializeField]
    private GameObject _installableEObj = default(GameObject);  // 設置可能表示オブジェクト(設置可能数０)
    [SerializeField]
    private GameObject _installedObj = default(GameObject); // 設置中表示オブジェクト
    [SerializeField]
    private GameObject _removeObj = default(GameObject);  // 除去ボタン表示オブジェクト
    [SerializeField]
    private GameObject _removeEObj = default(GameObject);  // 除去ボタン表示オブジェクト(設置可能数0)
    [SerializeField]
    private GameObject _valueObj = default(GameObject);       // パーツショップ用
	[SerializeField]
	private GameObject _pecosIcon = default(GameObject);    // パーツショップ用
	[SerializeField]
	private GameObject _gemIcon = default(GameObject);      // パーツショップ用
	[SerializeField]
	private Text _valueText = default(Text);   // パーツショップ用
    [SerializeField]
    private ExclusionButton _button = default(ExclusionButton);		// ボタン

    [SerializeField]
    private GameObject _newIconObj = default(GameObject);  // 進化可表示オブジェクト


    #endregion// SerializeField

    #region プロパティ
    /// <summary>
    /// Set only by Init. UpdateNode and SetShopMode return early while it is null, but SortId and
    /// OnClickDetailButton read it without a check, so Init must run first.
    /// </summary>
    private MapLocationObjectMasterData _myData = null;
    private int _locationId = 0;
    /// <summary>
    /// Created on the first UpdateNode that has an icon and then kept, so later refreshes reuse the
    /// same loader bound to _icon.
    /// </summary>
    private ThumbnailLoader _thumbnailLoader = null;

    public MapLocationObjectMasterData Data
    {
        get
        {
            return _myData;
        }
    }

    public int LocationId
    {
        get
        {
            return _locationId;
        }
    }

    /// <summary>
    /// Assigned by SetShopMode(true) once shop data exists, and becomes null when no item matches;
    /// a call with false or without shop data leaves the previous value in place.
    /// </summary>
    private ShopItemData _shopItemData = null;
    public ShopItemData ProductData
    {
        get
        {
            return _shopItemData;
        }
    }

    private Action<CustomPartsListNode> _onClickedCallback = null;
    private Action<CustomPartsListNode> _onCheckDetailCallback = null;
    /// <summary>
    /// OnClickNode invokes this only when the node's tag equals CMT.UIInteract.TAG, and only after
    /// the click callback.
    /// </summary>
    public Action OnTutorialSelect = null; // チュートリアル中、パーツ選択時に呼び出される関数

    private bool _installed = false;

    public bool Installed
    {
        get
        {
            return _installed;
        }
    }


    private bool _possession = false;
    /// <summary>
    /// True only while SetShopMode found a matching shop item; the three footer text methods return
    /// without change while it is set, so the price display is not overwritten.
    /// </summary>
    private bool _isProduct = false;

    public bool IsProduct
    {
        get
        {
            return _isProduct;
        }
    }

    /// <summary>
    /// Reads the master data directly, so calling this before Init throws.
    /// </summary>
    public int SortId
    {
        get
        {
            return _myData.SortId;
        }
    }

    public void Init(
        MapLocationObjectMasterData masterData,
        bool installed,
        bool buttonEnable,
        Action<CustomPartsListNode> onClickedCallback,
        Action<CustomPartsListNode> onCheckDetailCallback) // 詳細ボタンのコールバック
    {
        _myData = masterData;
        _installed = installed;
        _onClickedCallback = onClickedCallback;
        _onCheckDetailCallback = onCheckDetailCallback;

		if( _button != null )
		{
			_button.SetTouchEnable( buttonEnable );
		}

        if(_newIconObj != null)
		{
            _newIconObj.SetActive(false);
        }

		// UpdateNode runs before the check below, so the BLANCO_TREE_ID node is drawn first and
		// then, while the tutorial is not done, reports Installed as false whatever flag was
		// passed.
		UpdateNode();

		if( _myData.Id == CMT.CMT_10.BLANCO_TREE_ID)
		{
			// This tag is what OnClickNode checks before calling OnTutorialSelect; it is assigned
			// whether or not the tutorial is done.
			this.gameObject.tag = CMT.UIInteract.TAG;
		}

		if( CMT.CustomMapTutorial.IsDone == false )
		{
			if( _myData.id == CMT.CMT_10.BLANCO_TREE_ID )
			{
				_installed = false;
			}
		}
    }

    public void SetShopMode(bool flag)
    {
        // データ/オブジェクトが無いなら何もしない
        if ( _myData == null ||
			_valueObj == null || _pecosIcon==null || _gemIcon==null )
        {
            // Missing data or any of these three price objects leaves the node untouched,
            // including _isProduct.
            return;
        }

        // Reset before the lookup, so a call with false, missing shop data or no match returns the
        // node to non-product mode with every footer object hidden.
        _isProduct = false;

        HideAllFooterObject();

        if (flag)
        {
			ShopData dat = (ShopData)GamePlayData.GetInstance().GetApiData( ApiDataType.item_shop_data );
			if( dat == default(ShopData) )
			{
				return;
			}

            var productList = dat.FetchShopItems(ShopID.PartsShop);
            // Find returns the first PartsShop item whose obj_id equals the part id, or null when
            // none does.
            _shopItemData = productList.Find(t => t.obj_id == _myData.Id);
            if (_shopItemData != null)
            {
                _valueObj.SetActive(true);
                _valueText.text = _shopItemData.purchase_value.ToString();

                // Kind 110 shows _pecosIcon and 120 shows _gemIcon; any other kind leaves both
                // icons as they were, because HideAllFooterObject does not touch them.
                if(_shopItemData.purchase_kind == 110)
                {
                    _pecosIcon.SetActive(true);
                    _gemIcon.SetActive(false);
                }
                else if(_shopItemData.purchase_kind == 120)
                {
                    _pecosIcon.SetActive(false);
                    _gemIcon.SetActive(true);
                }

                _isProduct = true;
            }
        }
    }

    /// <summary>
    /// 表示を更新
    /// </summary>
    public void UpdateNode()
    {
        // データが無いなら何もしない
        if (_myData == null)
        {
            return;
        }

        if (_name != null)
        {
            _name.text = _myData.Name;
        }

        if (_icon != null)
        {
            if (_thumbnailLoader == null)
            {
                _thumbnailLoader = new ThumbnailLoader();
                _thumbnailLoader.SetTarget(_icon);
            }
            _thumbnailLoader.LoadThumbnail(AppDefine.PresentKind.PartsSmall, AppDefine.ItemCategory.None, _myData.Id, false);
        }

        // Clears any earlier footer state, so the owner must choose the footer again after each
        // refresh.
        HideAllFooterObject();
    }

    /// <summary>
    /// 設置可能テキストの表示・非表示切り替え
    /// </summary>
    /// <param name="enable">true:表示 false:非表示</param>
    public void ShowAndSetEnableInstallableText(bool enable)
    {
        if(IsProduct == true)
        {
            // ショップモード中は除外
            return;
        }

        // Enable true shows the _installableEObj variant and hides _installableObj, false does the
        // reverse; the installed, remove and price objects are hidden and the text base is always
        // shown.
        if (_installableObj != null)
        {
            _installableObj.SetActive(!enable);
        }
        if (_installableEObj != null)
        {
            _installableEObj.SetActive(enable);
        }

        if (_installedObj != null)
        {
            _installedObj.SetActive(false);
        }

        if (_removeObj != null)
        {
            _removeObj.SetActive(false);
        }
        if (_removeEObj != null)
        {
            _removeEObj.SetActive(false);
        }

        if ( _valueObj != null )
		{
			_valueObj.SetActive( false );
		}

		if( _textBase != null )
		{
			_textBase.SetActive( true );
		}
    }

	public void SetEnableInstalledText( bool enable )
	{
		if( IsProduct == true )
		{
			return;
		}

		if( _installableObj != null )
		{
			_installableObj.SetActive( false );
		}
		if( _installableEObj != null )
		{
			_installableEObj.SetActive( false );
		}

		if( _installedObj != null )
		{
			// Unlike the installable and remove variants, enable also drives _textBase, so false
			// hides the whole footer including its base.
			_installedObj.SetActive( enable );
		}

		if( _removeObj != null )
		{
			_removeObj.SetActive( false );
		}
		if( _removeEObj != null )
		{
			_removeEObj.SetActive( false );
		}

		if ( _valueObj != null )
		{
			_valueObj.SetActive( false );
		}

		if( _textBase != null )
		{
			_textBase.SetActive( enable );
		}
	}

	/// <param name="enable">true:表示 false:非表示</param>
	public void ShowAndSetEnableRemoveText(bool enable)
    {
        if (IsProduct == true)
        {
            // ショップモード中は除外
            return;
        }

        if (_installableObj != null)
        {
            _installableObj.SetActive(false);
        }
        if (_installableEObj != null)
        {
            _installableEObj.SetActive(false);
        }

        if (_installedObj != null)
        {
            _installedObj.SetActive(false);
        }

        // Same pattern as the installable text: enable true shows _removeEObj and hides
        // _removeObj, false does the reverse.
        if (_removeObj != null)
        {
            _removeObj.SetActive(!enable);
        }
        if (_removeEObj != null)
        {
            _removeEObj.SetActive(enable);
        }

        if ( _valueObj != null )
		{
			_valueObj.SetActive( false );
		}

		if( _textBase != null )
		{
			_textBase.SetActive( true );
		}
    }

    private void HideAllFooterObject()
    {
        // Only the footer state objects, the price object and the text base are turned off;
        // _pecosIcon, _gemIcon and _newIconObj keep their state.
        if (_installableObj != null)
        {
            _installableObj.SetActive(false);
        }
        if (_installableEObj != null)
        {
            _installableEObj.SetActive(false);
        }

        if (_installedObj != null)
        {
            _installedObj.SetActive(false);
        }

        if (_removeObj != null)
        {
            _removeObj.SetActive(false);
        }
        if (_removeEObj != null)
        {
            _removeEObj.SetActive(false);
        }

		if( _valueObj != null )
		{
			_valueObj.SetActive( false );
		}

		if( _textBase != null )
		{
			_textBase.SetActive( false );
		}
    }

    /// <summary>
    /// ノードクリック時
    /// </summary>
    public void OnClickNode()
    {
        // The owner's callback runs on every click; the tutorial hook below runs after it and only
        // for a tagged node.
        if (_onClickedCallback != null)
        {
            _onClickedCallback(this);
        }
		
		if( this.gameObject.tag != CMT.UIInteract.TAG )
		{
			return;
		}

		if( OnTutorialSelect != null )
		{
			OnTutorialSelect();
		}
    }

    /// <summary>
    /// 詳細ボタン
    /// </summary>
    public void OnClickDetailButton()
    {
        // TempInitParam is a shared static parameter set, so it is cleared before the part id is
        // added under key 2 and handed to the popup.
        PopupWindowManager.TempInitParam.Clear();
        PopupWindowManager.TempInitParam.Add(2, _myData.Id);
        SingletonMonoBehaviour<PopupWindowManager>.GetInstance().OpenWithNewLayer(PopupWindowManager.PopupKind.CustomPartsDetail, PopupWindowManager.TempInitParam, PopupWindowManager.WindowBackType.Default);

        // The detail callback runs after the popup has been requested.
        if (_onCheckDetailCallback != null)
        {
            _onCheckDetailCallback(this);
        }
    }

    public void SetisNewFlg(bool bFlg)
    {
        if (_newIconObj != null)
        {
            // Init always hides this object, so the new icon only appears when this is called with
            // true after Init.
            _newIconObj.SetActive(bFlg);
        }
    }

    #endregion// 処理
}
