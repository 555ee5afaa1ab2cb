/*
 * Works as a type filter popup: one check box per map type plus an "all" toggle, with the boxes
 * pre-checked from a caller-given id list. Init takes the defaults and a result callback from
 * initData, sorts the types by id, creates a box per type and syncs the toggle. Box changes come
 * back through OnClickCheckBox to re-sync the toggle, and the toggle handler pushes its state onto
 * all boxes. OnClickCloseButton pops the window, then reports the checked type ids and the toggle
 * state.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// カスタムマップの設置物一覧の種類フィルター
/// </summary>
public class CustomPartsTypeFilterWindow : PopupWindowBase
{
	/// <summary>
    /// 初期化用パラメータクラス
    /// </summary>
    public class InitParameter : BaseParameter
    {
        /// <summary>
        /// Key in initData for the List&lt;int&gt; of type ids to pre-check; without it no box
        /// starts checked.
        /// </summary>
        public const int DefaultFilter = 2;
        /// <summary>
        /// Key in initData for the Action&lt;List&lt;int&gt;, bool&gt; that is called on close with
        /// the checked ids and the "all" state.
        /// </summary>
        public const int Callback = 3;
    }

    [SerializeField] private GameObject _checkBoxPrefab = null;
    [SerializeField] private Transform _content = null;
    [SerializeField] private Toggle _selectAllCheckBox = null;

    private List<MapTypeMasterData> _typeList = new List<MapTypeMasterData>();
    private List<CustomPartsFilterCheckBox> _checkBoxList = new List<CustomPartsFilterCheckBox>();
    private System.Action<List<int>, bool> _callback;

	/// <summary>
    /// 初期化
    /// </summary>
    /// <param name="initData">初期化用パラメータ</param>
    public override void Init(Dictionary<int, object> initData)
    {
        base.Init(initData);

        List<int> defaultFilterList = new List<int>();
        if (initData.ContainsKey(InitParameter.DefaultFilter))
        {
            defaultFilterList = (List<int>)initData[InitParameter.DefaultFilter];
        }

        if (initData.ContainsKey(InitParameter.Callback))
        {
            _callback = (System.Action<List<int>, bool>)initData[InitParameter.Callback];
        }

        _typeList = MapTypeMasterData.GetMasterDataWithoutException();
        // Ascending by Id, for example 5, 2, 4 becomes 2, 4, 5. The boxes are created and the ids
        // reported in this order.
        _typeList.Sort((t, u) => t.Id - u.Id);

        if (_checkBoxPrefab == null)
        {
            return;
        }

        for (int i = 0; i < _typeList.Count; ++i)
        {
            GameObject node = Instantiate(_checkBoxPrefab);
            CustomPartsFilterCheckBox checkBox = node.GetComponent<CustomPartsFilterCheckBox>();
            if (checkBox != null)
            {
                checkBox.transform.SetParent(_content.transform, false);
                checkBox.Init(_typeList[i].Id, _typeList[i].Name, OnClickCheckBox);
                checkBox.IsOn = defaultFilterList.Contains(_typeList[i].Id);
                _checkBoxList.Add(checkBox);
            }
            else
            {
                // A prefab without the check box component ends the loop, so the remaining types
                // get no box and cannot be reported.
                break;
            }
        }

        CheckSelectAllCheckBoxState();
    }

    private List<int> GetActiveCheckBoxIdList()
    {
        List<int> result = new List<int>();

        foreach (var checkBox in _checkBoxList)
        {
            if (checkBox.IsOn)
            {
                result.Add(checkBox.Id);
            }
        }

        return result;
    }

    private void CheckSelectAllCheckBoxState()
    {
        if (_selectAllCheckBox == null)
        {
            return;
        }

        bool isAll = true;
        foreach (var checkBox in _checkBoxList)
        {
           // One unchecked box is enough to leave the toggle off. With no boxes at all, isAll
           // stays true and the toggle ends up on.
           isAll = isAll && checkBox.IsOn;
        }

        if (_selectAllCheckBox.isOn != isAll)
        {
            var cb = _selectAllCheckBox.onValueChanged;
            // Listeners are detached while isOn changes, so setting the value here does not act
            // like a user press and push the state back onto every box.
            _selectAllCheckBox.onValueChanged = new Toggle.ToggleEvent();
            _selectAllCheckBox.isOn = isAll;
            _selectAllCheckBox.onValueChanged = cb;
        }
    }

	/// <summary>
    /// 閉じるボタン押下
    /// </summary>
    public void OnClickCloseButton()
    {
        SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PopWindow(1);

        bool isSelectedAll = false;
        if (_selectAllCheckBox != null)
        {
            // Without an assigned "all" toggle this stays false, and the caller labels the filter
            // as not all.
            isSelectedAll = _selectAllCheckBox.isOn;
        }

        if (_callback != null)
        {
            _callback(GetActiveCheckBoxIdList(), isSelectedAll);
        }
    }

    /// <summary>
    /// 「すべて」を押下
    /// </summary>
    public void OnClickSelectAllCheckBox()
    {
        if (_selectAllCheckBox == null)
        {
            return;
        }

        foreach (var checkBox in _checkBoxList)
        {
            // After this, every box matches the toggle, so any re-sync triggered by the boxes
            // leaves the toggle unchanged.
            checkBox.IsOn = _selectAllCheckBox.isOn;
        }
    }

    /// <summary>
    /// チェックボックスのトグル切り替え
    /// </summary>
    /// <param name="obj">CustomPartsFilterCheckBox</param>
    /// <param name="isOn">OnかOffか</param>
    public void OnClickCheckBox(CustomPartsFilterCheckBox obj, bool isOn)
    {
        CheckSelectAllCheckBoxState();
    }
}
