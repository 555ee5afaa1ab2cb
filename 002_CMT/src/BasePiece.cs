/*
 * Base for board pieces. It keeps each piece's colour and kind, moves the view for swaps and
 * falls, plays sprite animations, blinks, runs a spawn effect, and carries the piece through
 * deletion into the board manager's pool. The board manager calls PieceUpdate every frame, which
 * advances either the move or the fall, then the animation, blink and spawn timers. A fall moves
 * the board data one cell at a time through the manager and pulls the pieces above along; landing
 * asks the manager for a match check. Deletion plays an effect or a short delay, removes the piece
 * from its cell, triggers refill and pools the object. Pooled pieces come back through Initialize,
 * which therefore resets every per-piece flag. Static members hold the stage colour count shared
 * by all pieces.
 */
using System;
using System.Collections;
using UnityEngine;

using Random = UnityEngine.Random;

/// <summary>
/// 盤面に置かれる駒の基底クラス。
/// 色と種類、落下・入替の移動、スプライトアニメ、削除演出から盤面への削除通知までを受け持つ。
/// </summary>
public abstract class BasePiece : MonoBehaviour
{
	/// <summary>
	/// Color_0..Color_5 are the real colours (MAX and COLOR_MAX = 6 is their count); the rest are
	/// markers. None, NONE, OUT and RandomColor ask for "any real colour" in colour queries.
	/// </summary>
	public enum PieceColor
	{
		Color_0 = 0,
		Color_1,
		Color_2,
		Color_3,
		Color_4,
		Color_5,
		COLOR_MAX,
		MAX = COLOR_MAX,
		RandomColor,	// 生成時にステージの色からランダムに決める
		NoMatch,		// 色を持たない(マッチしない)
		ColorBomb,		// カラー爆弾を作る時の色
		/// <summary>
		/// GetPieceColorByIndex returns Error for an index outside 0..5.
		/// </summary>
		Error,
		None,
		NONE = None,
		OUT,
		Max,
	}

	public enum PieceCategory
	{
		MatchPiece,		// 色で揃う駒
		NoMatch,		// 揃わない駒
		Obstacle,		// お邪魔
		PairObject,		// ペアで消える駒
		Skill,			// スキル駒
		Special,		// 特殊駒(爆弾)
		DropObject,		// 落として回収する駒
	}

	public enum PieceStatus
	{
		Idle,
		Select,
		Replace,
		Fall,
		Delete,
		Wait,
		Hint,
	}

	#region 色(全駒共通)
	/// <summary>
	/// Shared by every piece. It stays at all six colours until InitializePieceColors sets the
	/// stage's count.
	/// </summary>
	private static int s_ColorNum = (int)PieceColor.COLOR_MAX;

	/// <summary>
	/// While set (clear bonus), new pieces ignore the stage colour weighting and use every stage
	/// colour equally.
	/// </summary>
	public static bool IsForceAllColor { get; set; }

	/// <summary>
	/// Sets how many colours the stage uses, from Color_0 upward; clamped to 1..6.
	/// </summary>
	public static void InitializePieceColors(int colorNum)
	{
		// Example: 0 becomes 1 and 8 becomes 6. The random picks below then draw from
		// 0..s_ColorNum-1.
		s_ColorNum = Mathf.Clamp(colorNum, 1, (int)PieceColor.COLOR_MAX);
	}

	public static int GetMaxColorNum()
	{
		return s_ColorNum;
	}

	/// <summary>
	/// Colour index 0..5 to colour; anything else is Error.
	/// </summary>
	public static PieceColor GetPieceColorByIndex(int index)
	{
		if (index < 0 || index >= (int)PieceColor.COLOR_MAX)
		{
			return PieceColor.Error;
		}
		return (PieceColor)index;
	}

	/// <summary>
	/// Real colours give 0..5, markers give -1.
	/// </summary>
	public static int GetPieceColorIndex(PieceColor col)
	{
		if (!IsRealColor(col))
		{
			return -1;
		}
		return (int)col;
	}

	protected static bool IsRealColor(PieceColor col)
	{
		// Relies on the real colours being the first six enum values.
		return col >= PieceColor.Color_0 && col < PieceColor.COLOR_MAX;
	}

	private static bool IsAnyColor(PieceColor col)
	{
		return col == PieceColor.None || col == PieceColor.OUT || col == PieceColor.RandomColor;
	}

	/// <summary>
	/// 使用中の色から均等にランダム
	/// </summary>
	public static PieceColor GetRandomPieceColor()
	{
		// Unity's integer Random.Range excludes its upper bound, so with 4 colours the result is
		// Color_0..Color_3.
		return (PieceColor)Random.Range(0, s_ColorNum);
	}

	/// <summary>
	/// 指定色以外の使用色からランダム (with one colour only, that colour comes back)
	/// </summary>
	public static PieceColor GetRandomWithoutPieceColor(PieceColor col)
	{
		int index = GetPieceColorIndex(col);
		// Falls back to any colour when only one is in use, or when col is a marker or beyond the
		// stage's colours, so the result may equal col.
		if (s_ColorNum <= 1 || index < 0 || index >= s_ColorNum)
		{
			return GetRandomPieceColor();
		}
		// Draws from one fewer value and steps over the excluded index, keeping the other colours
		// equally likely. E.g. 5 colours excluding index 2: r is 0..3, and r 2 or 3 becomes 3 or
		// 4.
		int r = Random.Range(0, s_ColorNum - 1);
		if (r >= index)
		{
			r++;
		}
		return (PieceColor)r;
	}

	/// <summary>
	/// 落下駒の色。ステージ色の出やすさ(StageColorMasterData の千分率)があればそれに従う。
	/// </summary>
	public static PieceColor GetStageRandomPieceColor()
	{
		if (!IsForceAllColor)
		{
			// Per-colour-count weighting table; null means there is no table, and the uniform pick
			// below is used.
			StageColorDropData dropData = StageColorMasterData.GetDropData(s_ColorNum);
			if (dropData != null)
			{
				int stageColor = SingletonBase<SelectStageColorChecker>.GetInstance().StageColorIndex;
				int colorIndex = dropData.GetRandomPieceColor(stageColor);
				// Any index outside the stage's colours, negative ones included, is discarded in
				// favour of the uniform pick.
				if (colorIndex >= 0 && colorIndex < s_ColorNum)
				{
					return (PieceColor)colorIndex;
				}
			}
		}
		return GetRandomPieceColor();
	}

	/// <summary>
	/// Board colour flag (Color1..Color6) to piece colour; ColorRandom and others give RandomColor.
	/// </summary>
	public static PieceColor ConvertBitToColor(PuzzleSetting.BoardBitType bit)
	{
		// Relies on Color1..Color6 being consecutive; e.g. Color3 gives offset 2, which is
		// Color_2.
		int c = (int)bit - (int)PuzzleSetting.BoardBitType.Color1;
		if (c < 0 || c >= (int)PieceColor.COLOR_MAX)
		{
			return PieceColor.RandomColor;
		}
		return (PieceColor)c;
	}

	/// <summary>
	/// Piece colour to board colour flag: Color_0 gives Color1 and so on; markers give ColorRandom.
	/// </summary>
	public static PuzzleSetting.BoardBitType GetBoardColorFlag(PieceColor col)
	{
		if (!IsRealColor(col))
		{
			return PuzzleSetting.BoardBitType.ColorRandom;
		}
		// The inverse of ConvertBitToColor: Color_2 gives Color1 + 2, which is Color3.
		return (PuzzleSetting.BoardBitType)((int)PuzzleSetting.BoardBitType.Color1 + (int)col);
	}

	/// <summary>
	/// The blast kind a special piece causes, used by the line and area effects.
	/// </summary>
	public static PuzzleSetting.ObjectDeleteKind GetDeleteKindByPiece(BasePiece piece)
	{
		if (piece == null)
		{
			return PuzzleSetting.ObjectDeleteKind.None;
		}
		// Stripe and Border both give a line blast; every other kind, including normal pieces,
		// gives None.
		switch (piece.GetPieceKind)
		{
		case PuzzleSetting.BoardBitType.Stripe:
		case PuzzleSetting.BoardBitType.Border:
			return PuzzleSetting.ObjectDeleteKind.LineBomb;
		case PuzzleSetting.BoardBitType.Wrapping:
			return PuzzleSetting.ObjectDeleteKind.AreaBomb;
		case PuzzleSetting.BoardBitType.ColorBomb:
			return PuzzleSetting.ObjectDeleteKind.ColorBomb;
		}
		return PuzzleSetting.ObjectDeleteKind.None;
	}
	#endregion

	#region 定数
	// スプライトアニメ1周の時間
	private const float ANIME_LOOP_TIME = 1.0f;
	// 消去演出がない時に駒を片付けるまでの時間
	private const float DELAY_DELETE_TIME = 0.25f;
	// 生成演出中に駒を表示するまでの時間
	private const float GENERATE_SHOW_TIME = 0.2f;
	// 生成エフェクトを片付けるまでの時間
	private const float GENERATE_EFFECT_TIME = 1.0f;
	// 点滅の既定周期
	private const float BLINK_INTERVAL = 0.1f;
	#endregion

	#region Inspector
	[SerializeField]
	protected AppRenderer m_PieceRenderer;			// 駒本体の画像
	[SerializeField]
	protected PieceBoundAnimator m_boundAnimator;	// 着地の跳ね返り
	[SerializeField]
	protected PieceHintAnimator m_HintAnimator;		// ヒント
	[SerializeField]
	protected PieceQuakeAnimator m_QuakeAnimator;	// 揺れ
	#endregion

	#region 継承先が使う状態
	protected PuzzleBoardManager m_boardManager;
	protected PuzzlePointData m_pointData = new PuzzlePointData(-1);
	/// <summary>
	/// Board data for this piece. It survives pooling and is replaced only when Initialize receives
	/// new data.
	/// </summary>
	protected BoardObjectData m_bit;
	protected PuzzleSetting.BoardBitType m_kind = PuzzleSetting.BoardBitType.Normal;
	protected PieceCategory m_category = PieceCategory.MatchPiece;
	protected bool m_replaceableObject = true;
	// 削除通知済み(多重通知防止)
	protected bool m_IsCheckDeleteOn;
	protected PieceDeleteAnimator m_deleteAnimator;
	/// <summary>
	/// Handed to the board manager's DeletePiece at the end of deletion.
	/// </summary>
	protected bool m_deleteAndCreateDisable;
	/// <summary>
	/// Remembered from the start of deletion until OnEndAnimationForDelete uses it.
	/// </summary>
	protected PuzzleSetting.ObjectDeleteKind m_kindOfDeletedPiece = PuzzleSetting.ObjectDeleteKind.None;
	// 爆弾として発動済み
	protected bool m_neutralizeBomb;
	protected PieceEffectPrefabList.Ids m_GeneratePrefabId = PieceEffectPrefabList.Ids.None;
	protected PieceAnimeData.Kind m_CurrentAnimation = PieceAnimeData.Kind.Idle;
	#endregion

	private AppRenderer m_GroupRenderer;
	private PieceColor m_Color = PieceColor.NoMatch;
	/// <summary>
	/// Slot in the manager's pool list; -1 until SetCasheListIndex sets it.
	/// </summary>
	private int m_CasheListIndex = -1;
	private bool m_IsBind;
	private bool m_IsSpecialBombOff;
	/// <summary>
	/// A count, not a flag: each ReserveDeletePiece needs a matching EndReserveDelete before the
	/// piece can match, swap or fall again.
	/// </summary>
	private int m_ReserveDeleteCount;
	private bool m_IsReserveChange;
	/// <summary>
	/// Nesting count for the waiting-match quake; ChangeWaitingMatch keeps it at 0 or more.
	/// </summary>
	private int m_WaitingMatchCount;
	/// <summary>
	/// -1 means no warp is booked. Both indices are set by SetWarp and cleared together when the
	/// entry cell is reached.
	/// </summary>
	private int m_WarpInIndex = -1;
	private int m_WarpOutIndex = -1;
	private PieceStatus m_Status = PieceStatus.Idle;
	/// <summary>
	/// Where the view was last placed. Swaps and falls interpolate from this value instead of
	/// reading the renderer back.
	/// </summary>
	private Vector3 m_ViewPosition;

	// 入替移動
	private bool m_IsMoving;
	// 入替の確定・取り消し(EndReplace)待ち
	private bool m_IsReplacing;
	private Vector3 m_MoveFrom;
	/// <summary>
	/// Swap duration in seconds, never below 0.0001 so the rate division stays finite.
	/// </summary>
	private float m_MoveTime;
	private float m_MoveElapsed;

	// 落下
	private bool m_IsFalling;
	/// <summary>
	/// Current fall speed in board-position units per second; it grows every frame while falling.
	/// </summary>
	private float m_FallSpeed;
	/// <summary>
	/// Number of cells moved in the current fall; OnEndFallProcess resets it.
	/// </summary>
	private int m_FallCount;

	// スプライトアニメ
	private SpriteAnimeData m_AnimeData;
	private float m_AnimeElapsed;
	/// <summary>
	/// -1 loops forever; a positive value counts the loops left before returning to Idle.
	/// </summary>
	private int m_AnimeLoopCount;
	private Action m_AnimeCallback;

	// 点滅
	private bool m_IsBlink;
	private float m_BlinkDelay;
	private float m_BlinkInterval;
	private float m_BlinkTime;
	private float m_BlinkElapsed;
	private float m_BlinkLow;
	private float m_BlinkHigh;
	private Action<BasePiece> m_BlinkCallback;

	// 生成演出
	private Animator m_GenerateAnimator;
	private PieceEffectPrefabList.Ids m_GenerateEffectId = PieceEffectPrefabList.Ids.None;
	/// <summary>
	/// -1 while no spawn effect is running; otherwise seconds since StartGenerate.
	/// </summary>
	private float m_GenerateElapsed = -1f;
	private bool m_IsWaitGenerateShow;

	#region プロパティ
	/// <summary>
	/// 盤面上の位置を扱うレンダラー(駒全体)
	/// </summary>
	public AppRenderer ThisRenderer
	{
		get
		{
			if (m_GroupRenderer == null)
			{
				// Looked up lazily and cached once found.
				m_GroupRenderer = gameObject.GetComponent<AppRenderer>();
			}
			return m_GroupRenderer;
		}
	}

	/// <summary>
	/// 駒本体の画像(無ければ全体のレンダラー)
	/// </summary>
	public AppRenderer PieceRenderer
	{
		get { return (m_PieceRenderer != null) ? m_PieceRenderer : ThisRenderer; }
	}

	public int GetIndex { get { return m_pointData.m_Index; } }
	public int GetPositionX { get { return (int)m_pointData.m_Point.x; } }
	public int GetPositionY { get { return (int)m_pointData.m_Point.y; } }
	public PuzzleSetting.BoardBitType GetPieceKind { get { return m_kind; } }

	public PieceColor ThisPieceColor
	{
		get { return m_Color; }
		// The setter goes through ChangePieceColor, so the sprite set follows the new colour.
		set { ChangePieceColor(value); }
	}

	public bool IsDeleted { get; protected set; }
	public bool IsFalling { get { return m_IsFalling; } }
	public bool Moving { get { return m_IsMoving; } }
	public PieceDeleteAnimator DeleteAnimator { get { return m_deleteAnimator; } }

	/// <summary>
	/// A bind gimmick holds this piece: it cannot move, fall or swap.
	/// </summary>
	public bool IsBind { get { return m_IsBind; } }

	/// <summary>
	/// Set on the partner of a combined pair so it dies as a plain piece instead of firing.
	/// </summary>
	public bool IsSpecialBombOff
	{
		get { return m_IsSpecialBombOff; }
		set { m_IsSpecialBombOff = value; }
	}

	protected bool NeutralizeBomb { get { return m_neutralizeBomb; } }

	public virtual PieceColor GetSpTargetColor { get { return m_Color; } }
	public virtual bool MatchableObject { get { return false; } }
	public virtual bool ReplaceableObject { get { return m_replaceableObject; } }
	public virtual bool FallableObject { get { return true; } }
	public virtual bool DeletablePiece { get { return true; } }
	public virtual bool IsTargetOfColorOrSynthsize { get { return false; } }
	public virtual bool IsPossibleThroughLineBomb { get { return true; } }
	public virtual bool IsEnableForceDeleted { get { return true; } }

	public bool IsNormalPiece { get { return m_kind == PuzzleSetting.BoardBitType.Normal; } }
	public bool IsSPPiece { get { return m_category == PieceCategory.Special; } }
	public bool IsColorBomb { get { return m_kind == PuzzleSetting.BoardBitType.ColorBomb; } }
	public bool IsWrapping { get { return m_kind == PuzzleSetting.BoardBitType.Wrapping; } }
	public bool IsDropObject { get { return m_category == PieceCategory.DropObject; } }

	/// <summary>
	/// 池などが広がる先になれるか: a free normal or special piece.
	/// </summary>
	public bool IsPossibleGrowth
	{
		get { return !IsDeleted && !m_IsBind && (IsNormalPiece || IsSPPiece); }
	}

	/// <summary>
	/// Something is still playing on this piece, its swap is not yet settled, or a bomb's blast is still on its way to it, so the board is not settled.
	/// </summary>
	public bool IsExecuting
	{
		get { return m_IsMoving || m_IsFalling || IsDeleted || m_IsBlink || m_IsWaitGenerateShow || m_IsReplacing || m_ReserveDeleteCount > 0; }
	}
	#endregion

	#region 初期化
	/// <summary>
	/// Puts the piece on cell index. The colour comes from col, else from the board data, else the
	/// stage random colour. A null bit keeps the previous data (pooled pieces).
	/// </summary>
	public virtual void Initialize(int index, BoardObjectData bit = null, PieceColor col = PieceColor.RandomColor)
	{
		m_boardManager = SingletonMonoBehaviour<PuzzleBoardManager>.GetInstance();
		// New data replaces the old. With none given, a pooled piece keeps its previous data and a
		// fresh one defaults to Normal.
		if (bit != null)
		{
			m_bit = bit;
		}
		else if (m_bit == null)
		{
			m_bit = new BoardObjectData(PuzzleSetting.BoardBitType.Normal);
		}
		m_pointData = new PuzzlePointData(index);

		// Clears every flag that an earlier use of a pooled piece could leave set. Any new
		// per-piece flag must be reset here too, or it carries into the next use.
		IsDeleted = false;
		m_IsCheckDeleteOn = false;
		m_deleteAnimator = null;
		m_deleteAndCreateDisable = false;
		m_kindOfDeletedPiece = PuzzleSetting.ObjectDeleteKind.None;
		m_neutralizeBomb = false;
		m_IsSpecialBombOff = false;
		m_IsBind = false;
		m_ReserveDeleteCount = 0;
		m_IsReserveChange = false;
		m_WaitingMatchCount = 0;
		m_WarpInIndex = -1;
		m_WarpOutIndex = -1;
		m_IsMoving = false;
		m_IsReplacing = false;
		m_IsFalling = false;
		m_FallSpeed = 0f;
		m_FallCount = 0;
		m_IsBlink = false;
		m_BlinkCallback = null;
		m_replaceableObject = true;

		// Subclasses set kind and category before the colour is chosen, because animation lookup
		// for colourless pieces uses m_kind.
		InitializeStatus();

		PieceColor color = col;
		// Only an unspecified colour defers to the board data, and only when the data names a
		// fixed colour. E.g. col RandomColor with data Color2 gives Color_1; an explicit col
		// always wins.
		if (color == PieceColor.RandomColor && m_bit.Color != PuzzleSetting.BoardBitType.ColorRandom)
		{
			color = ConvertBitToColor(m_bit.Color);
		}
		// Any RandomColor left here is resolved to a stage colour by InitializePieceColor.
		InitializePieceColor(color);

		if (m_boundAnimator != null)
		{
			m_boundAnimator.Stop();
		}
		// Leaves the piece visible at full alpha, undoing the hiding done on delete or pooling.
		SetDrawState(true);
	}

	/// <summary>
	/// 種類とカテゴリの初期化(継承先で上書き)
	/// </summary>
	protected virtual void InitializeStatus()
	{
		m_kind = PuzzleSetting.BoardBitType.Normal;
		m_category = PieceCategory.MatchPiece;
	}

	/// <summary>
	/// 色を決め直す。RandomColor はステージの色からランダムに決める。
	/// </summary>
	public virtual void InitializePieceColor(PieceColor col)
	{
		if (col == PieceColor.RandomColor)
		{
			col = GetStageRandomPieceColor();
		}
		ChangePieceColor(col);
	}

	/// <summary>
	/// 色だけを差し替えて見た目を更新する
	/// </summary>
	protected void ChangePieceColor(PieceColor col)
	{
		m_Color = col;
		// Reloads frames for the new colour. A Delete animation is swapped for Idle so a
		// recoloured piece does not replay its deletion. The loop count and callback are reset,
		// because the defaults are passed.
		PlayAnimation(m_CurrentAnimation == PieceAnimeData.Kind.Delete ? PieceAnimeData.Kind.Idle : m_CurrentAnimation);
	}

	/// <summary>
	/// 盤面上の表示位置を初期化
	/// </summary>
	public virtual void SetDefault(Vector3 position)
	{
		if (!gameObject.activeSelf)
		{
			gameObject.SetActive(true);
		}
		if (ThisRenderer != null)
		{
			ThisRenderer.SetDefault();
		}
		if (m_PieceRenderer != null)
		{
			m_PieceRenderer.SetDefault();
			// Sorting order is 800 plus the Piece layer's order value in the piece-area canvas.
			m_PieceRenderer.SetDefaultSortingOrder(CanvasOrderList.CanvasKind.PieceArea, 800 + (int)PuzzleSetting.SortingOrderOnBoard.Piece);
		}
		SetViewPosition(position);
	}

	/// <summary>
	/// 盤面の位置の付け替え(見た目はそのまま)
	/// </summary>
	public void UpdateIndex(int index)
	{
		// Moves only the logical cell; the view stays until a move, fall or SetPositionMoment
		// updates it.
		m_pointData.SetIndex(index);
	}
	#endregion

	#region 表示
	private void SetViewPosition(Vector3 position)
	{
		m_ViewPosition = position;
		if (ThisRenderer != null)
		{
			ThisRenderer.SetLocalPosition(position);
			ThisRenderer.ForcedUpdate();
		}
	}

	protected virtual void SetAlpha(float alpha)
	{
		if (PieceRenderer != null)
		{
			PieceRenderer.SetAlpha(alpha);
		}
	}

	protected virtual void SetBaseAlpha(float alpha)
	{
		if (PieceRenderer != null)
		{
			PieceRenderer.SetBaseAlpha(alpha);
		}
	}

	protected void SetHalfAlpha()
	{
		SetAlpha(0.5f);
	}

	/// <summary>
	/// 表示のオンオフ(ベースα)
	/// </summary>
	protected void SetDrawState(bool isDrawEnabled)
	{
		// Base alpha switches the piece on or off. Enabling also resets alpha to 1, so a half
		// alpha from SetHalfAlpha does not linger.
		SetBaseAlpha(isDrawEnabled ? 1f : 0f);
		if (isDrawEnabled)
		{
			SetAlpha(1f);
		}
	}

	public void DrawState(bool isDrawEnabled)
	{
		SetDrawState(isDrawEnabled);
	}

	public virtual void ChangeDefaultLayer()
	{
		if (PieceRenderer != null)
		{
			PieceRenderer.ReSetSortingOrder();
		}
	}

	public virtual void ChangeLayer(CanvasOrderList.CanvasKind canvasKind)
	{
		if (PieceRenderer != null)
		{
			PieceRenderer.SetSortingCanvas(canvasKind);
		}
	}

	/// <summary>
	/// アニメーションデータ取得。色のある駒は色別、それ以外は種類別。
	/// </summary>
	protected virtual SpriteAnimeData GetAnimationData(PieceAnimeData.Kind animationName)
	{
		// Without the data list there are no frames, and PlayAnimation treats the animation as
		// finished at once.
		if (!SingletonMonoBehaviour<PuzzleAnimeDataList>.IsExist)
		{
			return null;
		}
		PieceAnimeData data = SingletonMonoBehaviour<PuzzleAnimeDataList>.GetInstance().Piece;
		if (data == null)
		{
			return null;
		}
		// Real colours take the per-colour frames by colour index; markers such as NoMatch take
		// frames by kind.
		if (IsRealColor(m_Color))
		{
			return data.GetNormalPieceData((int)m_Color, animationName);
		}
		return data.GetGimicPieceData(m_kind, animationName);
	}

	/// <summary>
	/// アニメ再生。loopCount -1 は止めるまで、n は n 回再生して Idle に戻り callback。
	/// Without data the piece shows its current sprite and returns to Idle at once.
	/// </summary>
	protected virtual void PlayAnimation(PieceAnimeData.Kind animationName, int loopCount = -1, Action callback = null)
	{
		m_CurrentAnimation = animationName;
		m_AnimeData = GetAnimationData(animationName);
		m_AnimeElapsed = 0f;
		m_AnimeLoopCount = loopCount;
		m_AnimeCallback = callback;

		// With no frames, the animation counts as finished: status becomes Idle and the callback
		// runs now, synchronously. m_CurrentAnimation still holds the requested name.
		if (m_AnimeData == null)
		{
			m_AnimeCallback = null;
			UpdatePieceStatus(PieceStatus.Idle);
			if (callback != null)
			{
				callback();
			}
			return;
		}
		UpdateSprite(0f);
	}

	protected void UpdatePieceStatus(PieceStatus status)
	{
		m_Status = status;
	}

	private void UpdateSprite(float rate)
	{
		if (m_AnimeData == null || PieceRenderer == null)
		{
			return;
		}
		Sprite sprite = m_AnimeData.GetSprite(rate);
		if (sprite != null)
		{
			PieceRenderer.SetSprite(sprite, false);
		}
	}

	private void UpdateAnimation(float deltaTime)
	{
		if (m_AnimeData == null)
		{
			return;
		}
		m_AnimeElapsed += deltaTime;
		// Still inside the first one-second loop, so frames are simply drawn at elapsed/1.
		if (m_AnimeElapsed < ANIME_LOOP_TIME)
		{
			UpdateSprite(m_AnimeElapsed / ANIME_LOOP_TIME);
			return;
		}
		// Carries the overshoot into the next loop; e.g. 1.02 becomes 0.02.
		m_AnimeElapsed -= ANIME_LOOP_TIME;
		// A negative count loops forever. Otherwise the count drops at each loop end, so loopCount
		// 1 ends after the first loop and 2 after the second.
		if (m_AnimeLoopCount < 0 || --m_AnimeLoopCount > 0)
		{
			UpdateSprite(m_AnimeElapsed / ANIME_LOOP_TIME);
			return;
		}
		// 指定回数終了
		Action callback = m_AnimeCallback;
		PlayAnimation(PieceAnimeData.Kind.Idle);
		if (callback != null)
		{
			callback();
		}
	}

	/// <summary>
	/// アニメと揺れ・跳ね返りを止める
	/// </summary>
	protected void StopAnimator()
	{
		m_AnimeCallback = null;
		m_AnimeLoopCount = -1;
		// Idle is restarted only when another animation is running, so an idle loop keeps its
		// phase.
		if (m_CurrentAnimation != PieceAnimeData.Kind.Idle)
		{
			PlayAnimation(PieceAnimeData.Kind.Idle);
		}
		if (m_boundAnimator != null)
		{
			m_boundAnimator.Stop();
		}
		if (m_QuakeAnimator != null)
		{
			m_QuakeAnimator.Stop();
		}
		StopHint();
	}
	#endregion

	#region 毎フレーム
	/// <summary>
	/// 盤面管理から毎フレーム呼ばれる: move, fall, sprite, blink and spawn effect.
	/// </summary>
	public virtual void PieceUpdate()
	{
		float deltaTime = Time.deltaTime;
		// A move and a fall never advance in the same frame; the move wins.
		if (m_IsMoving)
		{
			UpdateMove(deltaTime);
		}
		else if (m_IsFalling)
		{
			UpdateFall(deltaTime);
		}
		UpdateAnimation(deltaTime);
		if (m_IsBlink)
		{
			UpdateBlink(deltaTime);
		}
		if (m_GenerateElapsed >= 0f)
		{
			UpdateGenerate(deltaTime);
		}
	}
	#endregion

	#region 入替
	/// <summary>
	/// 入替で新しいマスへ移動する(盤面の付け替えは済んでいる)
	/// </summary>
	public void StartReplaceMove(float time)
	{
		m_MoveFrom = m_ViewPosition;
		// The floor avoids division by zero in UpdateMove; a time of 0 finishes on the next frame.
		m_MoveTime = Mathf.Max(time, 0.0001f);
		m_MoveElapsed = 0f;
		m_IsMoving = true;
		// m_IsReplacing stays true after the movement ends until EndReplace, which keeps
		// IsExecuting true while the swap is being settled.
		m_IsReplacing = true;
		UpdatePieceStatus(PieceStatus.Replace);
	}

	/// <summary>
	/// 移動なしで現在のマスへ置き直す
	/// </summary>
	public void SetPositionMoment()
	{
		m_IsMoving = false;
		SetViewPosition(PuzzlePointData.GetBoardPosition(GetIndex));
	}

	private void UpdateMove(float deltaTime)
	{
		m_MoveElapsed += deltaTime;
		// The target is read from the current index each frame, so a change of cell during the
		// move redirects it.
		Vector3 to = PuzzlePointData.GetBoardPosition(GetIndex);
		float rate = Mathf.Clamp01(m_MoveElapsed / m_MoveTime);
		SetViewPosition(Vector3.Lerp(m_MoveFrom, to, rate));
		if (rate >= 1f)
		{
			m_IsMoving = false;
			UpdatePieceStatus(PieceStatus.Idle);
		}
	}

	/// <summary>
	/// 入替の確定・取り消し後の後片付け
	/// </summary>
	public void EndReplace()
	{
		m_IsReplacing = false;
		// A swap settled mid-move snaps the view onto the cell.
		if (m_IsMoving)
		{
			SetPositionMoment();
		}
		StopSelect();
	}

	public void Select()
	{
		UpdatePieceStatus(PieceStatus.Select);
		PlayAnimation(PieceAnimeData.Kind.Select);
	}

	public void StopSelect()
	{
		if (m_CurrentAnimation == PieceAnimeData.Kind.Select)
		{
			PlayAnimation(PieceAnimeData.Kind.Idle);
		}
		UpdatePieceStatus(PieceStatus.Idle);
	}

	/// <summary>
	/// 入れ替えできない時の揺れ
	/// </summary>
	public void PlayUnableMove()
	{
		if (m_QuakeAnimator != null)
		{
			m_QuakeAnimator.PlayWaitMatchQuake(GetIndex);
		}
	}

	public void StopUnableMove()
	{
		if (m_QuakeAnimator != null)
		{
			m_QuakeAnimator.Stop();
		}
	}

	/// <summary>
	/// 入替保持中の待ち状態。+1/-1 で重ねて数える。
	/// </summary>
	public void ChangeWaitingMatch(int add)
	{
		// Never below 0: +1, +1, -1 leaves 1 and the quake continues, and one more -1 stops it.
		// Only PlayWaitingMatch starts it.
		m_WaitingMatchCount = Mathf.Max(0, m_WaitingMatchCount + add);
		if (m_WaitingMatchCount <= 0)
		{
			StopWaitingMatch();
		}
	}

	public void PlayWaitingMatch()
	{
		if (m_QuakeAnimator != null)
		{
			m_QuakeAnimator.PlayWaitMatchQuake(GetIndex);
		}
	}

	public void StopWaitingMatch()
	{
		if (m_QuakeAnimator != null && m_QuakeAnimator.IsPlaying)
		{
			m_QuakeAnimator.Stop();
		}
	}

	/// <summary>
	/// 入力待ちの待機アニメ(1回)
	/// </summary>
	public void PlayWait()
	{
		// Only a settled, idle piece plays the wait animation, so it never interrupts a move,
		// blink or other animation.
		if (IsExecuting || m_CurrentAnimation != PieceAnimeData.Kind.Idle)
		{
			return;
		}
		// Plays one loop, then returns to Idle.
		PlayAnimation(PieceAnimeData.Kind.Wait, 1);
	}

	public void PlayHint(Material material, Vector2 moveVec, float totalTime, float delayTime1, float delayTime2)
	{
		if (m_HintAnimator != null)
		{
			m_HintAnimator.Play(material, moveVec, totalTime, delayTime1, delayTime2);
		}
	}

	public void StopHint()
	{
		if (m_HintAnimator != null && m_HintAnimator.IsPlaying)
		{
			m_HintAnimator.Stop();
		}
	}

	/// <summary>
	/// 爆発の揺れ。from は爆心のマス座標。
	/// </summary>
	public void Quake(Vector2 fromPoint, int loopCount, float delayTime, int subPer)
	{
		if (m_QuakeAnimator == null || IsDeleted)
		{
			return;
		}
		// Offset from the blast cell to this cell, in cell coordinates; the quake animator
		// receives it as the direction.
		Vector2 vec = m_pointData.m_Point - fromPoint;
		m_QuakeAnimator.PlayBombQuake(vec, loopCount, delayTime, subPer);
	}
	#endregion

	#region 判定
	/// <summary>
	/// いま色で揃えられるか
	/// </summary>
	public bool IsMatchable()
	{
		if (!MatchableObject || IsDeleted || m_IsMoving || m_IsFalling)
		{
			return false;
		}
		// Pieces waiting for a blast or a change are kept out of new matches.
		if (m_ReserveDeleteCount > 0 || m_IsReserveChange)
		{
			return false;
		}
		// Marker colours never match.
		return IsRealColor(m_Color);
	}

	public bool IsReplaceable()
	{
		return ReplaceableObject && !IsDeleted && !m_IsBind && !m_IsReserveChange && m_ReserveDeleteCount <= 0;
	}

	public bool IsFallable()
	{
		// Unlike IsReplaceable, a piece still moving from a swap cannot start falling.
		return FallableObject && !IsDeleted && !m_IsMoving && !m_IsBind && !m_IsReserveChange && m_ReserveDeleteCount <= 0;
	}

	/// <summary>
	/// 特殊爆弾で消せるか
	/// </summary>
	public bool IsDeletableBySpBomb()
	{
		return DeletablePiece && !IsDeleted;
	}

	public bool IsSameCategory(PieceCategory category)
	{
		return m_category == category;
	}

	public bool IsSameKind(PuzzleSetting.BoardBitType kind)
	{
		return m_kind == kind;
	}

	/// <summary>
	/// None, NONE, OUT and RandomColor match any real colour.
	/// </summary>
	public bool IsSameColor(PieceColor col)
	{
		if (IsAnyColor(col))
		{
			return IsRealColor(m_Color);
		}
		return m_Color == col;
	}

	/// <summary>
	/// 同じ種類のペア駒同士か
	/// </summary>
	public bool IsPairing(BasePiece target)
	{
		// A piece never pairs with itself or with null.
		if (target == null || target == this)
		{
			return false;
		}
		if (m_category != PieceCategory.PairObject || !target.IsSameCategory(PieceCategory.PairObject))
		{
			return false;
		}
		if (IsDeleted || target.IsDeleted || m_IsBind || target.IsBind)
		{
			return false;
		}
		// Both must be free pair objects of the same kind.
		return target.IsSameKind(m_kind);
	}
	#endregion

	#region 落下
	/// <summary>
	/// 落下開始。下の駒が落ちていればその速さに合わせる。
	/// </summary>
	public void Fall(BasePiece downPiece)
	{
		if (m_IsFalling || !IsFallable() || m_boardManager == null)
		{
			return;
		}
		// Only the piece the board actually holds at this cell may start falling; a stale
		// reference does nothing.
		if (m_boardManager.GetPieceByIndex(GetIndex) != this)
		{
			return;
		}
		int from = GetIndex;
		// A negative target means there is no cell to fall into.
		int to = m_boardManager.GetFallTargetBoard(from);
		if (to < 0)
		{
			return;
		}
		m_IsFalling = true;
		// Taking the speed of a falling piece below keeps a column moving together instead of
		// letting the upper piece start slower and leave a gap.
		m_FallSpeed = (downPiece != null && downPiece.m_IsFalling) ? downPiece.m_FallSpeed : FallStartSpeed;
		UpdatePieceStatus(PieceStatus.Fall);
		MoveToFallTarget(from, to);
	}

	private static float FallStartSpeed
	{
		// Starting speed is a quarter of one piece size per PIECE_FALL_TIME.
		get { return PuzzleSetting.BOARD_BASE_PIECE_SIZE / PuzzleSetting.PIECE_FALL_TIME * 0.25f; }
	}

	private void MoveToFallTarget(int from, int to)
	{
		// Board data moves first and the view catches up in UpdateFall. FallCheckByUnderPiece then
		// handles the cell just vacated and passes this piece along, so a piece above can match
		// its speed.
		m_boardManager.Fall(from, to);
		m_FallCount++;
		// 空いたマスの上の駒を落とす
		m_boardManager.FallCheckByUnderPiece(from, this);
	}

	private void UpdateFall(float deltaTime)
	{
		// Speed grows by PIECE_FALL_ACCEL piece sizes per second, every second.
		m_FallSpeed += PuzzleSetting.PIECE_FALL_ACCEL * PuzzleSetting.BOARD_BASE_PIECE_SIZE * deltaTime;
		float step = m_FallSpeed * deltaTime;
		Vector3 target = PuzzlePointData.GetBoardPosition(GetIndex);
		Vector3 diff = target - m_ViewPosition;
		float distance = diff.magnitude;
		// Not there yet, so the view moves one step toward the cell. Once the remaining distance
		// is within a step, it snaps onto the cell.
		if (distance > step)
		{
			SetViewPosition(m_ViewPosition + diff * (step / distance));
			return;
		}
		SetViewPosition(target);

		// 盤面から外れた(ゴールへ回収された)駒はここで止まる
		if (m_boardManager.GetPieceByIndex(GetIndex) != this)
		{
			EndFall();
			return;
		}

		int from = GetIndex;
		// The booked warp fires only when the view reaches the entry cell.
		if (m_WarpInIndex >= 0 && from == m_WarpInIndex)
		{
			// ワープイン → ワープアウトへ瞬間移動して落下を続ける
			int outIndex = m_WarpOutIndex;
			m_WarpInIndex = -1;
			m_WarpOutIndex = -1;
			// The warp is used only if the exit cell is empty; otherwise the booking is dropped
			// and the fall continues from the entry cell.
			if (outIndex >= 0 && m_boardManager.GetPieceByIndex(outIndex) == null)
			{
				MoveToFallTarget(from, outIndex);
				// The view jumps to the exit cell so the fall resumes from there without
				// travelling between the two.
				SetViewPosition(PuzzlePointData.GetBoardPosition(outIndex));
				from = outIndex;
			}
		}

		// Chains to the next cell without stopping, so speed carries through a fall of several
		// cells. Bound or reserved pieces stop here.
		int next = IsFallable() ? m_boardManager.GetFallTargetBoard(from) : -1;
		if (next >= 0)
		{
			MoveToFallTarget(from, next);
			return;
		}
		EndFall();
	}

	private void EndFall()
	{
		m_IsFalling = false;
		m_FallSpeed = 0f;
		UpdatePieceStatus(PieceStatus.Idle);
		// Speed is reset and the landing bounce plays before the landing callback runs.
		if (m_boundAnimator != null)
		{
			m_boundAnimator.Play();
		}
		OnEndFallCallback();
	}

	/// <summary>
	/// 着地した時: the landed piece checks for a new run.
	/// </summary>
	protected virtual void OnEndFallCallback()
	{
		if (m_boardManager != null)
		{
			// Each landed piece triggers its own match check.
			m_boardManager.MatchCheck(this);
		}
	}

	/// <summary>
	/// 一連の落下処理の終わり
	/// </summary>
	public void OnEndFallProcess()
	{
		m_FallCount = 0;
	}

	/// <summary>
	/// ワープイン(warpIn)を通ってワープアウト(warpOut)へ出る予約
	/// </summary>
	public void SetWarp(int warpIn, int warpOut)
	{
		m_WarpInIndex = warpIn;
		m_WarpOutIndex = warpOut;
	}

	/// <summary>
	/// index のワープインで移動待ちか
	/// </summary>
	public bool IsWarp(int index)
	{
		return m_WarpInIndex >= 0 && m_WarpInIndex == index;
	}
	#endregion

	#region 拘束
	/// <summary>
	/// 盤面のギミックによる拘束
	/// </summary>
	public void SetBind(bool isBind)
	{
		// Binding sets the flag directly, while unbinding goes through the overridable
		// ReleaseFromBind.
		if (isBind)
		{
			m_IsBind = true;
		}
		else
		{
			ReleaseFromBind();
		}
	}

	public virtual void ReleaseFromBind()
	{
		m_IsBind = false;
	}
	#endregion

	#region 予約
	/// <summary>
	/// 爆弾の到達待ち: the piece is kept out of matches, swaps and falls until EndReserveDelete.
	/// </summary>
	public void ReserveDeletePiece()
	{
		m_ReserveDeleteCount++;
	}

	public void EndReserveDelete()
	{
		// Extra calls never push the count below 0.
		if (m_ReserveDeleteCount > 0)
		{
			m_ReserveDeleteCount--;
		}
	}

	/// <summary>
	/// 変化予定: the piece stays where it is until the change arrives.
	/// </summary>
	public void ReserveChangePiece()
	{
		m_IsReserveChange = true;
	}

	public void EndChangePiece()
	{
		m_IsReserveChange = false;
	}
	#endregion

	#region 点滅
	/// <summary>
	/// 点滅。delay 秒待って blinkTime 秒、明るさ low..high (0..255) を interval 周期で往復し、終わりに callback。
	/// </summary>
	public void BlinkOn(float delayTime, float interval, float blinkTime, Action<BasePiece> callback, float low, float high)
	{
		m_IsBlink = true;
		m_BlinkDelay = delayTime;
		// An interval of 0 or less falls back to the 0.1 s default, which also keeps the division
		// below finite.
		m_BlinkInterval = (interval > 0f) ? interval : BLINK_INTERVAL;
		m_BlinkTime = blinkTime;
		m_BlinkElapsed = 0f;
		// Brightness is given in 0..255 and stored as 0..1; e.g. low 128 and high 255 blink
		// between about 0.5 and 1.
		m_BlinkLow = low / 255f;
		m_BlinkHigh = high / 255f;
		m_BlinkCallback = callback;
	}

	private void UpdateBlink(float deltaTime)
	{
		// The delay is not counted in blinkTime, and any overshoot of the delay is not carried
		// over.
		if (m_BlinkDelay > 0f)
		{
			m_BlinkDelay -= deltaTime;
			return;
		}
		m_BlinkElapsed += deltaTime;
		if (m_BlinkElapsed >= m_BlinkTime)
		{
			// The callback is copied first because OnEndBlink clears it; the colour is restored
			// before it runs.
			Action<BasePiece> callback = m_BlinkCallback;
			OnEndBlink();
			if (callback != null)
			{
				callback(this);
			}
			return;
		}
		// PingPong over elapsed/interval: with interval 0.1 s, brightness goes from low to high in
		// 0.1 s and back in the next 0.1 s.
		float phase = Mathf.PingPong(m_BlinkElapsed / m_BlinkInterval, 1f);
		float c = Mathf.Lerp(m_BlinkLow, m_BlinkHigh, phase);
		if (PieceRenderer != null)
		{
			PieceRenderer.SetColor(new Color(c, c, c));
		}
	}

	/// <summary>
	/// 点滅をやめて色を戻す(コールバックは呼ばない)
	/// </summary>
	protected void OnEndBlink()
	{
		// Does nothing when not blinking, so repeated calls have no effect.
		if (!m_IsBlink)
		{
			return;
		}
		m_IsBlink = false;
		m_BlinkCallback = null;
		if (PieceRenderer != null)
		{
			// White removes the tint left by the blink.
			PieceRenderer.SetColor(Color.white);
		}
	}
	#endregion

	#region 生成
	/// <summary>
	/// 生成演出。置き換えた駒の消去演出が渡されると、その削除タイミングで表示する。
	/// </summary>
	public void StartGenerate(PieceDeleteAnimator deleteAnimator)
	{
		m_GenerateAnimator = CreateGenerateAnimation();
		// The pool id is captured at start, so the effect goes back under the id it was created
		// with.
		m_GenerateEffectId = m_GeneratePrefabId;
		if (m_GenerateAnimator != null)
		{
			m_GenerateAnimator.Play(0);
		}
		// Unlike gimmicks, the timer runs even without an effect object, so the piece is still
		// hidden for 0.2 s.
		m_GenerateElapsed = 0f;
		m_IsWaitGenerateShow = true;
		SetDrawState(false);
		if (deleteAnimator != null && deleteAnimator.IsPlaying)
		{
			// Ties showing to the replaced piece's delete callback as well; whichever of that
			// callback and the timer comes first shows the piece.
			deleteAnimator.ResetDeleteCallback(OnGenerateShow);
		}
	}

	/// <summary>
	/// 生成エフェクトの作成(継承先で上書き)
	/// </summary>
	protected virtual Animator CreateGenerateAnimation()
	{
		return null;
	}

	private void OnGenerateShow()
	{
		if (!m_IsWaitGenerateShow)
		{
			return;
		}
		m_IsWaitGenerateShow = false;
		if (!IsDeleted)
		{
			SetDrawState(true);
		}
	}

	private void UpdateGenerate(float deltaTime)
	{
		m_GenerateElapsed += deltaTime;
		// Shown at 0.2 s; the effect is put away at 1.0 s.
		if (m_GenerateElapsed >= GENERATE_SHOW_TIME)
		{
			OnGenerateShow();
		}
		if (m_GenerateElapsed >= GENERATE_EFFECT_TIME)
		{
			EndGenerateEffect();
		}
	}

	private void EndGenerateEffect()
	{
		m_GenerateElapsed = -1f;
		OnGenerateShow();
		if (m_GenerateAnimator != null)
		{
			// The reference is cleared before Cashe, so a later call cannot hand the same object
			// back twice.
			GameObject effect = m_GenerateAnimator.gameObject;
			m_GenerateAnimator = null;
			PuzzleEffectUtils.Cashe(m_GenerateEffectId, effect);
		}
	}
	#endregion

	#region イベント(継承先で上書き)
	public virtual void OnPrepareTurn()
	{
	}

	public virtual void OnEndTurn()
	{
	}

	/// <summary>
	/// 自身がマッチした
	/// </summary>
	public virtual void OnMatched(int convergeTargetIndex = -1)
	{
		// A plain matched piece is deleted; subclasses override this for other reactions.
		DeletePiece(convergeTargetIndex, PuzzleSetting.ObjectDeleteKind.None);
	}

	/// <summary>
	/// 隣のマスでマッチした
	/// </summary>
	public virtual void OnMatchedAdjacentPiece(int matchId, int matchIndex, AppUtils.Direction matchDir)
	{
	}

	/// <summary>
	/// 爆弾のダメージ。消えたら true。
	/// </summary>
	public virtual bool OnDamagedByBomb(int convergeTargetIndex = -1, PuzzleSetting.ObjectDeleteKind kindOfDamagedPiece = PuzzleSetting.ObjectDeleteKind.None)
	{
		// Already deleted or undeletable pieces report false, so the caller counts only real
		// removals.
		if (IsDeleted || !DeletablePiece)
		{
			return false;
		}
		DeletePiece(convergeTargetIndex, kindOfDamagedPiece);
		return true;
	}

	/// <summary>
	/// 隣のマスが爆弾のダメージを受けた
	/// </summary>
	public virtual void OnDamagedAdjucentByBomb(PuzzleSetting.ObjectDeleteKind kindOfDamagedPiece = PuzzleSetting.ObjectDeleteKind.None)
	{
	}

	/// <summary>
	/// スキルのダメージ。消えたら true。
	/// </summary>
	public virtual bool OnDamagedBySkill()
	{
		if (IsDeleted || !DeletablePiece)
		{
			return false;
		}
		// No converge target for skills; the skill kind selects the skill effect and sound.
		DeletePiece(-1, PuzzleSetting.ObjectDeleteKind.Skill);
		return true;
	}

	/// <summary>
	/// 強制発動できる爆弾か(isCheck は確認だけ)
	/// </summary>
	public virtual bool ForceExecuteBomb(bool isCheck = false)
	{
		return false;
	}

	public virtual void ExecutePairs(BasePiece cube)
	{
	}

	/// <summary>
	/// 特殊駒同士の合成。合成の中心マスを返す(-1 は合成なし)。
	/// </summary>
	public virtual int ExecuteSynthsizeBomb(BasePiece cube)
	{
		return -1;
	}
	#endregion

	#region 消去
	/// <summary>
	/// 消去通知(ミッション・プレイログ)。index は通知位置、-1 なら自分のマス。一度だけ。
	/// </summary>
	public virtual void NotificationDelete(int index = -1)
	{
		// Notified once per use of the piece; Initialize resets the flag.
		if (m_IsCheckDeleteOn)
		{
			return;
		}
		m_IsCheckDeleteOn = true;
		if (SingletonMonoBehaviour<PuzzleUIManager>.IsExist)
		{
			// Reports colour, kind and cell to the UI manager; skipped when no UI manager exists.
			SingletonMonoBehaviour<PuzzleUIManager>.GetInstance().CheckDeleteTarget(m_Color, m_kind, (index >= 0) ? index : GetIndex);
		}
	}

	/// <summary>
	/// 消去(継承先で上書き)
	/// </summary>
	protected virtual void DeletePiece(int convergeTargetIndex = -1, PuzzleSetting.ObjectDeleteKind kindOfDeletedPiece = PuzzleSetting.ObjectDeleteKind.None)
	{
		DeletePiece(convergeTargetIndex, kindOfDeletedPiece, false);
	}

	/// <summary>
	/// 消去の本体。spDelete は特殊駒の速さで演出する。
	/// </summary>
	protected void DeletePiece(int convergeTargetIndex, PuzzleSetting.ObjectDeleteKind kindOfDeletedPiece, bool spDelete)
	{
		// A second delete request during deletion does nothing.
		if (IsDeleted)
		{
			return;
		}
		// Order: sound, then the one-time notification, then the effect that ends in board
		// removal.
		PlayDeleteSE(kindOfDeletedPiece);
		NotificationDelete(-1);
		PlayAnimationForDelete(spDelete, convergeTargetIndex, kindOfDeletedPiece);
	}

	protected void PlayDeleteSE(PuzzleSetting.ObjectDeleteKind kindOfDeletedPiece)
	{
		if (!SingletonMonoBehaviour<SoundManager>.IsExist)
		{
			return;
		}
		SoundFileSettingMasterData.SoundFileIds seId = SoundFileSettingMasterData.SoundFileIds.SE_PieceDelete;
		// Skill deletion takes its own sound even for special pieces.
		if (kindOfDeletedPiece == PuzzleSetting.ObjectDeleteKind.Skill)
		{
			seId = SoundFileSettingMasterData.SoundFileIds.SE_PieceDeleteBySkill;
		}
		else if (IsSPPiece)
		{
			seId = SoundFileSettingMasterData.SoundFileIds.SE_PieceDeleteSp;
		}
		SingletonMonoBehaviour<SoundManager>.GetInstance().PlaySE(seId);
	}

	/// <summary>
	/// 消去演出の再生。演出がなければ少し待って片付ける。
	/// </summary>
	protected virtual void PlayAnimationForDelete(bool spDelete, int convergeTargetIndex = -1, PuzzleSetting.ObjectDeleteKind kindOfDeletedPiece = PuzzleSetting.ObjectDeleteKind.None, bool disable = true)
	{
		// Marked deleted immediately, which blocks further deletes and keeps IsExecuting true
		// until the end callback.
		IsDeleted = true;
		m_deleteAnimator = CreateDeleteAnimation(kindOfDeletedPiece);
		m_deleteAndCreateDisable = disable;
		m_kindOfDeletedPiece = kindOfDeletedPiece;
		UpdatePieceStatus(PieceStatus.Delete);

		// Special deletion plays the effect at the SP speed, all others at the normal speed.
		float speed = spDelete ? PuzzleSetting.PIECE_DELETE_SPEED_FOR_SP : PuzzleSetting.PIECE_DELETE_SPEED_FOR_NORMAL;
		if (m_deleteAnimator != null)
		{
			// The piece is hidden while the effect object plays in its place.
			SetDrawState(false);
			m_deleteAnimator.SetPlayInfo(this, GetSpTargetColor, convergeTargetIndex, OnEndAnimationForDelete);
			m_deleteAnimator.Play(kindOfDeletedPiece == PuzzleSetting.ObjectDeleteKind.Skill, 1f, speed);
			return;
		}
		// Coroutines run only on active objects, so the object is activated first. Starting it by
		// name lets StopCoroutine with the same name cancel it.
		gameObject.SetActive(true);
		StartCoroutine("OnDelayDelete");
	}

	/// <summary>
	/// 消去演出がない時の待ち
	/// </summary>
	protected IEnumerator OnDelayDelete()
	{
		// Stands in for an effect: the piece is cleared 0.25 s later.
		yield return new WaitForSeconds(DELAY_DELETE_TIME);
		OnEndAnimationForDelete();
	}

	/// <summary>
	/// 種類別の消去演出(継承先で上書き)
	/// </summary>
	protected virtual PieceDeleteAnimator CreateDeleteAnimation(PuzzleSetting.ObjectDeleteKind kindOfDeletedPiece)
	{
		// Skill deletions get their own effect; every other kind uses the normal one.
		if (kindOfDeletedPiece == PuzzleSetting.ObjectDeleteKind.Skill)
		{
			return CreateDeleteAnimation(PieceEffectPrefabList.Ids.NormalDeleteBySkill);
		}
		return CreateDeleteAnimation(PieceEffectPrefabList.Ids.NormalDelete);
	}

	/// <summary>
	/// 演出プレハブから消去演出を作る(エフェクト前面に置く)
	/// </summary>
	protected PieceDeleteAnimator CreateDeleteAnimation(PieceEffectPrefabList.Ids prefabId)
	{
		// Records the prefab id on the animator, so the effect is later returned under that id.
		PieceDeleteAnimator animator = PuzzleEffectUtils.Create<PieceDeleteAnimator>(prefabId, CanvasOrderList.CanvasKind.EffectFrontArea);
		if (animator != null)
		{
			animator.PrefabId = prefabId;
		}
		return animator;
	}

	/// <summary>
	/// 消去演出が終わった: the board drops the piece and refills the cell, then the piece is pooled.
	/// </summary>
	protected virtual void OnEndAnimationForDelete()
	{
		// 爆弾の点滅中に消えた駒: the blast still gets its blink's end (the colour bomb counts its targets by it and waits for each)
		Action<BasePiece> blinkEnd = m_IsBlink ? m_BlinkCallback : null;
		// Restores the colour before the saved blink callback runs.
		OnEndBlink();
		if (blinkEnd != null)
		{
			blinkEnd(this);
		}
		// Board removal and refill run only while the piece is still marked deleted.
		if (IsDeleted)
		{
			CheckDeleteAndCreate(m_kindOfDeletedPiece, m_deleteAndCreateDisable);
		}
		m_deleteAnimator = null;
		// The deletion state is cleared so the pooled piece starts clean on its next use.
		IsDeleted = false;
		StopAnimator();
		StopWaitingMatch();
		OnEndBlink();
		SetDrawState(false);
		// The piece goes to the board manager's pool rather than being destroyed.
		m_boardManager.CashePiece(this);
	}

	/// <summary>
	/// 盤面から外して、上の駒の落下と新しい駒の生成を促す
	/// </summary>
	protected void CheckDeleteAndCreate(PuzzleSetting.ObjectDeleteKind kindOfDeletedPiece, bool disable)
	{
		int index = GetIndex;
		// Checked before removal: whether the board actually held this piece at its cell.
		bool onBoard = (m_boardManager.GetPieceByIndex(index) == this);
		m_boardManager.DeletePiece(this, disable);
		// Refill happens only if this piece was on its cell and the cell is now empty; if
		// something already sits there, nothing falls and nothing is created.
		if (!onBoard || m_boardManager.GetPieceByIndex(index) != null)
		{
			return;
		}
		// Pieces above fall in first.
		m_boardManager.FallCheckByUnderPiece(index, null);
		// A new piece is requested only if nothing fell in. A non-negative result is a cell index,
		// which then gets its own fall check.
		if (m_boardManager.GetPieceByIndex(index) == null)
		{
			int created = m_boardManager.CheckCreatePiece(index);
			if (created >= 0)
			{
				m_boardManager.FallCheck(created, null);
			}
		}
	}

	/// <summary>
	/// 強制削除で目標が壊せなくなった時(継承先で上書き)
	/// </summary>
	protected virtual void TargetErrorByForcedDelete()
	{
	}

	/// <summary>
	/// 盤面から強制的に外された: no effect, no mission. isCheckTargetError asks for the target
	/// error handling of this kind.
	/// </summary>
	public void OnForcedDelete(bool isCheckTargetError)
	{
		if (m_deleteAnimator != null)
		{
			// Cancelling the callback stops the effect from later calling OnEndAnimationForDelete.
			m_deleteAnimator.CancelDeleteCallback();
			m_deleteAnimator = null;
		}
		// Stops the delayed deletion started by name in PlayAnimationForDelete.
		StopCoroutine("OnDelayDelete");
		// Target error handling applies only to pieces not already being deleted.
		if (isCheckTargetError && !IsDeleted)
		{
			TargetErrorByForcedDelete();
		}
		IsDeleted = false;
		m_IsMoving = false;
		m_IsFalling = false;
		OnEndBlink();
		StopAnimator();
	}
	#endregion

	#region プール
	public int GetCasheListIndex()
	{
		return m_CasheListIndex;
	}

	public void SetCasheListIndex(int index)
	{
		m_CasheListIndex = index;
	}

	/// <summary>
	/// プールへ戻す時: hidden and inactive
	/// </summary>
	public virtual void Push()
	{
		// A pending delayed deletion must not fire on a pooled object.
		StopCoroutine("OnDelayDelete");
		m_IsMoving = false;
		m_IsFalling = false;
		m_IsWaitGenerateShow = false;
		// A spawn effect still running is put away now instead of being left behind.
		if (m_GenerateElapsed >= 0f)
		{
			EndGenerateEffect();
		}
		OnEndBlink();
		StopAnimator();
		SetDrawState(false);
		// Inactive until Pop, which only reactivates it; Initialize must still run before reuse.
		gameObject.SetActive(false);
	}

	/// <summary>
	/// プールから取り出す時
	/// </summary>
	public virtual void Pop()
	{
		gameObject.SetActive(true);
	}

	/// <summary>
	/// プールに入れない駒の破棄
	/// </summary>
	public void OnServed()
	{
		Destroy(gameObject);
	}

	protected virtual void OnDestroy()
	{
	}
	#endregion
}
