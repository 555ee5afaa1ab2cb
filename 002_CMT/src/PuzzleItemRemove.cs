/// <summary>
/// 駒やギミックを1つ壊すアイテム(ハンマー)。使えるマスを目立たせ、タップしたマスを壊す。
/// </summary>
public class PuzzleItemRemove : PuzzleItemBase
{
	/// <summary>
	/// True while a use is being processed; it blocks a second tap from spending another item.
	/// </summary>
	private bool m_IsConnecting;

	public override ItemInfo.PuzzleItemIndex ItemKind { get { return ItemInfo.PuzzleItemIndex.Hummer; } }

	public override bool IsEnableUsedForBoard(BaseBoard board, BasePiece piece)
	{
		if (board == null)
		{
			return false;
		}
		// A deletable piece that is not already deleted counts first; otherwise the cell's gimic
		// decides.
		if (piece != null && piece.DeletablePiece && !piece.IsDeleted)
		{
			return true;
		}
		return board.DeletableGimic;
	}

	public override void Use(PuzzleItemButton trigger)
	{
		if (IsUsing)
		{
			return;
		}
		base.Use(trigger);
		m_IsConnecting = false;
		ItemUsedView.On();
		PuzzleBoardManager boardManager = SingletonMonoBehaviour<PuzzleBoardManager>.GetInstance();
		// Highlights every cell this item accepts, checked through IsEnableUsedForBoard.
		boardManager.ChangePieceLayerOnItemView(boardManager.GetEnableUsedItemBoardIndexes(this));
	}

	public override void OnClickBoard(int boardIndex)
	{
		if (!IsUsing || m_IsConnecting)
		{
			return;
		}
		PuzzleBoardManager boardManager = SingletonMonoBehaviour<PuzzleBoardManager>.GetInstance();
		// Taps on cells that cannot be used are ignored, and the item stays active.
		if (!boardManager.IsEnableUsedItemBoard(boardIndex, this))
		{
			return;
		}
		m_IsConnecting = true;
		SubItemCount((bool success) =>
		{
			m_IsConnecting = false;
			if (!success)
			{
				// With no stock the item stays in use.
				return;
			}
			SingletonMonoBehaviour<SoundManager>.GetInstance().PlaySE(SoundFileSettingMasterData.SoundFileIds.SE_UseHummer, 0);
			boardManager.PieceDamagedByItem(boardIndex);
			Finish();
		});
	}

	protected override void Finish()
	{
		base.Finish();
		// Restores the board layers and the item overlay, whether the item ended by use or by
		// Cancel.
		m_IsConnecting = false;
		SingletonMonoBehaviour<PuzzleBoardManager>.GetInstance().ChangePieceLayerOnDefaultView();
		ItemUsedView.Off();
	}
}
