/*
 * Endless swipe pager on top of SnapScrollRect: a fixed pool of prefab instances is reused and
 * refilled as the scroll position crosses whole pages. normalizedPosition is treated as a raw page
 * number that may leave the data range or go negative, and the logical page is that number wrapped
 * modulo the count of data entries. SnapUpdate eases toward the target page when not dragging,
 * DragUpdate re-lays the pool while dragging, and UpdateIndex picks the landing page and flick
 * direction. AddNode and AddNodeRange append data and build or refresh the pool, so callers add
 * data after the prefab and content are set.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Loop版
/// Swipeでページをめくるやつの無限拡張版
/// </summary>
public class SnapScrollRectLoop : SnapScrollRect
{
	//=================================================
	// 　定数
	//=================================================
	private const int MIN_VISIBLE_COUNT = 3;

	//=================================================
	// 　変数
	//=================================================
	[SerializeField] private GameObject m_LoopNodePrefab = null;	//!< ループ用ノード.
	/// <summary>
	/// The property setter raises values below MIN_VISIBLE_COUNT to it; the serialized value is
	/// used as stored.
	/// </summary>
	[SerializeField] private int m_VisibleHorizontalCount = MIN_VISIBLE_COUNT;	//!< 表示スロット数.
	[SerializeField] private float m_Space = 0.0f;                              //!< Nodeの間隔.
	/// <summary>
	/// How many pool slots UpdateNode places behind the current page; the rest go at and ahead of
	/// it.
	/// </summary>
	[SerializeField] private int m_BackCount = 0;                               //!< 中央より後ろのNode数.

	private int m_SnapHIndex = 0;
	private int m_SnapVIndex = 0;
	/// <summary>
	/// One entry per logical page; its count is the modulus for every wrap in this class, and most
	/// methods stop when it is empty.
	/// </summary>
	private List<object> m_NodeInitInfo = new List<object>();
	/// <summary>
	/// The reused node pool, sized to VisibleHorizontalCount by UpdateVisibleNodeCount.
	/// </summary>
	private List<ILoopNode> m_NodeList = new List<ILoopNode>();

	//=================================================
	// 　プロパティ
	//=================================================
	/// <summary>
	/// 水平方向の位置を取得/設定.
	/// </summary>
	public override int HorizontalIndex
	{
		get { return base.HorizontalIndex; }
		set
		{
			// 目標となる位置を更新
			m_TargetPosition = GetSnapPosition(value);

			if(m_NodeInitInfo.Count <= 0)
			{
				return;
			}

			// 負の場合は最大値へ
			while(value < 0)
			{
				// Wraps negatives into range, e.g. -1 with 5 entries becomes 4.
				value += m_NodeInitInfo.Count;
			}

			// インデックスを最大値以内に制限
			value %= m_NodeInitInfo.Count;

			// インデックスを更新
			m_HIndex = value;

			// 表示中のページを変更
			UpdatePageIndex();

			// 左右のボタンの表示を更新
			UpdateLeftRightButton();
		}
	}

	/// <summary>
	/// 垂直方向の位置を取得/設定.
	/// </summary>
	public override int VerticalIndex
	{
		get { return base.VerticalIndex; }
		set
		{
			// 目標となる位置を更新
			m_TargetPosition = GetSnapPosition(value);

			if(m_NodeInitInfo.Count <= 0)
			{
				return;
			}

			// 負の場合は最大値へ
			while(value < 0)
			{
				value += m_NodeInitInfo.Count;
			}

			// インデックスを最大値以内に制限
			value %= m_NodeInitInfo.Count;

			// インデックスを更新
			m_VIndex = value;
		}
	}

	/// <summary>
	/// Prefabサイズ
	/// </summary>
	private Vector2 PrefabSize
	{
		get
		{
			if(m_LoopNodePrefab == null)
			{
				return Vector2.zero;
			}

			// Assumes the prefab root has a RectTransform.
			return (m_LoopNodePrefab.transform as RectTransform).sizeDelta;
		}
	}

	/// <summary>
	/// 横表示数.
	/// </summary>
	public int VisibleHorizontalCount
	{
		get{ return m_VisibleHorizontalCount; }
		set
		{
			// MIN_VISIBLE_COUNT未満を設定しようとした場合、MIN_VISIBLE_COUNTを設定.
			m_VisibleHorizontalCount = Mathf.Max(value,MIN_VISIBLE_COUNT); 
			// E.g. setting 1 stores 3, then rebuilds or trims the pool.
			OnUpdateVisibleNodeCount();
		}
	}

	public int BackCount
	{
		get{ return m_BackCount; }
		// Does not re-lay the pool; the new value takes effect at the next UpdateNode.
		set { m_BackCount = value; }
	}

	//=================================================
	// 　更新処理
	//=================================================
	/// <summary>
	/// スナップ位置まで更新
	/// </summary>
	protected override void SnapUpdate()
	{
		//ドラッグ中は動かさない
		if(m_IsDragging == true)
		{
			return;
		}

		//すでに目的地にいる場合
		if(normalizedPosition == m_TargetPosition)
		{
			return;
		}

		if(m_NodeInitInfo.Count <= 0)
		{
			return;
		}

		// 徐々に目的地へ近づける
		normalizedPosition = Vector2.Lerp(normalizedPosition, m_TargetPosition, Smooth * Time.deltaTime);

		// 現在のIndex計算
		int posIndexH = 0;
		int posIndexV = 0;
		if(normalizedPosition.x >= 0.0f)
		{
			// Rounds half away from zero: 1.4 gives 1, -1.6 gives -2, so pages stay evenly spaced
			// on both sides of zero.
			posIndexH = (int)(normalizedPosition.x + 0.5f);
		}
		else
		{
			posIndexH = (int)(normalizedPosition.x - 0.5f);
		}

		if(normalizedPosition.y >= 0.0f)
		{
			posIndexV = (int)(normalizedPosition.y + 0.5f);
		}
		else
		{
			posIndexV = (int)(normalizedPosition.y - 0.5f);
		}

		int hIndex = posIndexH;
		int vIndex = posIndexV;
		while(hIndex < 0)
		{
			hIndex += m_NodeInitInfo.Count;
		}
		hIndex %= m_NodeInitInfo.Count;

		while(vIndex < 0)
		{
			vIndex += m_NodeInitInfo.Count;
		}
		vIndex %= m_NodeInitInfo.Count;

		//位置が変わった場合
		if(posIndexH != m_LastHIndex || posIndexV != m_LastVIndex)
		{
			// Indexを更新
			m_LastHIndex = posIndexH;
			m_LastVIndex = posIndexV;

			// Nodeを更新
			if(horizontal == true)
			{
				// Nodes are laid out from the raw index so they continue past either end of the
				// data.
				UpdateNode(posIndexH);
			}
			else if(vertical == true)
			{
				UpdateNode(posIndexV);
			}
		}

		//ある程度目的地に近づいたら最終調整
		if(Vector2.Distance(normalizedPosition, m_TargetPosition) < 0.0009f)
		{
			//最終調整
			normalizedPosition = m_TargetPosition;

			//ページ切り替え検知コールバック
			if(OnChangePageEndCallback != null)
			{
				OnChangePageEndCallback(m_HIndex);
			}
		}
	}

	/// <summary>
	/// スワイプ中の更新
	/// </summary>
	protected override void DragUpdate()
	{
		// ドラッグ中以外は処理しない
		if(m_IsDragging == false)
		{
			return;
		}

		if(m_NodeInitInfo.Count <= 0)
		{
			return;
		}

		// 現在のIndex計算
		int posIndexH = 0;
		int posIndexV = 0;
		if(normalizedPosition.x >= 0.0f)
		{
			posIndexH = (int)(normalizedPosition.x + 0.5f);
		}
		else
		{
			posIndexH = (int)(normalizedPosition.x - 0.5f);
		}

		if(normalizedPosition.y >= 0.0f)
		{
			posIndexV = (int)(normalizedPosition.y + 0.5f);
		}
		else
		{
			posIndexV = (int)(normalizedPosition.y - 0.5f);
		}

		int hIndex = posIndexH;
		int vIndex = posIndexV;
		while(hIndex < 0)
		{
			hIndex += m_NodeInitInfo.Count;
		}
		hIndex %= m_NodeInitInfo.Count;

		while(vIndex < 0)
		{
			vIndex += m_NodeInitInfo.Count;
		}
		vIndex %= m_NodeInitInfo.Count;

		//位置が変わった場合
		if(posIndexH != m_LastHIndex || posIndexV != m_LastVIndex)
		{
			// Indexを更新
			m_LastHIndex = posIndexH;
			m_LastVIndex = posIndexV;

			// Nodeを更新
			if(horizontal == true)
			{
				UpdateNode(posIndexH);
			}
			else if(vertical == true)
			{
				UpdateNode(posIndexV);
			}

			// 指定のページに達した
			if(OnChangePageAtDraggingCallback != null)
			{
				// Reports wrapped indexes, e.g. raw page 7 with 5 entries reports 2.
				OnChangePageAtDraggingCallback(hIndex,vIndex);
			}
		}
	}

	/// <summary>
	/// 現在のページインデックスを更新
	/// </summary>
	protected override void UpdateIndex()
	{
		if(m_NodeInitInfo.Count <= 0)
		{
			return;
		}

		// 現在のIndex計算
		int posIndexH = 0;
		int posIndexV = 0;
		if(normalizedPosition.x >= 0.0f)
		{
			posIndexH = (int)(normalizedPosition.x + 0.5f);
		}
		else
		{
			posIndexH = (int)(normalizedPosition.x - 0.5f);
		}

		if(normalizedPosition.y >= 0.0f)
		{
			posIndexV = (int)(normalizedPosition.y + 0.5f);
		}
		else
		{
			posIndexV = (int)(normalizedPosition.y - 0.5f);
		}

		int hIndex = posIndexH;
		int vIndex = posIndexV;

		int lastHIndex = m_HIndex;
		int lastVIndex = m_VIndex;

		// 横スクロールの際の処理
		if(horizontal == true && HorizontalPages > 0)
		{
			// 現在のページから指定サイズ以上に傾けられたら、次のページへスクロール
			if(hIndex == m_HIndex)
			{
				// If the rounded position has not left the current page, a drag of at least
				// m_HFlickPix pixels from the touch start still turns one page; dragging left, a
				// negative distance, goes to the next page.
				float dist = Input.mousePosition.x - m_TouchBeginPosition.x;
				if(dist <= -m_HFlickPix)
				{
					hIndex++;
				}
				else if(dist >= m_HFlickPix)
				{
					hIndex--;
				}

				// Carries the flick result into the raw index so the page-change check below sees
				// it.
				posIndexH = hIndex;
			}

			while(hIndex < 0)
			{
				hIndex += m_NodeInitInfo.Count;
			}
			hIndex %= m_NodeInitInfo.Count;

			m_HIndex = hIndex;
		}

		// 縦スクロールの際の処理
		if(vertical == true && VerticalPages > 0)
		{
			// 現在のページから指定サイズ以上に傾けられたら、次のページへスクロール
			if(vIndex == m_VIndex)
			{
				float dist = Input.mousePosition.y - m_TouchBeginPosition.y;
				if(dist <= -m_VFlickPix)
				{
					vIndex++;
				}
				else if(dist >= m_VFlickPix)
				{
					vIndex--;
				}

				posIndexV = vIndex;
			}

			while(vIndex < 0)
			{
				vIndex += m_NodeInitInfo.Count;
			}
			vIndex %= m_NodeInitInfo.Count;

			m_VIndex = vIndex;
		}

		// ページ切り替えがあった際の処理
		if(posIndexH != lastHIndex ||
			posIndexV != lastVIndex)
		{
			// スナップする
			if(horizontal == true)
			{
				// Shifts the view by whole pages so the raw position matches the wrapped page,
				// e.g. 5 entries, raw page 5 at 5.2 becomes page 0 at 0.2, keeping the position
				// near the data range.
				int diffH = hIndex - posIndexH;
				normalizedPosition = new Vector2(normalizedPosition.x + diffH,normalizedPosition.y);
				// Re-lays the pool from the wrapped page because the shift above moved the view
				// there.
				UpdateNode(m_HIndex);
			}
			else if(vertical == true)
			{
				int diffV = vIndex - posIndexV;
				normalizedPosition = new Vector2(normalizedPosition.x,normalizedPosition.y + diffV);
				UpdateNode(m_VIndex);
			}

			// ページ切り替え検知コールバック
			if(OnChangePageCallback != null)
			{
				OnChangePageCallback(m_HIndex,m_VIndex);
			}

			// 表示中のページを変更
			UpdatePageIndex();

			// 左右のボタンの表示を更新
			UpdateLeftRightButton();
		}
	}

	/// <summary>
	/// Sanpする対象の座標を取得する.
	/// </summary>
	protected override Vector2 GetSnapPosition()
	{
		// Snaps only on axes that have pages; the other axis keeps its current position.
		return new Vector2(
			(horizontal == true && HorizontalPages > 0) ? m_HIndex : normalizedPosition.x,
			(vertical == true && VerticalPages > 0) ? m_VIndex : normalizedPosition.y);
	}

	/// <summary>
	/// Sanpする対象の座標を取得する.
	/// </summary>
	/// <param name="positionIndex">対象とする位置.</param>
	private Vector2 GetSnapPosition(int positionIndex)
	{
		// Same rule as the override above, but with an explicit raw page instead of the stored
		// index.
		return new Vector2(
			(horizontal == true && HorizontalPages > 0) ? positionIndex : normalizedPosition.x,
			(vertical == true && VerticalPages > 0) ? positionIndex : normalizedPosition.y);
	}

	/// <summary>
	/// ノードを追加
	/// </summary>
	/// <param name="nodeInitInfo">表示情報.</param>
	public void AddNode(object nodeInitInfo)
	{
		// Each call refreshes the whole pool, so AddNodeRange is the single-refresh path for many
		// entries.
		m_NodeInitInfo.Add(nodeInitInfo);
		UpdateVisibleNodeCount();
	}

	/// <summary>
	/// ノードを複数追加
	/// </summary>
	/// <param name="nodeInitInfoList">表示情報.</param>
	public void AddNodeRange(object[] nodeInitInfoList)
	{
		// A null array throws from List.AddRange.
		m_NodeInitInfo.AddRange(nodeInitInfoList);
		UpdateVisibleNodeCount();
	}

	/// <summary>
	/// 表示数が更新された場合.
	/// </summary>
	private void OnUpdateVisibleNodeCount()
	{
		UpdateVisibleNodeCount();
	}

	/// <summary>
	/// コンテンツサイズを更新.
	/// </summary>
	private void UpdateContentSize()
	{
		// Does nothing until viewport, content and prefab are all assigned.
		if(viewport == null || content == null || m_LoopNodePrefab == null)
		{
			return;
		}

		//Prefabのサイズにスペースを足す
		RectTransform prefabRect = m_LoopNodePrefab.transform as RectTransform;
		// Content becomes one cell: prefab size plus spacing on both axes, the same step
		// UpdateNode uses between nodes.
		content.sizeDelta = new Vector2(prefabRect.sizeDelta.x + m_Space,prefabRect.sizeDelta.y + m_Space);
		float unn = content.sizeDelta.y*0.109375f;

		//範囲も同じくらいにする
		viewport.sizeDelta = Vector2.zero;
		viewport.localPosition = new Vector3(-content.sizeDelta.x * 0.5f,content.sizeDelta.y * 0.5f-unn);
	}

	/// <summary>
	/// ノードの表示数を更新.
	/// </summary>
	private void UpdateVisibleNodeCount()
	{
		// ノードがない場合は何もしない
		if(m_LoopNodePrefab == null)
		{
			return;
		}

		// すでに最大値が設定されている場合は表示のみ更新
		if(m_NodeList.Count == VisibleHorizontalCount)
		{
			if(horizontal == true)
			{
				UpdateNode(m_HIndex);
			}
			else if(vertical == true)
			{
				UpdateNode(m_VIndex);
			}
			return;
		}

		// ノードサイズに応じて中身の大きさを変更
		UpdateContentSize();

		// 足りない場合は新たに生成
		while(m_NodeList.Count < VisibleHorizontalCount)
		{
			int addedIndex = m_NodeList.Count;

			// インスタンス生成
			GameObject instance = Instantiate<GameObject>(m_LoopNodePrefab);

			// 機能確認
			ILoopNode node = instance.GetComponent<ILoopNode>();
			// Stops building when the prefab has no ILoopNode component; the pool stays short and
			// a later call tries again because the count still differs.
			if(node == null)
			{
				return;
			}

			// 親子付け
			instance.transform.SetParent(content, false);
			if(instance.activeSelf == false)
			{
				instance.SetActive(true);
			}

			// コンポーネント保持
			m_NodeList.Add(node);
		}

		// ノードが多い場合は後ろから破棄
		while(m_NodeList.Count > VisibleHorizontalCount)
		{
			// Trims from the end so the leading slots, laid out from the current page, are kept.
			MonoBehaviour behaviour = m_NodeList[m_NodeList.Count - 1] as MonoBehaviour;
			if(behaviour != null)
			{
				Destroy(behaviour.gameObject);
			}

			m_NodeList.RemoveAt(m_NodeList.Count - 1);
		}

		// 状態を更新
		if(horizontal == true)
		{
			UpdateNode(m_HIndex);
		}
		else if(vertical == true)
		{
			UpdateNode(m_VIndex);
		}
	}

	/// <summary>
	/// ノードの表示内容を更新
	/// </summary>
	/// <param name="startIndex">表示開始Index.</param>
	private void UpdateNode(int startIndex)
	{
		if(m_NodeInitInfo.Count <= 0)
		{
			return;
		}

		// ノードのサイズ
		Vector2 prefabSize = PrefabSize;

		for(int i=0; i<m_NodeList.Count; ++i)
		{
			// 表示位置を計算
			int posIndex = 0;
			// The first VisibleHorizontalCount minus BackCount slots run forward from startIndex
			// and the rest sit behind it, e.g. 5 slots, 2 back, start 10 gives pages 10, 11, 12,
			// then 8, 9.
			if (i < (VisibleHorizontalCount - BackCount))
			{
				posIndex = startIndex + i;
			}
			else
			{
				int offset = i - (VisibleHorizontalCount - BackCount);
				posIndex = startIndex - m_BackCount + offset;
			}

			// 初期化情報と実際に表示する位置
			int nodeInitIndex = posIndex;
			// Wraps the raw page into the data range, e.g. -1 with 4 entries uses entry 3.
			while(nodeInitIndex < 0)
			{
				nodeInitIndex += m_NodeInitInfo.Count;
			}
			nodeInitIndex %= m_NodeInitInfo.Count;
			// The node gets the raw page so it can tell repeated copies of the same entry apart.
			m_NodeList[i].UpdateNode(m_NodeInitInfo[nodeInitIndex],posIndex);

			// 位置を更新
			MonoBehaviour nodeBehaviour = m_NodeList[i] as MonoBehaviour;
			if(horizontal == true)
			{
				// Placed at cell width times raw page, which can be negative, so nodes line up
				// continuously in both directions.
				nodeBehaviour.transform.localPosition = new Vector2((prefabSize.x + m_Space) * posIndex,0);
			}
			else if(vertical == true)
			{
				nodeBehaviour.transform.localPosition = new Vector2(0,(prefabSize.y + m_Space) * posIndex);
			}
		}
	}

	/// <summary>
	/// すべてのノードを状態に合わせて描きなおす.
	/// </summary>
	public void ReUpdateAll()
	{
		// Re-runs each pooled node's own refresh without changing layout or assigned data.
		for(int i=0; i<m_NodeList.Count; ++i)
		{
			m_NodeList[i].ReUpdate();
		}
	}

	//=================================================
	// 　サブクラス
	//=================================================
	/// <summary>
	/// SnapScrollRectで使用するノードが実装するインターフェース.
	/// </summary>
	public interface ILoopNode
	{
		/// <summary>
		/// 位置インデックスを指定して、初期化情報から表示する.
		/// </summary>
		/// <param name="info">初期化情報.</param>
		/// <param name="positionIndex">位置インデックス.</param>
		void UpdateNode(object info,int positionIndex);

		/// <summary>
		/// 自分自身を再更新する.
		/// </summary>
		void ReUpdate();

		/// <summary>
		/// 位置インデックスの更新
		/// </summary>
		/// <param name="positionIndex">Position index.</param>
		void SetPositionIndex(int positionIndex);

		/// <summary>
		/// 位置インデックスの取得
		/// </summary>
		/// <returns>The position index.</returns>
		int GetPositionIndex();
	}
}
