/*
 * Implements a tap-activated skill piece that cannot be matched, bombed or deleted by other
 * pieces. A static slot holds the piece whose skill is running and its board position.
 * OnStartSkill fills that slot, and ReleaseExecPiece, Push and OnDestroy clear it; OnStartSkill
 * refuses while it is filled, so only one skill runs at a time. Each piece counts down its own
 * lock in turns, set at Initialize from the current character and lowered at each OnEndTurn.
 * IsLockExecute locks every skill piece at once.
 */
using System;
using UnityEngine;

public class SkillPiece : BasePiece
{
	/// <summary>
	/// 実行しているスキルコマ
	/// </summary>
	private static SkillPiece m_SkillExecPiece = null;

	/// <summary>
	/// 実行位置情報
	/// </summary>
	private static PuzzlePointData m_ExecutePointData;

	/// <summary>
	/// 実行位置情報
	/// </summary>
	public static PuzzlePointData ExecutePointData
	{
		get { return m_ExecutePointData; }
	}

	/// <summary>
	/// スキル実行Piece設定
	/// </summary>
	public static void SetExecPiece(SkillPiece piece)
	{
		// The piece's position is copied into ExecutePointData; -1 marks that no skill piece is
		// executing.
		m_SkillExecPiece = piece;

		if (piece != null)
		{
			m_ExecutePointData.SetIndex(piece.GetIndex);
		}
		else
		{
			m_ExecutePointData.SetIndex(-1);
		}
	}

	/// <summary>
	/// スキル実行Pieceを非表示化
	/// </summary>
	public static void HideExecPiece()
	{
		if (m_SkillExecPiece == null)
		{
			return;
		}

		m_SkillExecPiece.SetDrawState(false);
	}

	/// <summary>
	/// スキル実行Piece解除
	/// </summary>
	public static void ReleaseExecPiece()
	{
		if (m_SkillExecPiece == null)
		{
			return;
		}

		// Marks the piece as deleted, with no delete kind and with board re-creation allowed, then
		// runs the end-of-delete step directly; this class creates no delete animation that could
		// call it.
		m_SkillExecPiece.IsDeleted = true;
		m_SkillExecPiece.m_kindOfDeletedPiece = PuzzleSetting.ObjectDeleteKind.None;
		m_SkillExecPiece.m_deleteAndCreateDisable = false;
		m_SkillExecPiece.OnEndAnimationForDelete();
		m_SkillExecPiece = null;
	}

	/// <summary>
	/// 全てのスキルロック中か
	/// </summary>
	public static bool IsLockExecute { get; set; }

	/// <summary>
	/// 移動ロック中
	/// </summary>
	public bool IsLock
	{
		get
		{
			// Example: m_LockTurn 2 keeps the piece locked until two OnEndTurn calls bring it to
			// 0; after that only the global lock can block it.
			return (IsLockExecute || m_LockTurn > 0);
		}
	}

	public override bool DeletablePiece { get { return false; } }

	[SerializeField]
	private Transform m_PieceImageParent;

	[SerializeField]
	private NumberViewer m_LockTurnNum;

	[SerializeField]
	private AppRenderer m_LockImage;

	/// <summary>
	/// Turns left before the skill can run; only values above 0 lock the piece.
	/// </summary>
	private int m_LockTurn;
	/// <summary>
	/// Party slot captured at Initialize from the viewed character and passed to UsedSkill when the
	/// skill starts.
	/// </summary>
	private int m_PartyIndex;

	public override void Initialize(int index, BoardObjectData bit = null, BasePiece.PieceColor col = BasePiece.PieceColor.RandomColor)
	{
		// The wait effect is attached before base initialization and replaces any renderer left
		// over from an earlier use.
		AddWaitEffect();

		PuzzleCharaManager instCharaMgr = SingletonMonoBehaviour<PuzzleCharaManager>.GetInstance();
		m_PartyIndex = instCharaMgr.ViewIndex;

		base.Initialize(index, bit, col);

		// 固有のカラーは使用しないため、色替え入らない事を明示的に入れとく
		ThisPieceColor = BasePiece.PieceColor.NoMatch;

		// Lock turns are taken from the current character's skill lock, so a reused piece gets the
		// current value each time it is initialized.
		SetLockTurn(instCharaMgr.GetCurrentCharaSkillLockTurn());
	}

	protected override void InitializeStatus()
	{
		m_kind = PuzzleSetting.BoardBitType.Skill;
		m_category = PieceCategory.Skill;
	}

	protected override void OnDestroy()
	{
		if (m_SkillExecPiece == this)
		{
			m_SkillExecPiece = null;
		}

		base.OnDestroy();
	}

	/// <summary>
	/// ベースαセット
	/// </summary>
	protected override void SetBaseAlpha(float alpha)
	{
		base.SetBaseAlpha(alpha);

		if (m_LockImage != null)
		{
			m_LockImage.SetBaseAlpha(alpha);
		}

		if (m_LockTurnNum != null)
		{
			// The lock number shows only while the piece is visible and lock turns remain.
			m_LockTurnNum.SetEnable((alpha > 0.0f) && (m_LockTurn > 0));
		}
	}

	/// <summary>
	/// αセット
	/// </summary>
	protected override void SetAlpha(float alpha)
	{
		base.SetAlpha(alpha);

		if (m_LockImage != null)
		{
			m_LockImage.SetAlpha(alpha);
		}

		if (m_LockTurnNum != null)
		{
			m_LockTurnNum.SetAlpha(alpha);
		}
	}

	/// <summary>
	/// ロックターンセット
	/// </summary>
	public void SetLockTurn(int turn)
	{
		m_LockTurn = turn;

		// A turn count of 0 or below hides both the number and the lock image.
		bool isEnable = (turn > 0);

		if (m_LockTurnNum != null)
		{
			m_LockTurnNum.SetValue(turn, false, false);
			m_LockTurnNum.SetEnable(isEnable);
		}

		if (m_LockImage != null)
		{
			m_LockImage.IsRendererEnable = isEnable;
		}
	}

	/// <summary>
	/// アニメーションデータ取得
	/// </summary>
	protected override SpriteAnimeData GetAnimationData(PieceAnimeData.Kind animationName)
	{
		// No sprite animation or delete animator is provided; the piece's look comes from the
		// renderer attached in AddWaitEffect.
		return null;
	}

	/// <summary>
	/// 削除エフェクト作成
	/// </summary>
	protected override PieceDeleteAnimator CreateDeleteAnimation(PuzzleSetting.ObjectDeleteKind kindOfDeletedPiece)
	{
		return null;
	}

	/// <summary>
	/// アニメ再生
	/// </summary>
	protected override void PlayAnimation(PieceAnimeData.Kind animationName, int loopCount = -1, Action callback = null)
	{
		// Only records the requested animation and sets the status to Idle at once; nothing is
		// played.
		m_CurrentAnimation = animationName;
		UpdatePieceStatus(PieceStatus.Idle);
	}

	/// <summary>
	/// ウェイトエフェクト作成
	/// </summary>
	private void AddWaitEffect()
	{
		RemoveWaitEffect();

		var instCharaMgr = SingletonMonoBehaviour<PuzzleCharaManager>.GetInstance();

		// The renderer comes from the viewed character's data and is destroyed by this piece in
		// RemoveWaitEffect.
		m_PieceRenderer = instCharaMgr.ViewCharaData.GetSkillPieceRenderer();

		if ((m_PieceRenderer != null) && (m_PieceImageParent != null))
		{
			m_PieceRenderer.SetParent(m_PieceImageParent);
		}
	}

	/// <summary>
	/// ウェイトエフェクト削除
	/// </summary>
	private void RemoveWaitEffect()
	{
		if (m_PieceRenderer == null)
		{
			return;
		}

		GameObject.Destroy(m_PieceRenderer.gameObject);

		m_PieceRenderer = null;
	}

	/// <summary>
	/// マッチ時アクション
	/// </summary>
	public override void OnMatched(int convergeTargetIndex = -1)
	{
		// 無し
	}

	/// <summary>
	/// 隣接コママッチ時アクション
	/// </summary>
	public override void OnMatchedAdjacentPiece(int matchId, int matchIndex, AppUtils.Direction matchDir)
	{
		// 無し
	}

	/// <summary>
	/// ボムによるダメージ時アクション
	/// </summary>
	public override bool OnDamagedByBomb(int convergeTargetIndex = -1, PuzzleSetting.ObjectDeleteKind kindOfDamagedPiece = PuzzleSetting.ObjectDeleteKind.None)
	{
		// 負けないよ！
		return false;
	}

	/// <summary>
	/// 周囲ボムによるダメージ時アクション
	/// </summary>
	public override void OnDamagedAdjucentByBomb(PuzzleSetting.ObjectDeleteKind kindOfDamagedPiece = PuzzleSetting.ObjectDeleteKind.None)
	{
		// 無し
	}

	/// <summary>
	/// スキルによるダメージ時アクション
	/// </summary>
	public override bool OnDamagedBySkill()
	{
		// ロック時間以上の削除は不可
		return false;
	}

	/// <summary>
	/// ターンエンド
	/// </summary>
	public override void OnEndTurn()
	{
		base.OnEndTurn();

		// Counts down by one per turn and stops at 0.
		if (m_LockTurn > 0)
		{
			SetLockTurn(m_LockTurn - 1);
		}
	}

	/// <summary>
	/// 消去
	/// </summary>
	protected override void DeletePiece(int convergeTargetIndex = -1, PuzzleSetting.ObjectDeleteKind kindOfDeletedPiece = PuzzleSetting.ObjectDeleteKind.None)
	{
		// スキルコマはあくまで発動用にするので、ゲッチュとかはやらねーぞ
	}

	/// <summary>
	/// 消去(デストロイ後のアニメーション終了時)
	/// </summary>
	protected override void OnEndAnimationForDelete()
	{
		// The lock display is cleared before the base cleanup runs.
		SetLockTurn(0);
		base.OnEndAnimationForDelete();
	}

	/// <summary>
	/// スキル実行開始時
	/// </summary>
	public void OnStartSkill()
	{
		if (m_SkillExecPiece != null)
		{
			// 既に実行中
			return;
		}

		// A locked piece ignores the tap.
		if (IsLock == true)
		{
			return;
		}

		var instPuzzleMgr = SingletonMonoBehaviour<PuzzleManager>.GetInstance();
		var instSoundMgr = SingletonMonoBehaviour<SoundManager>.GetInstance();

		// The slot is filled before UsedSkill runs, so ExecutePointData already holds this piece's
		// index during that call.
		SetExecPiece(this);
		instPuzzleMgr.UsedSkill(m_PartyIndex);

		instSoundMgr.PlaySE(SoundFileSettingMasterData.SoundFileIds.SE_SkillPieceTap, 0);
	}

	/// <summary>
	/// ドロップクリアで削除したい時フラグで判断(false)
	/// </summary>
	public void OnDeleteByEndSkill()
	{
	}

	/// <summary>
	/// プール開放(一時キャッシュ時)
	/// </summary>
	public override void Push()
	{
		// A pooled piece must not stay registered as executing, and its renderer is destroyed;
		// Initialize attaches a new one when the piece is reused.
		if (m_SkillExecPiece == this)
		{
			m_SkillExecPiece = null;
		}

		RemoveWaitEffect();

		base.Push();
	}
}
