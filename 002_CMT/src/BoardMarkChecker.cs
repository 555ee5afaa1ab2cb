/*
 * Records the special marks placed on board cells and answers position queries about them during
 * play. Check runs once per cell with that cell's board bits. It asks the board manager to create
 * each visual mark and fills per-column create and drop lines, a wall bitmask per cell, a list of
 * drop-goal indexes and warp in/out pairs. The query methods only read this state, and Clear wipes
 * it. Check relies on the board manager fetched in Initialize.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ボードに設置される特定マスを調査して記録しておくクラス
/// </summary>
public class BoardMarkChecker : SingletonBase<BoardMarkChecker> {
	/// <summary>
	/// Wall bits of m_BrickMark, passed to IsExistBrick.
	/// </summary>
	public enum BrickType {
		Left = 0x01,
		Top = 0x02,
		Right = 0x04,
		Bottom = 0x08,
	}

	//-----------------------------------------------
	private bool m_IsPieceCreateMarkOn;
	private bool m_IsDropMarkOn;
	/// <summary>
	/// Created by the first hole mark and set back to null by Clear; m_DropGoalLength caches its
	/// Count for the scan in IsExistGoal.
	/// </summary>
	private System.Collections.Generic.List<int> m_DropGoalIndexes;
	private int m_DropGoalLength;
	/// <summary>
	/// One wall byte per board index, built from BrickType bits; Clear zeroes every entry.
	/// </summary>
	private byte[] m_BrickMark = new byte[99];
	private int m_WarpListCount;
	//-----------------------------------------------
	private List<WarpGroup> m_WarpList = new List<WarpGroup>();
	/// <summary>
	/// One entry per column x. The elements are structs held in arrays, so calls such as
	/// m_PieceCreateLines[x].AddPosition change the stored element itself.
	/// </summary>
	private PieceCreateLineData[] m_PieceCreateLines = new PieceCreateLineData[9];
	private PieceCreateLineData[] m_DropLines = new PieceCreateLineData[9];
	private PuzzleBoardManager m_boardManager;

	//=============================================
	protected override void Initialize() {
		m_boardManager = SingletonMonoBehaviour<PuzzleBoardManager>.GetInstance();
		for (int i = 0;i < 9;i++) {
			m_PieceCreateLines[i] = new PieceCreateLineData();
			m_DropLines[i] = new PieceCreateLineData();
		}
		Clear();
	}

	public override void Release() {
		m_boardManager = null;
		base.Release();
	}

	public void Check(int index,List<BoardObjectData> bits) {
		if (bits == null) return;
		int x = PuzzlePointData.GetLineX(index);
		int y = PuzzlePointData.GetLineY(index);
		foreach (BoardObjectData data in bits) {
			PuzzleSetting.BoardBitType bit = data.BitType;
			switch (bit) {
			case PuzzleSetting.BoardBitType.PieceCreateMark:
				// Rows are stored as y + 1, so a mark on row 3 stores 4, and GetCreatePositionY
				// compares against these shifted values.
				m_PieceCreateLines[x].AddPosition(y + 1);
				m_IsPieceCreateMarkOn = true;
				m_boardManager.CreateMark(index,PuzzleSetting.BoardBitType.PieceCreateMark,0);
				break;
			// A drop-enable mark also counts as a create position, so it goes into both the drop
			// line and the create line of its column.
			case PuzzleSetting.BoardBitType.DropEnableMark:
				m_DropLines[x].AddPosition(y + 1);
				m_IsDropMarkOn = true;
				m_PieceCreateLines[x].AddPosition(y + 1);
				m_boardManager.CreateMark(index,PuzzleSetting.BoardBitType.DropEnableMark,0);
				break;
			case PuzzleSetting.BoardBitType.BrickLeft:
			case PuzzleSetting.BoardBitType.BrickBottom:
			case PuzzleSetting.BoardBitType.BrickLeftBottom:
				// The code treats subbit 0 as a left wall, 1 as a bottom wall and 2 as both, and
				// passes it to CreateMark along with BrickLeft.
				int subbit = (int)bit - (int)PuzzleSetting.BoardBitType.BrickLeft;
				m_boardManager.CreateMark(index,PuzzleSetting.BoardBitType.BrickLeft,subbit);
				// Each wall is written on both cells it separates. A left wall at index i with x >
				// 0 sets 0x01 on i and 0x04 on i - 1, and a bottom wall with y > 0 sets 0x08 on i
				// and 0x02 on i - 9, so IsExistBrick finds it from either side. The guards keep
				// the neighbour write off the board edge.
				if (subbit == 0 || subbit == 2) {
					m_BrickMark[index] |= 0x01;
					if (x > 0) m_BrickMark[index - 1] |= 0x04;
				}
				if (subbit == 1 || subbit == 2) {
					m_BrickMark[index] |= 0x08;
					if (y > 0) m_BrickMark[index - 9] |= 0x02;
				}
				break;
			case PuzzleSetting.BoardBitType.HoleMark:
				//DropGoal
				int dropGoalIndex = index - 9;
				if (m_DropGoalIndexes == null) {
					m_DropGoalIndexes = new List<int>();
					m_DropGoalLength = 0;
				}
				if (!m_DropGoalIndexes.Contains(dropGoalIndex)) {
					m_DropGoalIndexes.Add(dropGoalIndex);
					m_DropGoalLength = m_DropGoalIndexes.Count;
				}
				m_boardManager.CreateMark(index,PuzzleSetting.BoardBitType.HoleMark,0);
				break;
			case PuzzleSetting.BoardBitType.WarpIn1:
			case PuzzleSetting.BoardBitType.WarpIn2:
			case PuzzleSetting.BoardBitType.WarpIn3:
			case PuzzleSetting.BoardBitType.WarpIn4:
			case PuzzleSetting.BoardBitType.WarpIn5:
			case PuzzleSetting.BoardBitType.WarpIn6:
			case PuzzleSetting.BoardBitType.WarpIn7:
			case PuzzleSetting.BoardBitType.WarpIn8:
			case PuzzleSetting.BoardBitType.WarpIn9:
				// The warp id is the offset from WarpIn1. An entrance is stored at index - 9 and
				// an exit with the same id at index + 9, and both are paired in one WarpGroup.
				m_boardManager.CreateMark(index,PuzzleSetting.BoardBitType.WarpIn1,(int)bit - (int)PuzzleSetting.BoardBitType.WarpIn1);
				AddWarp(index - 9,(int)bit -(int)PuzzleSetting.BoardBitType.WarpIn1,true);
				break;
			case PuzzleSetting.BoardBitType.WarpOut1:
			case PuzzleSetting.BoardBitType.WarpOut2:
			case PuzzleSetting.BoardBitType.WarpOut3:
			case PuzzleSetting.BoardBitType.WarpOut4:
			case PuzzleSetting.BoardBitType.WarpOut5:
			case PuzzleSetting.BoardBitType.WarpOut6:
			case PuzzleSetting.BoardBitType.WarpOut7:
			case PuzzleSetting.BoardBitType.WarpOut8:
			case PuzzleSetting.BoardBitType.WarpOut9:
				m_boardManager.CreateMark(index,PuzzleSetting.BoardBitType.WarpOut1,(int)bit - (int)PuzzleSetting.BoardBitType.WarpOut1);
				AddWarp(index + 9,(int)bit -(int)PuzzleSetting.BoardBitType.WarpOut1,false);
				break;
			}
		}
	}

	public void Clear() {
		for (int i = 0;i < 9;i++) {
			m_DropLines[i].Clear();
			m_PieceCreateLines[i].Clear();
		}
		m_IsDropMarkOn = false;
		m_IsPieceCreateMarkOn = false;
		for (int i = 0,length = m_BrickMark.Length;i < length;i++) {
			m_BrickMark[i] = 0x00;
		}
		m_WarpList.Clear();
		m_WarpListCount = 0;
		if (m_DropGoalIndexes != null) {
			m_DropGoalIndexes.Clear();
		}
		m_DropGoalIndexes = null;
		m_DropGoalLength = 0;
	}

	/// <summary>
	/// Returns the first stored create row above y in column x. With no create or drop marks
	/// anywhere it returns 10. When only drop marks exist and the column has nothing above y, it
	/// also returns 10; otherwise it gives the row or -1. Example: a column holding {3, 6} gives 6
	/// for y = 4 and -1 for y = 6.
	/// </summary>
	public int GetPieceCreatePositionY(int x,int y) {
		if (!m_IsPieceCreateMarkOn && !m_IsDropMarkOn) {
			return 10;
		}
		int positionY = m_PieceCreateLines[x].GetCreatePositionY(y);
		if (positionY < 0 && !m_IsPieceCreateMarkOn) {
			return 10;
		}
		return positionY;
	}

	/// <summary>
	/// Out-of-range indexes give false; the row from GetLineY is matched against the stored values,
	/// which Check recorded as y + 1.
	/// </summary>
	public bool IsPieceCreatePosition(int index) {
		if (index < 0 || index >= PuzzlePointData.MaxLength) {
			return false;
		}
		return m_PieceCreateLines[PuzzlePointData.GetLineX(index)].Contains(PuzzlePointData.GetLineY(index));
	}

	/// <summary>
	/// Without any drop-enable mark every cell counts as a dropping position; once one exists, only
	/// the listed rows of column x do.
	/// </summary>
	public bool IsDroppingPosition(int x,int y) {
		if (!m_IsDropMarkOn) {
			return true;
		}
		return m_DropLines[x].Contains(y);
	}

	/// <summary>
	/// After DontUseMarkOnLineByForcedDelete has emptied every column, this returns false even
	/// though m_IsDropMarkOn is still true.
	/// </summary>
	public bool IsExistDroppingPosition() {
		if (!m_IsDropMarkOn) {
			return true;
		}
		for (int i = 0,length = 9;i < length;i++) {
			if (m_DropLines[i].IsExistPosition) {
				return true;
			}
		}
		return false;
	}

	public bool IsExistGoal(int index) {
		if (index < 0) return false;
		if (m_DropGoalIndexes == null) return false;
		for (int i = 0;i < m_DropGoalLength;i++) {
			if (m_DropGoalIndexes[i] == index) return true;
		}
		return false;
	}

	/// <summary>
	/// dirBit is a BrickType value or an OR of several; the result is true if any of the given bits
	/// is set.
	/// </summary>
	public bool IsExistBrick(int index,int dirBit) {
		if (index < 0 || index >= m_BrickMark.Length) {
			return false;
		}
		return (m_BrickMark[index] & dirBit) != 0x00;
	}

	/// <summary>
	/// Ascending set of stored rows for one column. The list is created on the first AddPosition,
	/// and Clear only empties it.
	/// </summary>
	private struct PieceCreateLineData {
		private List<int> m_CreatePositionYs;

		public bool IsExistPosition {
			get {
				if (m_CreatePositionYs == null) return false;
				return m_CreatePositionYs.Count > 0;
			}
		}

		public void AddPosition(int y) {
			if (m_CreatePositionYs == null) {
				m_CreatePositionYs = new List<int>();
			}
			if (m_CreatePositionYs.Contains(y)) return;
			m_CreatePositionYs.Add(y);
			m_CreatePositionYs.Sort();
		}

		/// <summary>
		/// Scans the ascending list for the first entry greater than y. A y of 11 or more, no list,
		/// or no larger entry each give -1.
		/// </summary>
		public int GetCreatePositionY(int y) {
			if (m_CreatePositionYs == null) {
				return -1;
			}
			if (y >= 11) {
				return -1;
			}
			for (int i = 0,length = m_CreatePositionYs.Count;i < length;i++) {
				if (m_CreatePositionYs[i] > y) {
					return m_CreatePositionYs[i];
				}
			}
			return -1;
		}

		public bool Contains(int y) {
			if (m_CreatePositionYs == null) {
				return false;
			}
			return m_CreatePositionYs.Contains(y);
		}

		public void Clear() {
			if (m_CreatePositionYs == null) return;
			m_CreatePositionYs.Clear();
		}
	}

	private struct WarpGroup {
		private int m_WarpId;
		private int m_WarpInIndex;
		private int m_WarpOutIndex;
		
		public WarpGroup(int warpId) {
			m_WarpId = warpId;
			m_WarpInIndex = -1;
			m_WarpOutIndex = -1;
		}

		public int WarpId { get { return m_WarpId; } }
		public int WarpInIndex {
			get {
				return m_WarpInIndex;
			}
			set{
				m_WarpInIndex = value;
			}
		}
		public int WarpOutIndex {
			get {
				return m_WarpOutIndex;
			}
			set{
				m_WarpOutIndex = value;
			}
		}
	}

	/// <summary>
	/// WarpGroup is a struct, so the found or new group is a copy, and only the final write to
	/// m_WarpList[oldIndex] stores the updated side. A new id starts with both indexes at -1 until
	/// its other half is added.
	/// </summary>
	private void AddWarp(int index,int warpId,bool isIn) {
		WarpGroup group = new WarpGroup(warpId);
		int oldIndex = -1;
		for (int i = 0;i < m_WarpListCount;i++) {
			if (m_WarpList[i].WarpId == warpId) {
				group = m_WarpList[i];
				oldIndex = i;
				break;
			}
		}
		if (oldIndex < 0) {
			m_WarpList.Add(group);
			m_WarpListCount++;
			oldIndex = m_WarpListCount - 1;
		}

		if (isIn) {
			group.WarpInIndex = index;
		} else {
			group.WarpOutIndex = index;
		}
		m_WarpList[oldIndex] = group;
	}

	public bool IsWarpIndex(int index) {
		if (m_WarpListCount <= 0) return false;

		for (int i = 0;i < m_WarpListCount;i++) {
			if (m_WarpList[i].WarpInIndex == index) return true;
			if (m_WarpList[i].WarpOutIndex == index) return true;
		}
		return false;
	}

	public bool IsWarpInIndex(int inIndex) {
		if (m_WarpListCount <= 0) return false;

		for (int i = 0;i < m_WarpListCount;i++) {
			if (m_WarpList[i].WarpInIndex == inIndex) return true;
		}
		return false;
	}

	public bool IsWarpOutIndex(int outIndex) {
		if (m_WarpListCount <= 0) return false;

		for (int i = 0;i < m_WarpListCount;i++) {
			if (m_WarpList[i].WarpOutIndex == outIndex) return true;
		}
		return false;
	}

	/// <summary>
	/// A group that has only one side holds -1 for the other, so the lookup returns -1 just as it
	/// does when nothing matches.
	/// </summary>
	public int GetWarpInIndex(int outIndex) {
		if (m_WarpListCount <= 0) return -1;

		for (int i = 0;i < m_WarpListCount;i++) {
			if (m_WarpList[i].WarpOutIndex == outIndex) return m_WarpList[i].WarpInIndex;
		}
		return -1;
	}

	public int GetWarpOutIndex(int inIndex) {
		if (m_WarpListCount <= 0) return -1;
		
		for (int i = 0;i < m_WarpListCount;i++) {
			if (m_WarpList[i].WarpInIndex == inIndex) return m_WarpList[i].WarpOutIndex;
		}
		return -1;
	}

	/// <summary>
	/// 強制的にピースを生成できない列を設定・削除する
	/// </summary>
	/// <param name="lineX">Line x.</param>
	public void DontUseMarkOnLineByForcedDelete(int lineX) {
		// Empties both lines of the column but leaves m_IsPieceCreateMarkOn and m_IsDropMarkOn
		// set, so the column then yields no create or drop positions. The UI manager is then asked
		// to recheck drop mission targets.
		if (lineX < 0 || lineX >= 9) {
			return;
		}

		m_PieceCreateLines[lineX].Clear();
		m_DropLines[lineX].Clear();

		SingletonMonoBehaviour<PuzzleUIManager>.GetInstance().CheckDropMissionTargetError();
	}
}
