/*
 * A wooden box whose end-of-delete step removes it from the board, asks the box generator to spawn
 * at its index, then resets, hides and caches it.
 */
using UnityEngine;

public class WoodenBoxHitPiece : WoodenBoxPiece
{

	/// <summary>
	/// 消去(デストロイ後のアニメーション終了時)
	/// </summary>
	protected override void OnEndAnimationForDelete()
	{
		if (IsDeleted)
		{
			m_boardManager.DeletePiece(this, m_deleteAndCreateDisable);

			m_boardManager.woodenBoxGenerater.Generater(GetIndex);
		}

		m_deleteAnimator = null;
		IsDeleted = false;
		StopAnimator();
		StopWaitingMatch();
		OnEndBlink();
		SetDrawState(false);
		m_boardManager.CashePiece(this);
	}
}
