/*
 * Base for puzzle items. Use stores the triggering button and makes this item the single static
 * UsingItem, which the touch controller reads to route board input. Subclasses act in the board
 * callbacks and call Finish, which clears that slot and notifies the button. SubItemCount checks
 * the stock and records the use before calling back.
 */
using System;

/// <summary>
/// パズル中に使うアイテムの基底。ボタン(PuzzleItemButton)から Use され、盤面の操作を受けて、
/// 使い切ったら Finish でボタンへ戻す。同時に使えるアイテムは1つ。
/// </summary>
public abstract class PuzzleItemBase
{
	private static PuzzleItemBase s_UsingItem;

	protected PuzzleItemButton m_Trigger;
	private bool m_IsUsing;

	/// <summary>
	/// 使用中のアイテム(盤面の操作の送り先)
	/// </summary>
	public static PuzzleItemBase UsingItem { get { return s_UsingItem; } }

	public abstract ItemInfo.PuzzleItemIndex ItemKind { get; }

	/// <summary>
	/// サーバーのアイテム番号(PuzzleItemIndex と同じ並び)
	/// </summary>
	public PuzzleItem ServerItemKind
	{
		// Example: an ItemKind with value 2 gives the server item two places after MagicalRod.
		get { return (PuzzleItem)((int)PuzzleItem.MagicalRod + (int)ItemKind); }
	}

	public bool IsUsing { get { return m_IsUsing; } }

	/// <summary>
	/// 所持数(このプレイで使った分を引いた数)
	/// </summary>
	public int Value
	{
		get
		{
			if (!SingletonMonoBehaviour<GamePlayData>.IsExist)
			{
				return 0;
			}
			return SingletonMonoBehaviour<GamePlayData>.GetInstance().GetUserItemNum((int)ServerItemKind);
		}
	}

	/// <summary>
	/// 入力待ちの盤面でだけ使える(使用中は取り消しのため押せる)
	/// </summary>
	public virtual bool IsEnableUsed
	{
		get
		{
			if (m_IsUsing)
			{
				return true;
			}
			if (!SingletonMonoBehaviour<PuzzleBoardManager>.IsExist)
			{
				return false;
			}
			PuzzleBoardManager boardManager = SingletonMonoBehaviour<PuzzleBoardManager>.GetInstance();
			// Both the waiting-input phase and the manager's Inputtable flag are required.
			return boardManager.IsWaitingInputPhase() && boardManager.Inputtable;
		}
	}

	/// <summary>
	/// 他のアイテムを使っている間は押せない
	/// </summary>
	public virtual bool IsLocked
	{
		get { return s_UsingItem != null && s_UsingItem != this; }
	}

	/// <summary>
	/// このマスに使えるか(継承先で上書き)
	/// </summary>
	public virtual bool IsEnableUsedForBoard(BaseBoard board, BasePiece piece)
	{
		return false;
	}

	/// <summary>
	/// 使い始める
	/// </summary>
	public virtual void Use(PuzzleItemButton trigger)
	{
		m_Trigger = trigger;
		m_IsUsing = true;
		s_UsingItem = this;
	}

	/// <summary>
	/// 使うのをやめる
	/// </summary>
	public virtual void Cancel()
	{
		Finish();
	}

	/// <summary>
	/// 使い終わり: ボタンを元に戻す
	/// </summary>
	protected virtual void Finish()
	{
		m_IsUsing = false;
		// The static slot is cleared only if it still points here, so finishing an old item cannot
		// unset a newer one.
		if (s_UsingItem == this)
		{
			s_UsingItem = null;
		}
		PuzzleItemButton trigger = m_Trigger;
		// Cleared before OnFinish so that a call back into Finish does not notify the button
		// twice.
		m_Trigger = null;
		if (trigger != null)
		{
			trigger.OnFinish();
		}
	}

	// 盤面の操作(継承先で上書き)
	public virtual void OnSelectBoard(int boardIndex)
	{
	}

	public virtual void OnClickBoard(int boardIndex)
	{
	}

	public virtual bool OnReplaceBoard(int boardIndex1, int boardIndex2)
	{
		return false;
	}

	public virtual void OnReleaseBoard(int boardIndex)
	{
	}

	/// <summary>
	/// 1つ使う。持っていれば使用数を記録して true、なければ false で onFinished を呼ぶ。
	/// </summary>
	protected void SubItemCount(Action<bool> onFinished)
	{
		// The stock check and the callback both run before this method returns.
		bool success = Value > 0;
		if (success)
		{
			SingletonBase<PuzzlePlayLogInfo>.GetInstance().UsedItem(ItemKind, ServerItemKind);
		}
		if (onFinished != null)
		{
			onFinished(success);
		}
	}
}
