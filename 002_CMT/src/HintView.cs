/*
 * Finds one swap of two neighbouring pieces that would make a match, and plays a delayed wobble on
 * that pair. UpdateHint must run before Play. It scans the board, test-swaps each piece with its
 * right and upper neighbour through the match checker, and keeps the first hit in two indices.
 * ExistHint reports whether a pair was kept. Play animates the pair only then, and Stop halts the
 * animation.
 */
using UnityEngine;

/// <summary>
/// 入力待ちで、揃えられる入れ替えを1組探して、しばらく待ってから揺らして見せる
/// </summary>
public class HintView : SingletonMonoBehaviour<HintView>
{
	[SerializeField]
	private HintAnimationController m_HintAnimation = new HintAnimationController();

	/// <summary>
	/// Both indices stay -1 until UpdateHint finds a pair, and ExistHint needs both to be 0 or
	/// more.
	/// </summary>
	private int m_HintIndex = -1;
	private int m_HintTargetIndex = -1;

	/// <summary>
	/// 揃えられる入れ替えがある
	/// </summary>
	public bool ExistHint
	{
		get { return m_HintIndex >= 0 && m_HintTargetIndex >= 0; }
	}

	protected override void Initialize()
	{
		m_HintAnimation.Initialize();
	}

	protected override void Release()
	{
		m_HintAnimation.Stop();
		m_HintAnimation.Release();
	}

	/// <summary>
	/// 盤面から揃えられる入れ替えを探す(右隣と上隣を下の段から順に)
	/// </summary>
	public void UpdateHint(PuzzleMatchChecker matchChecker)
	{
		// Reset first, so a board with no possible swap leaves ExistHint false instead of keeping
		// an old pair.
		m_HintIndex = -1;
		m_HintTargetIndex = -1;
		PuzzleBoardManager boardManager = SingletonMonoBehaviour<PuzzleBoardManager>.GetInstance();
		if (matchChecker == null || boardManager == null)
		{
			return;
		}
		int length = boardManager.BoardsLength();
		// Checking only right and up still covers every adjacent pair once, because each left or
		// down pair is some other cell's right or up pair. The loop returns at the first hit, so
		// the pair at the lowest index wins.
		for (int i = 0; i < length; i++)
		{
			int x = PuzzlePointData.GetLineX(i);
			int y = PuzzlePointData.GetLineY(i);
			int right = PuzzlePointData.GetBoardIndexByPoint(x + 1, y);
			int up = PuzzlePointData.GetBoardIndexByPoint(x, y + 1);
			if (IsMatchByReplace(boardManager, matchChecker, i, right) || IsMatchByReplace(boardManager, matchChecker, i, up))
			{
				return;
			}
		}
	}

	private bool IsMatchByReplace(PuzzleBoardManager boardManager, PuzzleMatchChecker matchChecker, int index, int target)
	{
		// A negative target is treated as no neighbour.
		if (target < 0)
		{
			return false;
		}
		BaseBoard board = boardManager.GetBoardByIndex(index);
		BaseBoard targetBoard = boardManager.GetBoardByIndex(target);
		if (board == null || targetBoard == null || !board.IsReplaceablePiece() || !targetBoard.IsReplaceablePiece())
		{
			return false;
		}
		if (!board.Piece.IsReplaceable() || !targetBoard.Piece.IsReplaceable() || !boardManager.IsEnablePass(index, target))
		{
			return false;
		}

		// Pairs the checker already accepts, or that combine or use bombs, count without a test
		// swap. Otherwise the swap is tried in both directions, because the match can form around
		// either piece.
		bool isMatch = matchChecker.IsPairing(index, target) || matchChecker.SynthesisBombOrUseColorBomb(index, target);
		if (!isMatch)
		{
			matchChecker.TestReplaceAndMatching(index, target);
			isMatch = IsMatchList(matchChecker);
		}
		if (!isMatch)
		{
			matchChecker.TestReplaceAndMatching(target, index);
			isMatch = IsMatchList(matchChecker);
		}
		// Always cleared, so the test results never carry into the next check.
		matchChecker.ClearList();
		if (isMatch)
		{
			m_HintIndex = index;
			m_HintTargetIndex = target;
		}
		return isMatch;
	}

	private static bool IsMatchList(PuzzleMatchChecker matchChecker)
	{
		// A run of three or more in either direction counts as a match.
		return matchChecker.HorizontalList.Count >= 3 || matchChecker.VerticalList.Count >= 3;
	}

	/// <summary>
	/// 見つけた入れ替えの2駒でヒントを始める(待ち時間のあと)
	/// </summary>
	public void Play()
	{
		if (!ExistHint)
		{
			return;
		}
		PuzzleBoardManager boardManager = SingletonMonoBehaviour<PuzzleBoardManager>.GetInstance();
		m_HintAnimation.SetTarget(boardManager.GetPieceByIndex(m_HintIndex), boardManager.GetPieceByIndex(m_HintTargetIndex));
		m_HintAnimation.PlayWaitWhile();
	}

	public void Stop()
	{
		m_HintAnimation.Stop();
	}
}
