/*
 * Base for gimmicks that sit on board cells. Initialize places the object on a cell, maps its
 * board bit to a Kind, and sets its life to LifeBase plus the cell data's extra life. Subclasses
 * override the damage hooks, call DamageSelf to lower life through SetLife and UpdateView, then
 * call PlayAnimationForDelete to show the remaining life or to remove the gimmick. Removal ends in
 * OnEndAnimationForDelete, which detaches the gimmick from the BaseBoard given to SetBoard and
 * destroys the object. Update drives a looping sprite animation and an optional spawn effect that
 * keeps the gimmick hidden until the effect's show time.
 */
using UnityEngine;

/// <summary>
/// 盤面のマスに乗るギミックの基底クラス。ライフ、ダメージの受け口、消去演出と盤面からの削除を持つ。
/// 個々のギミックはダメージの受け方と見た目を上書きする。
/// </summary>
public abstract class BaseGimic : MonoBehaviour
{
	/// <summary>
	/// Grouped kind used for comparisons; several board bits collapse into one Kind, as
	/// ConvertBoardBitToKind shows.
	/// </summary>
	public enum Kind
	{
		None,
		Grass,		// 草・石像の足場
		Rock,		// 岩
		Stone,		// 石
		StonePlate,	// 石版
		Statue,		// 石像
		Comb,		// 蜂の巣
		Big,		// 壺(2x2)
		DryLeaves,	// 枯れ葉
		QuestionBox,// ハテナ箱
		Pond,		// 池
		MoleLine,	// モグラの道
	}

	/// <summary>
	/// 盤面ビットからギミックの種類
	/// </summary>
	public static Kind ConvertBoardBitToKind(PuzzleSetting.BoardBitType bit)
	{
		// Named variants are matched first; any bit not listed here falls through to the range
		// checks below.
		switch (bit)
		{
		case PuzzleSetting.BoardBitType.Grass1:
		case PuzzleSetting.BoardBitType.Grass2:
		case PuzzleSetting.BoardBitType.StatueFloor1:
		case PuzzleSetting.BoardBitType.StatueFloor2:
			return Kind.Grass;
		case PuzzleSetting.BoardBitType.Big1:
		case PuzzleSetting.BoardBitType.Big2:
		case PuzzleSetting.BoardBitType.Big3:
		case PuzzleSetting.BoardBitType.Big4:
			return Kind.Big;
		case PuzzleSetting.BoardBitType.StonePlate1:
		case PuzzleSetting.BoardBitType.StonePlate2:
			return Kind.StonePlate;
		case PuzzleSetting.BoardBitType.Stone:
			return Kind.Stone;
		case PuzzleSetting.BoardBitType.Pond:
		case PuzzleSetting.BoardBitType.FreezePond:
			return Kind.Pond;
		case PuzzleSetting.BoardBitType.Statue1_1:
		case PuzzleSetting.BoardBitType.Statue1_2:
		case PuzzleSetting.BoardBitType.Statue2_3:
			return Kind.Statue;
		case PuzzleSetting.BoardBitType.MoleLine:
			return Kind.MoleLine;
		case PuzzleSetting.BoardBitType.HoneyComb1:
		case PuzzleSetting.BoardBitType.HoneyComb2:
			return Kind.Comb;
		case PuzzleSetting.BoardBitType.Rock:
			return Kind.Rock;
		}
		// Dry leaves are a run of enum values: DryLeaves itself and every bit ordered strictly
		// between it and Rock. Rock is returned by the switch before this test, so it never
		// reaches here. Reordering BoardBitType changes which bits count as leaves.
		if (bit == PuzzleSetting.BoardBitType.DryLeaves || ((int)bit > (int)PuzzleSetting.BoardBitType.DryLeaves && (int)bit < (int)PuzzleSetting.BoardBitType.Rock))
		{
			return Kind.DryLeaves;
		}
		// Question boxes likewise depend on QuestionBox1..QuestionBox7 being contiguous in the
		// enum, with both ends inclusive.
		if (bit >= PuzzleSetting.BoardBitType.QuestionBox1 && bit <= PuzzleSetting.BoardBitType.QuestionBox7)
		{
			return Kind.QuestionBox;
		}
		// Any other bit, such as a colour or piece bit, gives None.
		return Kind.None;
	}

	// スプライトアニメ1周の時間
	private const float ANIME_LOOP_TIME = 1.0f;

	/// <summary>
	/// Optional child renderer for the gimmick image; when it is unset, GimicRenderer falls back to
	/// the renderer on this object.
	/// </summary>
	[SerializeField]
	protected AppRenderer m_GimicRenderer;		// ギミックの画像

	protected PuzzleBoardManager m_boardManager;
	protected BaseBoard m_board;
	/// <summary>
	/// Index -1 until Initialize runs; GetIndex and the position properties read from here.
	/// </summary>
	protected PuzzlePointData m_pointData = new PuzzlePointData(-1);
	protected Kind m_gimicKind = Kind.None;
	protected PuzzleSetting.BoardBitType m_gimicBit = PuzzleSetting.BoardBitType.None;
	protected int m_life;
	// 反応する色(ハテナ箱)
	protected BasePiece.PieceColor m_pieceColor = BasePiece.PieceColor.Error;

	/// <summary>
	/// Set once per Initialize; later life changes leave it alone.
	/// </summary>
	private int m_LifeMax;
	/// <summary>
	/// While true, DamageSelf refuses all damage; Initialize resets it to false.
	/// </summary>
	private bool m_Invincible;
	private AppRenderer m_GroupRenderer;
	private SpriteAnimeData m_AnimeData;
	private float m_AnimeElapsed;
	private PieceGenerateAnime m_GenerateAnime;
	private PieceEffectPrefabList.Ids m_GenerateEffectId = PieceEffectPrefabList.Ids.None;
	/// <summary>
	/// A negative value means no spawn effect is running; Update calls UpdateGenerate only while
	/// this is 0 or more.
	/// </summary>
	private float m_GenerateElapsed = -1f;
	/// <summary>
	/// True from StartGenerate until OnGenerateShow. IsActiveEffect reports it so the board waits
	/// meanwhile.
	/// </summary>
	private bool m_IsWaitGenerateShow;

	#region プロパティ
	public AppRenderer ThisRenderer
	{
		get
		{
			// Looked up lazily; GetComponent runs again only while the cached value is null.
			if (m_GroupRenderer == null)
			{
				m_GroupRenderer = gameObject.GetComponent<AppRenderer>();
			}
			return m_GroupRenderer;
		}
	}

	public AppRenderer GimicRenderer
	{
		get { return (m_GimicRenderer != null) ? m_GimicRenderer : ThisRenderer; }
	}

	public int GetIndex { get { return m_pointData.m_Index; } }
	public int GetPositionX { get { return (int)m_pointData.m_Point.x; } }
	public int GetPositionY { get { return (int)m_pointData.m_Point.y; } }
	public PuzzleSetting.BoardBitType GimicBit { get { return m_gimicBit; } }
	public Kind GimicKind { get { return m_gimicKind; } }
	public bool IsDeleted { get; protected set; }

	/// <summary>
	/// 生成時のライフ(LifeBase + 追加ライフ)
	/// </summary>
	public int LifeMax { get { return m_LifeMax; } }
	public virtual int Life { get { return m_life; } }

	/// <summary>
	/// ライフの基本値(継承先で上書き)
	/// </summary>
	protected virtual int LifeBase { get { return 1; } }

	/// <summary>
	/// 無敵中はダメージを受けない
	/// </summary>
	protected bool Invincible { get { return m_Invincible; } }

	public virtual bool TransparentGimic { get { return false; } }	// 駒と重なれる
	public virtual bool DeletableGimic { get { return false; } }		// アイテムで壊せる
	public virtual bool BindGimic { get { return false; } }			// 駒を拘束する
	public virtual bool DeletableOnPieceGimic { get { return false; } }
	public virtual bool NoMatchGimic { get { return false; } }		// 上の駒をマッチさせない
	public virtual bool IsPossibleThroughLineBomb { get { return true; } }
	public virtual bool IsBigGhostChild { get { return false; } }	// 大きいギミックの子マス
	public virtual bool IsInterferingWithOperation { get { return false; } }

	/// <summary>
	/// 演出中(盤面の処理を待たせる)
	/// </summary>
	public virtual bool IsActiveEffect { get { return m_IsWaitGenerateShow; } }
	#endregion

	#region 初期化
	/// <summary>
	/// マスに置く。ライフは LifeBase に盤面データの追加ライフを足す。
	/// </summary>
	public virtual void Initialize(int index, PuzzleSetting.BoardBitType bit, BoardObjectData boardInfo)
	{
		// The manager singleton is fetched on every Initialize, so a reused object picks up the
		// current manager.
		m_boardManager = SingletonMonoBehaviour<PuzzleBoardManager>.GetInstance();
		m_pointData = new PuzzlePointData(index);
		m_gimicBit = bit;
		m_gimicKind = ConvertBoardBitToKind(bit);
		m_pieceColor = BasePiece.PieceColor.Error;
		IsDeleted = false;
		m_Invincible = false;

		if (!gameObject.activeSelf)
		{
			gameObject.SetActive(true);
		}
		// Reparents under the piece-area canvas before positioning, so the local position set next
		// is relative to that canvas.
		CanvasOrderList.SetObjectParent(CanvasOrderList.CanvasKind.PieceArea, transform, false);
		if (ThisRenderer != null)
		{
			ThisRenderer.SetDefault();
			ThisRenderer.SetLocalPosition(PuzzlePointData.GetBoardPosition(index));
			ThisRenderer.ForcedUpdate();
		}
		SetBaseAlpha(1f);

		// Example: LifeBase 1 and AddLife 2 give LifeMax 3; with no board data only LifeBase
		// counts. SetLife runs afterwards, so UpdateView sees the full life.
		m_LifeMax = LifeBase + ((boardInfo != null) ? boardInfo.AddLife : 0);
		SetLife(m_LifeMax);
	}

	/// <summary>
	/// 盤面のマスに登録された(移動も含む)
	/// </summary>
	public void SetBoard(BaseBoard board)
	{
		m_board = board;
		if (board != null)
		{
			// Keeps the cached index in step with the cell when the gimmick moves. A null board
			// clears the link but keeps the last index.
			m_pointData.SetIndex(board.Index);
		}
	}

	public bool IsSameGimicKind(Kind kind)
	{
		return m_gimicKind == kind;
	}

	protected void SetInvincibleMode(bool isInvincible)
	{
		m_Invincible = isInvincible;
	}

	/// <summary>
	/// ライフを設定(0 未満にはならない)
	/// </summary>
	protected virtual void SetLife(int life)
	{
		// Negative values clamp to 0; for example, life 1 hit for 3 stores 0, not -2.
		m_life = Mathf.Max(0, life);
		UpdateView();
	}

	/// <summary>
	/// ライフに合わせた見た目の更新(継承先で上書き)
	/// </summary>
	protected virtual void UpdateView()
	{
	}
	#endregion

	#region 表示
	protected virtual void SetAlpha(float alpha)
	{
		if (ThisRenderer != null)
		{
			ThisRenderer.SetAlpha(alpha);
		}
	}

	protected virtual void SetBaseAlpha(float alpha)
	{
		if (ThisRenderer != null)
		{
			ThisRenderer.SetBaseAlpha(alpha);
		}
	}

	protected void SetSortingLayerOnBoard(PuzzleSetting.SortingOrderOnBoard order)
	{
		if (GimicRenderer != null)
		{
			// The sorting order is 800 plus the layer's order value, within the piece-area canvas.
			GimicRenderer.SetDefaultSortingOrder(CanvasOrderList.CanvasKind.PieceArea, 800 + (int)order);
		}
	}

	public virtual void ChangeLayer(CanvasOrderList.CanvasKind canvasKind)
	{
		if (GimicRenderer != null)
		{
			GimicRenderer.SetSortingCanvas(canvasKind);
		}
	}

	public virtual void ChangeDefaultLayer()
	{
		if (GimicRenderer != null)
		{
			GimicRenderer.ReSetSortingOrder();
		}
	}

	protected abstract SpriteAnimeData GetAnimationData(GimicSpriteAnimeDataSet.Kind animationName);

	/// <summary>
	/// スプライトアニメ(ループ)
	/// </summary>
	protected void PlayAnimation(GimicSpriteAnimeDataSet.Kind animationName)
	{
		// The subclass chooses the frames. A null result stops the animation, because Update and
		// UpdateSprite skip null data.
		m_AnimeData = GetAnimationData(animationName);
		m_AnimeElapsed = 0f;
		// Shows the first frame at once instead of waiting for the next Update.
		UpdateSprite(0f);
	}

	private void UpdateSprite(float rate)
	{
		if (m_AnimeData == null || GimicRenderer == null)
		{
			return;
		}
		Sprite sprite = m_AnimeData.GetSprite(rate);
		if (sprite != null)
		{
			GimicRenderer.SetSprite(sprite, false);
		}
	}

	protected virtual void Update()
	{
		float deltaTime = Time.deltaTime;
		if (m_AnimeData != null)
		{
			// Elapsed time wraps within one second with no loop count; e.g. 0.95 plus a 0.1 frame
			// becomes 0.05, drawn as rate 0.05.
			m_AnimeElapsed = Mathf.Repeat(m_AnimeElapsed + deltaTime, ANIME_LOOP_TIME);
			UpdateSprite(m_AnimeElapsed / ANIME_LOOP_TIME);
		}
		if (m_GenerateElapsed >= 0f)
		{
			UpdateGenerate(deltaTime);
		}
	}
	#endregion

	#region 生成演出
	/// <summary>
	/// 出現演出。演出の駒表示時間まで隠しておく。
	/// </summary>
	public void StartGenerate(PieceDeleteAnimator deleteAnimator)
	{
		// Only subclasses that return an effect get a spawn sequence; with none, the gimmick is
		// neither hidden nor delayed.
		m_GenerateAnime = CreateGenerateAnimation();
		if (m_GenerateAnime == null)
		{
			return;
		}
		m_GenerateAnime.Play(1f, 1);
		m_GenerateElapsed = 0f;
		m_IsWaitGenerateShow = true;
		// Stays hidden until OnGenerateShow restores alpha.
		SetBaseAlpha(0f);
		// While the replaced piece's delete effect is still playing, its delete callback can show
		// the gimmick too. Whichever fires first, that callback or the timer in UpdateGenerate,
		// makes it visible; OnGenerateShow ignores any later call.
		if (deleteAnimator != null && deleteAnimator.IsPlaying)
		{
			deleteAnimator.ResetDeleteCallback(OnGenerateShow);
		}
	}

	protected virtual PieceGenerateAnime CreateGenerateAnimation()
	{
		return null;
	}

	protected PieceGenerateAnime CreateGenerateAnimation(PieceEffectPrefabList.Ids prefabId)
	{
		PieceGenerateAnime anime = PuzzleEffectUtils.Create<PieceGenerateAnime>(prefabId, CanvasOrderList.CanvasKind.EffectFrontArea);
		if (anime != null)
		{
			m_GenerateEffectId = prefabId;
			// The board position is scaled by 0.01 before it is used as the effect's local
			// position.
			anime.transform.localPosition = PuzzlePointData.GetBoardPosition(GetIndex) * 0.01f;
		}
		return anime;
	}

	private void OnGenerateShow()
	{
		// Repeated calls from the timer and the delete callback do nothing after the first.
		if (!m_IsWaitGenerateShow)
		{
			return;
		}
		m_IsWaitGenerateShow = false;
		// A gimmick deleted during the effect stays hidden.
		if (!IsDeleted)
		{
			SetBaseAlpha(1f);
		}
	}

	private void UpdateGenerate(float deltaTime)
	{
		m_GenerateElapsed += deltaTime;
		// If the effect has gone, the sequence ends at once and the gimmick is shown.
		if (m_GenerateAnime == null)
		{
			m_GenerateElapsed = -1f;
			OnGenerateShow();
			return;
		}
		// There are two thresholds: the gimmick appears at the effect's piece-show time, and the
		// effect is put away at its full length. For example, show time 0.3 s and length 1.0 s
		// make it visible at 0.3 s and finished at 1.0 s.
		if (m_GenerateElapsed >= m_GenerateAnime.GetPieceShowTime())
		{
			OnGenerateShow();
		}
		if (m_GenerateElapsed >= m_GenerateAnime.GetAnimeSec())
		{
			m_GenerateElapsed = -1f;
			OnGenerateShow();
			m_GenerateAnime.Stop();
			// Hands the effect object back to PuzzleEffectUtils under the id recorded in
			// CreateGenerateAnimation.
			PuzzleEffectUtils.Cashe(m_GenerateEffectId, m_GenerateAnime.gameObject);
			m_GenerateAnime = null;
		}
	}

	#endregion

	#region ダメージ(継承先で上書き)
	/// <summary>
	/// The damage and turn hooks below do nothing here; each subclass decides which ones affect it.
	/// </summary>
	public virtual void OnMatched()
	{
	}

	public virtual void OnMatchedAdjacentPiece(int matchId, int matchIndex, AppUtils.Direction matchDir, BasePiece.PieceColor color)
	{
	}

	/// <summary>
	/// ライン攻撃・爆弾でギミック自身が受けるダメージ
	/// </summary>
	public virtual void OnDamagedByBomb(int execId, PuzzleSetting.ObjectDeleteKind kindOfDamagedPiece = PuzzleSetting.ObjectDeleteKind.None)
	{
	}

	public virtual void OnDamagedAdjucentPieceByBomb(int execId, PuzzleSetting.ObjectDeleteKind kindOfDamagedPiece = PuzzleSetting.ObjectDeleteKind.None)
	{
	}

	public virtual void OnDamagedBySkill()
	{
	}

	/// <summary>
	/// 上の駒が爆弾で消えた時
	/// </summary>
	public virtual void OnPieceDamagedByBomb(int execId, PuzzleSetting.ObjectDeleteKind kindOfDamagedPiece = PuzzleSetting.ObjectDeleteKind.None)
	{
	}

	public virtual void OnPieceDamagedBySkill()
	{
	}

	public virtual void OnEndTurn()
	{
	}

	/// <summary>
	/// ライフを減らす。消去済み・無敵・ライフ0 なら受けない。
	/// </summary>
	protected virtual bool DamageSelf(int damage = 1)
	{
		// Returns false without change once deleted, while invincible, or at 0 life, so callers
		// can tell no hit landed.
		if (IsDeleted || m_Invincible || m_life <= 0)
		{
			return false;
		}
		// At least 1 is always taken, even for a damage of 0 or less; e.g. life 3 with damage 0
		// becomes 2.
		SetLife(m_life - Mathf.Max(1, damage));
		return true;
	}
	#endregion

	#region 消去
	protected virtual GimicDeleteAnimator CreateDeleteAnimation()
	{
		return null;
	}

	protected GimicDeleteAnimator CreateDeleteAnimation(PieceEffectPrefabList.Ids prefabId)
	{
		GimicDeleteAnimator animator = PuzzleEffectUtils.Create<GimicDeleteAnimator>(prefabId, CanvasOrderList.CanvasKind.EffectFrontArea);
		if (animator != null)
		{
			animator.PrefabId = prefabId;
		}
		return animator;
	}

	/// <summary>
	/// 残りライフの演出。life が 0 以下か isDelete なら消去になり、演出の後で盤面から外れる。
	/// </summary>
	protected void PlayAnimationForDelete(int life, bool isDelete = false)
	{
		bool delete = (life <= 0) || isDelete;
		if (delete)
		{
			// Marked deleted at once, so later damage in the same turn is refused by DamageSelf
			// even while the effect still plays.
			IsDeleted = true;
		}
		GimicDeleteAnimator animator = CreateDeleteAnimation();
		if (animator != null)
		{
			// Only a deleting effect gets the end callback; a non-deleting hit just shows the
			// remaining life.
			animator.SetPlayInfo(this, life, delete ? OnEndAnimationForDelete : (System.Action)null);
			animator.Play();
			if (delete)
			{
				// The gimmick is hidden immediately; the effect object stands in for it until the
				// callback removes it.
				SetBaseAlpha(0f);
			}
			return;
		}
		// Without an effect, a deletion finishes immediately and a non-deleting hit does nothing
		// more.
		if (delete)
		{
			OnEndAnimationForDelete();
		}
	}

	/// <summary>
	/// 消去演出の終わり: the gimmick leaves its board and is destroyed.
	/// </summary>
	protected virtual void OnEndAnimationForDelete()
	{
		IsDeleted = true;
		if (m_board != null)
		{
			// Detaches from the cell before Destroy. Clearing m_board means a second call does not
			// detach again.
			m_board.DeleteGimic(this);
			m_board = null;
		}
		SetBaseAlpha(0f);
		Destroy(gameObject);
	}

	/// <summary>
	/// 強制削除(演出なし)
	/// </summary>
	public virtual void ForcedDelete()
	{
		// Skips the effect and goes straight to removal and destruction.
		OnEndAnimationForDelete();
	}
	#endregion
}
