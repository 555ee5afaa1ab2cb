/// <summary>
/// 壺(2x2)の本体以外の3マス。見た目は持たず、受けたダメージを本体へ送る。
/// Big2 は右下、Big3 は左上、Big4 は右上。
/// </summary>
public class PotChildGimic : BaseGimic
{
	private PotGimic m_Body;
	private PotGimic.Position m_Position = PotGimic.Position.BottomRight;

	/// <summary>
	/// Reporting itself as a big-object child, with deletability and life taken from the body, lets
	/// board code treat any of the four cells as the pot.
	/// </summary>
	public override bool IsBigGhostChild { get { return true; } }
	public override bool TransparentGimic { get { return false; } }
	public override bool DeletableGimic { get { return GetBody() != null && GetBody().DeletableGimic; } }

	public override int Life
	{
		// Every cell of the pot reports the body's life; it is 0 while no body is found.
		get { return (GetBody() != null) ? GetBody().Life : 0; }
	}

	public override void Initialize(int index, PuzzleSetting.BoardBitType bit, BoardObjectData boardInfo)
	{
		base.Initialize(index, bit, boardInfo);
		m_gimicKind = Kind.Big;
		// Clearing the cached body makes GetBody look it up again after this cell is reused.
		m_Body = null;
		// Big3 and Big4 pick the upper cells; Big2 and any other bit fall back to the lower right
		// cell.
		switch (bit)
		{
		case PuzzleSetting.BoardBitType.Big3: m_Position = PotGimic.Position.TopLeft; break;
		case PuzzleSetting.BoardBitType.Big4: m_Position = PotGimic.Position.TopRight; break;
		default: m_Position = PotGimic.Position.BottomRight; break;
		}
	}

	/// <summary>
	/// 本体の壺(見つからなければ null)
	/// </summary>
	public PotGimic GetBody()
	{
		if (m_Body != null)
		{
			return m_Body;
		}
		// Steps back to the lower left body cell: TopRight shifts by (-1, -1), TopLeft by (0, -1)
		// and BottomRight by (-1, 0), the reverse of PotGimic.GetPositionIndex.
		int shiftX = (m_Position == PotGimic.Position.TopLeft) ? 0 : -1;
		int shiftY = (m_Position == PotGimic.Position.BottomRight) ? 0 : -1;
		int bodyIndex = PuzzlePointData.ShiftBoardIndex(GetIndex, shiftX, shiftY);
		// A negative index or a missing board manager means no body; nothing is cached, so a later
		// call tries again.
		if (bodyIndex < 0 || m_boardManager == null)
		{
			return null;
		}
		m_Body = m_boardManager.GetGimicOnBoard(bodyIndex, PuzzleSetting.BoardBitType.Big1) as PotGimic;
		return m_Body;
	}

	protected override SpriteAnimeData GetAnimationData(GimicSpriteAnimeDataSet.Kind animationName)
	{
		return null;
	}

	public override void OnMatchedAdjacentPiece(int matchId, int matchIndex, AppUtils.Direction matchDir, BasePiece.PieceColor color)
	{
		if (GetBody() != null)
		{
			// Passing this cell's index and position places the body's charge effect here and lets
			// the match direction pick an edge variant.
			GetBody().OnDamagedFromChildren(GetIndex, m_Position, matchId, matchIndex, matchDir);
		}
	}

	public override void OnDamagedByBomb(int execId, PuzzleSetting.ObjectDeleteKind kindOfDamagedPiece = PuzzleSetting.ObjectDeleteKind.None)
	{
		if (GetBody() != null)
		{
			GetBody().OnDamagedFromChildren(execId, GetIndex, m_Position);
		}
	}

	public override void OnDamagedBySkill()
	{
		if (GetBody() != null)
		{
			GetBody().OnDamagedBySkill();
		}
	}

	/// <summary>
	/// 本体が壊れた時に本体から呼ばれる
	/// </summary>
	public void OnDestroyedByBody()
	{
		// The cell is marked deleted before it leaves the board; clearing m_board keeps a second
		// call from deleting it from the board again.
		IsDeleted = true;
		if (m_board != null)
		{
			m_board.DeleteGimic(this);
			m_board = null;
		}
		Destroy(gameObject);
	}

	public override void ForcedDelete()
	{
		// Removes only this cell; the body and the other children stay.
		OnDestroyedByBody();
	}
}
