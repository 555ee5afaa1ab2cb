/*
 * Shows a popup describing one customization part. Init reads a part id and a view mode from the
 * init dictionary, looks up that part's master data, and fills in the name, large thumbnail,
 * optional type label and description. The looked-up data is kept so FittingRoom can pass it to a
 * new fitting-room popup, whose button is shown only in view mode 1.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System;

public class CustomPartsDetailWindow : PopupWindowBase {

    [SerializeField]
    private Text _partsName;

    [SerializeField]
    private Image _thumbnail;

    /// <summary>
    /// Created on the first Init that has a thumbnail image and reused by later Init calls, still
    /// pointing at the same Image.
    /// </summary>
    private ThumbnailLoader _thumbnailLoader = null;

    [SerializeField]
    private GameObject _typeName;

    [SerializeField]
    private Text _typeNameText;

    [SerializeField]
    private Text _description;

    [SerializeField]
    private GameObject _BtnFittingRoom;

    [SerializeField]
    private GameObject[] _Frames;

    // パーツID
    private int _objectId = 0;

    // モード
    private int _vType = 0;

    /// <summary>
    /// Null until Init finds master data, and FittingRoom does nothing while it is null.
    /// </summary>
    private MapLocationObjectMasterData _myData = null;

    protected override void Awake() {
        base.Awake();
    }

    protected override void OnDestroy() {
        base.OnDestroy();
    }

    /// <summary>
    /// A missing key keeps the field's previous value, which starts at 0, so a window opened
    /// without an id looks up master data for id 0.
    /// </summary>
    public override void Init(Dictionary<int, System.Object> initData) {
        base.Init(initData); 
        if (initData != null) {
            if (initData.ContainsKey(InitParameter.ObjectId)) {
                _objectId = (int)initData[InitParameter.ObjectId];
            }

            if (initData.ContainsKey(InitParameter.ViewType)) {
                 _vType = (int)initData[InitParameter.ViewType];
            }            
        } 

        // Set before the lookup, so the button's visibility is applied even when no master data is
        // found.
        _BtnFittingRoom.SetActive(_vType == 1);

        _myData = MapLocationObjectMasterData.GetMasterData(_objectId);
        // With no master data, the early return leaves every text and image as it was.
        if (_myData == null) {
            return;
        }
        if (_partsName != null) {
            _partsName.text = _myData.Name;
        }
        if (_thumbnail != null) {
            if (_thumbnailLoader == null) {
                _thumbnailLoader = new ThumbnailLoader();
                _thumbnailLoader.SetTarget(_thumbnail);
            }
            _thumbnailLoader.LoadThumbnail(AppDefine.PresentKind.PartsLarge,
                                           AppDefine.ItemCategory.None,
                                           _myData.Id);
        }

        // A null or empty type name hides the whole type label object instead of showing a blank
        // label.
        if (!string.IsNullOrEmpty(_myData.TypeName)) {
            if (_typeName != null) {
                _typeName.SetActive(true);
            }
            if (_typeNameText != null) {
                _typeNameText.text = _myData.TypeName;
            }
        } else {
            if (_typeName != null) {
                _typeName.SetActive(false);
            }
        }
        if (_description != null) {
            _description.text = _myData.Description;
        }

        
    }
    
    public void OnClickCloseButton() {
        //Animationあり
        PopupWindowManager.GetInstance().PopWindow(AppDefine.WindowBackType.Default);
    }

    public void FittingRoom() {
        if (_myData == null) {
            return;
        }

        // The shared dictionary is cleared first so entries from an earlier popup are not passed
        // along with the part data.
        PopupWindowManager.TempInitParam.Clear();
        PopupWindowManager.TempInitParam.Add(999, _myData);
        PopupWindowManager.GetInstance().OpenWithNewLayer(PopupWindowManager.PopupKind.FittingRoom, 
                                                          PopupWindowManager.TempInitParam, 
                                                          PopupWindowManager.WindowBackType.Default);
    }

    // 初期化用パラメータ
    public class InitParameter : BaseParameter {
        // パーツID
        public const int ObjectId = 2;

        // モード
        public const int ViewType = 3;

    }
}
