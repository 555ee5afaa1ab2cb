/*
 * A colorless gimmick piece that shows how many turns it adds. The value comes from the board
 * data's AddLife at Initialize, is clamped to at least 1 and is shown on a number viewer that
 * follows the piece's alpha and sorting layer. A match of its own color does not remove it. An
 * adjacent match or a bomb removes it, unless it is bound.
 */
using UnityEngine;

public class TurnPlusPiece : BasePiece
{
	public int PlusTurnValue
	{
		get { return m_TurnValue; }
	}

	private const int MIN_TURN_VALUE = 1;

	[SerializeField]
	private NumberViewer m_TurnNumViewer;

	/// <summary>
	/// When Initialize gets no board data, the value from an earlier use stays; a new object starts
	/// at 1.
	/// </summary>
	private int m_TurnValue = MIN_TURN_VALUE;

	public override void Initialize(int index, BoardObjectData bit = null, BasePiece.PieceColor col = BasePiece.PieceColor.RandomColor)
	{
		base.Initialize(index, bit, col);

		// 固有のカラーは使用しないため、色替え入らない事を明示的に入れとく
		ThisPieceColor = BasePiece.PieceColor.NoMatch;

		if (bit != null)
		{
			m_TurnValue = bit.AddLife;

			// Example: AddLife 0 or any negative value becomes 1; AddLife 3 stays 3.
			if (m_TurnValue < MIN_TURN_VALUE)
			{
				m_TurnValue = MIN_TURN_VALUE;
			}
		}

		// 各コマの初期ターン数値確定値表示
		if (m_TurnNumViewer != null)
		{
			m_TurnNumViewer.SetValue(m_TurnValue, false, false);
		}

		// スケール初期値を1に矯正
		m_boundAnimator.transform.localScale = Vector3.one;
	}

	protected override void InitializeStatus()
	{
		base.InitializeStatus();
		m_kind = PuzzleSetting.BoardBitType.TurnPlus;
		m_category = BasePiece.PieceCategory.NoMatch;
	}

	protected override void SetBaseAlpha(float alpha)
	{
		base.SetBaseAlpha(alpha);

		if (m_TurnNumViewer != null)
		{
			// The number is shown only while the piece is visible.
			m_TurnNumViewer.SetEnable(alpha > 0.0f);
		}
	}

	protected override void SetAlpha(float alpha)
	{
		base.SetAlpha(alpha);

		if (m_TurnNumViewer != null)
		{
			m_TurnNumViewer.SetAlpha(alpha);
		}
	}

	public override void ChangeDefaultLayer()
	{
		base.ChangeDefaultLayer();

		if (m_TurnNumViewer != null)
		{
			m_TurnNumViewer.ReSetSortingOrder();
		}
	}

	public override void ChangeLayer(CanvasOrderList.CanvasKind canvasKind)
	{
		base.ChangeLayer(canvasKind);

		if (m_TurnNumViewer != null)
		{
			m_TurnNumViewer.SetSortingCanvas(canvasKind);
		}
	}

	/// <summary>
	/// 削除エフェクト作成
	/// </summary>
	protected override PieceDeleteAnimator CreateDeleteAnimation(PuzzleSetting.ObjectDeleteKind kindOfDeletedPiece)
	{
		return CreateDeleteAnimation(PieceEffectPrefabList.Ids.TurnPlusDelete);
	}

	/// <summary>
	/// アニメーションデータ取得
	/// </summary>
	protected override SpriteAnimeData GetAnimationData(PieceAnimeData.Kind animationName)
	{
		return SingletonMonoBehaviour<PuzzleAnimeDataList>.GetInstance().Piece.GetGimicPieceData(PuzzleSetting.BoardBitType.TurnPlus, animationName);
	}

	/// <summary>
	/// マッチ時アクション
	/// </summary>
	public override void OnMatched(int convergeTargetIndex = -1)
	{
		// 自分の色がマッチしたとき自身は消えない
	}

	/// <summary>
	/// 隣接コママッチ時アクション
	/// </summary>
	public override void OnMatchedAdjacentPiece(int matchId, int matchIndex, AppUtils.Direction matchDir)
	{
		// A bound piece is not removed by adjacent matches.
		if (IsBind)
		{
			return;
		}

		// ターンプラスは隣接からの削除しかないゾ
		DeletePiece(-1, PuzzleSetting.ObjectDeleteKind.Adjacent);
	}

	/// <summary>
	/// ボムによるダメージ時アクション
	/// </summary>
	public override bool OnDamagedByBomb(int convergeTargetIndex = -1, PuzzleSetting.ObjectDeleteKind kindOfDamagedPiece = PuzzleSetting.ObjectDeleteKind.None)
	{
		if (IsBind)
		{
			// While bound, bomb damage is refused and false is returned.
			return false;
		}

		return base.OnDamagedByBomb(convergeTargetIndex, kindOfDamagedPiece);
	}

	/// <summary>
	/// 消去
	/// </summary>
	protected override void DeletePiece(int convergeTargetIndex = -1, PuzzleSetting.ObjectDeleteKind kindOfDeletedPiece = PuzzleSetting.ObjectDeleteKind.None)
	{
		// Every deletion goes through the three-argument overload with true.
		DeletePiece(convergeTargetIndex, kindOfDeletedPiece, true);
	}
}
