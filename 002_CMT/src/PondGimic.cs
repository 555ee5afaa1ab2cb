/*
 * Implements the pond board gimmick and the static bookkeeping that lets ponds spread. Each
 * initialized pond registers in s_Ponds and redraws the edge links of every pond; deletion
 * unregisters it. At turn end, GrowthCheck compares the live count with s_TotalNumber. If no pond
 * was lost and nothing is pending, it reserves one neighbouring cell of a random pond.
 * UpdateDelayGrowth counts down, turns that cell's piece into a pond and plays the spread. The
 * statics outlive a stage, so InitializeGrowth has to run at each stage start.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 池ギミック。隣のマッチ・爆弾・スキルで壊れる。
/// 1ターンの間に池が1つも減らなければ、ターン終わりに池が隣の駒のマスへ1つ広がる(少し遅れて)。
/// </summary>
public class PondGimic : BaseGimic
{
	// 広がるまでの待ち時間
	private const float GROWTH_DELAY_TIME = 0.3f;

	[SerializeField]
	private PondGrowthAnimation m_GrowthAnimation = null;			// 広がる演出
	[SerializeField]
	private PondGimicFrameRenderChecker[] m_FrameCheckers = null;	// 隣の池とつながる縁取り

	private static List<PondGimic> s_Ponds = new List<PondGimic>();
	// 前回数えた池の数
	private static int s_TotalNumber;
	// 広がる予約
	private static float s_GrowthDelay = -1f;
	private static int s_GrowthTarget = -1;
	private static PondGimic s_GrowthSource;
	private static AppUtils.Direction s_GrowthDir = AppUtils.Direction.None;

	protected override int LifeBase
	{
		// A FreezePond starts with 2 life and other ponds with 1. Life also picks the sprite set
		// through m_life - 1 in GetAnimationData.
		get { return (m_gimicBit == PuzzleSetting.BoardBitType.FreezePond) ? 2 : 1; }
	}
	public override bool TransparentGimic { get { return false; } }
	public override bool DeletableGimic { get { return true; } }

	public override bool IsActiveEffect
	{
		// Stays active while the spread animation plays, so anything waiting on IsActiveEffect
		// also waits for it.
		get { return base.IsActiveEffect || (m_GrowthAnimation != null && m_GrowthAnimation.IsPlaying); }
	}

	#region 広がり(全体)
	/// <summary>
	/// ステージ開始時に池の管理を空にする
	/// </summary>
	public static void InitializeGrowth()
	{
		s_Ponds.Clear();
		s_TotalNumber = 0;
		CancelGrowth();
	}

	/// <summary>
	/// 今の池の数を基準として覚える
	/// </summary>
	public static void UpdatePondTotalNumber()
	{
		// Sets the baseline; if 5 ponds are counted here and 5 remain at turn end, growth is
		// considered.
		s_TotalNumber = CountPond();
	}

	private static int CountPond()
	{
		// Removing nulls drops destroyed objects. Ponds flagged as deleted but still alive stay
		// listed and are simply not counted.
		s_Ponds.RemoveAll(p => p == null);
		int count = 0;
		for (int i = 0; i < s_Ponds.Count; i++)
		{
			if (!s_Ponds[i].IsDeleted)
			{
				count++;
			}
		}
		return count;
	}

	private static void CancelGrowth()
	{
		s_GrowthDelay = -1f;
		s_GrowthTarget = -1;
		s_GrowthSource = null;
		s_GrowthDir = AppUtils.Direction.None;
	}

	/// <summary>
	/// ターン終わり: 池が減っていなければ、広がる先を1つ選んで予約する
	/// </summary>
	public static void GrowthCheck()
	{
		int count = CountPond();
		// The baseline is replaced by this turn's count either way. With a baseline of 5 and a
		// count of 4, it becomes 4 and nothing grows.
		bool reduced = count < s_TotalNumber;
		s_TotalNumber = count;
		// s_GrowthTarget >= 0 means a spread is already pending, so only one is ever reserved at a
		// time.
		if (count <= 0 || reduced || s_GrowthTarget >= 0)
		{
			return;
		}

		PuzzleBoardManager boardManager = SingletonMonoBehaviour<PuzzleBoardManager>.GetInstance();
		// Pass 0 looks for candidates without special pieces and pass 1 allows them, so plain
		// pieces are always preferred.
		List<PondGimic> ponds = new List<PondGimic>(s_Ponds);
		// 普通の駒の上を優先し、なければ特殊駒の上へ
		for (int pass = 0; pass < 2; pass++)
		{
			bool withSpBomb = (pass == 1);
			// A random start with wraparound visits each pond once in rotated order; with 4 ponds
			// and start 2 the order is 2, 3, 0, 1. The first pond with any candidate wins.
			int start = Random.Range(0, ponds.Count);
			for (int i = 0; i < ponds.Count; i++)
			{
				PondGimic pond = ponds[(start + i) % ponds.Count];
				if (pond == null || pond.IsDeleted)
				{
					continue;
				}
				List<int> candidates = boardManager.GrowthCandidateCheck(pond.GetIndex, withSpBomb);
				if (candidates.Count <= 0)
				{
					continue;
				}
				s_GrowthSource = pond;
				s_GrowthTarget = candidates[Random.Range(0, candidates.Count)];
				s_GrowthDir = GetDirection(pond.GetIndex, s_GrowthTarget);
				s_GrowthDelay = GROWTH_DELAY_TIME;
				// Counting the coming pond into the baseline makes losing one next turn a
				// reduction. Baseline 5 → 6 after growth; one pond broken leaves 5 < 6, so no
				// growth. Without this line, 5 < 5 would fail.
				s_TotalNumber++;
				return;
			}
		}
	}

	/// <summary>
	/// 予約した広がりを時間で実行する
	/// </summary>
	public static void UpdateDelayGrowth(float deltaTime)
	{
		if (s_GrowthTarget < 0)
		{
			return;
		}
		// With the 0.3 s delay and 0.1 s steps, the spread runs on the third call.
		s_GrowthDelay -= deltaTime;
		if (s_GrowthDelay > 0f)
		{
			return;
		}
		int target = s_GrowthTarget;
		PondGimic source = s_GrowthSource;
		AppUtils.Direction dir = s_GrowthDir;
		// The reservation is cleared before touching the board, so a new one can be made even if
		// the conversion fails.
		CancelGrowth();

		PuzzleBoardManager boardManager = SingletonMonoBehaviour<PuzzleBoardManager>.GetInstance();
		BoardObjectData data = new BoardObjectData(PuzzleSetting.BoardBitType.Pond);
		if (!boardManager.ChangeGimicFromPiece(target, data, false))
		{
			// On failure the baseline is resynced to the real count, undoing the increment made
			// when reserving.
			s_TotalNumber = CountPond();
			return;
		}
		// The new pond is found by board lookup. The source may be null if it was deleted while
		// the spread was pending.
		PondGimic pond = boardManager.GetGimicOnBoard(target, Kind.Pond) as PondGimic;
		if (pond != null)
		{
			pond.PlayGrowth(source, dir);
		}
	}

	/// <summary>
	/// from から to を見た向き(隣のマス)
	/// </summary>
	private static AppUtils.Direction GetDirection(int from, int to)
	{
		// Only the sign of each difference matters, and x is checked first. A larger Y maps to Up,
		// which matches shiftY in UpdateLink.
		int dx = PuzzlePointData.GetLineX(to) - PuzzlePointData.GetLineX(from);
		int dy = PuzzlePointData.GetLineY(to) - PuzzlePointData.GetLineY(from);
		if (dx > 0) return AppUtils.Direction.Right;
		if (dx < 0) return AppUtils.Direction.Left;
		if (dy > 0) return AppUtils.Direction.Up;
		if (dy < 0) return AppUtils.Direction.Down;
		return AppUtils.Direction.None;
	}

	/// <summary>
	/// すべての池の縁取りを更新する
	/// </summary>
	private static void UpdateAllLinks()
	{
		for (int i = 0; i < s_Ponds.Count; i++)
		{
			if (s_Ponds[i] != null && !s_Ponds[i].IsDeleted)
			{
				s_Ponds[i].UpdateLink();
			}
		}
	}
	#endregion

	#region 個別
	public override void Initialize(int index, PuzzleSetting.BoardBitType bit, BoardObjectData boardInfo)
	{
		base.Initialize(index, bit, boardInfo);
		m_gimicKind = Kind.Pond;
		SetSortingLayerOnBoard(PuzzleSetting.SortingOrderOnBoard.Pond);
		if (!s_Ponds.Contains(this))
		{
			s_Ponds.Add(this);
		}
		UpdateAllLinks();
	}

	protected override SpriteAnimeData GetAnimationData(GimicSpriteAnimeDataSet.Kind animationName)
	{
		if (!SingletonMonoBehaviour<PuzzleAnimeDataList>.IsExist)
		{
			return null;
		}
		return SingletonMonoBehaviour<PuzzleAnimeDataList>.GetInstance().Gimic.GetData(m_gimicBit, m_life - 1, animationName);
	}

	protected override GimicDeleteAnimator CreateDeleteAnimation()
	{
		return CreateDeleteAnimation(PieceEffectPrefabList.Ids.WaterDelete);
	}

	/// <summary>
	/// 広がってきた池の演出。中身は演出の途中で見えてくる。
	/// </summary>
	private void PlayGrowth(PondGimic source, AppUtils.Direction dir)
	{
		if (m_GrowthAnimation == null)
		{
			// With no spread animation, the pond is shown fully at once instead of fading in.
			GrowthChangeAlpha(1f);
			return;
		}
		GrowthChangeAlpha(0f);
		m_GrowthAnimation.Play(this, dir);
		// The source plays its side of the effect only while it still exists and is not deleted.
		if (source != null && source.m_GrowthAnimation != null && !source.IsDeleted)
		{
			source.m_GrowthAnimation.PlaySub(source);
		}
	}

	/// <summary>
	/// 池の中身の透明度(広がり演出から)
	/// </summary>
	public void GrowthChangeAlpha(float alpha)
	{
		SetAlpha(alpha);
		// The gimmick renderer is faded too when it is a separate object, and skipped when it is
		// the same one, so nothing is set twice.
		if (GimicRenderer != null && GimicRenderer != ThisRenderer)
		{
			GimicRenderer.SetAlpha(alpha);
		}
	}

	/// <summary>
	/// 上下左右の池につながる縁取りを出す(つながる向きには隣の番号、なければ -1)
	/// </summary>
	private void UpdateLink()
	{
		if (m_FrameCheckers == null || m_FrameCheckers.Length <= 0)
		{
			return;
		}
		AppUtils.Direction[] dirs = { AppUtils.Direction.Up, AppUtils.Direction.Down, AppUtils.Direction.Left, AppUtils.Direction.Right };
		int[] shiftX = { 0, 0, -1, 1 };
		int[] shiftY = { 1, -1, 0, 0 };
		int size = 0;
		for (int i = 0; i < dirs.Length; i++)
		{
			// The table is sized to the largest direction value plus one so it can be indexed by
			// each Direction's byte value; unused slots stay -1.
			size = Mathf.Max(size, (byte)dirs[i] + 1);
		}
		int[] links = new int[size];
		for (int i = 0; i < size; i++)
		{
			links[i] = -1;
		}
		for (int i = 0; i < dirs.Length; i++)
		{
			// A negative index means the shifted cell is off the board.
			int next = PuzzlePointData.ShiftBoardIndex(GetIndex, shiftX[i], shiftY[i]);
			if (next < 0)
			{
				continue;
			}
			BaseGimic gimic = m_boardManager.GetGimicOnBoard(next, Kind.Pond);
			if (gimic != null && !gimic.IsDeleted)
			{
				links[(byte)dirs[i]] = next;
			}
		}
		// Every frame checker receives the whole table and decides its own visibility from it.
		for (int i = 0; i < m_FrameCheckers.Length; i++)
		{
			if (m_FrameCheckers[i] != null)
			{
				m_FrameCheckers[i].CheckVisible(links);
			}
		}
	}

	public override void OnMatchedAdjacentPiece(int matchId, int matchIndex, AppUtils.Direction matchDir, BasePiece.PieceColor color)
	{
		DamageSelf();
	}

	public override void OnDamagedByBomb(int execId, PuzzleSetting.ObjectDeleteKind kindOfDamagedPiece = PuzzleSetting.ObjectDeleteKind.None)
	{
		DamageSelf();
	}

	public override void OnDamagedBySkill()
	{
		DamageSelf();
	}

	protected override bool DamageSelf(int damage = 1)
	{
		// When the base call reports no damage, nothing here runs.
		if (!base.DamageSelf(damage))
		{
			return false;
		}
		if (m_life <= 0)
		{
			// The break mission counts the pond as soon as its life reaches 0, before the delete
			// animation finishes.
			SingletonMonoBehaviour<PuzzleUIManager>.GetInstance().UpdateBreakMission(GetIndex, (int)PuzzleSetting.BoardBitType.Pond, 1);
		}
		PlayAnimationForDelete(m_life);
		return true;
	}

	protected override void SetLife(int life)
	{
		base.SetLife(life);
		PlayAnimation(GimicSpriteAnimeDataSet.Kind.Idle);
	}

	protected override void OnEndAnimationForDelete()
	{
		// Leaving the registry and dropping the growth-source reference let a pending spread still
		// run, without the source effect. Relinking afterwards redraws the edges of neighbours
		// that touched this pond.
		s_Ponds.Remove(this);
		if (s_GrowthSource == this)
		{
			s_GrowthSource = null;
		}
		base.OnEndAnimationForDelete();
		UpdateAllLinks();
	}

	public override void ForcedDelete()
	{
		SingletonMonoBehaviour<PuzzleUIManager>.GetInstance().TargetErrorByForceDelete();
		// A forced delete skips the animation but runs the same cleanup.
		OnEndAnimationForDelete();
	}

	private void OnDestroy()
	{
		// Also unregisters ponds destroyed without going through the delete path.
		s_Ponds.Remove(this);
	}
	#endregion
}
