/// <summary>
/// つなげると消えるコマのクラス
/// </summary>
public class LadybirdPiece : PairPiece
{
	// 初期化
	protected override void InitializeStatus()
	{
		base.InitializeStatus();
		m_kind = PuzzleSetting.BoardBitType.Ladybird;
	}

	// 消滅エフェクトの作成
	protected override PieceDeleteAnimator CreateDeleteAnimation( PuzzleSetting.ObjectDeleteKind kindOfDeletedPiece )
	{
		// The deletion kind passed in is ignored; every deletion uses the ladybird effect.
		return CreateDeleteAnimation( PieceEffectPrefabList.Ids.LadybirdDelete );
	}

	// スコア加算
	protected override void AddScore()
	{
		UnityEngine.Vector3 pos = ThisRenderer.GetLocalPosition();

		// ペアがあるなら二駒の中間地点にする
		if( m_pairTarget != null )
		{
			// Moves the point halfway toward the partner: x 0 and partner x 2 give 1. The z value
			// stays this piece's own.
			pos.x += ( m_pairTarget.ThisRenderer.GetLocalPosition().x - pos.x ) * 0.5f;
			pos.y += ( m_pairTarget.ThisRenderer.GetLocalPosition().y - pos.y ) * 0.5f;
		}

		m_boardManager.AddScore( pos, ScoreUtils.ScorePointKind.Special, 1, false );
	}

	// ペアのコマが強制消されたら落下できん
	protected override void TargetErrorByForcedDelete()
	{
		// Tells the shared fall checker this piece's kind so the pending drop is called off.
		SingletonBase<RandomPieceFallChecker>.GetInstance().CancelDropByForcedDelete( GetPieceKind );
	}
}
