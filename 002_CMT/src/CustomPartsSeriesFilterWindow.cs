/*
 * Builds a popup with one check box per map series and an "all" toggle that is kept in step with
 * the boxes. Init reads the pre-checked ids and the result callback from initData, then creates
 * the boxes in ascending series id order and syncs the "all" toggle. Each box reports its changes
 * through OnClickCheckBox, which re-syncs the toggle, while OnClickSelectAllCheckBox copies the
 * toggle's state onto every box. Closing pops the window and passes the checked ids and the "all"
 * state to the callback.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// カスタムマップの設置物一覧のシリーズフィルター
/// </summary>
public class CustomPartsSeriesFilterWindow : PopupWindowBase
{
	/// <summary>
    /// 初期化用パラメータクラス
    /// </summary>
    public class InitParameter : BaseParameter
    {
        /// <summary>
        /// Key in initData for a List&lt;int&gt; of series ids to show as checked; when it is
        /// absent every box starts unchecked.
        /// </summary>
        public const int DefaultFilter = 2;
        /// <summary>
        /// Key in initData for an Action&lt;List&lt;int&gt;, bool&gt; that receives the checked ids
        /// and the "all" state on close.
        /// </summary>
        public const int Callback = 3;
    }

    [SerializeField] private GameObject _checkBoxPrefab = null;
    [SerializeField] private Transform _content = null;
    [SerializeField] private Toggle _selectAllCheckBox = null;

    private List<MapSeriesMasterData> _seriesList = new List<MapSeriesMasterData>();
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

        _seriesList = MapSeriesMasterData.GetMasterDataWithoutException();
        // Sorts ascending by Id, so ids 3, 1, 2 become 1, 2, 3. This fixes the on-screen order and
        // the order of the ids later passed to the callback.
        _seriesList.Sort((t, u) => t.Id - u.Id);

        if (_checkBoxPrefab == null)
        {
            return;
        }

        for (int i = 0; i < _seriesList.Count; ++i)
        {
            GameObject node = Instantiate(_checkBoxPrefab);
            CustomPartsFilterCheckBox checkBox = node.GetComponent<CustomPartsFilterCheckBox>();
            if (checkBox != null)
            {
                checkBox.transform.SetParent(_content.transform, false);
                checkBox.Init(_seriesList[i].Id, _seriesList[i].Name, OnClickCheckBox);
                checkBox.IsOn = defaultFilterList.Contains(_seriesList[i].Id);
                _checkBoxList.Add(checkBox);
            }
            else
            {
                // If the prefab lacks the check box component, creation stops here, so later
                // series get no box and never appear in the result.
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
           isAll = isAll && checkBox.IsOn;
        }

        if (_selectAllCheckBox.isOn != isAll)
        {
            var cb = _selectAllCheckBox.onValueChanged;
            // Swaps in an empty event while isOn is set, so the toggle's listeners do not run as
            // if the user had pressed it and overwrite every box. The original listeners are
            // restored right after.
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

        // Stays false when no "all" toggle is assigned, so the caller then treats the selection as
        // not all.
        bool isSelectedAll = false;
        if (_selectAllCheckBox != null)
        {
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
            // Copies the toggle's new state to every box. If a box reports this change through
            // OnClickCheckBox, the re-sync finds every box matching the toggle and leaves the
            // toggle as it is.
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
        // Only the "all" toggle is re-synced here; the checked ids are read from the boxes when
        // the window closes.
        CheckSelectAllCheckBoxState();
    }
}
