/*
 * Manages the decorative object at one custom-map location. It loads the chosen parts prefab and
 * its matching blink highlight from an asset bundle, caches both per object, and swaps them as the
 * player previews, applies or reverts a choice. Init must run first: it builds the camera targets
 * and loads the initial parts. Three parts references track the layout: first (the baseline when
 * custom mode began), current (applied) and temp (being previewed). SetTempParts changes temp,
 * AppryParts commits temp to current, and ResetParts returns temp to current. Characters placed at
 * point ids are attached to named roots inside the parts; when custom mode ends with different
 * parts, each is kept or destroyed according to the new object's appear rates.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using CMT;

public class CustomMapObjectLocation : MonoBehaviour
{
    #region 定数

    /// <summary>
    /// Parts and blink prefabs both come from this one bundle name.
    /// </summary>
    private const string BUNDLE_FORMAT = "mapimage/_customarea";
    /// <summary>
    /// Filled as series, location, type and color, each padded to two digits; e.g. series 1,
    /// location 3, type 2, color 4 gives ".../01/parts_03_02_04.prefab".
    /// </summary>
    private const string ASSET_NAME_FORMAT = "Assets/Map/Resources/MapImage/_CustomArea/Custom_Map_Prefabs/{0:D2}/parts_{1:D2}_{2:D2}_{3:D2}.prefab";
    private const string RESOURCE_PATH_FORMAT = "MapImage/_CustomArea/Custom_Map_Prefabs/{0:D2}";

    private const string BLINK_BUNDLE_FORMAT = "mapimage/_customarea";
    /// <summary>
    /// Blink assets vary only by series, location and type, so every color of one type shares a
    /// single blink object, cached under this path.
    /// </summary>
    private const string BLINK_ASSET_NAME_FORMAT = "Assets/Map/Resources/MapImage/_CustomArea/Blink_Obj/{0:D2}/Blink_{1:D2}_{2:D2}.prefab";
    private const string BLINK_RESOURCE_PATH_FORMAT = "MapImage/_CustomArea/Blink_Obj/{0:D2}";

    /// <summary>
    /// The name a loaded object is given, always ending in "_01_01"; e.g. location 3 gives
    /// "parts_03_01_01".
    /// </summary>
    private const string PARTS_NAME_FORMAT = "parts_{0:D2}_01_01";
    /// <summary>
    /// Short name that LoadObject requests instead of the full asset path when its loader did not
    /// succeed.
    /// </summary>
    private const string PARTS_PREFAB_NAME_FORMAT = "parts_{0:D2}_{1:D2}_{2:D2}";
    private const string BLINK_NAME_FORMAT = "Blink_{0:D2}_{1:D2}";

    private const string POINT_FORMAT = "Point_{0}";

    /// <summary>
    /// Filled with the character's data Id padded to three digits, e.g. Id 7 gives
    /// "Chara_Root_007"; InitCharaInfo searches the parts hierarchy for this name.
    /// </summary>
    private const string CHARA_ROOT_FORMAT = "Chara_Root_{0:D3}";

    /// <summary>
    /// World units subtracted from the camera target's y to build the edit-mode camera target.
    /// </summary>
    private const float CAMERA_LOCATION_FOR_EDIT = 2.0f;

    private const float FITTING_SWITCH_TIMING = 0.6f;

    private const string ANIM_IN = "In";
    private const string ANIM_OUT = "Out";
    private const string ANIM_TRY_SWITCH = "TrySwitch";

    #endregion

    #region エディタ設定フィールド

    /// <summary>
    /// Init reads this location's master data with it, and IsSameId compares against it.
    /// </summary>
    [SerializeField]
    private int _locationId;

    [SerializeField]
    private GameObject _cameraAttentionObject;

    [SerializeField]
    private GameObject _partsRootObject;

    /// <summary>
    /// Optional; when set, AppryParts plays its "Out" state before finishing, otherwise the swap is
    /// immediate.
    /// </summary>
    [SerializeField]
    private Animator _productionAnimator;

    /// <summary>
    /// Fallback parent for characters whose parts contain no matching Chara_Root object.
    /// </summary>
    [SerializeField]
    private Transform _defaultCharacterLocation;

    [SerializeField]
    private int _characterSortingOrder;

    #endregion

    #region メンバ変数

    private bool _initialized;
    private MapLocationMasterData _myData;

    /// <summary>
    /// Baseline parts from Init or the start of custom mode; characters are placed against these
    /// until OnEndCustomMode.
    /// </summary>
    private GameObject _firstParts;
    private int _firstPartsId;
    /// <summary>
    /// Parts applied by AppryParts; ResetParts returns the preview to these.
    /// </summary>
    private GameObject _currentParts;
    private int _currentPartsId;
    /// <summary>
    /// Parts being previewed; equal to _currentParts when nothing is pending.
    /// </summary>
    private GameObject _tempParts;
    private int _tempPartsId;

    /// <summary>
    /// Blink paired with the displayed parts, chosen by ChangeBlinkObjectByParts; null when no
    /// pairing is known.
    /// </summary>
    private GameObject _blinkObj;
    private Animator _partsAnimation;
    private CustomMap _customMap;

    private CameraTarget _cameraTarget;
    private CameraTarget _cameraTargetForEdit;

    private bool _selecting;

    /// <summary>
    /// Loaders per object id; OnDestroy unloads these.
    /// </summary>
    private Dictionary<int, AssetBundleLoader> _loaderDic = new Dictionary<int, AssetBundleLoader>();
    /// <summary>
    /// Keyed by bundle name, and every blink uses the same bundle name, so all blink loads share
    /// one loader.
    /// </summary>
    private Dictionary<string, AssetBundleLoader> _blinkLoaderDic = new Dictionary<string, AssetBundleLoader>();
    /// <summary>
    /// Loaded parts per object id; LoadParts returns cached entries without loading again.
    /// </summary>
    private Dictionary<int, GameObject> _partsDic = new Dictionary<int, GameObject>();
    private Dictionary<string, GameObject> _blinkObjDic = new Dictionary<string, GameObject>();
    /// <summary>
    /// Maps each parts instance to its blink asset path, which is the key into _blinkObjDic.
    /// </summary>
    private Dictionary<GameObject, string> _blinkNameDic = new Dictionary<GameObject, string>();
    private Dictionary<int, MapCharacter> _charaDic = new Dictionary<int, MapCharacter>();

    #endregion

    #region プロパティ

    /// <summary>
    /// Setting true clears the initialized flag so the next Init loads again; setting false marks
    /// the location as initialized.
    /// </summary>
    public bool ReInitialize
    {
        get
        {
            return _initialized;
        }
        set
        {
            _initialized = !value;
        }
    }

    public MapLocationMasterData Data
    {
        get
        {
            return _myData;
        }
    }

    public CameraTarget CameraTarget
    {
        get
        {
            return _cameraTarget;
        }
    }

    public CameraTarget CameraTargetForEdit
    {
        get
        {
            return _cameraTargetForEdit;
        }
    }

    /// <summary>
    /// Setting it also shows or hides the blink to match.
    /// </summary>
    public bool SelectMode
    {
        get
        {
            return _selecting;
        }
        set
        {
            _selecting = value;
            SetEnableBlink(_selecting);
        }
    }

    /// <summary>
    /// False when the point has no entry or its character has been destroyed, since Unity's null
    /// comparison treats destroyed objects as null.
    /// </summary>
    public bool IsExistCharacter(int pointId)
    {
        if (!_charaDic.ContainsKey(pointId))
        {
            return false;
        }

        return _charaDic[pointId] != null;
    }

    #endregion

    #region 初期化・破棄

    /// <summary>
    /// Unloads every parts loader and destroys every cached parts instance.
    /// </summary>
    private void OnDestroy()
    {
        foreach (KeyValuePair<int, AssetBundleLoader> work in _loaderDic)
        {
            work.Value.UnLoad();
        }
        _loaderDic.Clear();

        foreach (KeyValuePair<int, GameObject> work in _partsDic)
        {
            Destroy(work.Value);
        }
        _partsDic.Clear();
    }

    #endregion

    #region パブリックメソッド

    public bool IsSameId(int locationId)
    {
        return locationId == _locationId;
    }

    /// <summary>
    /// Once initialized, later calls only run the callback. Otherwise it loads master data, camera
    /// targets and the initial parts asynchronously, and the callback runs after loading whether or
    /// not it succeeded.
    /// </summary>
    public void Init(int objectId, CustomMap customMap, System.Action callback)
    {
        if (_initialized)
        {
            if (callback != null)
            {
                callback();
            }
            return;
        }

        _myData = MapLocationMasterData.GetMasterData(_locationId);
        _customMap = customMap;

        if (_cameraAttentionObject != null)
        {
            // The attention object's x scale serves as the camera size.
            _cameraTarget = new CameraTarget(_cameraAttentionObject.transform.position, _cameraAttentionObject.transform.localScale.x);
        }
        else
        {
            _cameraTarget = new CameraTarget(transform.position);
        }

        //カメラ位置を調整する
        Vector3 pos = _cameraTarget.Pos;
        // E.g. a target at y 5 gives an edit target at y 3.
        pos.y -= CAMERA_LOCATION_FOR_EDIT;
        _cameraTargetForEdit = new CameraTarget(pos, _cameraTarget.Size);

        _partsAnimation = gameObject.GetComponent<Animator>();
        if (_partsAnimation != null)
        {
            // Kept off until SetCharacter or ShowCharacter enables it.
            _partsAnimation.enabled = false;
        }

        // Before the tutorial is done, this tree id is swapped for the lowest id among objects of
        // the same type; e.g. ids 5, 3 and 8 give 3.
        if (!CustomMapTutorial.IsDone && objectId == CMT_10.BLANCO_TREE_ID)
        {
            MapLocationObjectMasterData masterData = MapLocationObjectMasterData.GetMasterData(objectId);
            List<MapLocationObjectMasterData> list = MapLocationObjectMasterData.GetMasterDataByType(masterData.Type);

            int minId = -1;
            foreach(MapLocationObjectMasterData work in list)
            {
                // Starting at -1 makes the first entry always win the comparison.
                if (minId < 0 || work.Id < minId)
                {
                    minId = work.Id;
                }
            }

            objectId = minId;
        }

        AppSystemManager.GetInstance().RegisterCoroutine(LoadPartsAndBlinkObj(objectId, _myData.location_id, (result, parts, blink) =>
        {
            if (result)
            {
                // All three parts references start out as the same loaded object.
                _currentParts = parts;
                _currentParts.transform.SetParent(_partsRootObject.transform, false);
                _currentParts.SetActive(true);
                _currentPartsId = objectId;

                _tempParts = _currentParts;
                _tempPartsId = _currentPartsId;

                _firstParts = _currentParts;
                _firstPartsId = _currentPartsId;

                if (blink != null)
                {
                    blink.transform.SetParent(_partsRootObject.transform, false);
                }
                // Picks up the blink paired during loading but keeps it hidden until SelectMode is
                // turned on.
                ChangeBlinkObjectByParts(_currentParts);
                SetEnableBlink(false);
            }

            // Set even when loading failed, so later Init calls do not retry until ReInitialize is
            // set.
            _initialized = true;

            
                if (callback != null)
                {
                    callback();
                }
            

        }));
    }

    /// <summary>
    /// A null character is ignored, and a character already at the point is replaced in the
    /// dictionary. Placement uses _firstParts, the parts in effect before any pending custom
    /// changes.
    /// </summary>
    public void SetCharacter(MapCharacter chara, int pointId)
    {
      
        if (chara == null)
        {
           
            return;
        }

        if (!_charaDic.ContainsKey(pointId))
        {
            _charaDic.Add(pointId, chara);
        }
        else
        {         
            _charaDic[pointId] = chara;
        }

        InitCharaInfo(_firstParts, _firstPartsId, pointId);
        _charaDic[pointId].Play();

        if (_partsAnimation != null)
        {
            _partsAnimation.enabled = true;
            // After the Animator is enabled, the object is deactivated and reactivated so Unity
            // runs its disable and enable cycle with the Animator on.
            gameObject.SetActive(false);
            gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Does nothing for unknown points. If neither a named root nor the default location exists,
    /// the character keeps its parent but still gets its object data and sorting order.
    /// </summary>
    private void InitCharaInfo(GameObject parts, int objectId, int pointId)
    {
        if (!_charaDic.ContainsKey(pointId))
        {
            return;
        }

        string rootName = string.Format(CHARA_ROOT_FORMAT, _charaDic[pointId].Data.Id);
        Transform charaRoot = FindTransform(parts.transform, rootName);
        if (charaRoot == null)
        {
            charaRoot = _defaultCharacterLocation;
        }

        if (charaRoot != null)
        {
            _charaDic[pointId].transform.SetParent(charaRoot);
            _charaDic[pointId].transform.localPosition = Vector3.zero;
        }

        _charaDic[pointId].SetObjectData(objectId, pointId);
        _charaDic[pointId].SetSortingOrder(_characterSortingOrder);
    }

    /// <summary>
    /// Depth-first, pre-order search below parent, with parent itself not checked; returns the
    /// first match or null.
    /// </summary>
    private Transform FindTransform(Transform parent, string name)
    {
        if (parent.childCount <= 0)
        {
            return null;
        }

        foreach(Transform work in parent)
        {
            if (work.name == name)
            {
                return work;
            }

            if(work.childCount <= 0)
            {
                continue;
            }

            Transform result = FindTransform(work, name);
            if(result != null)
            {
                return result;
            }
        }

        return null;
    }

    /// <summary>
    /// Shows every character and restarts the location's Animator and the current parts' Animator
    /// at normalized time 0.
    /// </summary>
    public void ShowCharacter()
    {
        foreach (KeyValuePair<int, MapCharacter> chara in _charaDic)
        {
            chara.Value.Show();
        }

        if (_partsAnimation != null)
        {
            _partsAnimation.enabled = true;
            _partsAnimation.Play(0, 0, 0.0f);
        }

        if (_currentParts != null)
        {
            Animator animator = _currentParts.GetComponent<Animator>();
            if (animator != null)
            {
                animator.enabled = true;
                animator.Play(animator.GetCurrentAnimatorStateInfo(0).fullPathHash, 0, 0.0f);
            }
        }
    }

    public void HideCharacter()
    {
        foreach (KeyValuePair<int, MapCharacter> chara in _charaDic)
        {
            chara.Value.Hide();
        }

        StartCoroutine(StopAndResetPartsAnim());
    }

    /// <summary>
    /// Rewinds both animators to the start of their current state and waits one frame before
    /// disabling them.
    /// </summary>
    private IEnumerator StopAndResetPartsAnim()
    {
        Animator currentPartsAnim = null;
        if (_partsAnimation != null)
        {
            _partsAnimation.Play(_partsAnimation.GetCurrentAnimatorStateInfo(0).fullPathHash, 0, 0.0f);
        }
        if (_currentParts != null)
        {
            // Captured before the yield, so the same Animator is disabled even if _currentParts
            // changes in between.
            currentPartsAnim = _currentParts.GetComponent<Animator>();
        }
        if (currentPartsAnim != null)
        {
            currentPartsAnim.Play(currentPartsAnim.GetCurrentAnimatorStateInfo(0).fullPathHash, 0, 0.0f);
        }

        yield return null;

        if (_partsAnimation != null)
        {
            _partsAnimation.enabled = false;
        }
        if (currentPartsAnim != null)
        {
            currentPartsAnim.enabled = false;
        }
    }

    /// <summary>
    /// Loads the parts first, then the blink for the same object, passing in the loaded parts so
    /// the pairing can be recorded; the reported result is that of the parts alone.
    /// </summary>
    private IEnumerator LoadPartsAndBlinkObj(int objectId, int locationId, System.Action<bool, GameObject, GameObject> callback)
    {
        bool result = false;
        GameObject parts = null;
        GameObject blink = null;

        yield return AppSystemManager.GetInstance().RegisterCoroutine(LoadParts(objectId, locationId, (GameObject obj, bool rslt) =>
        {
            result = rslt;
            parts = obj;
        }));

        // parts is null here if the parts load failed; the blink is still attempted, but no
        // pairing is recorded.
        yield return AppSystemManager.GetInstance().RegisterCoroutine(LoadBlinkObject(objectId, locationId, parts, (GameObject obj, bool rslt) =>
        {
            blink = obj;
            //ブリンクのロードでエラーが起きても親パーツのロード成功には影響を与えているので、エラー結果をコールバックしない
        }));
        if (callback != null)
        {
            callback(result, parts, blink);
        }
    }

    /// <summary>
    /// Returns a cached instance at once. Otherwise it looks up master data, reports (null, false)
    /// when it is missing, and loads through LoadObject, reusing this object's loader if one
    /// exists.
    /// </summary>
    private IEnumerator LoadParts(int objectId, int locationId, OnAssetBundleLoadHelp<GameObject> callback)
    {
        if (_partsDic.ContainsKey(objectId))
        {
            if (callback != null)
            {
                callback(_partsDic[objectId], true);
            }
            yield break;
        }

        MapLocationObjectMasterData target = MapLocationObjectMasterData.GetMasterData(objectId);

        if (target == null)
        {
            Debug.LogError("MapLocationObjectMasterData is not found. id : " + objectId);
            if (callback != null)
            {
                callback(null, false);
            }
            yield break;
        }

        string bundleName = BUNDLE_FORMAT;
        string assetName = string.Format(ASSET_NAME_FORMAT, target.SeriesId, locationId, target.TypeId, target.ColorId);
        string partsName = string.Format(PARTS_PREFAB_NAME_FORMAT, locationId, target.TypeId, target.ColorId);
        string resourceName = string.Format(RESOURCE_PATH_FORMAT, target.SeriesId);

        AssetBundleLoader loader = null;
        if (_loaderDic.ContainsKey(objectId))
        {
            loader = _loaderDic[objectId];
        }

        yield return AppSystemManager.GetInstance().RegisterCoroutine(LoadObject(bundleName, assetName, partsName, resourceName, loader, (result, obj, ldr) =>
        {
            loader = ldr;
            if (loader != null && loader.IsSuccessed)
            {
                // Only successful loaders are kept, and ContainsValue stops the same loader from
                // being added twice.
                if (!_loaderDic.ContainsValue(loader))
                {
                    _loaderDic.Add(objectId, loader);
                }
            }
            if(obj != null)
            {
                // Renamed regardless of type and color, so all parts at this location share one
                // name.
                obj.name = string.Format(PARTS_NAME_FORMAT, locationId);
                if (!_partsDic.ContainsKey(objectId))
                {
                    _partsDic.Add(objectId, obj);
                }
            }
            if (callback != null)
            {
                callback(obj, result);
            }
        }));
    }

    /// <summary>
    /// Blinks are cached by full asset path, so another object of the same series and type reuses
    /// the loaded blink and only records the pairing for its own parts.
    /// </summary>
    private IEnumerator LoadBlinkObject(int objectId, int locationId, GameObject parts, OnAssetBundleLoadHelp<GameObject> callback)
    {
        MapLocationObjectMasterData target = MapLocationObjectMasterData.GetMasterData(objectId);
        if (target == null)
        {
            Debug.LogError("MapLocationObjectMasterData is not found. id : " + objectId);
            if (callback != null)
            {
                callback(null, false);
            }
            yield break;
        }

        string bundleName = BLINK_BUNDLE_FORMAT;
        string assetName = string.Format(BLINK_ASSET_NAME_FORMAT, target.SeriesId, locationId, target.TypeId);
        string blinkName = string.Format(BLINK_NAME_FORMAT, locationId, target.TypeId);
        string resourceName = string.Format(BLINK_RESOURCE_PATH_FORMAT, target.SeriesId);

        if (_blinkObjDic.ContainsKey(assetName))
        {
            if (parts != null && !_blinkNameDic.ContainsKey(parts))
            {
                _blinkNameDic.Add(parts, assetName);
            }
            if (callback != null)
            {
                callback(_blinkObjDic[assetName], true);
            }
            yield break;
        }

        AssetBundleLoader loader = null;
        if (_blinkLoaderDic.ContainsKey(bundleName))
        {
            loader = _blinkLoaderDic[bundleName];
        }

        yield return AppSystemManager.GetInstance().RegisterCoroutine(LoadObject(bundleName, assetName, blinkName, resourceName, loader, (result, obj, ldr) =>
        {
            loader = ldr;
            if (loader != null && loader.IsSuccessed)
            {
                if (!_blinkLoaderDic.ContainsValue(loader))
                {
                    _blinkLoaderDic.Add(bundleName, loader);
                }
            }
            if (obj != null)
            {
                if (!_blinkObjDic.ContainsKey(assetName))
                {
                    _blinkObjDic.Add(assetName, obj);
                }
            }
            // A pairing needs both the parts and a loaded blink; a parts object keeps its first
            // pairing.
            if (parts != null && !_blinkNameDic.ContainsKey(parts) && obj != null)
            {
                _blinkNameDic.Add(parts, assetName);
            }
            if (callback != null)
            {
                callback(obj, result);
            }
        }));
    }

    /// <summary>
    /// Waits until the AssetBundleProcessor singleton exists and is prepared, creates a loader from
    /// the bundle and resource path when none was passed, and waits for it to initialize before
    /// loading the GameObject. The loader is passed back through the callback so callers can cache
    /// it.
    /// </summary>
    private IEnumerator LoadObject(string bundleName, string assetName, string partsName, string resourceName, AssetBundleLoader loader, System.Action<bool, GameObject, AssetBundleLoader> callback)
    {
        while (!SingletonDontDestroyMonoBehaviour<AssetBundleProcessor>.IsExist)
        {
            yield return null;
        }
        while (!SingletonDontDestroyMonoBehaviour<AssetBundleProcessor>.GetInstance().IsPrepared)
        {
            yield return null;
        }

        if (loader == null)
        {
            loader = AssetBundleLoader.CreateWithResourcePath(bundleName, resourceName);
        }

        while (!loader.IsInitialized)
        {
            yield return null;
        }

        string assetname = string.Empty;

        // A successful loader is asked for the full asset path; otherwise the short prefab name is
        // requested.
        if (loader.IsSuccessed)
        {
            assetname = assetName;
        }
        else
        {
            assetname = partsName;
        }

        yield return AppSystemManager.GetInstance().RegisterCoroutine(AssetBundleLoadHelper.GetInstance().LoadCoroutine<GameObject>(bundleName, assetname, null, false, loader, (obj, result) =>
        {
            if (callback != null)
            {
                callback(result, obj, loader);
            }
        }));
    }

    /// <summary>
    /// Blocks all touches while loading and swapping, and restores them on every path: same parts,
    /// failed load, or finished swap.
    /// </summary>
    public void SetTempParts(int objectId, int locationId)
    {
        ExclusionButton.SetAllTouchEnable(false);
        StartCoroutine(LoadPartsAndBlinkObj(objectId, locationId, (result, parts, blink) =>
        {
            if (result)
            {
                if (parts == _tempParts)
                {
                    ExclusionButton.ReSetAllTouchEnable();
                    return;
                }

                // Blink stays hidden outside select mode and for remove-series objects.
                bool enableBlink = SelectMode && !MapLocationObjectMasterData.IsRemoveSeries(objectId);
                // The coroutine has no yield before its end, so the old and new parts are swapped
                // and touches are restored before the next line runs.
                StartCoroutine(PlayFittingAnimation(_tempParts, parts, enableBlink, () => { ExclusionButton.ReSetAllTouchEnable(); }));

                _tempParts = parts;
                _tempPartsId = objectId;

                _tempParts.transform.SetParent(_partsRootObject.transform, false);
                if (blink != null)
                {
                    blink.transform.SetParent(_partsRootObject.transform, false);
                }

                Animator animator = _tempParts.GetComponent<Animator>();
                if (animator != null)
                {
                    // The previewed parts' Animator stays off; ShowCharacter turns it on once they
                    // are current.
                    animator.enabled = false;
                }
            }
            else
            {
                ExclusionButton.ReSetAllTouchEnable();
            }
        }));
    }

    /// <summary>
    /// Loads only the parts for this location's id, without blocking touches or loading a blink,
    /// and swaps at once with the blink left hidden. A blink is found only if an earlier load
    /// recorded a pairing for these parts.
    /// </summary>
    public void SetTempPartsNoEffect(int objectId)
    {
        StartCoroutine(LoadParts(objectId, _myData.LocationId, (obj, result) =>
        {
            if (result)
            {
                if (obj == _tempParts)
                {
                    return;
                }

                SetEnableBlink(false);
                _tempParts.SetActive(false);
                obj.SetActive(true);
                obj.transform.SetParent(_partsRootObject.transform, false);

                _tempParts = obj;
                _tempPartsId = objectId;

                ChangeBlinkObjectByParts(_tempParts);
                SetEnableBlink(false);

            }
        }));
    }

    /// <summary>
    /// Swaps immediately: hides before, shows after, selects the blink for after and shows it only
    /// if both enableBlink and SelectMode allow, then runs the callback.
    /// </summary>
    private IEnumerator PlayFittingAnimation(GameObject before, GameObject after, bool enableBlink, System.Action callback)
    {
        SetEnableBlink(false);

        if (before != null)
        {
            before.SetActive(false);
        }

        if (after != null)
        {
            after.SetActive(true);
        }

        ChangeBlinkObjectByParts(after);
        SetEnableBlink(enableBlink);

        if (callback != null)
        {
            callback();
        }

        yield break;
    }

    /// <summary>
    /// Commits the previewed parts, or only calls back if nothing is previewed or the preview is
    /// already current. Remove-series objects skip the apply animation; others play it, and the
    /// callback runs when it ends.
    /// </summary>
    public void AppryParts(System.Action callback)
    {
        if (_tempParts == null || _tempParts == _currentParts)
        {
            if (callback != null)
            {
                callback();
            }
            return;
        }

        if (!MapLocationObjectMasterData.IsRemoveSeries(_tempPartsId))
        {
            // before and after are passed as arguments, so reassigning the fields right after this
            // call does not change what the animation uses.
            StartCoroutine(PlayApplyAnimation(_currentParts, _tempParts, callback));

            _currentParts = _tempParts;
            _currentPartsId = _tempPartsId;
        }
        else
        {
            _currentParts = _tempParts;
            _currentPartsId = _tempPartsId;

            if (callback != null)
            {
                callback();
            }
        }
    }

    private IEnumerator PlayApplyAnimation(GameObject before, GameObject after, System.Action callback)
    {
        SetEnableBlink(false);

        //パーティクル演出なしの場合
        if (_productionAnimator == null)
        {
            if (before != null)
            {
                before.SetActive(false);
            }

            if (after != null)
            {
                after.SetActive(true);
            }

            ChangeBlinkObjectByParts(after);

            if (callback != null)
            {
                callback();
            }
            yield break;
        }

        //パーティクル演出ありの場合
        WaitForEndOfFrame wait = new WaitForEndOfFrame();
        if (!_productionAnimator.enabled)
        {
            _productionAnimator.enabled = true;
        }

        if (before != null)
        {
            before.SetActive(false);
        }
        if (after != null)
        {
            after.SetActive(true);
        }

        _productionAnimator.Play(ANIM_OUT, 0, 0.0f);
        // One frame passes before state info is read, so it is read after Play has taken effect.
        yield return wait;
        // normalizedTime reaches 1 at the end of one full pass of the state.
        while (_productionAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f)
        {
            yield return wait;
        }
        _productionAnimator.enabled = false;

        ChangeBlinkObjectByParts(after);

        if (callback != null)
        {
            callback();
        }

        // Two seconds after the callback, the first ParticleSystem found under this location is
        // deactivated.
        yield return new WaitForSeconds(2.0f);

        ParticleSystem particle = transform.GetComponentInChildren<ParticleSystem>();
        if (particle != null)
        {
            particle.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Discards the preview and returns to the current parts with the fitting swap; the blink
    /// follows SelectMode.
    /// </summary>
    public void ResetParts(System.Action callback)
    {
        if (_tempParts == _currentParts)
        {
            if (callback != null)
            {
                callback();
            }
            return;
        }

        StartCoroutine(PlayFittingAnimation(_tempParts, _currentParts, SelectMode, callback));

        _tempParts = _currentParts;
        _tempPartsId = _currentPartsId;
    }

    public void ResetPartsNoEffect()
    {
        if (_tempParts == _currentParts)
        {
            return;
        }

        SetEnableBlink(false);
        _tempParts.SetActive(false);
        _currentParts.SetActive(true);

        _tempParts = _currentParts;
        _tempPartsId = _currentPartsId;

        ChangeBlinkObjectByParts(_currentParts);
        SetEnableBlink(SelectMode);
    }

    /// <summary>
    /// Outside SelectMode the blink is always hidden. SetActive is called only when the state
    /// changes, and a missing blink is ignored.
    /// </summary>
    public void SetEnableBlink(bool flag)
    {
        if (!SelectMode)
        {
            flag = false;
        }
        if (_blinkObj != null && _blinkObj.activeSelf != flag)
        {
            _blinkObj.SetActive(flag);
        }
    }

    /// <summary>
    /// Looks up the blink through the parts-to-path map and leaves _blinkObj null when either link
    /// is missing, which makes SetEnableBlink do nothing.
    /// </summary>
    private void ChangeBlinkObjectByParts(GameObject parts)
    {
        if (!_blinkNameDic.ContainsKey(parts) || !_blinkObjDic.ContainsKey(_blinkNameDic[parts]))
        {
            _blinkObj = null;
            return;
        }

        _blinkObj = _blinkObjDic[_blinkNameDic[parts]];
    }

    /// <summary>
    /// Records the current parts as the baseline that OnEndCustomMode compares against, then hides
    /// the characters.
    /// </summary>
    public void OnBeginCustomMode()
    {
        _firstParts = _currentParts;
        _firstPartsId = _currentPartsId;

        HideCharacter();
    }

    /// <summary>
    /// If the applied parts changed, a character is kept and reparented under the new parts only
    /// when the new object's appear rates list its id for its point; other characters are destroyed
    /// and queued on the CustomMap for recreation. Otherwise the characters are shown again. The
    /// baseline is then updated, and leaving select mode hides the blink.
    /// </summary>
    public void OnEndCustomMode()
    {
        if (_currentParts != _firstParts)
        {
            List<int> removeList = new List<int>();
            MapLocationObjectMasterData masterData = MapLocationObjectMasterData.GetMasterData(_currentPartsId);

            foreach (KeyValuePair<int, MapCharacter> chara in _charaDic)
            {
                PointAppearRate rates = masterData.PointAppearRateList.Find(t => t.point_id == chara.Key);
                if (rates != null && rates.appear_rate.FindIndex(t => t.chara_id == chara.Value.Data.Id) >= 0)
                {
                    InitCharaInfo(_currentParts, _currentPartsId, chara.Key);
                }
                else
                {
                    int charaId = chara.Value.Data.Id;
                    // Removals are collected and applied after the loop because the dictionary
                    // cannot change while it is being enumerated.
                    removeList.Add(chara.Key);
                    SingletonMonoBehaviour<CharacterManager>.GetInstance().DestroyCharacter(charaId);

                    if (_customMap != null)
                    {
                        _customMap.AddRecreateCharacterList(charaId);
                    }
                }
            }

            foreach (int id in removeList)
            {
                _charaDic.Remove(id);
            }
        }
        else
        {
            ShowCharacter();
        }

        _firstParts = _currentParts;
        _firstPartsId = _currentPartsId;

        SelectMode = false;
    }

    #endregion
}
