/*
 * Shows a popup of check boxes for filtering the parts list by owned and not owned, plus a
 * select-all toggle kept in step with them. Init takes the currently active ids and a callback,
 * builds one box per label using the label's index as its id, and ticks those whose id is in the
 * list. A click on a box re-derives the select-all state, while a click on select-all copies its
 * state to every box. Closing reports the ticked ids and the select-all state to the callback.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using UnityEngine.UI;

public class CustomPartsListFilterWindow : PopupWindowBase {
    #region Enum

    // フィルターの種類
    public enum FilterType{

        /// <summary>
        /// Possession (0) and NonPossession (1) have the same numbers as the check box ids built
        /// from CHECK_BOX_TEXTS.
        /// </summary>
        Possession,    // 所持
        NonPossession, // 未所持
        Max,           // 最大数(増減値確認用)
    }

    #endregion

    [SerializeField]
    private GameObject _checkBoxPrefab;

    /// <summary>
    /// The array order sets the box ids: index 0 is the owned label and index 1 the not-owned
    /// label.
    /// </summary>
    readonly string[] CHECK_BOX_TEXTS = {
		    "所持済",
		    "未所持",
    };

    [SerializeField]
    Transform _content;

    [SerializeField]
    Toggle _selectAllCheckBox;

    /// <summary>
    /// Boxes are kept in creation order, which is also id order.
    /// </summary>
    List<CustomPartsFilterCheckBox> _checkBoxList = new List<CustomPartsFilterCheckBox>();

    // 初期化用パラメータ
    public class InitParameter : BaseParameter {
        //デフォルトフィルター
        public const int DefaultFilter = 2;
        public const int Callback = 3;
    }

    /// <summary>
    /// Gets the ticked ids and the select-all state. If no Callback entry was given it stays null
    /// and closing reports nothing.
    /// </summary>
    private Action<List<int>,bool> _callback;

    public override void Init(Dictionary<int, System.Object> initData) {

        base.Init(initData);

        // 開いていた時のフィルター
        List<int> nowFilter = new List<int>();
        // Without a DefaultFilter entry the empty list leaves every box unticked.
        if (initData.ContainsKey(InitParameter.DefaultFilter)) {
            nowFilter = (List<int>)initData[InitParameter.DefaultFilter];
        }

        if(initData.ContainsKey(InitParameter.Callback)){
            _callback = (Action<List<int>,bool>)initData[InitParameter.Callback];
        }

        // チェックボックス生成チェック(プロトタイプ)
        if(_checkBoxPrefab == null){
            // Returning here also skips the select-all sync, so the toggle keeps its prefab state.
            return;
        }

        for (int i = 0; i < CHECK_BOX_TEXTS.Length; i++) {
            GameObject box = GameObject.Instantiate(_checkBoxPrefab);
            CustomPartsFilterCheckBox checkBg = box.GetComponent<CustomPartsFilterCheckBox>();
            if(checkBg != null){
                // Passing false keeps the prefab's local layout under the content transform.
                checkBg.transform.SetParent(_content.transform, false);

                checkBg.Init(i, CHECK_BOX_TEXTS[i], OnClickCheckBox);
                checkBg.IsOn = nowFilter.Contains(i);
                _checkBoxList.Add(checkBg);
            }else{
                // Stops at the first instance without the component, so no boxes are made for the
                // labels after it.
                break;
            }
        }

        CheckSelectAllCheckBoxState();
    }

    // オンになっているチェックボックスのIDリストを返す
    List<int> GetActiveCheckBoxIdList() {
        List<int> filter = new List<int>();

        foreach (CustomPartsFilterCheckBox obj in _checkBoxList) {
            if (obj.IsOn) {
                filter.Add(obj.Id);
            }
        }

        return filter;
    }

    // すべてチェックボックスの状態をチェックしてチェックボックスを変化させる
    void CheckSelectAllCheckBoxState() {
        if (_selectAllCheckBox == null) {
            return;
        }

        // Starts true, so an empty box list counts as all selected. With owned on and not-owned
        // off, the result is false.
        bool checkSelectAll = true;
        foreach (CustomPartsFilterCheckBox checkBg in _checkBoxList) {
            checkSelectAll = checkSelectAll && checkBg.IsOn;
        }

        // 変化する処理に
        if (_selectAllCheckBox.isOn != checkSelectAll) {
            // changedfunction Null
            Toggle.ToggleEvent cachedEvent = _selectAllCheckBox.onValueChanged;
            // An empty event is swapped in so that setting isOn does not run listeners such as
            // OnClickSelectAllCheckBox, which would overwrite every box. The saved event is put
            // back afterwards.
            _selectAllCheckBox.onValueChanged = new Toggle.ToggleEvent();

            _selectAllCheckBox.isOn = checkSelectAll;

            // changedfunction set
            _selectAllCheckBox.onValueChanged = cachedEvent;
        }
    }

    #region Button Click Event

    // 閉じるボタン
    public void OnClickCloseButton() {
        // The window is popped before the callback runs. The select-all state is read afterwards,
        // and stays false when there is no toggle.
        PopupWindowManager.GetInstance().PopWindow(AppDefine.WindowBackType.Default);

        bool sac = false;
        if(_selectAllCheckBox!=null){
            sac = _selectAllCheckBox.isOn;
        }
        if (_callback != null) {
            _callback(GetActiveCheckBoxIdList(),sac);
        }

    }

    // すべてチェックボックスクリック時
    public void OnClickSelectAllCheckBox() {
        if (_selectAllCheckBox == null) {
            return;
        }
        foreach (CustomPartsFilterCheckBox checkBg in _checkBoxList) {
            checkBg.IsOn = _selectAllCheckBox.isOn;
        }
    }

    /// <summary>
    /// Both arguments are ignored, and any box change just re-derives the select-all toggle.
    /// </summary>
    public void OnClickCheckBox(CustomPartsFilterCheckBox obj, bool isOn) {

        CheckSelectAllCheckBoxState();
    }

    #endregion
}
