/*
 * ScrollRect that tells IScrollTouchObject components inside its content which scroll rect they
 * belong to, and tells a press from a drag. A gesture counts as a drag once the pointer travels
 * ENABLE_DRAG_DISTANCE pixels from where it began: the selected object then gets
 * OnDragFromScrollRect once, and otherwise OnClickFromScrollRect when the drag ends. m_NodeCount
 * caches the child count; Update rescans all children when the real count differs, so AddNode and
 * RemoveNode keep the cache in step.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// ScrollRectにタッチ処理を付けてみる
/// </summary>
public class TouchScrollRect : ScrollRect
{
	//--------------------------------------
	// 定数
	//--------------------------------------
	/// <summary>
	/// ドラッグの判定条件
	/// </summary>
	public const float ENABLE_DRAG_DISTANCE = 5f;

	//--------------------------------------
	// 変数
	//--------------------------------------
	protected int m_NodeCount;
	/// <summary>
	/// Set once the threshold is crossed and held until the gesture ends; exposed as IsDragging.
	/// </summary>
	protected bool m_EnableDragging;
	protected IScrollTouchObject m_SelectedTouchObject;

	private Vector2 m_DragStartPosition;
	/// <summary>
	/// Guards OnDrag and OnEndDrag so only drags that began on this rect are handled.
	/// </summary>
	protected bool m_UserDragging;

	//--------------------------------------
	/// <summary>
	/// Update.
	/// </summary>
	protected virtual void Update()
	{
		if(content == null)
		{
			return;
		}

		// 子の数が変わってたら、親をセットしなおす
		if(m_NodeCount != content.childCount)
		{
			// Catches children added or removed without AddNode or RemoveNode, e.g. reparented
			// directly.
			UpdateReferenceScrollRect();
		}
	}

	//--------------------------------------
	/// <summary>
	/// ボタンクリック処理を取る渡す
	/// </summary>
	/// <param name="obj">Object.</param>
	public void SetSelectedTouchObject(IScrollTouchObject obj)
	{
		m_SelectedTouchObject = obj;
	}

	//--------------------------------------
	/// <summary>
	/// キャッシュを更新
	/// </summary>
	private void UpdateReferenceScrollRect()
	{
		// Zeroed first so a missing content leaves the cache at 0.
		m_NodeCount = 0;
		if(content == null)
		{
			return;
		}

		// 登録をすべてクリアして入れ直し
		for(int i=content.childCount-1; i>=0; --i)
		{
			SetReferenceScrollRect(content.GetChild(i).gameObject,this);
		}

		// ノード数を更新
		m_NodeCount = content.childCount;
	}

	/// <summary>
	/// OBJにReferencedTouchScrollRectがあれば設定する.
	/// </summary>
	/// <param name="obj">OBJ.</param>
	/// <param name="rect">Rect.</param>
	protected virtual void SetReferenceScrollRect(GameObject obj,TouchScrollRect rect)
	{
		if(obj == null)
		{
			return;
		}

		// Includes the object itself; inactive children are not returned by this overload and stay
		// unregistered.
		IScrollTouchObject[] touchArray = obj.GetComponentsInChildren<IScrollTouchObject>();
		if(touchArray == null)
		{
			return;
		}
		for (int i=0; i<touchArray.Length; ++i)
		{
			IScrollTouchObject touchObj = touchArray[i];
			touchObj.SetTouchScrollRect(rect);
		}
	}

	/// <summary>
	/// ノードを追加
	/// </summary>
	/// <param name="obj">Object.</param>
	public virtual bool AddNode(GameObject obj)
	{
		// 機能しない場合は失敗
		if(obj == null)
		{
			return false;
		}

		// 機能しない場合は失敗
		if(content == null)
		{
			return false;
		}

		// 子として追加
		obj.transform.SetParent(content,false);
		SetReferenceScrollRect(obj,this);

		// 追加時はノード数を増やす
		m_NodeCount++;

		return true;
	}

	/// <summary>
	/// ノードを除去.
	/// </summary>
	/// <param name="obj">Object.</param>
	/// <param name="parent">Parent.</param>
	public virtual bool RemoveNode(GameObject obj,Transform parent = null)
	{
		// 機能しない場合は失敗
		if(obj == null)
		{
			return false;
		}

		// 機能しない場合は失敗
		if(content == null)
		{
			return false;
		}

		// 子がいなかったら処理しない
		if(content.childCount <= 0)
		{
			return false;
		}

		// 除去するノードを検索
		for(int i=0,max=content.childCount; i<max; ++i)
		{
			// Searches direct children only; a nested object is not found and false is returned.
			if(obj.Equals(content.GetChild(i).gameObject))
			{
				// 親を指定のものに
				obj.transform.SetParent(parent,false);
				// Clears the node's back-reference to this scroll rect.
				SetReferenceScrollRect(obj,null);

				// 除去した際はノード数を減らす
				m_NodeCount--;
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// ノード削除.
	/// DestroyするかNonActiveにするかはフラグで.
	/// </summary>
	/// <param name="isDestroy">破棄するかどうか.</param>
	public virtual void ClearAll(bool isDestroy)
	{
		// 機能できない場合は処理しない
		if(content == null)
		{
			return;
		}

		// 対象がいない場合は処理しない
		if(content.childCount <= 0)
		{
			return;
		}

		if(isDestroy == true)
		{
			// Destroy takes effect at the end of the frame, so the count is zeroed now to match
			// the state after that.
			for(int i=content.childCount-1; i>=0; --i)
			{
				Transform child = content.GetChild(i);
				if(child == null)
				{
					continue;
				}
				Destroy(child.gameObject);
			}

			// すべて削除した際はノード数を0にする
			m_NodeCount = 0;
		}
	}

	/// <summary>
	/// スクロール中
	/// </summary>
	public bool IsDragging
	{
		get { return m_EnableDragging; }
	}

	//--------------------------------------
	// イベント
	//--------------------------------------
	/// <summary>
	/// ドラッグ開始.
	/// </summary>
	/// <param name="eventData">Event data.</param>
	public override void OnBeginDrag(PointerEventData eventData)
	{
		base.OnBeginDrag(eventData);
		m_UserDragging = true;
		// Start point for the drag-distance check in OnDrag.
		m_DragStartPosition = eventData.position;
		m_EnableDragging = false;
	}

	/// <summary>
	/// ドラッグ中
	/// </summary>
	/// <param name="eventData">Event data.</param>
	public override void OnDrag(PointerEventData eventData)
	{
		// 触ってなかったら処理しない
		if(m_UserDragging == false)
		{
			return;
		}

		base.OnDrag(eventData);

		// ドラッグしていない場合、ドラッグ開始判定
		if(m_EnableDragging == false)
		{
			// 判定条件
			float distance = Vector2.Distance(m_DragStartPosition,eventData.position);
			// E.g. 3 px from the start is still a press, 6 px makes it a drag for the rest of the
			// gesture.
			m_EnableDragging = distance >= ENABLE_DRAG_DISTANCE;

			// 初めてドラッグが有効になった場合はイベントで通知
			if(m_EnableDragging == true && m_SelectedTouchObject != null)
			{
				// Runs only on the frame the threshold is first crossed, so the object is told
				// once per gesture.
				m_SelectedTouchObject.OnDragFromScrollRect();
			}
		}
	}

	/// <summary>
	/// ドラッグ終了
	/// </summary>
	/// <param name="eventData">Event data.</param>
	public override void OnEndDrag(PointerEventData eventData)
	{
		// 触ってなかったら処理しない
		if(m_UserDragging == false)
		{
			return;
		}

		base.OnEndDrag(eventData);
		m_UserDragging = false;

		// ドラッグしていない場合、クリック.
		if(m_EnableDragging == false && m_SelectedTouchObject != null)
		{
			// Sent only if the threshold was never crossed during this gesture.
			m_SelectedTouchObject.OnClickFromScrollRect();
		}

		// The selection lasts one gesture; the object must call SetSelectedTouchObject again on
		// the next touch.
		m_SelectedTouchObject = null;
		m_DragStartPosition = Vector2.zero;
		m_EnableDragging = false;
	}
}
