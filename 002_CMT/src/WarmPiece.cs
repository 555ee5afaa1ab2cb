/*
 * A colorless gimmick piece of kind Warm. An adjacent match or a bomb removes it unless it is
 * bound, and each deletion scores one Warm point. Its delete notification also advances the drop
 * mission for its kind. A forced deletion hands its pending drop back to the random fall checker.
 */
using UnityEngine;

public class WarmPiece : BaseNoPenetratePiece
{
	public override void Initialize(int index, BoardObjectData bit = null, BasePiece.PieceColor col = BasePiece.PieceColor.RandomColor)
	{
		base.Initialize(index, bit, col);

		// 固有のカラーは使用しないため、色替え入らない事を明示的に入れとく
		ThisPieceColor = BasePiece.PieceColor.NoMatch;
	}

	/// <summary>
	/// ステータス初期化
	/// </summary>
	protected override void InitializeStatus()
	{
		base.InitializeStatus();
		m_kind = PuzzleSetting.BoardBitType.Warm;
	}

	/// <summary>
	/// 削除エフェクト作成
	/// </summary>
	protected override PieceDeleteAnimator CreateDeleteAnimation(PuzzleSetting.ObjectDeleteKind kindOfDeletedPiece)
	{
		return CreateDeleteAnimation(PieceEffectPrefabList.Ids.WarmDelete);
	}

	/// <summary>
	/// アニメーションデータ取得
	/// </summary>
	protected override SpriteAnimeData GetAnimationData(PieceAnimeData.Kind animationName)
	{
		return SingletonMonoBehaviour<PuzzleAnimeDataList>.GetInstance().Piece.GetGimicPieceData(PuzzleSetting.BoardBitType.Warm, animationName);
	}

	/// <summary>
	/// マッチ時アクション
	/// </summary>
	public override void OnMatched(int convergeTargetIndex = -1)
	{
		// 全ての色が自身の隣接上でマッチしたとき自身消えない
	}

	/// <summary>
	/// 隣接コママッチ時アクション
	/// </summary>
	public override void OnMatchedAdjacentPiece(int matchId, int matchIndex, AppUtils.Direction matchDir)
	{
		if (IsBind)
		{
			return;
		}

		// Removed with the Adjacent delete kind.
		DeletePiece(-1, PuzzleSetting.ObjectDeleteKind.Adjacent);
	}

	/// <summary>
	/// ボムによるダメージ時アクション
	/// </summary>
	public override bool OnDamagedByBomb(int convergeTargetIndex = -1, PuzzleSetting.ObjectDeleteKind kindOfDamagedPiece = PuzzleSetting.ObjectDeleteKind.None)
	{
		if (IsBind)
		{
			return false;
		}

		return base.OnDamagedByBomb(convergeTargetIndex, kindOfDamagedPiece);
	}

	/// <summary>
	/// 消去
	/// </summary>
	protected override void DeletePiece(int convergeTargetIndex = -1, PuzzleSetting.ObjectDeleteKind kindOfDeletedPiece = PuzzleSetting.ObjectDeleteKind.None)
	{
		// One Warm point is added at this piece's index before the deletion starts.
		m_boardManager.AddScore(GetIndex, ScoreUtils.ScorePointKind.Warm, 1, false);
		DeletePiece(convergeTargetIndex, kindOfDeletedPiece, true);
	}

	public override void NotificationDelete(int index = -1)
	{
		// 消去予約チェック中は多重呼び出し禁止
		if (m_IsCheckDeleteOn)
		{
			return;
		}

		// After the base notification, the mission counter for this kind goes up by 1 at this
		// index.
		base.NotificationDelete(index);

		SingletonMonoBehaviour<PuzzleUIManager>.GetInstance().UpdateDropMission(GetIndex, (int)GetPieceKind, 1);
	}

	/// <summary>
	/// 強制削除で巻き込まれる時のドロ判定で使用したリストのデータを回収
	/// </summary>
	protected override void TargetErrorByForcedDelete()
	{
		// Cancels the drop entry registered for this kind.
		SingletonBase<RandomPieceFallChecker>.GetInstance().CancelDropByForcedDelete(GetPieceKind);
	}
}
