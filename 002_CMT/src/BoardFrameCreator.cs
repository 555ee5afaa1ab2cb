/*
 * Builds border and fill images around the enabled cells of a 9-column grid whose scanned rows are
 * 1 to 9, indexed y * 9 + x. CreateFrame tries all eight corner kinds on every enabled cell
 * through SearchFrameRect. Each SearchFrameRect call draws one straight edge and then recurses
 * into the corner where that edge ends, so one successful call traces a whole outline. A per-cell
 * int of flags (frameBits), numbered by FrameKind values, records which edges and corners are
 * already drawn, so no outline is traced twice. Afterwards each horizontal run of enabled cells
 * gets one tiled center image, and Create instantiates every image under the stored parent.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class BoardFrameCreator : SingletonMonoBehaviour<BoardFrameCreator> {

	/// <summary>
	/// Static flag: false from Initialize or Release until a CreateFrame pass finishes.
	/// </summary>
	public static bool m_CreateEndFlg = false;
	/// <summary>
	/// Values 0-7 are the drawable corner pieces and index mFrameSprits and mFramePivot; Max (8) is
	/// the tiled center piece. Top..Right serve only as frameBits flag numbers for straight edges,
	/// and Top shares the value of Max, which is why the top-edge walk in SearchFrameEndIndex is
	/// written as case Max.
	/// </summary>
	public enum FrameKind : byte
	{
		FrameLeftTop,
		FrameRightTop,
		FrameLeftBottom,
		FrameRightBottom,
		ReverseLeftTop,
		ReverseRightTop,
		ReverseLeftBottom,
		ReverseRightBottom,
		Max,
		
		Top = Max,
		Bottom,
		Left,
		Right,
	};
	
	private float mHalfPieceSize;
	/// <summary>
	/// Half of the 66 step used per cell in the size sums, computed lazily: 33.
	/// </summary>
	private float HalfPieceSize
	{
		get
		{
			if(mHalfPieceSize <= 0.0f)
			{
				mHalfPieceSize = 66 * 0.5f; 
			}
			return mHalfPieceSize;
		}
	}
	/// <summary>
	/// The grid is 9 columns by 11 rows, but only rows MinY..MaxY (1-9) and columns 0-8 are ever
	/// scanned, so rows 0 and 10 are never read.
	/// </summary>
	private static int LengthH {
		get {
			return 9;
		}
	}
	private static int LengthV {
		get {
			return 9 + 2;
		}
	}
	private static int MinX {
		get {
			return 0; // 0
		}
	}
	private static int MaxX {
		get {
			return LengthH - 1; // 8
		}
	}
	private static int MaxY {
		get {
			return LengthV - 2; // 9
		}
	}
	private static int MinY {
		get {
			return 1; // 1
		}
	}
	
	/// <summary>
	/// Outer corners (Frame*) are pushed out by FRAME_SIZE - FRAME_IN_SIZE, which is 24 with these
	/// defaults. Inner corners (Reverse*) are pushed out by FRAME_IN_SIZE (12). The same amount is
	/// also added to each image's width and height.
	/// </summary>
	[SerializeField]float FRAME_SIZE = 36;
	[SerializeField]float FRAME_IN_SIZE = 12;
	[SerializeField]
	protected GameObject mSrcPrefab;
	
	/// <summary>
	/// Indexed by FrameKind, so it needs Max + 1 entries; slot Max is the center fill sprite, and
	/// leaving it empty skips the fill pass.
	/// </summary>
	[SerializeField]
	[Header("フレーム用画像")]
	private Sprite[]	mFrameSprits = new Sprite[(int)FrameKind.Max + 1];
	
	protected GameObject mOverridePrefab;
	
	/// <summary>
	/// Used instead of mFrameSprits whenever non-null, so it must follow the same FrameKind layout.
	/// </summary>
	private Sprite[]	mOverrideFrameSprits;
	
	protected Transform	mFrameParent;

	/** フレームリスト */
	protected List<BoardFrame> mFrameList = new List<BoardFrame>();
	
	/// <summary>
	/// フレームのpivotリスト
	/// </summary>
	protected readonly Vector2[] mFramePivot = new Vector2[]
	{new Vector2(0, 1),
	 new Vector2(1, 1),
	 new Vector2(0, 0),
	 new Vector2(1, 0),
	 new Vector2(1, 0),
	 new Vector2(0, 0),
	 new Vector2(1, 1),
	 new Vector2(0, 1),
	 new Vector2(0.5f, 0.5f),
	};
	
	protected override void Initialize()
	{
		// Only the tracking list is cleared; frame objects already created are not destroyed here.
		mFrameList.Clear();
		m_CreateEndFlg = false;
	}

	protected override void Release()
	{
		mFrameList.Clear();
		m_CreateEndFlg = false;
	}

	/// <summary>
	/// An empty sprite array is stored as null, so GetFrameSprite falls back to the serialized
	/// sprites. A null prefab likewise makes Create use mSrcPrefab.
	/// </summary>
	public void SetOverrideData(GameObject prefab, Sprite[] sprites) {
		mOverridePrefab = prefab;
		if(sprites != null && sprites.Length <= 0) {
			mOverrideFrameSprits = null;
			return;
		}
		mOverrideFrameSprits = sprites;
	}
	
	/// <summary>
	/// Does nothing without an instance. boardInfo is read at y * 9 + x for rows 1-9, so it needs
	/// at least 90 entries, and frameBits is sized to match it.
	/// </summary>
	public static void CreateFrame(BaseBoard[] boardInfo, Transform frameParent) {
		if(!SingletonMonoBehaviour<BoardFrameCreator>.IsExist) {
			return;
		}
		// Stored before any Create call, because Create parents every new image to it.
		SingletonMonoBehaviour<BoardFrameCreator>.instance.mFrameParent = frameParent;
		int[] frameBits = new int[boardInfo.Length];
		// Starts at 9, the first cell of row 1, and advances with x so it always equals y *
		// LengthH + x.
		int boardIndex = LengthH;
		for(int y = MinY; y <= MaxY; ++y) {
			for(int x = MinX; x <= MaxX; ++x) {
				if(IsEnableBoard(boardInfo[boardIndex])) {
					for(int kind = 0; kind < (int)FrameKind.Max; ++kind) {
						// Most of these calls return false at once. The first one that passes a
						// corner test traces the whole outline, and the flags it sets make later
						// calls on that outline return early.
						SingletonMonoBehaviour<BoardFrameCreator>.instance.SearchFrameRect((FrameKind)kind, boardInfo, x, y, frameBits, LengthH, LengthV);
					}
				}
				++boardIndex;
			}
		}

		// Fill pass: one tiled image per horizontal run of enabled cells.
		SingletonMonoBehaviour<BoardFrameCreator>.instance.CreateCenterRect(boardInfo, frameBits);
		m_CreateEndFlg = true;
	}

	/// <summary>
	/// A cell counts as board only when it exists and its IsUnableMaskBoard is true; null entries
	/// count as empty.
	/// </summary>
	private static bool IsEnableBoard(BaseBoard board) {
		if(board == null) {
			return false;
		}
		return board.IsUnableMaskBoard;
	}

	/// <summary>
	/// A side is an end when the cell lies on the grid limit there or when the neighbour on that
	/// side is not enabled; bottom is index - 9 and top is index + 9.
	/// </summary>
	private bool IsBottomEnd(BaseBoard[] boards, int boardIndex, int y) {
		if(y <= MinY) {
			return true;
		}
		return !IsEnableBoard(boards[boardIndex - LengthH]);
	}

	private bool IsTopEnd(BaseBoard[] boards, int boardIndex, int y) {
		if(y >= MaxY) {
			return true;
		}
		return !IsEnableBoard(boards[boardIndex + LengthH]);
	}

	private bool IsLeftEnd(BaseBoard[] boards, int boardIndex, int x) {
		if(x <= MinX) {
			return true;
		}
		return !IsEnableBoard(boards[boardIndex - 1]);
	}

	private bool IsRightEnd(BaseBoard[] boards, int boardIndex, int x) {
		if(x >= MaxX) {
			return true;
		}
		return !IsEnableBoard(boards[boardIndex + 1]);
	}

	private Sprite GetFrameSprite(FrameKind kind) {
		Sprite[] sprites = mOverrideFrameSprits;
		if(sprites == null) {
			sprites = mFrameSprits;
		}
		if(sprites == null) {
			return null;
		}
		return sprites[(int)kind];
	}
	
	/// <summary>
	/// startIndex is -1 outside a run, and because scanned indices start at 9, the &gt; 0 tests
	/// mean "inside a run". Example: row 1 with x = 2..5 enabled opens a run at 11 and closes it at
	/// 14 when x = 6 is empty.
	/// </summary>
	private void CreateCenterRect(BaseBoard[] boardInfo, int[] frameBits) {
		if(GetFrameSprite (FrameKind.Max) == null) {
			return;
		}

		int boardIndex = LengthH;
		for(int y = MinY; y <= MaxY; ++y) {
			int startIndex = -1;
			for(int x = MinX; x <= MaxX; ++x) {
				if(IsEnableBoard(boardInfo[boardIndex])) {
					if(startIndex < 0) {
						startIndex = boardIndex;
					}
				}else {
					if(startIndex > 0) {
						CreateCenterRect(frameBits, startIndex, boardIndex - 1);
						startIndex = -1;
					}
				}
				++boardIndex;
			}
			// Closes a run that reaches the right end of the row.
			if(startIndex > 0) {
				CreateCenterRect(frameBits, startIndex, boardIndex - 1);
				startIndex = -1;
			}
		}
	}
	
	/// <summary>
	/// Centers the image halfway between the two cell positions and sizes it to their distance plus
	/// 66 on each axis, so one cell gives 66 by 66. If cells are 66 apart, a run of four gives 264
	/// by 66.
	/// </summary>
	private void CreateCenterRect(int[] frameBits, int startIndex, int endIndex) {
		if(GetFrameSprite (FrameKind.Max) == null) {
			return ;
		}
		
		Vector3 startPos =  PuzzlePointData.GetBoardPosition(startIndex);
		Vector3 endPos = PuzzlePointData.GetBoardPosition(endIndex);
		Vector3 pos = new Vector3(startPos.x + (endPos.x - startPos.x) * 0.5f, startPos.y + (endPos.y - startPos.y) * 0.5f, 0);
		Vector2 size = new Vector2(Mathf.Abs(endPos.x - startPos.x) + 66, Mathf.Abs(endPos.y - startPos.y) + 66);
		Create( pos, FrameKind.Max, size.x, size.y );
	}
	
	/// <summary>
	/// Outer corners need the cell to be an end on both sides; inner (Reverse) corners need one end
	/// side plus an enabled diagonal neighbour. Bottom edges walk toward +x, right edges toward +y,
	/// top edges toward -x and left edges toward -y. The LengthH and LengthV parameters hide the
	/// static properties; callers pass the same values, and the helper methods still read the
	/// static ones.
	/// </summary>
	private bool SearchFrameRect(FrameKind kind, BaseBoard[] boardInfo, int x, int y, int[] frameBits, int LengthH, int LengthV) {
		if(boardInfo == null || frameBits == null) {
			return false;
		}
		int frameBitIndex = y * LengthH + x;
		int boardIndex = frameBitIndex;
		if(IsEnableBoard(boardInfo[frameBitIndex]) == false) {
			return false;
		}

		FrameKind searchKind;

		switch(kind) {
		case FrameKind.FrameLeftBottom :
		case FrameKind.ReverseRightBottom :
			// A bottom edge that is already flagged belongs to a traced outline; this check is
			// what ends the recursion.
			if(BitFlag.IsBitOn((int)FrameKind.Bottom, ref frameBits[frameBitIndex])) {
				return false;
			}

			if(IsBottomEnd(boardInfo, frameBitIndex, y) == false) {
				return false;
			}
			if(kind == FrameKind.FrameLeftBottom) {
				if(IsLeftEnd(boardInfo, frameBitIndex, x) == false) {
					return false;
				}
			}else {
				// ReverseRightBottom: the cell below is empty but the one below-left (index - 10)
				// is enabled.
				if(x <= MinX || y <= MinY) {
					return false;
				}
				if(IsEnableBoard(boardInfo[frameBitIndex - (LengthH + 1)]) == false) {
					return false;
				}
			}
			// Walks right along the bottom edge and leaves boardIndex on the run's last cell. The
			// result equals Bottom only when an input array is null, because every other path sets
			// a corner kind.
			searchKind = SearchFrameEndIndex(FrameKind.Bottom, boardInfo, frameBitIndex, frameBits, LengthH, LengthV, out boardIndex);
			if(searchKind == FrameKind.Bottom) {
				return false;
			}
			
			// Width follows the run's column distance while height stays at half a cell. For a run
			// over three columns (GetLineX differs by 2), width is 2*66 + 33 = 165, then 189 after
			// the 24 outer padding.
			Vector2 size = CalculateFrameSize(frameBitIndex, boardIndex);
			Vector3 position;
			if(kind == FrameKind.ReverseRightBottom) {
				// The inner corner is anchored on the cell below, pushed left and up by 33 + 12.
				position = CalculateFramePosition(frameBitIndex - LengthH, -1, 1, FRAME_IN_SIZE);
				size.x += FRAME_IN_SIZE;
				size.y += FRAME_IN_SIZE;
			}else {
				// The outer corner is anchored on the start cell, pushed 33 + 24 = 57 left and
				// down.
				position = CalculateFramePosition(frameBitIndex, -1, -1, FRAME_SIZE - FRAME_IN_SIZE);
				size.x += FRAME_SIZE - FRAME_IN_SIZE;
				size.y += FRAME_SIZE - FRAME_IN_SIZE;
			}

			Create( position, kind, size.x, size.y );
			FrameBitOn(kind, frameBits, frameBitIndex, boardIndex);
			// The next inner corner lies one column right and one row down of the last cell (index
			// - 8), where the left edge begins.
			if(searchKind == FrameKind.ReverseLeftBottom) {
				// 戻れ
				boardIndex -= (LengthH - 1);
			}
			// Grid x and y for the next corner are rebuilt from the index.
			SearchFrameRect(searchKind, boardInfo, boardIndex % LengthH, boardIndex / LengthH, frameBits, LengthH, LengthV);
			break;
		case FrameKind.FrameRightBottom :
		case FrameKind.ReverseRightTop :
			if(BitFlag.IsBitOn((int)FrameKind.Right, ref frameBits[frameBitIndex])) {
				return false;
			}

			if(IsRightEnd(boardInfo, frameBitIndex, x) == false) {
				return false;
			}
			if(kind == FrameKind.FrameRightBottom) {
				if(IsBottomEnd(boardInfo, frameBitIndex, y) == false) {
					return false;
				}
			}else {
				// ReverseRightTop needs the below-right neighbour (index - 8) enabled.
				if(x >= MaxX || y <= MinY) {
					return false;
				}
				if(IsEnableBoard(boardInfo[frameBitIndex + (1 - LengthH)]) == false) {
					return false;
				}
			}
			// Walks up the right side; the result is Right again only on null input.
			searchKind = SearchFrameEndIndex(FrameKind.Right, boardInfo, frameBitIndex, frameBits, LengthH, LengthV, out boardIndex);
			if(searchKind == FrameKind.Right) {
				return false;
			}
			size = CalculateFrameSize(frameBitIndex, boardIndex);
			if(kind == FrameKind.ReverseRightTop) {
				position = CalculateFramePosition(frameBitIndex + 1, -1, -1, FRAME_IN_SIZE);
				size.x += FRAME_IN_SIZE;
				size.y += FRAME_IN_SIZE;
			}else {
				position = CalculateFramePosition(frameBitIndex, +1, -1, FRAME_SIZE - FRAME_IN_SIZE);
				size.x += FRAME_SIZE - FRAME_IN_SIZE;
				size.y += FRAME_SIZE - FRAME_IN_SIZE;
			}
			Create( position, kind, size.x, size.y );
			FrameBitOn(kind, frameBits, frameBitIndex, boardIndex);
			// The next inner corner is one column right and one row up of the last cell (index +
			// 10).
			if(searchKind == FrameKind.ReverseRightBottom) {
				// 戻れ
				boardIndex += (LengthH + 1);
			}
			SearchFrameRect(searchKind, boardInfo, boardIndex % LengthH, boardIndex / LengthH, frameBits, LengthH, LengthV);
			break;
		case FrameKind.FrameRightTop :
		case FrameKind.ReverseLeftTop :
			if(BitFlag.IsBitOn((int)FrameKind.Top, ref frameBits[frameBitIndex])) {
				return false;
			}

			if(IsTopEnd(boardInfo, frameBitIndex, y) == false) {
				return false;
			}
			if(kind == FrameKind.FrameRightTop) {
				if(IsRightEnd(boardInfo, frameBitIndex, x) == false) {
					return false;
				}
			}else {
				if(x >= MaxX || y >= MaxY) {
					return false;
				}
				if(IsEnableBoard(boardInfo[frameBitIndex + (LengthH + 1)]) == false) {
					return false;
				}
			}
			// Passing Max selects the top-edge walk, since Top has the same value.
			searchKind = SearchFrameEndIndex(FrameKind.Max, boardInfo, frameBitIndex, frameBits, LengthH, LengthV, out boardIndex);
			if(searchKind == FrameKind.Max) {
				return false;
			}
			// The arguments are reversed because the walk moves toward lower columns; this keeps
			// the width positive.
			size = CalculateFrameSize(boardIndex, frameBitIndex);
			if(kind == FrameKind.ReverseLeftTop) {
				// Y方向が下から
				position = CalculateFramePosition(frameBitIndex + LengthH, +1, -1, FRAME_IN_SIZE);
				size.x += FRAME_IN_SIZE;
				size.y += FRAME_IN_SIZE;
			}else {
				position = CalculateFramePosition(frameBitIndex, +1, +1, FRAME_SIZE - FRAME_IN_SIZE);
				size.x += FRAME_SIZE - FRAME_IN_SIZE;
				size.y += FRAME_SIZE - FRAME_IN_SIZE;
			}
			Create( position, kind, size.x, size.y );
			FrameBitOn(kind, frameBits, frameBitIndex, boardIndex);
			// The next inner corner is one row up and one column left of the last cell (index +
			// 8).
			if(searchKind == FrameKind.ReverseRightTop) {
				// 戻れ
				boardIndex += (LengthH - 1);
			}
			SearchFrameRect(searchKind, boardInfo, boardIndex % LengthH, boardIndex / LengthH, frameBits, LengthH, LengthV);
			break;
		case FrameKind.FrameLeftTop:
		case FrameKind.ReverseLeftBottom:
			if(BitFlag.IsBitOn((int)FrameKind.Left, ref frameBits[frameBitIndex])) {
				return false;
			}

			if(IsLeftEnd(boardInfo, frameBitIndex, x) == false) {
				return false;
			}
			if(kind == FrameKind.FrameLeftTop) {
				if(IsTopEnd(boardInfo, frameBitIndex, y) == false) {
					return false;
				}
			}else {
				if(x <= MinX || y >= MaxY) {
					return false;
				}
				// ReverseLeftBottom needs the above-left neighbour (index + 8) enabled.
				if(IsEnableBoard(boardInfo[frameBitIndex + (LengthH - 1)]) == false) {
					return false;
				}
			}
			searchKind = SearchFrameEndIndex(FrameKind.Left, boardInfo, frameBitIndex, frameBits, LengthH, LengthV, out boardIndex);
			if(searchKind == FrameKind.Left) {
				return false;
			}
			// The arguments are reversed because the left walk moves toward lower rows.
			size = CalculateFrameSize(boardIndex, frameBitIndex);
			if(kind == FrameKind.ReverseLeftBottom) {
				position = CalculateFramePosition(frameBitIndex - 1, +1, +1, FRAME_IN_SIZE);
				size.x += FRAME_IN_SIZE;
				size.y += FRAME_IN_SIZE;
			}else {
				position = CalculateFramePosition(frameBitIndex, -1, +1, FRAME_SIZE - FRAME_IN_SIZE);
				size.x += FRAME_SIZE - FRAME_IN_SIZE;
				size.y += FRAME_SIZE - FRAME_IN_SIZE;
			}
			Create( position, kind, size.x, size.y );
			FrameBitOn(kind, frameBits, frameBitIndex, boardIndex);
			// The next inner corner is one row down and one column left of the last cell (index -
			// 10).
			if(searchKind == FrameKind.ReverseLeftTop) {
				// 戻れ
				boardIndex -= (LengthH + 1);
			}
			SearchFrameRect(searchKind, boardInfo, boardIndex % LengthH, boardIndex / LengthH, frameBits, LengthH, LengthV);
			break;
		}
		return true;
	}
	
	/// <summary>
	/// Flags every cell from startIndex through endIndex inclusive, so both ends must share a row
	/// or column. Equal GetLineX values step by ±9; otherwise the step is ±1. The sign comes from
	/// comparing the two ends.
	/// </summary>
	private void FrameBitOn(FrameKind kind, int[] frameBits, int startIndex, int endIndex) {
		if(startIndex == endIndex) {
			BitFlag.BitOn((int)kind, ref frameBits[startIndex]);
			return;
		}
		
		int startLine_x = PuzzlePointData.GetLineX(startIndex);
		int endLine_x = PuzzlePointData.GetLineX(endIndex);
		int startLine_y = PuzzlePointData.GetLineY(startIndex);
		int endLine_y = PuzzlePointData.GetLineY(endIndex);
		
		int add = 0;
		if(startLine_x == endLine_x) {
			if(startLine_y > endLine_y) {
				add = -LengthH;
			}else {
				add = LengthH;
			}
		}else if(startLine_x > endLine_x) {
			add = -1;
		}else {
			add = 1;
		}
		
		while(startIndex != endIndex) {
			BitFlag.BitOn((int)kind, ref frameBits[startIndex]);
			startIndex += add;
		}
		BitFlag.BitOn((int)kind, ref frameBits[endIndex]);
	}
	
	/// <summary>
	/// Multiplies the GetLineX and GetLineY differences by 66 and adds half a cell. toIndex must
	/// not lie before fromIndex on either axis; a one-cell run gives 33 by 33.
	/// </summary>
	private Vector2 CalculateFrameSize(int fromIndex, int toIndex) {
		Vector2 size = Vector2.zero;
		size.x = ((PuzzlePointData.GetLineX(toIndex) - PuzzlePointData.GetLineX(fromIndex)) * 66) + HalfPieceSize;
		size.y = ((PuzzlePointData.GetLineY(toIndex) - PuzzlePointData.GetLineY(fromIndex)) * 66) + HalfPieceSize;
		return size;
	}
	
	/// <summary>
	/// Moves the cell position by (33 + offsetSize) times the direction sign on each axis; the
	/// pivot chosen in Create then extends the image away from that point.
	/// </summary>
	private Vector3 CalculateFramePosition(int boardIndex, float xDir, float yDir, float offsetSize) {
		Vector3 pos = PuzzlePointData.GetBoardPosition(boardIndex);
		pos.x += (HalfPieceSize + offsetSize) * xDir;
		pos.y += (HalfPieceSize + offsetSize) * yDir;
		return pos;
	}
	
	/// <summary>
	/// Flags each cell along one edge with the edge's kind. It stops at the first cell that is
	/// disabled or past the limit, which is an outer corner, or that has a neighbour across the
	/// edge, which is an inner corner. endIndex is left on the last flagged cell, and the returned
	/// kind is the corner to trace next.
	/// </summary>
	private FrameKind SearchFrameEndIndex(FrameKind kind, BaseBoard[] boardInfo, int boardIndex, int[] frameBits, int LengthH, int LengthV, out int endIndex) {
		endIndex = boardIndex;
		if(boardInfo == null || frameBits == null) {
			return kind;
		}
		
		FrameKind searchKind = kind;
		
		int x = endIndex % LengthH;
		int y = endIndex / LengthH;
		
		switch(kind) {
			case FrameKind.Max :	// FrameLeftTop
				searchKind = FrameKind.FrameLeftTop;
				// Top edge toward -x: ends at an outer FrameLeftTop corner, or at an inner
				// ReverseRightTop corner when a cell lies above.
				for(x = x; x >= MinX; --x) {
					if(IsEnableBoard(boardInfo[endIndex]) == false) {
						break;
					}
					if(IsTopEnd(boardInfo, endIndex, y) == false) {
						searchKind = FrameKind.ReverseRightTop;
						break;
					}
					BitFlag.BitOn((int)FrameKind.Top, ref frameBits[endIndex]);
					--endIndex;
				}
				// Steps back from the cell that stopped the loop. Example: starting at x = 4 with
				// x = 2 empty flags 4 and 3, stops at 2, and leaves endIndex on 3.
				++endIndex;
				break;
			// Bottom edge toward +x: ends at an outer FrameRightBottom or an inner
			// ReverseLeftBottom corner.
			case FrameKind.Bottom :	// FrameRightBottom
				searchKind = FrameKind.FrameRightBottom;
				for(x = x; x <= MaxX; ++x) {
					if(IsEnableBoard(boardInfo[endIndex]) == false) {
						break;
					}
					if(IsBottomEnd(boardInfo, endIndex, y) == false) {
						searchKind = FrameKind.ReverseLeftBottom;
						break;
					}
					BitFlag.BitOn((int)FrameKind.Bottom, ref frameBits[endIndex]);
					++endIndex;
				}
				--endIndex;
				break;
			// Left edge toward -y: ends at an outer FrameLeftBottom or an inner ReverseLeftTop
			// corner.
			case FrameKind.Left :
				searchKind = FrameKind.FrameLeftBottom;
				for(y = y; y >= MinY; --y) {
					if(IsEnableBoard(boardInfo[endIndex]) == false) {
						break;
					}
					if(IsLeftEnd(boardInfo, endIndex, x) == false) {
						searchKind = FrameKind.ReverseLeftTop;
						break;
					}
					BitFlag.BitOn((int)FrameKind.Left, ref frameBits[endIndex]);
					endIndex -= LengthH;
				}
				endIndex += LengthH;
				break;
			// Right edge toward +y: ends at an outer FrameRightTop or an inner ReverseRightBottom
			// corner.
			case FrameKind.Right :
				searchKind = FrameKind.FrameRightTop;
				for(y = y; y <= MaxY; ++y) {
					if(IsEnableBoard(boardInfo[endIndex]) == false) {
						break;
					}
					if(IsRightEnd(boardInfo, endIndex, x) == false) {
						searchKind = FrameKind.ReverseRightBottom;
						break;
					}
					BitFlag.BitOn((int)FrameKind.Right, ref frameBits[endIndex]);
					endIndex += LengthH;
				}
				endIndex -= LengthH;
				break;

		}
		return searchKind;
	}
	
	/// <summary>
	/// Kinds above Max, which are only the edge flag values, are ignored. The override prefab wins
	/// over mSrcPrefab, and a clone without a BoardFrame is destroyed.
	/// </summary>
	public void Create(Vector3 localPosition, FrameKind kind, float width, float height)
	{
		if((int)kind > (int)FrameKind.Max) {
			return;
		}
		GameObject prefab = mOverridePrefab;
		if(prefab == null) {
			prefab = mSrcPrefab;
		}
		if(prefab == null) {
			return;
		}
		var obj = GameObject.Instantiate(prefab) as GameObject;
		
		if(obj != null)
		{
			obj.transform.SetParent( mFrameParent, false );
			obj.name = kind.ToString();
			
			var frame = obj.GetComponent<BoardFrame>();
			if(frame == null) {
				GameObject.Destroy(obj);
				return;
			}
			// The mFramePivot entry for each corner sits on the side its position was offset
			// toward; for example, FrameLeftBottom is moved left and down and gets pivot (0, 0).
			// The center piece uses (0.5, 0.5).
			frame.Set(localPosition, mFramePivot[(int)kind], GetFrameSprite(kind), width, height);
			// The center fill tiles its sprite, while corners and edges are sliced so they stretch
			// to the given size.
			if(kind == FrameKind.Max) {
				frame.SetImageType(UnityEngine.UI.Image.Type.Tiled);
			}else {
				frame.SetImageType(UnityEngine.UI.Image.Type.Sliced);
			}
			mFrameList.Add( frame );
		}
	}
}
