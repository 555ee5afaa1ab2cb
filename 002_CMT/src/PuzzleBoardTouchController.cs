/*
 * Turns pointer events into board cell indexes. It sends the press, one swipe per press and the
 * release either to the item in use at press time or to the board manager. A press off the board
 * is stored as -1, so the later drag and release do nothing.
 */
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// 盤面のタッチ操作。押したマス、隣のマスへのドラッグ、指を離したことを盤面へ送る
/// (アイテム使用中は押した時のアイテムへ送る)。
/// </summary>
[RequireComponent(typeof(PointerEventBridge))]
public class PuzzleBoardTouchController : MonoBehaviour
{
	/// <summary>
	/// コマを並べる親(タッチ位置を盤面の座標に直す基準)
	/// </summary>
	[SerializeField]
	private Transform m_PieceParent = null;

	// 押しているマス(-1: 押していない)
	private int m_SelectIndex = -1;
	// 押した時に使用中だったアイテム
	private PuzzleItemBase m_Item = null;
	// 隣のマスへドラッグしたか(していなければタップ)
	private bool m_IsMoved = false;

	private void Awake()
	{
		// RequireComponent adds the bridge, so it is present when Awake wires the three callbacks.
		PointerEventBridge bridge = GetComponent<PointerEventBridge>();
		bridge.onPointerDown = OnPointerDown;
		bridge.onDrag = OnDrag;
		bridge.onPointerUp = OnPointerUp;
	}

	/// <summary>
	/// 画面上の位置のマス(盤面の外は -1)
	/// </summary>
	private int GetBoardIndex(Vector2 screenPosition)
	{
		// The factor 100 undoes the 0.01 scale applied when board positions become local
		// positions.
		Vector2 position = m_PieceParent.InverseTransformPoint(Camera.main.ScreenToWorldPoint(screenPosition)) * 100f;
		// コマはマスの中心に置かれるので、半マスずらしてマスの左下を基準にする
		position += Vector2.one * (PuzzleSetting.BOARD_BASE_PIECE_SIZE * 0.5f);
		return PuzzlePointData.GetBoardIndexByPosition(position, true);
	}

	private void OnPointerDown(PointerEventData eventData)
	{
		m_SelectIndex = GetBoardIndex(eventData.position);
		// The item is captured at press time, so the whole gesture keeps going to it even if the
		// item in use changes.
		m_Item = PuzzleItemBase.UsingItem;
		m_IsMoved = false;
		if (m_SelectIndex < 0)
		{
			return;
		}
		if (m_Item != null)
		{
			m_Item.OnSelectBoard(m_SelectIndex);
		}
		else
		{
			SingletonMonoBehaviour<PuzzleBoardManager>.GetInstance().OnSelectPiece(m_SelectIndex);
		}
	}

	private void OnDrag(PointerEventData eventData)
	{
		// m_IsMoved allows only one swap per press.
		if (m_SelectIndex < 0 || m_IsMoved)
		{
			return;
		}
		int index = GetBoardIndex(eventData.position);
		if (index < 0 || index == m_SelectIndex)
		{
			return;
		}
		// 押したマスから大きく動いた向きの隣のマスと入れ替える
		int dx = PuzzlePointData.GetLineX(index) - PuzzlePointData.GetLineX(m_SelectIndex);
		int dy = PuzzlePointData.GetLineY(index) - PuzzlePointData.GetLineY(m_SelectIndex);
		// Example: pressed cell at column 2 row 3 with the finger now at column 4 row 2 gives dx 2
		// and dy -1. The larger dx wins, so the target is one cell right. Ties go horizontal.
		int target = (Mathf.Abs(dx) >= Mathf.Abs(dy)) ? PuzzlePointData.ShiftBoardIndex(m_SelectIndex, (dx > 0) ? 1 : -1, 0) : PuzzlePointData.ShiftBoardIndex(m_SelectIndex, 0, (dy > 0) ? 1 : -1);
		m_IsMoved = true;
		if (m_Item != null)
		{
			m_Item.OnReplaceBoard(m_SelectIndex, target);
		}
		// アイテムと同じく、盤面が入力待ちの時だけ入れ替える(連鎖中のスワイプは受けない)
		else if (SingletonMonoBehaviour<PuzzleBoardManager>.GetInstance().IsWaitingInputPhase())
		{
			SingletonMonoBehaviour<PuzzleBoardManager>.GetInstance().DoReplacePiece(m_SelectIndex, target, target, true);
		}
	}

	private void OnPointerUp(PointerEventData eventData)
	{
		// State is copied and cleared first, so the next press starts fresh whatever the callbacks
		// below do.
		int index = m_SelectIndex;
		PuzzleItemBase item = m_Item;
		m_SelectIndex = -1;
		m_Item = null;
		if (index < 0)
		{
			return;
		}
		if (item != null)
		{
			// タップは離す前に送る(棒は同じ押下で選んだ中心へのタップを無視し、離した時に次の選択を待つ)
			if (!m_IsMoved)
			{
				item.OnClickBoard(index);
			}
			item.OnReleaseBoard(index);
			return;
		}
		PuzzleBoardManager boardManager = SingletonMonoBehaviour<PuzzleBoardManager>.GetInstance();
		boardManager.OnReleasePiece(index);
		// タップはスキルコマの発動
		if (!m_IsMoved)
		{
			boardManager.OnClickPiece(index);
		}
	}
}
