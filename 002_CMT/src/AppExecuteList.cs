/*
 * Wraps AppList with a snapshot taken for each pass, so that every node present at the start runs
 * at most once, even if the pass is reentered. An exception from one node is logged and the pass
 * goes on to the next node.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 毎回まとめて Execute する IAppExecuteListNode の並び。Execute 中の Add/Remove は安全:
/// 外された要素はその回にはもう呼ばれず、足された要素は次の回から呼ばれる。
/// </summary>
public class AppExecuteList
{
	private readonly AppList m_List;
	private IAppExecuteListNode[] m_Buffer;
	private bool m_IsExecuting = false;

	public AppExecuteList(int capacity)
	{
		m_List = new AppList(capacity);
		m_Buffer = new IAppExecuteListNode[Math.Max(1, capacity)];
	}

	/// <summary>今入っている要素の写し (回している間に変わってもよい)</summary>
	public IEnumerable<IAppExecuteListNode> ExecuteListData
	{
		get
		{
			IAppExecuteListNode[] nodes = new IAppExecuteListNode[m_List.Count];
			for (int i = 0; i < nodes.Length; i++) nodes[i] = (IAppExecuteListNode)m_List.GetNode(i);
			return nodes;
		}
	}

	public void Add(IAppExecuteListNode node) { m_List.Add(node); }

	public void Remove(IAppExecuteListNode node) { m_List.Remove(node); }

	public void Clear() { m_List.Clear(); }

	public void Execute(float value)
	{
		int count = m_List.Count;
		// 入れ子で呼ばれたときは別の置き場を使う
		IAppExecuteListNode[] nodes = m_IsExecuting ? new IAppExecuteListNode[count] : m_Buffer;
		// The buffer grows to twice the needed size; e.g. 5 nodes with a 4-slot buffer give 10
		// slots. A nested pass sizes its array exactly, so it never replaces m_Buffer.
		if (nodes.Length < count) nodes = m_Buffer = new IAppExecuteListNode[count * 2];
		for (int i = 0; i < count; i++) nodes[i] = (IAppExecuteListNode)m_List.GetNode(i);

		bool wasExecuting = m_IsExecuting;
		m_IsExecuting = true;
		try
		{
			for (int i = 0; i < count; i++)
			{
				IAppExecuteListNode node = nodes[i];
				// Clearing the slot keeps the shared buffer from holding finished nodes until the
				// next pass.
				nodes[i] = null;
				// 途中で外されたものは飛ばす
				if (node == null || !ReferenceEquals(m_List.GetNode(node.GetListIndex()), node)) continue;
				try
				{
					node.Execute(value);
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
			}
		}
		finally
		{
			// The flag is restored rather than cleared, so an inner pass leaves the outer one
			// still marked as executing.
			m_IsExecuting = wasExecuting;
		}
	}
}
