/*
 * Drives a looping horizontal snap list of the locations on one CustomMap. Init takes that map's
 * location master data, sorts it by SortId and gives the SnapScrollRectLoop one InitInfo per
 * entry, with an icon when one is matched by LocationId. Scroller page changes and node clicks
 * both update _currentNodeIndex and tell the map which location to select. A click also focuses
 * the location and opens the parts list popup, whose close callback refocuses the map and
 * refreshes the nodes. Until the tutorial is done, only the tutorial's node responds to clicks,
 * and the parts-list and end buttons do nothing.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class CustomLocationList : MonoBehaviour
{
	/// <summary>
	/// Inspector-set pairing of a LocationId with the sprite for that location's node; a location
	/// with no entry gets no icon.
	/// </summary>
	[Serializable]
	private class IconDic
	{
		public int LocationId;
		public Sprite Icon;
	}

	[SerializeField]
	private SnapScrollRectLoop _snapScrollRectLoop;
	[SerializeField]
	private List<IconDic> _iconDic;

	public Action TutorialBlancoTap { private get; set; }	
	
	private CustomMap _targetMap;
	private List<MapLocationMasterData> _dataList;
	private int _currentNodeIndex;
	private Action _onClickCustomEnd;
	/// <summary>
	/// Index in _dataList chosen by TutorialSetIndex; it stays -1 before that call, and FindIndex
	/// also gives -1 when the id is not present.
	/// </summary>
	private int tutorialTreeIndex = -1;

	public void Init(CustomMap map, Action onClickCustomEnd)
	{
		if (map == null ||
			_snapScrollRectLoop == null ||
			MapLocationMasterData.DataList == null)
		{
			return;
		}

		// Calling Init again with the same map only rewinds to the first location, so nodes are
		// not added a second time.
		if (_targetMap != null &&
			map == _targetMap)
		{
			SetListIndex(0, true);
			return;
		}

		_targetMap = map;
		_onClickCustomEnd = onClickCustomEnd;
		_dataList = MapLocationMasterData.GetMasterDataByMapId(_targetMap.MapId);
		// Ascending SortId order makes scroller page i correspond to _dataList[i].
		_dataList.Sort((t, u) => { return t.SortId - u.SortId; });
	
		List<CustomLocationListNode.InitInfo> nodeInitInfoList = new List<CustomLocationListNode.InitInfo>();
		for (int i = 0; i < _dataList.Count; ++i)
		{
			CustomLocationListNode.InitInfo info = new CustomLocationListNode.InitInfo();
			info.data = _dataList[i];
			info.onClickCallback = OnClickNode;

			var dic = _iconDic.Find((t) => t.LocationId == _dataList[i].LocationId);
			if (dic != null)
			{
				info.icon = dic.Icon;
			}
			nodeInitInfoList.Add(info);
		}
		_snapScrollRectLoop.AddNodeRange(nodeInitInfoList.ToArray());
		_snapScrollRectLoop.OnChangePageAtDraggingCallback = OnChangePageIndex;
		_snapScrollRectLoop.OnChangePageCallback = OnChangePageIndex;
		// One horizontal page per location.
		_snapScrollRectLoop.HorizontalPages = _dataList.Count;

		SetListIndex(0, true);
	}

	public void TutorialSetIndex(int locationId)
	{
		tutorialTreeIndex = _dataList.FindIndex((x) => x.LocationId == locationId);
		SetListIndex(tutorialTreeIndex);
	}

	private void SetListIndex(int positionIndex, bool immediate = false)
	{
		// The scroller receives the raw index, and only the stored index and map selection use the
		// wrapped value below.
		_snapScrollRectLoop.HorizontalIndex = positionIndex;
		// Wraps into range, which needs a non-empty _dataList: with 5 locations, -1 becomes 4 and
		// 7 becomes 2.
		while (positionIndex < 0) { positionIndex += _dataList.Count; }
		positionIndex = positionIndex % _dataList.Count;
		_currentNodeIndex = positionIndex;

		if (_targetMap != null)
		{
			_targetMap.SelectLocation(_dataList[_currentNodeIndex].LocationId, immediate);
		}
	}

	private void OnChangePageIndex(int hIndex, int vIndex)
	{
		// Out-of-range pages and repeats of the current page are ignored, so the map is not
		// re-selected while a drag stays on one page.
		if (hIndex < 0 || hIndex >= _dataList.Count || hIndex == _currentNodeIndex)
		{
			return;
		}

		_currentNodeIndex = hIndex;

		if (_targetMap != null)
		{
			_targetMap.SelectLocation(_dataList[_currentNodeIndex].LocationId);
		}
	}

	private void OnClickNode(CustomLocationListNode node)
	{
		var masterData = node.Data;
		int clickIndex = node.GetPositionIndex();

		if(! CMT.CustomMapTutorial.IsDone)
		{
			if(clickIndex != tutorialTreeIndex)
				return;
		}

		if (clickIndex != _currentNodeIndex)
		{
			SetListIndex(clickIndex);
		}

		if (_targetMap == null)
		{
			return;
		}

		_targetMap.FocusLocationForEdit(masterData.LocationId);

		// TempInitParam is a shared static collection, so it is cleared before this window's
		// parameters go in.
		PopupWindowManager.TempInitParam.Clear();
		PopupWindowManager.TempInitParam.Add((int)CustomPartsListWindow.InitParameter.LocationId, masterData.LocationId);
		PopupWindowManager.TempInitParam.Add((int)CustomPartsListWindow.InitParameter.TargetLocation, _targetMap.GetLocation(masterData.LocationId));
		PopupWindowManager.TempInitParam.Add((int)CustomPartsListWindow.InitParameter.OnCloseCallback, (Action<int, bool>)OnClosePartsListWindow);
		PopupWindowManager.GetInstance().OpenWindow(PopupWindowManager.PopupKind.CustomPartsList, PopupWindowManager.TempInitParam);

		//ここはチュートリアル進行用の特別処理
		if (masterData.LocationId != CMT.CMT_9.TREE_LOCATION_ID)
			return;

		if (TutorialBlancoTap != null)
			TutorialBlancoTap();
	}

	private void OnClosePartsListWindow(int locationId, bool result)
	{
		if (_targetMap != null)
		{
			_targetMap.FocusLocation(locationId, false);
		}
		_snapScrollRectLoop.ReUpdateAll();
	}

	public void OnBeginCustomMode()
	{
		if (_targetMap != null)
		{
			_targetMap.OnBeginCustomMode();
		}
	}

	public void OnReleaseCustomMode()
	{
		if (_targetMap != null)
		{
			_targetMap.OnEndCustomMode();
		}
	}

	public void OnClickPartsListButton()
	{
		// Same tutorial gate as OnClickCustomEndButton: both buttons are inert until the tutorial
		// is done.
		if ( !CMT.CustomMapTutorial.IsDone ) return;

		PopupWindowManager.TempInitParam.Clear();
		PopupWindowManager.TempInitParam.Add((int)PossessionCustomPartsListWindow.InitParameter.OnCloseCallback, 
			new Action(() => 
			{ 
				_snapScrollRectLoop.ReUpdateAll();
				return;
			}));
		PopupWindowManager.GetInstance().OpenWindow(PopupWindowManager.PopupKind.PossessionCustomPartsList, PopupWindowManager.TempInitParam);
	}

	public void OnClickCustomEndButton()
	{
		if ( !CMT.CustomMapTutorial.IsDone ) return;

		if (_onClickCustomEnd != null)
		{
			_onClickCustomEnd();
		}
	}
}
