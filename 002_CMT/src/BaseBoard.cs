/*
 * Models one board cell that holds at most one piece and a list of gimics, and routes match,
 * adjacent-match, bomb, skill and turn events to them. A live binding gimic decides who takes
 * damage: a free, undeleted piece takes the hit first and the gimics under it react; otherwise the
 * gimics take the hit themselves. Gimic queries skip null and deleted entries, events run over a
 * copy of the list, and ids kept per frame stop one cell from reacting twice to the same match or
 * explosion.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 盤面1マスの基底クラス。マスに乗る駒1つとギミック群を持ち、
/// マッチ・爆弾・スキルのダメージを駒とギミックへ振り分ける。
/// BoardFactory が種類ごとのクラスを Activator で作るので MonoBehaviour ではない。
/// </summary>
public abstract class BaseBoard
{
	/// <summary>
	/// -1 until Initialize sets the cell's index.
	/// </summary>
	private int m_Index = -1;
	private BasePiece m_Piece;
	private List<BaseGimic> m_Gimics = new List<BaseGimic>();
	// 斜め落下で最初に試す向き(+1 右 / -1 左)
	private int m_SlideFallDir = 1;
	// 同じマッチ・同じ爆発を1フレームに二重に受けないための記録
	private int m_LastAdjacentMatchId = -1;
	private int m_LastAdjacentMatchFrame = -1;
	private int m_LastAdjacentBombId = -1;
	private int m_LastAdjacentBombFrame = -1;

	#region 種類ごとの性質
	public abstract PuzzleSetting.BoardBitType BoardKind { get; }

	/// <summary>
	/// 駒が置ける通常のマスか
	/// </summary>
	public virtual bool IsNormalBoard { get { return false; } }

	/// <summary>
	/// 駒が素通りして落ちていけるマスか
	/// </summary>
	public virtual bool PossibleThrough { get { return false; } }

	/// <summary>
	/// True for cells that belong to the board's outline; the space boards return false.
	/// </summary>
	public virtual bool IsUnableMaskBoard { get { return true; } }

	/// <summary>
	/// 盤の種類として駒を置けるか(ギミックは見ない)
	/// </summary>
	public bool PlaceablePiece { get { return IsNormalBoard; } }
	#endregion

	#region 位置
	public int Index { get { return m_Index; } }

	/// <summary>
	/// The position is looked up by index, so it has no meaning before Initialize.
	/// </summary>
	public Vector3 BasePosition { get { return PuzzlePointData.GetBoardPosition(m_Index); } }

	public int SlideFallDir { get { return m_SlideFallDir; } }

	public void FlipSlideFallDir()
	{
		m_SlideFallDir = -m_SlideFallDir;
	}

	/// <summary>
	/// BoardFactory から呼ばれる。斜め落下の向きはマスごとに左右交互に始める。
	/// </summary>
	public virtual void Initialize(int index)
	{
		m_Index = index;
		m_Piece = null;
		m_Gimics.Clear();
		// Even indices start to the right and odd ones to the left; e.g. cell 6 gets +1 and cell 7
		// gets -1.
		m_SlideFallDir = ((index & 1) == 0) ? 1 : -1;
	}
	#endregion

	#region 駒
	public BasePiece Piece { get { return m_Piece; } }

	/// <summary>
	/// 駒を置く(null で空にする)。拘束ギミックがあれば駒は拘束される。
	/// </summary>
	public void SetPiece(BasePiece piece)
	{
		// The piece is not removed from its previous cell; SwapPiece sets both cells itself. Each
		// placement resets the piece's index and sets its bind flag from this cell's gimics.
		m_Piece = piece;
		if (m_Piece != null)
		{
			m_Piece.UpdateIndex(m_Index);
			m_Piece.SetBind(IsBindGimicOnPiece);
		}
	}

	/// <summary>
	/// 駒を外して返す
	/// </summary>
	public BasePiece RemovePiece()
	{
		BasePiece piece = m_Piece;
		m_Piece = null;
		return piece;
	}

	/// <summary>
	/// 消去済みの駒を外す。disable なら駒を非表示にする。
	/// </summary>
	public void DeletePiece(bool disable)
	{
		BasePiece piece = RemovePiece();
		if (piece != null && disable)
		{
			// Unlike CashPiece, the piece is not handed back to PieceFactory.
			piece.Push();
		}
	}

	/// <summary>
	/// 駒を外してプールへ戻す
	/// </summary>
	public void CashPiece(bool push)
	{
		BasePiece piece = RemovePiece();
		if (piece == null)
		{
			return;
		}
		if (push)
		{
			piece.Push();
		}
		PieceFactory.CasheOrDestroyPiece(piece);
	}

	/// <summary>
	/// 演出なしで駒を外してプールへ戻す
	/// </summary>
	public void ForcedDeletePiece(bool isCheckTargetError)
	{
		BasePiece piece = RemovePiece();
		if (piece == null)
		{
			return;
		}
		// The piece is told first, then PieceFactory takes it back.
		piece.OnForcedDelete(isCheckTargetError);
		PieceFactory.CasheOrDestroyPiece(piece);
	}

	/// <summary>
	/// 駒とギミックが置けて、邪魔なギミックがない
	/// </summary>
	public bool IsPlaceablePiece()
	{
		if (!PlaceablePiece)
		{
			return false;
		}
		for (int i = 0; i < m_Gimics.Count; i++)
		{
			// Any live gimic that is not transparent blocks placement; deleted gimics are ignored.
			if (m_Gimics[i] != null && !m_Gimics[i].IsDeleted && !m_Gimics[i].TransparentGimic)
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// 新しい駒を作れるか。withForcedDelete は消去中の駒を置き換えてよい時(爆弾の生成)。
	/// </summary>
	public bool IsCreatableNewPiece(bool withForcedDelete)
	{
		if (!IsPlaceablePiece() || IsBindGimicOnPiece)
		{
			return false;
		}
		if (m_Piece == null)
		{
			return true;
		}
		// An occupied cell accepts a new piece only when replacing is allowed and the current
		// piece is already deleted and can be force-deleted.
		return withForcedDelete && m_Piece.IsDeleted && m_Piece.IsEnableForceDeleted;
	}

	/// <summary>
	/// 駒があるか。includeDeleting が false なら消去中の駒は数えない。
	/// </summary>
	public bool IsExistEnablePiece(bool includeDeleting)
	{
		if (m_Piece == null)
		{
			return false;
		}
		return includeDeleting || !m_Piece.IsDeleted;
	}

	/// <summary>
	/// 上から駒が落ちてこられるか
	/// </summary>
	public bool IsFallablePiece()
	{
		return m_Piece == null && IsPlaceablePiece();
	}

	public bool IsReplaceablePiece()
	{
		return m_Piece != null && PlaceablePiece && !IsBindGimicOnPiece;
	}

	/// <summary>
	/// 色 col で揃う駒が乗っているか
	/// </summary>
	public bool IsMatchingPiece(BasePiece.PieceColor col)
	{
		// A no-match gimic hides the piece from matching, but a binding gimic alone does not;
		// IsMatchingPieceWithoutBinding adds that check.
		if (m_Piece == null || IsNoMatchGimicOnPiece)
		{
			return false;
		}
		return m_Piece.IsMatchable() && m_Piece.IsSameColor(col);
	}

	public bool IsMatchingPieceWithoutBinding(BasePiece.PieceColor col)
	{
		return !IsBindGimicOnPiece && IsMatchingPiece(col);
	}
	#endregion

	#region 入替
	/// <summary>
	/// 駒を入れ替えて、それぞれ新しいマスへ動かす
	/// </summary>
	public void ReplacePiece(BaseBoard target)
	{
		if (target == null)
		{
			return;
		}
		SwapPiece(target);
		if (m_Piece != null)
		{
			// SwapPiece has already updated both indexes, so each piece moves toward its new cell.
			m_Piece.StartReplaceMove(PuzzleSetting.EXCHANGE_PIECE_TIME);
		}
		if (target.m_Piece != null)
		{
			target.m_Piece.StartReplaceMove(PuzzleSetting.EXCHANGE_PIECE_TIME);
		}
	}

	/// <summary>
	/// 移動なしで入れ替える
	/// </summary>
	public void ReplacePieceMoment(BaseBoard target)
	{
		if (target == null)
		{
			return;
		}
		SwapPiece(target);
		if (m_Piece != null)
		{
			m_Piece.SetPositionMoment();
		}
		if (target.m_Piece != null)
		{
			target.m_Piece.SetPositionMoment();
		}
	}

	/// <summary>
	/// 判定用に参照だけ入れ替える(2回呼ぶと元に戻る)
	/// </summary>
	public void ReplaceTest(BaseBoard target)
	{
		if (target == null)
		{
			return;
		}
		BasePiece tmp = m_Piece;
		m_Piece = target.m_Piece;
		// Neither index nor bind state changes, so a second call undoes the first exactly.
		target.m_Piece = tmp;
	}

	private void SwapPiece(BaseBoard target)
	{
		BasePiece mine = m_Piece;
		SetPiece(target.m_Piece);
		target.SetPiece(mine);
	}

	public void EndReplacePiece()
	{
		if (m_Piece != null)
		{
			m_Piece.EndReplace();
		}
	}
	#endregion

	#region ギミック
	/// <summary>
	/// 盤面データからギミック群を作る
	/// </summary>
	public void CreateGimic(List<BoardObjectData> gimicDatas)
	{
		if (gimicDatas == null || gimicDatas.Count <= 0)
		{
			return;
		}
		List<BaseGimic> gimics = GimicFactory.CreateGimics(m_Index, gimicDatas);
		if (gimics == null)
		{
			return;
		}
		for (int i = 0; i < gimics.Count; i++)
		{
			AddGimic(gimics[i]);
		}
	}

	public BaseGimic CreateGimic(PuzzleSetting.BoardBitType bit, BoardObjectData boardData)
	{
		BaseGimic gimic = GimicFactory.CreateGimic(m_Index, (int)bit, boardData);
		// AddGimic ignores null, so a failed creation returns null and leaves the cell unchanged.
		AddGimic(gimic);
		return gimic;
	}

	public void AddGimic(BaseGimic gimic)
	{
		if (gimic == null || m_Gimics.Contains(gimic))
		{
			return;
		}
		m_Gimics.Add(gimic);
		gimic.SetBoard(this);
		// A new binding gimic also binds a piece that is already on the cell.
		if (gimic.BindGimic && m_Piece != null)
		{
			m_Piece.SetBind(true);
		}
	}

	/// <summary>
	/// ギミックを外す。拘束がなくなれば駒を解放する。
	/// </summary>
	public void DeleteGimic(BaseGimic gimic)
	{
		// Remove returns false for a gimic that is not on this cell, which ends the call.
		if (gimic == null || !m_Gimics.Remove(gimic))
		{
			return;
		}
		// The piece is freed only when no live binding gimic is left; e.g. removing one of two
		// binding gimics keeps it bound.
		if (m_Piece != null && m_Piece.IsBind && !IsBindGimicOnPiece)
		{
			m_Piece.ReleaseFromBind();
		}
	}

	/// <summary>
	/// ギミックを別のマスへ移す
	/// </summary>
	public void ReplaceGimic(BaseBoard to, BaseGimic gimic)
	{
		if (to == null || gimic == null || to == this)
		{
			return;
		}
		// Removing the gimic may free this cell's piece before the gimic, with its binding, moves
		// to the target cell.
		DeleteGimic(gimic);
		to.AddGimic(gimic);
	}

	/// <summary>
	/// Kind.None は最初のギミック
	/// </summary>
	public BaseGimic GetGimic(BaseGimic.Kind kind)
	{
		for (int i = 0; i < m_Gimics.Count; i++)
		{
			if (m_Gimics[i] == null)
			{
				continue;
			}
			// Deleted gimics are still returned here, unlike in the flag properties that go
			// through AnyGimic.
			if (kind == BaseGimic.Kind.None || m_Gimics[i].IsSameGimicKind(kind))
			{
				return m_Gimics[i];
			}
		}
		return null;
	}

	public BaseGimic GetGimic(PuzzleSetting.BoardBitType bit)
	{
		for (int i = 0; i < m_Gimics.Count; i++)
		{
			if (m_Gimics[i] != null && m_Gimics[i].GimicBit == bit)
			{
				return m_Gimics[i];
			}
		}
		return null;
	}

	public bool ExistGimic()
	{
		for (int i = 0; i < m_Gimics.Count; i++)
		{
			if (m_Gimics[i] != null && !m_Gimics[i].IsDeleted)
			{
				return true;
			}
		}
		return false;
	}

	public bool IsBindGimicOnPiece
	{
		get { return AnyGimic(g => g.BindGimic); }
	}

	public bool IsNoMatchGimicOnPiece
	{
		get { return AnyGimic(g => g.NoMatchGimic); }
	}

	/// <summary>
	/// アイテムで壊せるギミックがあるか
	/// </summary>
	public bool DeletableGimic
	{
		get { return AnyGimic(g => g.DeletableGimic); }
	}

	public bool IsInterferingWithOperation
	{
		get { return AnyGimic(g => g.IsInterferingWithOperation); }
	}

	/// <summary>
	/// 池などが広がってこられるか
	/// </summary>
	public bool IsGrowthCandidate
	{
		get { return IsNormalBoard && !ExistGimic(); }
	}

	/// <summary>
	/// スキルの対象表示を出すマスか
	/// </summary>
	public bool IsEnableBlinkBySkill
	{
		get { return IsNormalBoard; }
	}

	private bool AnyGimic(System.Predicate<BaseGimic> match)
	{
		for (int i = 0; i < m_Gimics.Count; i++)
		{
			if (m_Gimics[i] != null && !m_Gimics[i].IsDeleted && match(m_Gimics[i]))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Callbacks may remove gimics from the list, so they run over a copy.
	/// </summary>
	private void ForEachGimic(System.Action<BaseGimic> action)
	{
		if (m_Gimics.Count <= 0)
		{
			return;
		}
		BaseGimic[] gimics = m_Gimics.ToArray();
		for (int i = 0; i < gimics.Length; i++)
		{
			if (gimics[i] != null && !gimics[i].IsDeleted)
			{
				action(gimics[i]);
			}
		}
	}
	#endregion

	#region 状態
	/// <summary>
	/// 駒やギミックが動いている・消えている途中か
	/// </summary>
	public bool IsExecuting()
	{
		if (m_Piece != null && m_Piece.IsExecuting)
		{
			return true;
		}
		for (int i = 0; i < m_Gimics.Count; i++)
		{
			BaseGimic gimic = m_Gimics[i];
			// A deleted gimic still on the list counts as busy, as does one with an active effect
			// or one that interferes with operation.
			if (gimic != null && (gimic.IsDeleted || gimic.IsActiveEffect || gimic.IsInterferingWithOperation))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// 空いていれば新しい駒を作り、落ちられる駒は落とす。何か始まれば true。
	/// </summary>
	public bool IsCreateAndFallNewPiece()
	{
		PuzzleBoardManager boardManager = SingletonMonoBehaviour<PuzzleBoardManager>.GetInstance();
		if (m_Piece != null)
		{
			// A falling or deleted piece is left alone; otherwise the manager decides whether it
			// falls.
			if (m_Piece.IsFalling || m_Piece.IsDeleted)
			{
				return false;
			}
			return boardManager.FallCheck(m_Piece, null);
		}
		if (!IsCreatableNewPiece(false))
		{
			return false;
		}
		int created = boardManager.CheckCreatePiece(m_Index);
		// A negative result means no piece was made.
		if (created < 0)
		{
			return false;
		}
		// The fall result is not used, because the creation alone makes the method return true.
		boardManager.FallCheck(created, null);
		return true;
	}
	#endregion

	#region 表示
	public void ChangeLayer(CanvasOrderList.CanvasKind canvasKind)
	{
		if (m_Piece != null)
		{
			m_Piece.ChangeLayer(canvasKind);
		}
		ForEachGimic(g => g.ChangeLayer(canvasKind));
	}

	public void ChangeDefaultLayer()
	{
		if (m_Piece != null)
		{
			m_Piece.ChangeDefaultLayer();
		}
		ForEachGimic(g => g.ChangeDefaultLayer());
	}
	#endregion

	#region イベント
	/// <summary>
	/// このマスでマッチした: gimics take the hit, and the piece goes unless it is bound.
	/// </summary>
	public void OnMatched(int convergeTargetIndex)
	{
		// Binding is read before the gimics react, so a bound piece survives even if a gimic's
		// OnMatched frees it.
		bool isBind = IsBindGimicOnPiece;
		ForEachGimic(g => g.OnMatched());
		if (m_Piece != null && !isBind)
		{
			m_Piece.OnMatched(convergeTargetIndex);
		}
	}

	/// <summary>
	/// 隣のマスでマッチした。同じマッチは1フレームに1回だけ受ける。
	/// </summary>
	public void OnMatchedAdjacentPiece(int matchId, int matchIndex, AppUtils.Direction matchDir, BasePiece.PieceColor color)
	{
		int frame = Time.frameCount;
		// A negative matchId skips the repeat check; e.g. matchId 5 arriving twice in one frame is
		// handled once, but it is handled again on the next frame.
		if (matchId >= 0 && m_LastAdjacentMatchId == matchId && m_LastAdjacentMatchFrame == frame)
		{
			return;
		}
		m_LastAdjacentMatchId = matchId;
		m_LastAdjacentMatchFrame = frame;

		ForEachGimic(g => g.OnMatchedAdjacentPiece(matchId, matchIndex, matchDir, color));
		if (m_Piece != null && !m_Piece.IsDeleted)
		{
			m_Piece.OnMatchedAdjacentPiece(matchId, matchIndex, matchDir);
		}
	}

	/// <summary>
	/// 爆弾のダメージ。A free piece takes it and the gimics under it feel it; otherwise the gimics
	/// take it. Returns whether anything was damaged.
	/// </summary>
	public bool OnDamagedByBomb(int execId, int convergeTargetIndex, PuzzleSetting.ObjectDeleteKind kindOfDamagedPiece)
	{
		if (m_Piece != null && !m_Piece.IsDeleted && !IsBindGimicOnPiece)
		{
			bool damaged = m_Piece.OnDamagedByBomb(convergeTargetIndex, kindOfDamagedPiece);
			// The gimics below get OnPieceDamagedByBomb only when the piece really took damage.
			if (damaged)
			{
				ForEachGimic(g => g.OnPieceDamagedByBomb(execId, kindOfDamagedPiece));
			}
			return damaged;
		}
		// With no piece, a deleted piece or a bound piece, any live gimic makes the hit count,
		// whatever the gimics then do.
		if (!ExistGimic())
		{
			return false;
		}
		ForEachGimic(g => g.OnDamagedByBomb(execId, kindOfDamagedPiece));
		return true;
	}

	/// <summary>
	/// 隣のマスが爆弾のダメージを受けた。同じ爆発は1フレームに1回だけ。
	/// </summary>
	public void OnDamagedAdjucentPieceByBomb(int execId, PuzzleSetting.ObjectDeleteKind kindOfDamagedPiece)
	{
		int frame = Time.frameCount;
		// The same per-frame repeat check as for adjacent matches, keyed by execId.
		if (execId >= 0 && m_LastAdjacentBombId == execId && m_LastAdjacentBombFrame == frame)
		{
			return;
		}
		m_LastAdjacentBombId = execId;
		m_LastAdjacentBombFrame = frame;

		ForEachGimic(g => g.OnDamagedAdjucentPieceByBomb(execId, kindOfDamagedPiece));
		if (m_Piece != null && !m_Piece.IsDeleted)
		{
			m_Piece.OnDamagedAdjucentByBomb(kindOfDamagedPiece);
		}
	}

	/// <summary>
	/// スキルのダメージ。Same split as the bomb damage.
	/// </summary>
	public bool OnDamagedBySkill()
	{
		if (m_Piece != null && !m_Piece.IsDeleted && !IsBindGimicOnPiece)
		{
			bool damaged = m_Piece.OnDamagedBySkill();
			if (damaged)
			{
				ForEachGimic(g => g.OnPieceDamagedBySkill());
			}
			return damaged;
		}
		if (!ExistGimic())
		{
			return false;
		}
		ForEachGimic(g => g.OnDamagedBySkill());
		return true;
	}

	/// <summary>
	/// このマスの駒がスキルで使われた(スキル駒の下のギミックへ)
	/// </summary>
	public void OnPieceDamagedBySkill()
	{
		ForEachGimic(g => g.OnPieceDamagedBySkill());
	}

	/// <summary>
	/// 特殊駒の合成の中心になった(下のギミックへ)
	/// </summary>
	public void OnDamagedBySynthsize()
	{
		// Reuses the bomb notice to the gimics, with execId -1 and no delete kind.
		ForEachGimic(g => g.OnPieceDamagedByBomb(-1, PuzzleSetting.ObjectDeleteKind.None));
	}

	public void OnEndFallProcess()
	{
		if (m_Piece != null)
		{
			m_Piece.OnEndFallProcess();
		}
	}

	public void OnEndTurn()
	{
		if (m_Piece != null)
		{
			m_Piece.OnEndTurn();
		}
		ForEachGimic(g => g.OnEndTurn());
	}

	/// <summary>
	/// マスごと片付ける(盤面の作り直し)。ギミックは演出もミッション通知もなしで消す。
	/// </summary>
	public void ForcedDelete()
	{
		BaseGimic[] gimics = m_Gimics.ToArray();
		// The list is emptied and the GameObjects are destroyed directly, without DeleteGimic, so
		// the piece's binding is not released at this point.
		m_Gimics.Clear();
		for (int i = 0; i < gimics.Length; i++)
		{
			if (gimics[i] != null)
			{
				Object.Destroy(gimics[i].gameObject);
			}
		}
		// The piece goes last, back through PieceFactory.
		ForcedDeletePiece(false);
	}
	#endregion
}
