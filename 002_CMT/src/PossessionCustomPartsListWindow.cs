using UnityEngine;
using System.Collections.Generic;
using System.Collections;

/// <summary>
/// Fetches the player's owned custom map parts as nodes and filters them by series and type through
/// the two filter popups. It also collects the ids of parts whose "new" mark should be cleared.
/// Init rebuilds the nodes from the API object list, the location list and the part master data,
/// queues placed parts that are still new, and starts with every series and type selected. The
/// filter buttons open the filter windows with the current id lists and get new lists back through
/// OnUpdateSeriesFilter and OnUpdateTypeFilter, both of which feed ApplyFilter. Viewing a part's
/// detail also queues it, and closing sends the queued ids to the server before the window is
/// popped and the close callback runs.
/// </summary>
public class PossessionCustomPartsListWindow : PopupWindowBase
{
    /// <summary>
    /// 初期化用パラメータクラス
    /// </summary>
    public class InitParameter : BaseParameter
    {
        public const int OnCloseCallback = 2;
    }

    [SerializeField] private GameObject _originalNodePrefab = null;
    [SerializeField] private Transform _content = null;
    [SerializeField] private ExclusionButton _seriesButton = null;
    [SerializeField] private ExclusionButton _typeButton = null;
    [SerializeField] private TouchScrollRect touchScrollRect;

    private List<CustomMapObject> _myObjects = null;

    private List<CustomPartsListNode> _possessionParts = new List<CustomPartsListNode>();
    /// <summary>
    /// Holds the series ids currently shown. ApplyFilter replaces this with whatever list it
    /// receives, including the list returned by the filter window.
    /// </summary>
    private List<int> _seriesFilter = new List<int>();
    private List<int> _typeFilter = new List<int>();
    /// <summary>
    /// Ids of new parts to report as seen on close; the list is cleared only after the report
    /// succeeds.
    /// </summary>
    private List<int> _additionalCheckedPartsIdList = new List<int>();

    private System.Action _onCloseCallback;

    /// <summary>
    /// 初期化
    /// </summary>
    /// <param name="initData">初期化用パラメータ</param>
    public override void Init(Dictionary<int, object> initData)
    {
        base.Init(initData);

        if (initData != null && initData.ContainsKey(InitParameter.OnCloseCallback))
        {
            _onCloseCallback = (System.Action)initData[InitParameter.OnCloseCallback];
        }

        _additionalCheckedPartsIdList.Clear();

        // Destroys nodes from an earlier Init so that initialising again does not duplicate the
        // list.
        for (int i = 0; i < _possessionParts.Count; i++)
        {
            Destroy(_possessionParts[i].gameObject);
        }
        _possessionParts.Clear();

        _myObjects = (List<CustomMapObject>)SingletonMonoBehaviour<GamePlayData>.GetInstance().GetApiData(ApiDataType.map_object_list);

        List<CustomMapLocation> settingObjs = (List<CustomMapLocation>)SingletonMonoBehaviour<GamePlayData>.GetInstance().GetApiData(ApiDataType.map_location_list);

        if (_originalNodePrefab != null && _myObjects != null)
        {
            List<MapLocationObjectMasterData> dataList = MapLocationObjectMasterData.DataList;

            for (int i = 0; i < dataList.Count; i++)
            {
                CustomMapObject mapObject = _myObjects.Find((t) =>
                {
                    // Only objects held with obj_value above zero count as owned; an object with
                    // obj_value 0 yields no node.
                    return t.obj_id == dataList[i].Id && t.obj_value > 0;
                });

                if (mapObject == null)
                {
                    continue;
                }

                // Parts whose master entry has SeriesId 1 are never listed.
                if (dataList[i].SeriesId == 1)
                {
                    continue;
                }

                MapLocationObjectMasterData objData = MapLocationObjectMasterData.GetMasterData(mapObject.obj_id);
                MapLocationMasterData locationData = MapLocationMasterData.GetMasterDataByType(objData.Type);

                GameObject node = Instantiate(_originalNodePrefab);
                CustomPartsListNode script = node.GetComponent<CustomPartsListNode>();
                if (script != null)
                {
                    // A part counts as placed when any entry in the location list has its id. Two
                    // placements of the same part still give a single node.
                    bool IsSettingTarget = settingObjs.FindIndex((t) =>
                    {
                        return t.obj_id == dataList[i].Id;
                    }) >= 0;

                    script.Init(dataList[i], IsSettingTarget, false, null, OnCheckPartsDetail);

                    // is_newとIsSettingTargetに依存
                    script.SetisNewFlg(mapObject.is_new && !IsSettingTarget);
                    // A new part shows its badge only while it is unplaced. A placed new part
                    // shows the installed text instead and is queued just below as already seen;
                    // for example, is_new true and placed gives no badge and a queued id.
                    script.SetEnableInstalledText(IsSettingTarget);

                    _possessionParts.Add(script);

                    if (mapObject.is_new && IsSettingTarget && !_additionalCheckedPartsIdList.Contains(dataList[i].Id))
                    {
                        _additionalCheckedPartsIdList.Add(dataList[i].Id);
                    }
                }
                else
                {
                    // Nodes made from a prefab without CustomPartsListNode are destroyed at once,
                    // so no leftover object stays in the scene.
                    Destroy(node);
                }
            }
        }

        // Sorts ascending by SortId before the nodes are parented, so the order of attachment
        // under _content is the display order.
        _possessionParts.Sort((t, u) => t.SortId - u.SortId);

        for (int i = 0; i < _possessionParts.Count; i++)
        {
            _possessionParts[i].gameObject.transform.transform.SetParent(_content, false);
        }

        List<MapSeriesMasterData> _seriesList = MapSeriesMasterData.GetMasterDataWithoutException();

        _seriesFilter.Clear();

        // Every series id here, and every type id below, goes into the filters so the first
        // ApplyFilter shows all nodes, matching the "all" labels set afterwards.
        for (int i = 0; i < _seriesList.Count; ++i)
        {
            _seriesFilter.Add(_seriesList[i].Id);
        }

        List<MapTypeMasterData> _typeList = MapTypeMasterData.GetMasterDataWithoutException();

        _typeFilter.Clear();

        for (int i = 0; i < _typeList.Count; ++i)
        {
            _typeFilter.Add(_typeList[i].Id);
        }

        ApplyFilter(_seriesFilter, _typeFilter);

        UpdateSeriesButtonText(true);
        UpdateTypeButtonText(true);
    }

    protected override void OnOpenAnimationEnd()
    {
        base.OnOpenAnimationEnd();
        
        // ウィンドウOpen時に設置物一覧を最上部へスクロールさせる
        if (touchScrollRect != null)
        {
            touchScrollRect.verticalNormalizedPosition = 1f;
        }
    }

    /// <summary>
    /// Shows a node only when its series id is in seriesList and its type is in typeList. For
    /// example, with series {2} and types {5}, a series 2 type 5 node is shown, while a series 2
    /// type 6 node and any series 3 node are hidden. An empty list on either side hides every node.
    /// </summary>
    private void ApplyFilter(List<int> seriesList, List<int> typeList)
    {
        _seriesFilter = seriesList;
        _typeFilter = typeList;

        List<CustomPartsListNode> activateSeriesList = new List<CustomPartsListNode>();

        foreach (var series in _seriesFilter)
        {
            activateSeriesList.AddRange(_possessionParts.FindAll((t) => { return t.Data.SeriesId == series; }));
        }

        for (int i = 0; i < activateSeriesList.Count; ++i)
        {
            bool doCheckType = true;
            foreach (var type in _typeFilter)
            {
                if (activateSeriesList[i].Data.Type == type)
                {
                    doCheckType = false;
                    break;
                }
            }

            if (doCheckType)
            {
                activateSeriesList.RemoveAt(i);
                // Steps back after RemoveAt so the element that shifted into index i is checked
                // next.
                i--;
            }
        }

        foreach (var item in _possessionParts)
        {
            if (activateSeriesList.Contains(item))
            {
                if (!item.gameObject.activeSelf)
                {
                    item.gameObject.SetActive(true);
                }
            }
            else if(item.gameObject.activeSelf)
            {
                item.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// showingAll comes from the filter window's "all" toggle, not from comparing the lists, and
    /// chooses between the "all" and "not all" labels.
    /// </summary>
    private void UpdateSeriesButtonText(bool showingAll)
    {
        if (_seriesButton == null)
        {
            return;
        }

        if (showingAll)
        {
            _seriesButton.SetText(SystemTextManager.GetText(SystemTextManager.Keywords.filter_text_all));
        }
        else
        {
            _seriesButton.SetText(SystemTextManager.GetText(SystemTextManager.Keywords.filter_text_not_all));
        }
    }

    private void UpdateTypeButtonText(bool showingAll)
    {
        if (_typeButton == null)
        {
            return;
        }

        if (showingAll)
        {
            _typeButton.SetText(SystemTextManager.GetText(SystemTextManager.Keywords.filter_text_all));
        }
        else
        {
            _typeButton.SetText(SystemTextManager.GetText(SystemTextManager.Keywords.filter_text_not_all));
        }
    }

    private IEnumerator UpdateCheckedPartsIdList(System.Action callback)
    {
        // Returns without invoking the callback when nothing is queued, so it must only be started
        // with a non-empty list, as OnClickCloseButton does.
        if (_additionalCheckedPartsIdList.Count <= 0)
        {
            yield break;
        }

        Connections connection = new Connections();
        int packetNumber = connection.UpdateCheckedMapObjectIdList(_additionalCheckedPartsIdList);

        // Polls at CONNECTION_WAIT intervals until the API manager finishes the request, then
        // waits for the end of the frame before reading the result.
        while (SingletonMonoBehaviour<ApiDataManager>.GetInstance().IsBusy)
        {
            yield return new WaitForSeconds(ApiDataManager.CONNECTION_WAIT);
        }

        yield return new WaitForEndOfFrame();

        // メモリー解放のために明示的に参照を削除
        connection = null;
        // エラーハンドルをしていても通信に失敗していれば終了
        if (!HTTP.PacketSuccession(packetNumber))
        {
            // On failure the callback still runs, so the window closes anyway and the ids stay
            // queued in the list.
            if (callback != null)
            {
                callback();
            }

            yield break;
        }

        _additionalCheckedPartsIdList.Clear();

        if (callback != null)
        {
            callback();
        }
    }

    public void OnClickCloseButton()
    {
        // The shared close step, run either directly or after the server update, so both paths pop
        // the window and invoke the close callback.
        System.Action callback = () =>
        {
            SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PopWindow(1);

            if (_onCloseCallback != null)
            {
                _onCloseCallback();
            }
        };

        if (_additionalCheckedPartsIdList.Count > 0)
        {
            StartCoroutine(UpdateCheckedPartsIdList(callback));
        }
        else
        {
            callback();
        }
    }

    public void OnClickSeriesButton()
    {
        PopupWindowManager.TempInitParam.Clear();
        // Passes the live _seriesFilter list as the default selection and OnUpdateSeriesFilter as
        // the result callback; the filter popup opens on a new layer.
        PopupWindowManager.TempInitParam.Add(CustomPartsSeriesFilterWindow.InitParameter.DefaultFilter, _seriesFilter);
        PopupWindowManager.TempInitParam.Add(CustomPartsSeriesFilterWindow.InitParameter.Callback, new System.Action<List<int>, bool>(OnUpdateSeriesFilter));
        SingletonMonoBehaviour<PopupWindowManager>.GetInstance().OpenWithNewLayer(
                    PopupWindowManager.PopupKind.CustomPartsSeriesFilter,
                    PopupWindowManager.TempInitParam,
                    PopupWindowManager.WindowBackType.Default);
    }

    public void OnClickTypeButton()
    {
        PopupWindowManager.TempInitParam.Clear();
        // Works like the series button but passes the live type filter list and routes the result
        // to OnUpdateTypeFilter.
        PopupWindowManager.TempInitParam.Add(CustomPartsTypeFilterWindow.InitParameter.DefaultFilter, _typeFilter);
        PopupWindowManager.TempInitParam.Add(CustomPartsTypeFilterWindow.InitParameter.Callback, new System.Action<List<int>, bool>(OnUpdateTypeFilter));
        SingletonMonoBehaviour<PopupWindowManager>.GetInstance().OpenWithNewLayer(
                    PopupWindowManager.PopupKind.CustomPartsTypeFilter,
                    PopupWindowManager.TempInitParam,
                    PopupWindowManager.WindowBackType.Default);
    }

    private void OnUpdateTypeFilter(List<int> typeFilter, bool isAll)
    {
        // The returned type list replaces the current one and the series filter is kept; isAll
        // only changes the button label.
        ApplyFilter(_seriesFilter, typeFilter);
        UpdateTypeButtonText(isAll);
    }

    private void OnUpdateSeriesFilter(List<int> seriesFilter, bool isAll)
    {
        ApplyFilter(seriesFilter, _typeFilter);
        UpdateSeriesButtonText(isAll);
    }

    private void OnCheckPartsDetail(CustomPartsListNode node)
    {
        List<CustomMapObject> myObjects = (List<CustomMapObject>)SingletonMonoBehaviour<GamePlayData>.GetInstance().GetApiData(ApiDataType.map_object_list);

        CustomMapObject customMapObject = myObjects.Find((t) =>
        {
            return t.obj_id == node.Data.Id;
        });

        // A part is queued on viewing its detail only if the node is not a product and the part is
        // owned, still new and not yet queued. Its badge is hidden at once, although the server
        // only learns of it on close.
        if (customMapObject != null && !node.IsProduct
            && customMapObject.obj_value > 0
            && customMapObject.is_new
            && !_additionalCheckedPartsIdList.Contains(customMapObject.obj_id))
        {
            _additionalCheckedPartsIdList.Add(customMapObject.obj_id);
            node.SetisNewFlg(false);
        }
    }
}
