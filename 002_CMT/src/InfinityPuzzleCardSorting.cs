/*
 * A popup that lists the sort options as toggles, preselects the sort passed in through Init, and
 * on close reports the selected option to the caller's callback. The toggles are built in the
 * order of the sorts array. Both index mappings, from type to toggle and from toggle back to
 * option, depend on that array being ordered by type values 1, 2, 3.
 */
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine;
using System.Linq;



/// <summary>
/// エンドレスパズルのカードをソートするダイアログ
/// </summary>
public class InfinityPuzzleCardSorting : PopupWindowBase
{
	public class Param
	{
		public SortParam sort;
		public UnityEngine.Events.UnityAction<SortParam> onClose;
	}

	public class SortParam
	{
		public SortType type;
		public string name;
		
		/// <summary>
		/// Min shares the value 1 with Random, and Max shares 3 with SpCard, so the two bound the
		/// valid range of 1 to 3.
		/// </summary>
		public enum SortType
		{
			Min = 1,
			Random = 1,
			SkillLevel = 2,
			SpCard = 3,
			Max = 3
		}
		/// <summary>
		/// The API receives the enum's integer, e.g. SkillLevel gives 2.
		/// </summary>
		public int ToApiSortType(){
			return (int)type;
		}
	};

	[SerializeField]
	private ToggleGroupController _toggleGroupController; //!< 選択を管理するToggleGroupController

	[SerializeField]
	private RectTransform _transSort;

	[SerializeField]
	private Toggle _itemPrefab;

	private Param _param;

	public static SortParam[] sorts = new SortParam []{
		new SortParam(){type=SortParam.SortType.Random,name="ランダム順"},
		new SortParam(){type=SortParam.SortType.SkillLevel,name="スキルレベル順"},
		new SortParam(){type=SortParam.SortType.SpCard,name="SPカード優先"},
	};

	public static SortParam GetSortParam(SortParam.SortType type){
		// Returns null if no entry has that type.
		return sorts.FirstOrDefault(x=>x.type == type);
	}

	//! ポップアップの開始処理
	public override void Init( Dictionary<int,object> initData )
	{
		base.Init(null);
		// initData must hold a Param under key 999; a missing key throws KeyNotFoundException.
		_param = (Param)initData[999];
		// A template placed in the scene has a non-empty scene name, so it is moved out of
		// _transSort to keep the delete loop below from destroying it.
		if(!string.IsNullOrEmpty(_itemPrefab.gameObject.scene.name)){
			_itemPrefab.transform.SetParent(_transSort.parent, false);
		}
		_itemPrefab.gameObject.SetActive(false);
		
		//子要素を削除
		var thisTrans = _transSort;
		// Destroy only takes effect at the end of the frame, so DetachChildren below is what
		// empties the list now. The new toggles then start at sibling index 0.
		for(int i=thisTrans.childCount-1; i >= 0; i--){
			GameObject.Destroy(thisTrans.GetChild(i).gameObject);
		}
		thisTrans.DetachChildren();

		_toggleGroupController.ToggleList.Clear();
		for(int i=0;i < sorts.Length; i++){
			//アイテム生成
			var toggle = UnityEngine.Object.Instantiate(_itemPrefab, _transSort, false) as Toggle;
			toggle.gameObject.SetActive(true);
			// テキストをセット
			var text = toggle.GetComponentInChildren<Text>();
			text.text = sorts[i].name;
			_toggleGroupController.ToggleList.Add(toggle);
		}

		_toggleGroupController.SetAllTogglesOff();
		
		// Type minus 1 gives the toggle index, e.g. SkillLevel (2) selects index 1.
		var idx = (int)_param.sort.type - 1;
		_toggleGroupController.SetActiveToggle(_toggleGroupController.ToggleList[idx],true);
	}

	public override void OnClieckdCloseAndDestroy() {
		if(_param.onClose != null){
			var toggle = _toggleGroupController.GetActiveToggle();
			// The sibling index maps back into sorts. This holds because the old children were
			// detached and the toggles were created in sorts order.
			_param.onClose(sorts[toggle.transform.GetSiblingIndex()]);
		}
		base.OnClieckdCloseAndDestroy();
	}
}
