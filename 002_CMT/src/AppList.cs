/*
 * Keeps an ordered list of nodes that cache their own position, so finding a node is usually a
 * single check. Remove and sorting renumber every node from the change point onward, which keeps
 * each stored index equal to its slot.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// IAppListNode の並び。要素は自分の位置を覚えるので Remove は探さずに済む。順番は保たれる。
/// </summary>
public class AppList
{
	private readonly List<IAppListNode> m_Nodes;

	public AppList(int capacity)
	{
		m_Nodes = new List<IAppListNode>(Math.Max(0, capacity));
	}

	public int Count { get { return m_Nodes.Count; } }

	/// <summary>範囲外は null</summary>
	public IAppListNode GetNode(int index)
	{
		if (index < 0 || index >= m_Nodes.Count) return null;
		return m_Nodes[index];
	}

	public void Add(IAppListNode node)
	{
		// Duplicates are ignored; the index is set to the current count, which becomes the node's
		// slot.
		if (node == null || IndexOf(node) >= 0) return;
		node.SetListIndex(m_Nodes.Count);
		m_Nodes.Add(node);
	}

	public void Remove(IAppListNode node)
	{
		if (node == null) return;
		int index = IndexOf(node);
		if (index < 0) return;
		m_Nodes.RemoveAt(index);
		// -1 marks a node that belongs to no list.
		node.SetListIndex(-1);
		Renumber(index);
	}

	public void Clear()
	{
		foreach (IAppListNode node in m_Nodes) node.SetListIndex(-1);
		m_Nodes.Clear();
	}

	/// <summary>キーの昇順。同じキーは元の順番のまま</summary>
	public void OrderBy(Func<IAppListNode, Int64> keySelector)
	{
		Sort(keySelector, false);
	}

	/// <summary>キーの降順。同じキーは元の順番のまま</summary>
	public void OrderByDescending(Func<IAppListNode, Int64> keySelector)
	{
		Sort(keySelector, true);
	}

	private void Sort(Func<IAppListNode, Int64> keySelector, bool descending)
	{
		if (keySelector == null || m_Nodes.Count < 2) return;
		// Enumerable.OrderBy is a stable sort, which keeps equal keys in order; the query reads
		// m_Nodes lazily, so it is copied into a new list before the clear.
		List<IAppListNode> sorted = descending
			? new List<IAppListNode>(System.Linq.Enumerable.OrderByDescending(m_Nodes, keySelector))
			: new List<IAppListNode>(System.Linq.Enumerable.OrderBy(m_Nodes, keySelector));
		m_Nodes.Clear();
		m_Nodes.AddRange(sorted);
		Renumber(0);
	}

	private int IndexOf(IAppListNode node)
	{
		int index = node.GetListIndex();
		// The cached index is trusted only if that slot holds this very node.
		if (index >= 0 && index < m_Nodes.Count && ReferenceEquals(m_Nodes[index], node)) return index;
		// 別のリストの位置を持っている場合
		for (int i = 0; i < m_Nodes.Count; i++)
		{
			if (ReferenceEquals(m_Nodes[i], node)) return i;
		}
		return -1;
	}

	private void Renumber(int from)
	{
		for (int i = from; i < m_Nodes.Count; i++) m_Nodes[i].SetListIndex(i);
	}
}
