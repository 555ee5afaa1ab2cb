/*
 * Drives a stage-select screen: a world list of areas and, for the area at _selectAreaIndex, a
 * filtered and ordered stage list with star counts, stage number range, description and thumbnail.
 * Init stores the areas and the selection, wires both endless lists, and builds the area list
 * before the stage list. Paging buttons, the sort popup and ReSetStageList change the selection or
 * sort and rebuild the stage list. Update keeps the thumbnail in step with the selected area's
 * sprite.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class WorldListNode : MonoBehaviour
{
	[SerializeField] private GameObject m_StageNodeSrcPrefab;

	[SerializeField] WorldSelectEndlessList worldEndlessList;
	[SerializeField] StageSelectEndlessList endlessList;
	[SerializeField] ExclusionButton worldSelectUpButton;
	[SerializeField] ExclusionButton worldSelectDownButton;
	[SerializeField] StageNumParam _stageNumParam = null;
	[SerializeField] AreaParam _areaParam = null;
	[SerializeField] Text _textSort;

	[Serializable]
	class StageNumParam
	{
		public Text startNum;
		public Text endNum;
	}

	[Serializable]
	class AreaParam
	{
		public Text getStarNum;
		public Text totalStarNum;
		public Image thumbnail;
		public Text description;
		public Image complete;
		public Image gauge;
	}

	private Transform m_HideParent = null;
	private AppDefine.EventType m_category = AppDefine.EventType.Normal;
	private int m_viewMapId = 0;
	private int m_EnablePlayWorldNum = 0;
	private List<StageSelectWindow.AreaInfo> _areaInfos = null;

	/// <summary>
	/// Pools of stage nodes: PopStageListNode takes from the hidden pool, and DestroyStageList
	/// destroys the nodes in both.
	/// </summary>
	AppList m_ViewStageListNodes = new AppList(15);
	AppList m_HideStageListNodes = new AppList(15);

	/// <summary>
	/// Static, so the chosen sort is shared by every instance and kept across Init calls; it is
	/// filled with the default only while still null.
	/// </summary>
	static PuzzleSortingWindow.SortParam _sortParam = null;
	int _selectAreaIndex = -1;

	public void Init(
		AppDefine.EventType category,
		int viewMapId,
		List<StageSelectWindow.AreaInfo> areaInfos,
		int selectAreaIndex,
		Transform hideParent,
		Action<AppDefine.EventType, int, int> onClickedTitleCallback = null)
	{
		_areaInfos = areaInfos;
		_selectAreaIndex = selectAreaIndex;
		m_HideParent = hideParent;

		if (_sortParam == null)
		{
			_sortParam = PuzzleSortingWindow.CreateDefaultSortParam();
		}
		
		m_category = category;
		m_viewMapId = viewMapId;

		if (endlessList != null)
		{
			endlessList.Init(OnClick_Item);
		}

		if (worldEndlessList != null)
		{
			worldEndlessList.Init(null);
			worldEndlessList.SetWorldListNodeInstance( this );
		}

		// Order matters: CreateStageList indexes worldEndlessList.Datas with _selectAreaIndex, and
		// CreateAreaList fills that data, so selectAreaIndex must be a valid index into areaInfos.
		CreateAreaList(category, viewMapId);
		CreateStageList(category, viewMapId);
		UpdateWorldStageChageButton();
	}

	public void Delete()
	{
		DestroyStageList();
	}

	private void CreateAreaList(AppDefine.EventType category, int viewMapId)
	{
		var worldSelectDatas = new List<WorldSelectUIInfo>();

		for (var i = 0; i < _areaInfos.Count; ++i)
		{
			worldSelectDatas.Add(new WorldSelectUIInfo(category, viewMapId, _areaInfos[i]));
		}

		worldEndlessList.ClearAndAddDatas(worldSelectDatas);
		worldEndlessList.DisplayLastItem();
	}

	/// <summary>
	/// ステージリストを作成
	/// </summary>
	private void CreateStageList(AppDefine.EventType category, int viewMapId)
	{
		// Precondition: _selectAreaIndex must index an entry of the world list's data.
		var worldSelectInfo = (worldEndlessList.Datas[_selectAreaIndex] as WorldSelectEndlessListItemData).WorldSelectUIInfo;
		var areaInfo = worldSelectInfo.areaInfo;
		var enableStageNum = StageList.GetInstance().GetEnablePlayStageNumOfOneArea(
			category, viewMapId, areaInfo.worldId, areaInfo.areaId);
		var firstStageId = StageMasterData.GetFirstStageIdInArea(
			category, viewMapId, areaInfo.worldId, areaInfo.areaId);
		var lastClearStageId = StageList.GetInstance().GetLastClearStageId(category, viewMapId);
		var list = new List<StageSelectUIInfo>();
		// Descending is the default, so ids run from the last playable stage down. Example: first
		// id 101 with 3 playable stages gives 103, 102, 101 descending and 101, 102, 103
		// ascending.
		int indexBase = enableStageNum - 1;
		int increment = -1;
		if (_sortParam.order.type == PuzzleSortingWindow.OrderParam.OrderType.Ascending)
		{
			indexBase = 0;
			increment = 1;
		}

		for (var i = 0; i < enableStageNum; i++)
		{
			var stageId = firstStageId + indexBase + i * increment;
			// Stages past the last cleared id are left out, as are stages whose star count the
			// sort filter rejects.
			if (stageId > lastClearStageId)
			{
				continue;
			}
			var starNum = StageList.GetInstance().GetStageStarNum(category, viewMapId, stageId);
			if (_sortParam.IsStar(starNum) == false)
			{
				continue;
			}
			var questName = StageMasterData.GetData(category, viewMapId, stageId).quest_name;
			list.Add(new StageSelectUIInfo(stageId, starNum, questName));
		}

		endlessList.ClearAndAddDatas(list);

		var lastStageIdInArea = StageMasterData.GetLastStageIdInArea(category, viewMapId, areaInfo.worldId, areaInfo.areaId);
		// The range shows the area's full first and last ids, zero-padded to four digits, even
		// when fewer stages are listed.
		_stageNumParam.startNum.text = firstStageId.ToString("0000");
		_stageNumParam.endNum.text = lastStageIdInArea.ToString("0000");

		var getAreaStarNum  = StageList.GetInstance().GetStarNumInArea(category, viewMapId,  areaInfo.worldId, areaInfo.areaId);
		var maxAreaStarNum  = StageMasterData.GetTotalStarInArea(category, viewMapId,  areaInfo.worldId, areaInfo.areaId);
		_areaParam.getStarNum.text   = getAreaStarNum.ToString("000000");
		_areaParam.totalStarNum.text = maxAreaStarNum.ToString("000000");
		// Fill is the share of stars earned, e.g. 12 of 30 gives 0.4; the complete mark shows only
		// when every star is earned.
		_areaParam.gauge.fillAmount = (float)getAreaStarNum / (float)maxAreaStarNum;
		_areaParam.complete.gameObject.SetActive(getAreaStarNum == maxAreaStarNum);
		_areaParam.description.text = AreaMasterData.GetData(areaInfo.worldId, areaInfo.areaId).description;
		_textSort.text = _sortParam.order.name;
		// 更新をかけたいのでここで初期化
		_areaParam.thumbnail.sprite = null;
	}

	private void Update()
	{
		// Each frame, copies the selected area's sprite to the thumbnail when they differ, so
		// clearing it in CreateStageList forces a reassignment, and a sprite that changes later
		// still appears.
		if (_selectAreaIndex != -1)
		{
			var worldSelectInfo = (worldEndlessList.Datas[_selectAreaIndex] as WorldSelectEndlessListItemData).WorldSelectUIInfo;
			// 変更があれば更新
			if (_areaParam.thumbnail.sprite != worldSelectInfo.sprite)
			{
				_areaParam.thumbnail.sprite = worldSelectInfo.sprite;
			}
		}
	}

	/// <summary>
	/// Changes the selected area, rebuilds the stage list and refreshes the paging buttons; the
	/// index is not range-checked here.
	/// </summary>
	public void ReSetStageList(int selectAreaIndex)
	{
		_selectAreaIndex = selectAreaIndex;
		CreateStageList(m_category, m_viewMapId);
		UpdateWorldStageChageButton();
	}

	// 使われていないStageListNodeがあればそれを都度返し、ない場合には新しいStageListNodeを作成して返す
	private StageListNode PopStageListNode()
	{
		// エラー回避
		if (m_StageNodeSrcPrefab == null)
		{
			return null;
		}

		StageListNode node = null;

		// 後ろから利用していく
		if (m_HideStageListNodes.Count > 0)
		{
			// Takes the node at the end of the hidden pool; a new prefab instance is created only
			// when the hidden pool is empty.
			node = (StageListNode)m_HideStageListNodes.GetNode(m_HideStageListNodes.Count - 1);
			m_HideStageListNodes.Remove(node);
		}

		if (node == null)
		{
			var obj = (GameObject)GameObject.Instantiate(m_StageNodeSrcPrefab);
			node = obj.GetComponent<StageListNode>();
		}

		return node;
	}

	/// <summary>
	/// [ステージ一覧] 作成されているノードを全て破棄
	/// </summary>
	private void DestroyStageList()
	{
		// 現在表示されているノードを破棄
		for (int i = m_ViewStageListNodes.Count - 1; i >= 0; --i)
		{
			// Each non-null node is removed from its pool and its GameObject destroyed; null
			// entries are skipped.
			var node = (StageListNode)m_ViewStageListNodes.GetNode(i);
			if (node == null)
			{
				continue;
			}

			m_ViewStageListNodes.Remove(node);
			GameObject.Destroy(node.gameObject);
		}

		// 非表示中のノードを破棄
		for (int i = m_HideStageListNodes.Count - 1; i >= 0; --i)
		{
			var node = (StageListNode)m_HideStageListNodes.GetNode(i);
			if (node == null)
			{
				continue;
			}

			m_HideStageListNodes.Remove(node);
			GameObject.Destroy(node.gameObject);
		}
	}

	public void ScrollLock()
	{
		
	}

	public void ScrollUnLock()
	{
		
	}

	public void OnSelectPlayStage(int stageId)
	{
		// まだMapWindowが閉じていないのに、MapWindowを操作する処理がよばれてしまい、InvalidOperationExceptionがthrowされることがあるので、
		// 対策。
		if (MapManager.instance != null)
		{
			// Opens the stage detail for the chosen stage, and does nothing while
			// MapManager.instance is null.
			MapManager.instance.OnOpenStageDetail(stageId, false, true, null);
		}
	}

	public void OnClick_UpWorldStage()
	{
		if (worldEndlessList == null)
		{
			return;
		}

		// Up pages the world list forward and selects the next area (index + 1), and down does the
		// reverse. The buttons are disabled at the ends, but these handlers do not check the range
		// themselves.
		worldEndlessList.UpOnePage();
		ReSetStageList(_selectAreaIndex + 1);
		UpdateWorldStageChageButton();
	}

	public void OnClick_DownWorldStage()
	{
		if (worldEndlessList == null)
		{
			return;
		}

		worldEndlessList.DownOnePage();
		ReSetStageList(_selectAreaIndex - 1);
		UpdateWorldStageChageButton();
	}

	public void OnClick_Item(EndlessListItem item)
	{
		var data = ((StageSelectEndlessListItemData)item.Data).StageSelectUIInfo;
		OnSelectPlayStage(data.m_StageId);
	}

	private void UpdateWorldStageChageButton()
	{
		if (worldSelectUpButton != null)
		{
			// Example with 3 areas: index 0 enables only up, index 2 enables only down, and index
			// 1 enables both.
			worldSelectUpButton.SetTouchActive(_selectAreaIndex < _areaInfos.Count - 1);
		}

		if (worldSelectDownButton != null)
		{
			worldSelectDownButton.SetTouchActive(_selectAreaIndex > 0);
		}
	}

	public void OnSort()
	{
		Log.i("@@@ OnSort");

		// The popup receives the current sort under key 999. On close, the returned sort replaces
		// the shared static one and the stage list is rebuilt with it.
		PopupWindowManager.TempInitParam.Clear();
		PopupWindowManager.TempInitParam.Add(
			999,
			new PuzzleSortingWindow.Param()
			{
				sort = _sortParam,
				onClose = (PuzzleSortingWindow.SortParam newSort) => {
					_sortParam = newSort;
					CreateStageList(m_category, m_viewMapId);
				}
			}
		);

		SingletonMonoBehaviour<PopupWindowManager>.GetInstance().OpenWithNewLayer(
			PopupWindowManager.PopupKind.PuzzleSortingWindow,
			PopupWindowManager.TempInitParam,
			PopupWindowManager.WindowBackType.Default);
	}
}
