/*
 * Decides turn by turn whether a drop-target piece or an obstacle should spawn on the puzzle
 * board. InitDropObject keeps the stage targets whose ruleCategory is 300 and whose target
 * category is below 900, subtracts the pieces already on the board and sums what is still to fall.
 * InitObstacleDrop copies the stage's obstacle table. During play, OnBeginTurn recounts target
 * pieces on the board and re-arms the per-turn flags. After that, CreateDropObject yields at most
 * one piece per turn, and CreateObstacleObject yields each obstacle entry at most once per turn.
 * CancelDropByForcedDelete returns one dropped piece to the remaining count.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using static PuzzleSetting;

/// <summary>
/// ランダムにコマを落とすかチェックするクラス
/// </summary>
public class RandomPieceFallChecker : SingletonBase<RandomPieceFallChecker>
{
	// ルールを適用した経過ターン数
	private const int RULE_ELAPSED_TURN_KIND = 0;

	// ボードマネージャ
	private PuzzleBoardManager m_boardManager;
	// 追加で落とす障害物
	private ObstacleDropData[] m_obstacleDropData;
	// 追加で落とす障害物の数
	private int m_obstacleDropLength;
	// 障害物の抽選番目
	private int m_obstacleSearchIndex;
	// ターン内に抽選する障害物
	private bool[] m_createdObstacleObjectsInTurn;
	// 落とす必要があるクリアターゲット
	private ClearTargetData[] m_dropTargetDatas;
	// 落とす必要があるクリアターゲットの数
	private int m_dropTargetLength;
	// 落とす必要のある残り数
	private int m_remainingDropNum;
	// 落とさせているコマの数
	private int m_droppingNum;
	// ボード上にあるコマの数
	private int m_numberOfDropObjectOnBoard;
	// 初めにボード上にあるコマの数
	private int m_defaultDropObjectNum;
	// ターン経過回数(ルール用)
	private int m_elapsedTurnForDropping;
	// 落としたかどうか
	private bool m_createdDropObjectInTurn;
	
	/// <summary>
	/// コンストラクタ
	/// </summary>
	public RandomPieceFallChecker()
	{

	}

	/// <summary>
	/// Initialization only runs Reset, which fetches the board manager and zeroes every counter.
	/// </summary>
	protected override void Initialize()
	{
		Reset();
	}

	public override void Release()
	{
		base.Release();
	}

	/// <summary>
	/// 初期化処理
	/// </summary>
	private void Reset()
	{
		m_boardManager = SingletonMonoBehaviour<PuzzleBoardManager>.GetInstance();
		m_obstacleDropData = null;
		m_obstacleDropLength = 0;
		m_obstacleSearchIndex = 0;
		m_createdObstacleObjectsInTurn = null;
		m_dropTargetDatas = null;
		m_dropTargetLength = 0;
		m_remainingDropNum = 0;
		m_droppingNum = 0;
		m_elapsedTurnForDropping = 0;
		m_defaultDropObjectNum = 0;
		m_numberOfDropObjectOnBoard = 0;
		m_createdDropObjectInTurn = false;
	}

	/// <summary>
	/// Adds target i to targetList and returns true when the next target shares its ruleCode, or
	/// when it does not and target i is a Drop1 piece; otherwise it adds nothing and returns false.
	/// In the shared-rule case, the next target's targetNum becomes the drop interval in turns. For
	/// example, [A rule 5, B rule 5 with targetNum 4] at A adds A and sets the interval to 4. A
	/// later matching pair overwrites an earlier interval.
	/// </summary>
	public bool AddTarget(ref StageData stageData, int i, int ruleCode, List<ClearTargetData> targetList)
	{
		int j = i+1;
		if (j > stageData.ClearTargetDatas.Length) {
			return false;
		}
		ClearTargetData nextTarget = stageData.ClearTargetDatas.Skip(j).FirstOrDefault();
		if (nextTarget.ruleCode != ruleCode) {
			// 次のターゲットがこのターゲットとルールが違ったらリストに登録する
			if (stageData.ClearTargetDatas[i].targetData.boardBit != BoardBitType.Drop1) {
				return false;
			}
			targetList.Add(stageData.ClearTargetDatas[i]);
			return true;
		}
		// 次のターゲットがこのターゲットとルールが同じだったら
		// targetNumがルールの値なので次のターゲットのtargetNumをそのルールを適用する間隔にする
		targetList.Add(stageData.ClearTargetDatas[i]);
		m_elapsedTurnForDropping = nextTarget.targetNum;
		return true;
	}
	
	/// <summary>
	/// コマ落下で必要な情報の初期化処理
	/// </summary>
	/// <param name="stageData">ステージデータ</param>
	public void InitDropObject(StageData stageData)
	{
		Debug.LogWarning(string.Format("stage {0}", stageData.StageFileName));

		Reset();
		// Other clear conditions leave everything as Reset set it, with 0 remaining, so
		// CreateDropObject yields nothing.
		if ((stageData.ClearCondition != ClearCondition.DropObject) && (stageData.ClearCondition != ClearCondition.Multi))
		{
			return;
		}

		m_dropTargetLength = stageData.ClearTargetDatas.Length;
		m_elapsedTurnForDropping = 0;
		int ruleCategoryTurnDivTarget = 300;
		List<ClearTargetData> list = new List<ClearTargetData>();
		for (int i = 0; i < m_dropTargetLength; i++)
		{
			 //落ちてくるコマの比較
			//targetcategoryが300番台で落ちてくるコマのカテゴリ
			if (stageData.ClearTargetDatas[i].ruleCategory != ruleCategoryTurnDivTarget)
			{
				continue;
			}
			// 障害物以外でcategoryが900番台なのは障害物なので除外する
			int category = stageData.ClearTargetDatas[i].targetData.category;
			if (category >= 900)
			{
				continue;
			}
			// 設定されているルールだけ処理する
			if (!AddTarget(ref stageData, i, stageData.ClearTargetDatas[i].ruleCode, list))
			{
				continue;
			}
		}

		m_dropTargetDatas = null;
		m_dropTargetDatas = list.ToArray();
		// From here, m_dropTargetLength counts only the accepted targets, not every stage target.
		m_dropTargetLength = m_dropTargetDatas.Length;
		list.Clear();

		m_numberOfDropObjectOnBoard = 0;
		m_droppingNum = 0;
		for (int j = 0; j < m_dropTargetLength; j++)
		{
			// Pieces already on the board count as delivered. For example, a target of 5 with 2 on
			// board is cut to 3, and that 3 is added to the remaining total, which Reset set to 0.
			int amount = m_boardManager.GetPieceCount(m_dropTargetDatas[j].targetData.boardBit);
			m_dropTargetDatas[j].SubTargetNum(amount);
			m_numberOfDropObjectOnBoard += amount;
			m_remainingDropNum += m_dropTargetDatas[j].targetNum;
		}
		// Without an interval, CreateDropObject spawns only while fewer target pieces are on the
		// board than at the start. Raising a start of 0 to 1 lets such a stage still drop one
		// piece at a time.
		m_defaultDropObjectNum = m_numberOfDropObjectOnBoard;

		// 0チェック！
		if (m_defaultDropObjectNum <= 0)
		{
			m_defaultDropObjectNum = 1;
		}

		m_createdDropObjectInTurn = false;
	}

	/// <summary>
	/// 障害物の初期化処理
	/// </summary>
	public void InitObstacleDrop(StageData stageData)
	{
		m_obstacleDropData = null;
		m_obstacleDropLength = 0;
		m_obstacleSearchIndex = 0;

		if (stageData.ObstacleDropDatas == null)
		{
			return;
		}

		m_obstacleDropLength = stageData.ObstacleDropDatas.Length;
		if (m_obstacleDropLength <= 0)
		{
			return;
		}

		m_obstacleDropData = new ObstacleDropData[m_obstacleDropLength];
		m_createdObstacleObjectsInTurn = new bool[m_obstacleDropLength];
		for (int obstacleIndex = 0; obstacleIndex < m_obstacleDropLength; obstacleIndex++)
		{
			m_obstacleDropData[obstacleIndex] = stageData.ObstacleDropDatas[obstacleIndex];
            m_createdObstacleObjectsInTurn[obstacleIndex] = false;
		}	
	}

	/// <summary>
	/// 障害物を作成する
	/// </summary>
	/// <returns>障害物</returns>
	public BoardBitType CreateObstacleObject()
	{
		if (m_obstacleDropLength <= 0)
		{
			return BoardBitType.None;
		}

		// With several entries, the search start moves by one per call, so with 3 entries
		// successive calls begin at 0, 1, 2, 0.
		int searchIndex = m_obstacleSearchIndex;
		if (m_obstacleDropLength > 1)
		{
			m_obstacleSearchIndex = (m_obstacleSearchIndex + 1) % m_obstacleDropLength;
		}
		
		// One roll is shared by every entry in this call. An entry fires if it has not fired this
		// turn and the roll is below its m_percentage.
		int dropRandom = AppUtils.GetRandom(0, 100);
		for (int obstacleIndex = 0; obstacleIndex < m_obstacleDropLength; ++obstacleIndex)
		{
            if (! m_createdObstacleObjectsInTurn[searchIndex] && (dropRandom < m_obstacleDropData[searchIndex].m_percentage))
			{
				m_createdObstacleObjectsInTurn[searchIndex] = true;
				return m_obstacleDropData[searchIndex].m_targetId;
			}
            searchIndex = (searchIndex + 1) % m_obstacleDropLength;
		}

		return BoardBitType.None;
	}

	/// <summary>
	/// ターゲットコマを作成する。
	/// </summary>
	/// <param name="elapsedTurn">ゲーム経過ターン数</param>
	public BoardBitType CreateDropObject(int elapsedTurn)
	{
		// At most one target piece per turn, and none once nothing remains to drop.
		if (m_createdDropObjectInTurn)
		{
			return BoardBitType.None;
		}

		if (m_remainingDropNum <= 0)
		{
			return BoardBitType.None;
		}

		// ターン経過によって落とすルールがなければ抽選条件を変える
		if (m_elapsedTurnForDropping <= 0)
		{
			if (m_numberOfDropObjectOnBoard >= m_defaultDropObjectNum)
			{
				return BoardBitType.None;
			}
		}
		else
		{
			// The allowed total so far is elapsedTurn divided by the interval. For example, with
			// an interval of 3, turn 7 allows 2 drops, so a third waits for turn 9.
			int createDropMax = elapsedTurn / m_elapsedTurnForDropping;
			if (m_droppingNum >= createDropMax)
			{
				return BoardBitType.None;
			}
		}

		// Starts at a random target and walks forward cyclically to the first one that still needs
		// pieces.
		int targetIndex = AppUtils.GetRandom(0, m_dropTargetLength);
		for (int targetLoop = 0; targetLoop < m_dropTargetLength; ++targetLoop)
		{
			if (m_dropTargetDatas[targetIndex].targetNum > 0)
			{
				break;
			}

			targetIndex = (targetIndex + 1) % m_dropTargetLength;
		}

		m_dropTargetDatas[targetIndex].SubTargetNum(1);
		m_remainingDropNum--;
		// The interval rule compares against m_droppingNum, so it must rise with every drop.
		m_droppingNum++;
		m_createdDropObjectInTurn = true;

		return m_dropTargetDatas[targetIndex].targetData.boardBit;
	}

	/// <summary>
	/// Undoes one drop for the first target whose piece matches boardBit. It restores that target's
	/// count and the remaining total, and lowers m_droppingNum so the interval rule allows a
	/// replacement. A boardBit that matches no target changes nothing.
	/// </summary>
	public void CancelDropByForcedDelete(BoardBitType boardBit)
	{
		if (m_dropTargetLength <= 0)
		{
			return;
		}

		for (int targetIndex = 0; targetIndex < m_dropTargetLength; ++targetIndex)
		{
			if (m_dropTargetDatas[targetIndex].targetData.boardBit == boardBit)
			{
				m_dropTargetDatas[targetIndex].AddTargetNum(1);
				m_remainingDropNum++;
				m_droppingNum--;
				SingletonMonoBehaviour<PuzzleUIManager>.GetInstance().CheckDropMissionTargetError();
				break;
			}
		}
	}

	/// <summary>
	/// すべてのターゲットがボード上に存在しているか
	/// </summary>
	/// <returns>すべてのターゲットがボード上に存在していたらtrue</returns>
	public bool IsDropAllTargetOnBoard()
	{
		// Counts pieces dropped plus those on the board at setup, not the pieces on the board now.
		return m_remainingDropNum <= 0;
	}

	/// <summary>
	/// Must run at each turn start, before the Create calls. It re-arms both per-turn limits and
	/// refreshes the on-board count used by the no-interval rule. With no obstacle data the length
	/// is 0, so the flag array is never touched.
	/// </summary>
	public void OnBeginTurn()
	{
		m_createdDropObjectInTurn = false;

		m_numberOfDropObjectOnBoard = 0;
		for (int targetIndex = 0; targetIndex < m_dropTargetLength; ++targetIndex)
		{
			m_numberOfDropObjectOnBoard += m_boardManager.GetPieceCount(m_dropTargetDatas[targetIndex].targetData.boardBit);
		}

		for (int obstacleIndex = 0; obstacleIndex < m_obstacleDropLength; ++obstacleIndex)
		{
			m_createdObstacleObjectsInTurn[obstacleIndex] = false;
		}
	}
}
