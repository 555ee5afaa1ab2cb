/*
 * Displays a set of choices and jumps the scenario to the label tied to the one the player picks.
 * AddSelectCommand queues choice commands, and Show turns each into a node instance under this
 * object. A node's callback then locks all nodes and waits briefly. After that the manager is told
 * to jump, and Clear destroys the nodes and empties the queue.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ADVパートの選択肢表示処理
/// </summary>
public class AdvSelectViewer : MonoBehaviour
{
	/// <summary>選択肢ノードの生成情報データ</summary>
	[SerializeField] private GameObject m_SrcNodePrefab;

	/// <summary>表示処理中フラグ</summary>
	private bool m_IsShow;
	/// <summary>表示処理中フラグプロパティ</summary>
	public bool IsShowing
	{
		get { return m_IsShow; }
	}

	/// <summary>選択肢ノード参照データリスト</summary>
	private AdvSelectNode[] m_Nodes;

	/// <summary>選択肢用コマンドデータリスト</summary>
	private List<AdvCommand> m_SelectCommandList = new List<AdvCommand>();

	/// <summary>
	/// 選択肢を追加
	/// </summary>
	/// <param name="cmd"></param>
	public void AddSelectCommand(AdvCommand cmd)
	{
		m_SelectCommandList.Add(cmd);
	}

	/// <summary>
	/// 選択肢表示開始（一度立ち上げたままの場合はfalseを返す）
	/// </summary>
	/// <returns></returns>
	public bool Show()
	{
		// Existing nodes mean a choice is still on screen, and returning false keeps a second set
		// from being stacked on it.
		if (m_Nodes != null)
		{
			return false;
		}

		if (m_SelectCommandList.Count <= 0)
		{
			return false;
		}

		if (m_SrcNodePrefab != null)
		{
			var cnt = m_SelectCommandList.Count;
			m_Nodes = new AdvSelectNode[cnt];
			for (var i = 0; i < cnt; i++)
			{
				// インスタンス作成
				var obj = Instantiate(m_SrcNodePrefab, Vector3.zero, Quaternion.identity) as GameObject;
				if (obj == null)
				{
					continue;
				}

				// Passing false keeps the prefab's local layout relative to this object instead of
				// its world position.
				obj.transform.SetParent(gameObject.transform, false);
				m_Nodes[i] = obj.GetComponent<AdvSelectNode>();
				if (m_Nodes[i] != null)
				{
					// Each node gets its list index, so the index passed back to the callback also
					// selects the matching command; parameter 0 is the label text.
					m_Nodes[i].Set(i, m_SelectCommandList[i].CommandParam[0] /* 選択肢内容 */, OnNodeSelected /* 選択時に呼ばれるデリゲート */);
				}
			}
		}

		m_IsShow = true;
		return true;
	}

	/// <summary>
	/// 選択肢表示クリア
	/// </summary>
	public void Clear()
	{
		// ノード開放
		if (m_Nodes != null)
		{
			for (var i = m_Nodes.Length - 1; i >= 0; i--)
			{
				// A slot stays null when instantiation or the component lookup failed, so it is
				// skipped here and in the selection loop.
				if (m_Nodes[i] == null)
				{
					continue;
				}

				Destroy(m_Nodes[i].gameObject);
			}

			m_Nodes = null;
		}

		// コマンドデータと表示フラグ初期化
		m_SelectCommandList.Clear();
		m_IsShow = false;
	}

	/// <summary>
	/// ノード選択時の処理
	/// </summary>
	/// <param name="selectIndex">選択したノードのリストインデックス</param>
	private void OnNodeSelected(int selectIndex)
	{
		StartCoroutine(OnPlaySelectedAnimation(selectIndex));
	}

	/// <summary>
	/// 演出再生（操作ロックしてる間に演出を挟んでおりまーす）
	/// </summary>
	/// <param name="selectIndex">選択したノードのリストインデックス</param>
	private IEnumerator OnPlaySelectedAnimation(int selectIndex)
	{
		var ln = m_Nodes.Length;
		for (var i = 0; i < ln; i++)
		{
			if (m_Nodes[i] == null)
			{
				continue;
			}

			if (selectIndex == i)
			{
				m_Nodes[i].InactiveColor = Color.white;
			}

			// Every node loses touch input first, so a second choice cannot start another
			// coroutine during the wait.
			m_Nodes[i].SetTouchActive(false);
		}

		// The jump reads parameter 1 of the chosen command after this wait and before Clear
		// empties the list, so that order must be kept.
		yield return new WaitForSeconds(0.5f);

		// 選択肢のコマンドに基づいてラベルジャンプ
		SingletonMonoBehaviour<AdvManager>.GetInstance().JumpLabel(m_SelectCommandList[selectIndex].CommandParam[1] /* 選択肢コマンドの第2引数はジャンプ先 */);
		// 選択肢表示処理を終了
		Clear();
	}
}
