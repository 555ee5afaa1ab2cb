/*
 * Adds the combine behaviour shared by special pieces. When this piece is combined with another
 * special piece (cube), ExecuteSynthsizeBomb classifies the pair by kind bits, starts one combined
 * deletion effect and reports the combination to the UI. DeletePieceBySynthesize plays that
 * effect, or waits half a second in a coroutine when no animator exists. Both paths end in
 * OnEndAnimationForSynthesizeDelete, which removes the piece from the board and returns it to the
 * board's cache.
 */
using System.Collections;
using UnityEngine;

public class SpecialPiece : NormalPiece
{
	public override bool IsEnableForceDeleted { get { return false; } }


	protected override void InitializeStatus()
	{
		base.InitializeStatus();
		m_category = BasePiece.PieceCategory.Special;
	}

	public override int ExecuteSynthsizeBomb(BasePiece cube)
	{
		// 基本的に基準となるのは自身
		int returnValue = GetIndex;

		// With two color bombs, this one fires as a pair and the partner's own bomb is turned off.
		// With one color bomb, that bomb's index is returned and neither bomb is turned off. Any
		// other pair turns off the partner's bomb.
		if (IsColorBomb && cube.IsColorBomb)
		{
			// カラーとカラー
			((ColorBombPiece)this).PairActivated();
			cube.IsSpecialBombOff = true;
		}
		else if (IsColorBomb || cube.IsColorBomb)
		{
			if (cube.IsColorBomb)
			{
				returnValue = cube.GetIndex;
			}
		}
		else if (IsWrapping && cube.IsWrapping)
		{
			cube.IsSpecialBombOff = true;
		}
		else
		{
			cube.IsSpecialBombOff = true;
		}

		// 削除通達
		NotificationDelete(-1);
		// The partner is notified with this piece's index.
		cube.NotificationDelete(GetIndex);

		int stripeBitA = 2048;
		int stripeBitB = 4096;
		int wrappingBit = 8192;
		int colorBombBit = 16384;

		// When this piece is a color bomb the partner's color is the target; otherwise this
		// piece's own color is.
		var colorKind = (IsColorBomb == true) ? cube.ThisPieceColor : ThisPieceColor;

		// calc holds one bit per piece kind, so two pieces of the same kind set a single bit. XOR
		// with a mask gives 0 only when calc equals it. Example: bits 2048 and 8192 give 10240,
		// which equals stripeBitA | wrappingBit and selects the CrossLargeDelete branch.
		int calc = ((1 << (int)GetPieceKind) | (1 << (int)cube.GetPieceKind));

		if (((calc ^ (stripeBitA | stripeBitA)) == 0) || ((calc ^ (stripeBitA | stripeBitB)) == 0) || ((calc ^ (stripeBitB | stripeBitB)) == 0))
		{
			DeletePieceBySynthesize(PieceEffectPrefabList.Ids.CrossDelete);

			// コマ消しの時と同じフレームでUIの呼び出しが入ってしまわないように
			SingletonMonoBehaviour<PuzzleUIManager>.GetInstance().CheckDeleteSynthesizeTarget(ThisPieceColor, PuzzleSetting.OrderConditionsIndex.stripeBoarder, GetIndex);
		}
		else if (((calc ^ (stripeBitA | wrappingBit)) == 0) || ((calc ^ (stripeBitB | wrappingBit)) == 0))
		{
			DeletePieceBySynthesize(PieceEffectPrefabList.Ids.CrossLargeDelete);

			// コマ消しの時と同じフレームでUIの呼び出しが入ってしまわないように
			SingletonMonoBehaviour<PuzzleUIManager>.GetInstance().CheckDeleteSynthesizeTarget(ThisPieceColor, PuzzleSetting.OrderConditionsIndex.stripeWrapping, GetIndex);
		}
		else if (((calc ^ (wrappingBit | wrappingBit)) == 0))
		{
			((WrappingPiece)this).SynthesizeLargeBomb();

			// コマ消しの時と同じフレームでUIの呼び出しが入ってしまわないように
			SingletonMonoBehaviour<PuzzleUIManager>.GetInstance().CheckDeleteSynthesizeTarget(ThisPieceColor, PuzzleSetting.OrderConditionsIndex.wrappingW, GetIndex);
		}
		else if (((calc ^ (stripeBitA | colorBombBit)) == 0) || ((calc ^ (stripeBitB | colorBombBit)) == 0))
		{
			// Whichever piece of the pair is the color bomb takes the target color and plays the
			// effect; that piece must be a ColorBombPiece for the cast.
			if (IsColorBomb)
			{
				((ColorBombPiece)this).SetTargetColor(colorKind);
				DeletePieceBySynthesize(PieceEffectPrefabList.Ids.LineColorDelete);
			}
			else
			{
				((ColorBombPiece)cube).SetTargetColor(colorKind);
				((SpecialPiece)cube).DeletePieceBySynthesize(PieceEffectPrefabList.Ids.LineColorDelete);
			}

			// コマ消しの時と同じフレームでUIの呼び出しが入ってしまわないように
			SingletonMonoBehaviour<PuzzleUIManager>.GetInstance().CheckDeleteSynthesizeTarget(ThisPieceColor, PuzzleSetting.OrderConditionsIndex.stripeColorBomb, GetIndex);
		}
		else if (((calc ^ (wrappingBit | colorBombBit)) == 0))
		{
			if (IsColorBomb)
			{
				((ColorBombPiece)this).SetTargetColor(colorKind);
				DeletePieceBySynthesize(PieceEffectPrefabList.Ids.WrapColorDelete);
			}
			else
			{
				((ColorBombPiece)cube).SetTargetColor(colorKind);
				((SpecialPiece)cube).DeletePieceBySynthesize(PieceEffectPrefabList.Ids.WrapColorDelete);
			}

			// コマ消しの時と同じフレームでUIの呼び出しが入ってしまわないように
			SingletonMonoBehaviour<PuzzleUIManager>.GetInstance().CheckDeleteSynthesizeTarget(ThisPieceColor, PuzzleSetting.OrderConditionsIndex.wrappingColorBomb, GetIndex);
		}
		else if (((calc ^ (colorBombBit | colorBombBit)) == 0))
		{
			DeletePieceBySynthesize(PieceEffectPrefabList.Ids.ColorSynthDelete);

			// コマ消しの時と同じフレームでUIの呼び出しが入ってしまわないように
			SingletonMonoBehaviour<PuzzleUIManager>.GetInstance().CheckDeleteSynthesizeTarget(ThisPieceColor, PuzzleSetting.OrderConditionsIndex.colorBombW, GetIndex);
		}

		// A pair that fits no branch is only notified for deletion; the returned index still
		// follows the rules above.
		return returnValue;
	}

	/// <summary>
	/// コンバイン消去
	/// </summary>
	protected void DeletePieceBySynthesize(PieceEffectPrefabList.Ids prefabId)
	{
		// 削除通達
		NotificationDelete(-1);
		IsDeleted = true;

		// The None delete kind and the true re-creation flag set here are read back in
		// OnEndAnimationForSynthesizeDelete.
		m_deleteAnimator = CreateDeleteAnimation(prefabId);
		m_deleteAndCreateDisable = true;
		m_kindOfDeletedPiece = PuzzleSetting.ObjectDeleteKind.None;

		if (m_deleteAnimator != null)
		{
			SetDrawState(false);
			// The animator calls OnEndAnimationForSynthesizeDelete when it finishes.
			m_deleteAnimator.SetPlayInfo(this, GetSpTargetColor, GetIndex, OnEndAnimationForSynthesizeDelete);

			m_deleteAnimator.Play(1f, 2f, -1, 0f);
		}
		else
		{
			// The object is activated because Unity cannot start a coroutine on an inactive
			// GameObject; SetDrawState keeps it hidden.
			gameObject.SetActive(true);
			SetDrawState(false);

			// Started by name, so the string must match the coroutine method's name.
			StartCoroutine("OnDelaySynthesizeDelete");
		}
	}

	/// <summary>
	/// コンバイン消去時のアニメ終了待機する為の遅延コルーチン
	/// </summary>
	protected IEnumerator OnDelaySynthesizeDelete()
	{
		// 秒毎
		const float oneSecond = 1.0f;
		yield return new WaitForSeconds(oneSecond * 0.5f);
		OnEndAnimationForSynthesizeDelete();
	}

	/// <summary>
	/// 消去(デストロイ後のアニメーション終了時)
	/// </summary>
	public virtual void OnEndAnimationForSynthesizeDelete()
	{
		// Board removal runs only while IsDeleted is set; it is reset below, so a second call
		// skips it.
		if (IsDeleted)
		{
			m_boardManager.DeletePieceAndCreate(this, true);
			CheckDeleteAndCreate(m_kindOfDeletedPiece, m_deleteAndCreateDisable);
		}

		m_deleteAnimator = null;
		IsDeleted = false;

		if (m_boundAnimator != null)
		{
			m_boundAnimator.Stop();
		}

		// The piece goes back to the board's cache whether or not it was deleted.
		m_boardManager.CashePiece(this);
	}
}
