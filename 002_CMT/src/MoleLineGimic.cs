/*
 * Runs a mole along a path of MoleLine tiles, with the path state kept in static fields shared by
 * every instance. PrepareMoleLine must run first: it finds the end tile, measures distances from
 * it, and stores the path from the farthest tile back to the end. At the end of each turn,
 * MoveMoleLine checks the move counter, resets it, and advances the head one step. It then
 * switches which tile shows the mole. Each instance's Update slides the head tile's mole in from
 * the previous tile during the move window.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// モグラの道。道のマスをつなげた一本道をモグラがモグラの終点(MoleEnd の盤)へ進む。
/// 手数表示が 0 になったターンの終わりに1マス進み、手数は MOLE_MOVE_TURN に戻る。
/// </summary>
public class MoleLineGimic : BaseGimic
{
	// 1マス進む演出の時間
	private const float MOVE_TIME = 0.5f;

	[SerializeField]
	private AppRenderer m_MoleRenderer = null;	// モグラ(先頭のマスだけ表示)

	/// <summary>
	/// モグラが1マス進むまでのターン数(ステージの MoleLine のターン)
	/// </summary>
	public static int MOLE_MOVE_TURN = 0;

	/// <summary>
	/// Index 0 is the start and the last entry is the end. Only PrepareMoleLine rebuilds it.
	/// </summary>
	private static List<int> s_Path = new List<int>();	// 道(始点から終点へ)
	/// <summary>
	/// A position within s_Path, not a board index.
	/// </summary>
	private static int s_HeadStep;						// モグラのいる道の番号
	/// <summary>
	/// Starts at -1, so IsMoving is false before the first step.
	/// </summary>
	private static float s_MoveEndTime = -1f;

	/// <summary>
	/// 1マス進む演出中
	/// </summary>
	public static bool IsMoving
	{
		get { return Time.time < s_MoveEndTime; }
	}

	/// <summary>
	/// モグラのいるマス(道がなければ -1)
	/// </summary>
	public static int HeadIndex
	{
		// Gives -1 when the path is empty.
		get { return (s_HeadStep >= 0 && s_HeadStep < s_Path.Count) ? s_Path[s_HeadStep] : -1; }
	}

	/// <summary>
	/// 盤面の道をたどって、終点から一番遠い道のマスを始点にした一本道を作る
	/// </summary>
	public static void PrepareMoleLine()
	{
		s_Path.Clear();
		s_HeadStep = 0;
		s_MoveEndTime = -1f;

		// If several MoleEnd boards exist, the one with the highest index is used.
		PuzzleBoardManager boardManager = SingletonMonoBehaviour<PuzzleBoardManager>.GetInstance();
		int length = boardManager.BoardsLength();
		int endIndex = -1;
		List<int> lineIndexes = new List<int>();
		for (int i = 0; i < length; i++)
		{
			BaseBoard board = boardManager.GetBoardByIndex(i);
			if (board != null && board.BoardKind == PuzzleSetting.BoardBitType.MoleEnd)
			{
				endIndex = i;
			}
			if (boardManager.GetGimicOnBoard(i, Kind.MoleLine) != null)
			{
				lineIndexes.Add(i);
			}
		}
		// With no line tiles the path stays empty: HeadIndex is -1, MoveMoleLine returns false,
		// and every mole stays hidden.
		if (lineIndexes.Count <= 0)
		{
			return;
		}
		if (endIndex < 0)
		{
			// 終点の盤がなければ、隣の道が1つしかない端を終点にする
			endIndex = lineIndexes[0];
			// Picks the first tile in board order with at most one line neighbour. If none
			// qualifies, as in a loop, lineIndexes[0] stays the end.
			foreach (int index in lineIndexes)
			{
				if (CountLineNeighbour(index, lineIndexes) <= 1)
				{
					endIndex = index;
					break;
				}
			}
		}

		// 終点からの距離
		Dictionary<int, int> distance = new Dictionary<int, int>();
		Queue<int> queue = new Queue<int>();
		// Breadth-first search from the end. On a straight line of four tiles the distances are 0,
		// 1, 2 and 3. Because the comparison is strict, the first tile reached at the greatest
		// distance becomes farthest.
		distance[endIndex] = 0;
		queue.Enqueue(endIndex);
		int farthest = endIndex;
		while (queue.Count > 0)
		{
			int index = queue.Dequeue();
			foreach (int next in GetNeighbours(index))
			{
				// Only line tiles are entered, each once. A MoleEnd board that is not itself a
				// line tile still seeds the search at distance 0.
				if (!lineIndexes.Contains(next) || distance.ContainsKey(next))
				{
					continue;
				}
				distance[next] = distance[index] + 1;
				if (distance[next] > distance[farthest])
				{
					farthest = next;
				}
				queue.Enqueue(next);
			}
		}

		// 始点から距離を1つずつ減らしながら終点まで
		int current = farthest;
		s_Path.Add(current);
		// Each step goes to a neighbour one closer to the end. Where branches tie, the order of
		// the shift arrays decides. The finished path holds distance[farthest] + 1 entries.
		while (distance[current] > 0)
		{
			int step = -1;
			foreach (int next in GetNeighbours(current))
			{
				int d;
				if (distance.TryGetValue(next, out d) && d == distance[current] - 1)
				{
					step = next;
					break;
				}
			}
			if (step < 0)
			{
				break;
			}
			current = step;
			s_Path.Add(current);
		}
		UpdateMoleView();
	}

	private static IEnumerable<int> GetNeighbours(int index)
	{
		int[] shiftX = { 0, 0, -1, 1 };
		int[] shiftY = { 1, -1, 0, 0 };
		for (int i = 0; i < 4; i++)
		{
			// Negative results are dropped.
			int next = PuzzlePointData.ShiftBoardIndex(index, shiftX[i], shiftY[i]);
			if (next >= 0)
			{
				yield return next;
			}
		}
	}

	private static int CountLineNeighbour(int index, List<int> lineIndexes)
	{
		int count = 0;
		foreach (int next in GetNeighbours(index))
		{
			if (lineIndexes.Contains(next))
			{
				count++;
			}
		}
		return count;
	}

	/// <summary>
	/// ターン終わり: 手数が尽きていればモグラを1マス進めて手数を戻す。進んだら true。
	/// </summary>
	public static bool MoveMoleLine()
	{
		// A single-tile path has nowhere to go, and a turn count of zero or below turns movement
		// off.
		if (s_Path.Count <= 1 || MOLE_MOVE_TURN <= 0)
		{
			return false;
		}
		PuzzleUIManager uiManager = SingletonMonoBehaviour<PuzzleUIManager>.GetInstance();
		// Acts only once the displayed counter has reached 0.
		if (uiManager.GetMove() > 0)
		{
			return false;
		}
		// The counter resets even when the mole is already at the end, so it keeps cycling. With
		// MOLE_MOVE_TURN set to 3, it returns to 3 every time it hits 0.
		uiManager.SetMove(MOLE_MOVE_TURN);
		if (s_HeadStep >= s_Path.Count - 1)
		{
			// 終点に着いている
			return false;
		}
		s_HeadStep++;
		// Opens the window that IsMoving and Update use for the slide.
		s_MoveEndTime = Time.time + MOVE_TIME;
		UpdateMoleView();
		return true;
	}

	private static void UpdateMoleView()
	{
		PuzzleBoardManager boardManager = SingletonMonoBehaviour<PuzzleBoardManager>.GetInstance();
		for (int i = 0; i < s_Path.Count; i++)
		{
			// Only the tile at s_HeadStep shows the mole, and every other tile on the path is
			// hidden.
			MoleLineGimic line = boardManager.GetGimicOnBoard(s_Path[i], Kind.MoleLine) as MoleLineGimic;
			if (line != null)
			{
				line.SetMoleVisible(i == s_HeadStep);
			}
		}
	}

	public override bool TransparentGimic { get { return true; } }

	public override void Initialize(int index, PuzzleSetting.BoardBitType bit, BoardObjectData boardInfo)
	{
		base.Initialize(index, bit, boardInfo);
		m_gimicKind = Kind.MoleLine;
		SetSortingLayerOnBoard(PuzzleSetting.SortingOrderOnBoard.MoleLine);
		// Starts hidden until UpdateMoleView picks the head tile.
		SetMoleVisible(false);
		PlayAnimation(GimicSpriteAnimeDataSet.Kind.Idle);
	}

	protected override SpriteAnimeData GetAnimationData(GimicSpriteAnimeDataSet.Kind animationName)
	{
		// Returns null when no PuzzleAnimeDataList exists.
		if (!SingletonMonoBehaviour<PuzzleAnimeDataList>.IsExist)
		{
			return null;
		}
		return SingletonMonoBehaviour<PuzzleAnimeDataList>.GetInstance().Gimic.GetData(PuzzleSetting.BoardBitType.MoleLine, 0, animationName);
	}

	private void SetMoleVisible(bool visible)
	{
		if (m_MoleRenderer != null)
		{
			m_MoleRenderer.IsRendererEnable = visible;
		}
	}

	/// <summary>
	/// 先頭のマスのモグラは進む間、前のマスから滑って出てくる
	/// </summary>
	protected override void Update()
	{
		base.Update();
		// Only the head tile's instance animates, and not at step 0, which has no previous tile.
		if (m_MoleRenderer == null || HeadIndex != GetIndex || s_HeadStep <= 0)
		{
			return;
		}
		// rest falls from 1 to 0 over MOVE_TIME. With 0.25 seconds left it is 0.5, which puts the
		// mole halfway from the previous tile. After the window it clamps to 0, so the mole stays
		// on its own tile.
		float rest = Mathf.Clamp01((s_MoveEndTime - Time.time) / MOVE_TIME);
		Vector3 from = PuzzlePointData.GetBoardPosition(s_Path[s_HeadStep - 1]) - PuzzlePointData.GetBoardPosition(GetIndex);
		m_MoleRenderer.SetLocalPosition(from * rest);
	}
}
