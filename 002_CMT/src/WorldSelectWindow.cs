/*
 * Popup that lists the worlds of one map as nodes. Init reads category, map and world from the
 * init dictionary with defaults, passes them to the layout and builds one node per world through
 * SetMap. Clicking a node hands its category, map and world to the stage-select popup through the
 * shared PopupWindowManager.TempInitParam.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ワールド選択ウィンドウ
/// </summary>
public class WorldSelectWindow : PopupWindowBase
{
	/// <summary>
	/// パラメータ
	/// </summary>
	public class Parameter : PopupWindowBase.BaseParameter
	{
		/// <summary>
		/// Keys looked up in the dictionary passed to Init.
		/// </summary>
		public const int Category = 3;	/// カテゴリ
		public const int MapId = 4;	/// マップID
		public const int WorldId = 5;	/// ワールドID
	}

	[SerializeField]
	private GameObject m_WorldSelectListNodePrefab;	/// ワールドリストノードプレハブ
	[SerializeField]
	private WorldSelectLayout m_WorldSelectLayout;	/// ワールドレイアウト
	[SerializeField]
	private Transform m_ParentContent;	/// 親のコンテント

	/// <summary>
	/// Owned by this window; the nodes are destroyed in OnDestroy or when SetMap rebuilds the list.
	/// </summary>
	private WorldSelectListNode[] m_WorldSelectListNodes;	/// ワールドリストノード配列
	private AppDefine.EventType m_Category = AppDefine.EventType.Normal;	/// カテゴリ
	private int m_MapId = 1;	/// マップID
	private int m_WorldId = 1;	/// ワールドID

	/// <summary>
	/// 破棄時の処理
	/// </summary>
	protected override void OnDestroy()
	{
		base.OnDestroy();
		if (this.m_WorldSelectListNodes != null)
		{
			foreach (var node in this.m_WorldSelectListNodes)
			{
				GameObject.Destroy(node.gameObject);
			}
		}
		this.m_WorldSelectListNodes = null;
	}

	/// <summary>
	/// 初期化
	/// </summary>
	/// <param name="initData">初期化データ</param>
	public override void Init(Dictionary<int, object> initData)
	{
		base.Init(initData);
		this.m_Category = AppDefine.EventType.Normal;
		if (initData.ContainsKey(Parameter.Category))
		{
			this.m_Category = (AppDefine.EventType)initData[Parameter.Category];
		}
		// The map defaults to the one the stage-select info is viewing and the world to 1. MapId
		// and WorldId entries must hold boxed ints, or the casts throw.
		this.m_MapId = SingletonBase<PuzzleStageSelectInfo>.GetInstance().ViewWorldMapId;
		if (initData.ContainsKey(Parameter.MapId))
		{
			this.m_MapId = (int)initData[Parameter.MapId];
		}
		this.m_WorldId = 1;
		if (initData.ContainsKey(Parameter.WorldId))
		{
			this.m_WorldId = (int)initData[Parameter.WorldId];
		}
		if (this.m_WorldSelectLayout != null)
		{
			this.m_WorldSelectLayout.Set(this.m_Category, this.m_MapId, this.m_WorldId, null);
		}
		this.SetMap(this.m_MapId);
	}

	/// <summary>
	/// マップ設定
	/// </summary>
	/// <param name="mapId">マップID</param>
	private void SetMap(int mapId)
	{
		int worldNum = StageMasterData.GetWorldNum(this.m_Category, mapId);
		// A map with no worlds keeps the previous nodes and m_MapId.
		if (worldNum <= 0)
		{
			return;
		}
		this.m_MapId = mapId;
		if (this.m_WorldSelectListNodes != null)
		{
			foreach (var node in this.m_WorldSelectListNodes)
			{
				GameObject.Destroy(node.gameObject);
			}
		}
		this.m_WorldSelectListNodes = new WorldSelectListNode[worldNum];
		for (int i = 0; i < worldNum; i++)
		{
			GameObject go = GameObject.Instantiate(this.m_WorldSelectListNodePrefab);
			// Passing false keeps the prefab's local layout values under the new parent instead of
			// preserving its world position.
			go.transform.SetParent(this.m_ParentContent, false);
			WorldSelectListNode node = go.GetComponent<WorldSelectListNode>();
			// Nodes are numbered from 1, so world IDs run from 1 to worldNum.
			node.Init(this.m_Category, this.m_MapId, i + 1, OnClickedNode);
			this.m_WorldSelectListNodes[i] = node;
		}
	}

	/// <summary>
	/// 閉じるボタンを押したとき
	/// </summary>
	public void OnClickedCloseButton()
	{
		SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PopWindow(1);
	}

	/// <summary>
	/// ノードをクリックした時の処理
	/// </summary>
	/// <param name="category">カテゴリ</param>
	/// <param name="mapId">マップID</param>
	/// <param name="worldId">ワールドID</param>
	public void OnClickedNode(AppDefine.EventType category, int mapId, int worldId)
	{
		// Cleared first because the dictionary is shared, so it holds only these three entries
		// when the stage-select window opens.
		PopupWindowManager.TempInitParam.Clear();
		PopupWindowManager.TempInitParam.Add(StageSelectWindow.Parameter.Category, category);
		PopupWindowManager.TempInitParam.Add(StageSelectWindow.Parameter.MapId, mapId);
		PopupWindowManager.TempInitParam.Add(StageSelectWindow.Parameter.WorldId, worldId);
		SingletonMonoBehaviour<PopupWindowManager>.GetInstance().OpenWindow(PopupWindowManager.PopupKind.StageSelect, PopupWindowManager.TempInitParam);
	}
}
