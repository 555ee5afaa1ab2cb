/*
 * Holds the per-event settings of the endless puzzle mode and turns the running score into board
 * changes. Prepare loads the settings for an event id and resets the progress counters. After
 * that, score-driven calls walk three threshold tables: CheckNextColor steps through colour
 * counts, IsEnableCreateTurnPlusPiece then CreateTurnPlusPieceDataByScore yields turn-plus pieces,
 * and IsEnableCreateGimic then CreateGimicDataByScore draws weighted obstacles. Skill bonuses are
 * staged by the Prepare… methods and applied once by the matching apply methods. It also places
 * the initial bombs and builds the first-play tips URL.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

using static PuzzleSetting;
using TecoExtensionMethod;
using VALMEBEX;

public class InfinitySettingController : SingletonMonoBehaviour<InfinitySettingController>
{
	/// <summary>
	/// Null when no master data exists for the event id; most public methods then return 0, false
	/// or null.
	/// </summary>
	private InfinitySettingMasterData m_CurrentSetting = null;
    
    private bool m_IsContinue = true;
    public bool IsContinue
    {
        get
        {
            return m_IsContinue;
        }
        set
        {
            m_IsContinue = value;
        }
    }

	/// <summary>
	/// m_CurrentChangeColorIndex indexes color_nums and equals the number of
	/// color_change_score_values thresholds passed. m_IsChangedColorNum becomes true once no
	/// further change can happen.
	/// </summary>
	private bool m_IsChangedColorNum = false;
	private int m_CurrentChangeColorIndex = 0;
	private int m_ChangeColorLength = 0;
	private int m_NextChangeColorScore = 0;
	private int m_NextChangeColorScoreLength = 0;

	/// <summary>
	/// Turn-plus progression over score_plus_timing_table: the pending index, its threshold (-1
	/// means never spawn), the threshold that produced the last piece, and the bit type a spawned
	/// piece carries.
	/// </summary>
	private int m_NextCreateTurnPlusScoreIndex = 0;
	private int m_NextCreateTurnPlusScoreLength = 0;
	private int m_NextCreateTurnPlusScoreValue = 0;
	private int m_OldCreateTurnPlusScoreValue = 0;
	private BoardBitType m_AddTurnByScore = BoardBitType.AddLife1;

	/// <summary>
	/// Skill bonuses staged for the next apply call; 0 means nothing is pending.
	/// </summary>
	private int m_BonusScoreViewBoardIndex = 0;
	private int m_BonusScoreValue = 0;
	private int m_BonusTurnPlusBoardIndex = 0;
	private int m_BonusTurnPlusValue = 0;

	/// <summary>
	/// Obstacle progression over obstacle_plus_timing_table: index, table length, pending threshold
	/// (-1 disables spawning) and how many obstacles one spawn creates.
	/// </summary>
	private int m_NextCreateGimicScoreIndex = 0;
	private int m_NextCreateGimicScoreLength = 0;
	private int m_NextCreateGimicScoreValue = 0;
	private int m_AddValueCreateGimic = 0;

	/// <summary>
	/// Cached obstacle group, looked up again only when the group id for the current index changes,
	/// and its weighted entries.
	/// </summary>
	private InfinityObstacleGroupMasterData m_ObsacleGroup = null;
	private List<InfinityObstacleGroupData> m_NextCreateGimicDataList = null;

	protected override void Initialize() {}
	protected override void Release() {}

	/// <summary>
	/// Must run before any other call. Besides resetting the counters, it creates m_TurnPlusConter,
	/// which the bomb-bonus methods use without a null check.
	/// </summary>
	public void Prepare(int eventId)
	{
		m_CurrentSetting = InfinitySettingMasterData.GetData(eventId);
        m_IsContinue = true;

		m_IsChangedColorNum = false;
		m_CurrentChangeColorIndex = 0;
		m_ChangeColorLength = 0;
		if ((m_CurrentSetting != null) && (m_CurrentSetting.color_nums != null))
		{
			m_ChangeColorLength = m_CurrentSetting.color_nums.Count;
		}
		m_NextChangeColorScore = 0;
		m_NextChangeColorScoreLength = 0;
		if ((m_CurrentSetting != null) && (m_CurrentSetting.color_change_score_values != null))
		{
			m_NextChangeColorScoreLength = m_CurrentSetting.color_change_score_values.Count;
		}

		// With no colour thresholds, progression is finished from the start and the last colour is
		// fixed; for example, four colour counts give index 3. An empty colour list gives index
		// -1, which GetCurrentColorNum answers with -1.
		if (m_NextChangeColorScoreLength > 0)
		{
			m_NextChangeColorScore = m_CurrentSetting.color_change_score_values[0];
		}
		else
		{
			m_IsChangedColorNum = true;
			m_CurrentChangeColorIndex = m_ChangeColorLength - 1;
		}

		m_NextCreateTurnPlusScoreIndex = 0;
		m_NextCreateTurnPlusScoreLength = 0;
		if ((m_CurrentSetting != null) && (m_CurrentSetting.score_plus_timing_table != null))
		{
			m_NextCreateTurnPlusScoreLength = m_CurrentSetting.score_plus_timing_table.Count;
			// An empty table sets the threshold to -1, so no turn-plus piece is ever made.
			if (m_NextCreateTurnPlusScoreLength > 0)
			{
				m_NextCreateTurnPlusScoreValue = m_CurrentSetting.score_plus_timing_table[m_NextCreateTurnPlusScoreIndex];
				m_OldCreateTurnPlusScoreValue = 0;
			}
			else
			{
				m_NextCreateTurnPlusScoreValue = -1;
			}
		}
		m_AddTurnByScore = BoardBitType.AddLife1;
		if (m_CurrentSetting != null)
		{
			// Enum arithmetic: the configured value offsets AddLife1, so 0 gives AddLife1 itself
			// and 2 gives the member two places later.
			m_AddTurnByScore = BoardBitType.AddLife1 + m_CurrentSetting.score_plus_turn_value;
		}

		m_NextCreateGimicScoreIndex = 0;
		m_NextCreateGimicScoreLength = 0;
		if ((m_CurrentSetting != null) && (m_CurrentSetting.obstacle_plus_timing_table != null))
		{
			m_NextCreateGimicScoreLength = m_CurrentSetting.obstacle_plus_timing_table.Count;
			// Loads threshold, spawn count and group for index 0.
			SetObstavleData();
		}

		m_BonusScoreViewBoardIndex = 0;
		m_BonusScoreValue = 0;
		m_BonusTurnPlusBoardIndex = 0;
		m_BonusTurnPlusValue = 0;
		
        m_ThousandPerBomBonusCount = 0;
        m_OldThousandPerBomBonusCount = 0;
        
        ObstacleSpownGauge gauge = PuzzleUIManager.GetInstance().GetObstacleSpownGauge();
        if(gauge != null)
        {
            // The gauge starts from the first turn-plus threshold, or -1 when the table is empty.
            gauge.Init(m_NextCreateTurnPlusScoreValue);
        }
        
        m_TurnPlusConter = new BomeBonusSpown();
        m_TurnPlusConter.Init();
    }

	/// <summary>
	/// Returns the colour count for the current step, or -1 when there is no colour list or the
	/// index is out of range.
	/// </summary>
	public int GetCurrentColorNum()
	{
		if (m_ChangeColorLength <= 0)
		{
			return -1;
		}

		if (m_CurrentChangeColorIndex >= m_ChangeColorLength)
		{
			return -1;
		}

		return m_CurrentSetting.color_nums[m_CurrentChangeColorIndex];
	}

	/// <summary>
	/// Returns true only when the score has passed the pending threshold, that is, when the colour
	/// count changed. It can skip several thresholds at once. With thresholds [100, 300, 600] and
	/// four colour counts, a score of 350 moves the index from 0 to 2 and leaves 600 pending. A
	/// later 700 moves it to 3, the last count, and stops further checks.
	/// </summary>
	public bool CheckNextColor(int currentScore)
	{
		if (m_CurrentSetting == null)
		{
			return false;
		}

		if (m_IsChangedColorNum)
		{
			return false;
		}
	
		if (currentScore < m_NextChangeColorScore)
		{
			return false;
		}

		m_CurrentChangeColorIndex += 1;

		for (int i = m_CurrentChangeColorIndex; i < m_NextChangeColorScoreLength; ++i)
		{
			m_NextChangeColorScore = m_CurrentSetting.color_change_score_values[i];
			if (currentScore < m_NextChangeColorScore)
			{
				break;
			}

			m_CurrentChangeColorIndex += 1;
		}

		// Once every threshold is passed, or the index reaches the end of the colour list, the
		// index goes to the last colour and progression stops.
		if ((m_CurrentChangeColorIndex >= m_NextChangeColorScoreLength) ||
			(m_CurrentChangeColorIndex >= m_ChangeColorLength))
		{
			m_CurrentChangeColorIndex = m_ChangeColorLength - 1;
			m_IsChangedColorNum = true;
		} 

		return true;
	}

	/// <summary>
	/// Returns true when the score reaches the pending threshold. It also fast-forwards the index
	/// and threshold to the last one not above the score, so the next
	/// CreateTurnPlusPieceDataByScore call leaves a threshold above the score. Skipped thresholds
	/// yield no extra pieces.
	/// </summary>
	public bool IsEnableCreateTurnPlusPiece(int currentScore)
	{
		if (m_CurrentSetting == null)
		{
			return false;
		}

		// 生成しない設定
		if (m_NextCreateTurnPlusScoreValue < 0)
		{
			return false;
		}

		// 前回値より小さい点数は無視
		if (currentScore < m_NextCreateTurnPlusScoreValue)
		{
			return false;
		}

		// For example, with table [100, 200, 500], a more-value of 300 and a score of 520, the
		// pending threshold becomes 500 at index 2, and the create call then moves it to 800.
		int score = m_NextCreateTurnPlusScoreValue;
		int turn = m_NextCreateTurnPlusScoreIndex;

        //次の生成可能点数に達している
		while (score <= currentScore)
		{
			m_NextCreateTurnPlusScoreValue = score;
			m_NextCreateTurnPlusScoreIndex = turn;

			// 配列を進める
			if (turn < m_NextCreateTurnPlusScoreLength)
			{
				turn += 1;
			}

			// 配列を条件に次の点数値を設定
			if (turn < m_NextCreateTurnPlusScoreLength)
			{
				score = m_CurrentSetting.score_plus_timing_table[turn];
			}
			else
			{
				// Past the table each step adds score_plus_timing_more_value, so the loop ends
				// only if that value is positive.
				score += m_CurrentSetting.score_plus_timing_more_value;
			}
		}

		return true;
	}

	public int GetNextCreateTurnPlusScoreValue() { return m_NextCreateTurnPlusScoreValue; }
	/// <summary>
	/// The threshold that produced the most recent turn-plus piece; 0 right after Prepare when the
	/// table has entries.
	/// </summary>
	public int GetOldCreateTurnPlusScoreValue() { return m_OldCreateTurnPlusScoreValue; }

	/// <summary>
	/// Advances one step past the pending threshold and returns a turn-plus piece with random
	/// colour, RotateDown and the configured turn bonus. It returns null when there is no setting
	/// or spawning is off. It does not check the score, so callers test IsEnableCreateTurnPlusPiece
	/// first.
	/// </summary>
	public BoardObjectData CreateTurnPlusPieceDataByScore()
	{
		if (m_CurrentSetting == null)
		{
			return null;
		}

		// 生成しない設定
		if (m_NextCreateTurnPlusScoreValue < 0)
		{
			return null;
		}

		// 現在値を１つ進める
		if (m_NextCreateTurnPlusScoreIndex < m_NextCreateTurnPlusScoreLength)
		{
			// The index stops at the table length, so once past the table each call adds
			// score_plus_timing_more_value instead.
			m_NextCreateTurnPlusScoreIndex += 1;
		}

		m_OldCreateTurnPlusScoreValue = m_NextCreateTurnPlusScoreValue;

		// 配列を条件に次の点数値を設定
		if (m_NextCreateTurnPlusScoreIndex < m_NextCreateTurnPlusScoreLength)
		{
			m_NextCreateTurnPlusScoreValue = m_CurrentSetting.score_plus_timing_table[m_NextCreateTurnPlusScoreIndex];
		}
		else
		{
			m_NextCreateTurnPlusScoreValue += m_CurrentSetting.score_plus_timing_more_value;
		}

		return new BoardObjectData(BoardBitType.TurnPlus, BoardBitType.ColorRandom, BoardBitType.RotateDown, m_AddTurnByScore);
	}

	/// <summary>
	/// Uses the rarity's integer value as an index into skill_used_scores; a missing list or an
	/// out-of-range rarity gives 0.
	/// </summary>
	public int GetSkillUsedScore(CardDataDefine.Rarity rarity)
	{
		if (m_CurrentSetting == null)
		{
			return 0;
		}

		if (m_CurrentSetting.skill_used_scores == null)
		{
			return 0;
		}

		int rarityIndex = (int)rarity;
		if ((rarityIndex < 0) || (rarityIndex >= m_CurrentSetting.skill_used_scores.Count))
		{
			return 0;
		}

		return m_CurrentSetting.skill_used_scores[rarityIndex];
	}

	/// <summary>
	/// Stages a score bonus for viewBoardIndex. A zero or negative bonus leaves any bonus staged
	/// earlier in place.
	/// </summary>
	public void PrepareUsedSkillBonus(CardDataDefine.Rarity rarity, int viewBoardIndex)
	{
		int score = GetSkillUsedScore(rarity);
		if (score <= 0)
		{
			return;
		}

		m_BonusScoreViewBoardIndex = viewBoardIndex;
		m_BonusScoreValue = score;
	}

	/// <summary>
	/// Adds the staged bonus through PuzzleUIManager, then clears it even when the manager does not
	/// exist, so each staging is applied at most once.
	/// </summary>
	public void ExecuteUsedSkillBonus()
	{
		if (m_BonusScoreValue <= 0)
		{
			return;
		}
		
		if (PuzzleUIManager.IsExist)
		{
			PuzzleUIManager.GetInstance().AddBonusScore(m_BonusScoreValue, m_BonusScoreViewBoardIndex);			
		}

		m_BonusScoreViewBoardIndex = 0;
		m_BonusScoreValue = 0;
	}

	/// <summary>
	/// Same rarity lookup as GetSkillUsedScore, over skill_plus_turn_values.
	/// </summary>
	public int GetSkillUsedTurn(CardDataDefine.Rarity rarity)
	{
		if (m_CurrentSetting == null)
		{
			return 0;
		}

		if (m_CurrentSetting.skill_plus_turn_values == null)
		{
			return 0;
		}

		int rarityIndex = (int)rarity;
		if ((rarityIndex < 0) || (rarityIndex >= m_CurrentSetting.skill_plus_turn_values.Count))
		{
			return 0;
		}

		return m_CurrentSetting.skill_plus_turn_values[rarityIndex];
	}

	/// <summary>
	/// Stages a turn bonus for the piece at viewBoardIndex; a zero or negative value leaves any
	/// staged bonus in place.
	/// </summary>
	public void PrepareChangeTurnPlusPieceBySkill(CardDataDefine.Rarity rarity, int viewBoardIndex)
	{
		int score = GetSkillUsedTurn(rarity);
		if (score <= 0)
		{
			return;
		}

		m_BonusTurnPlusBoardIndex = viewBoardIndex;
		m_BonusTurnPlusValue = score;
	}

	/// <summary>
	/// Turns the staged board position into a turn-plus piece worth AddLife1 offset by the staged
	/// value. It then clears the staging, even when no board manager is given.
	/// </summary>
	public void ChangeTurnPlusPieceBySkil(PuzzleBoardManager boardManager)
	{
		if (m_BonusTurnPlusValue <= 0)
		{
			return;
		}
		
		if (boardManager != null)
		{
			BoardBitType addTurnByUsedSkill = BoardBitType.AddLife1 + m_BonusTurnPlusValue;
			boardManager.ChangeOrCreateNormapPieceToWithRandom(m_BonusTurnPlusBoardIndex, new BoardObjectData(BoardBitType.TurnPlus, BoardBitType.ColorRandom, BoardBitType.RotateDown, addTurnByUsedSkill), false);
		}

		m_BonusTurnPlusBoardIndex = 0;
		m_BonusTurnPlusValue = 0;
	}
    
    /// <summary>
    /// Delegates to the spawner created in Prepare.
    /// </summary>
    public bool CheckBomGenerationBonus(int currentScore)
    {
        return m_TurnPlusConter.CheckScore(currentScore);
    }
    
    /// <summary>
    /// Positive difference of the two bomb-bonus counters, clamped to 0 or 1; for example, 5 and 3
    /// give 1, and 3 and 5 give 0.
    /// </summary>
    public int OverflowBonusCount()
    {
        return Mathf.Min(1,Mathf.Max(this.m_ThousandPerBomBonusCount - this.m_OldThousandPerBomBonusCount,0));
    }
    
		/// <summary>
		/// Created anew by each Prepare call.
		/// </summary>
		public BomeBonusSpown m_TurnPlusConter = null;
		private int m_ThousandPerBomBonusCount = 0;
		private int m_OldThousandPerBomBonusCount = 0;

    /// <summary>
    /// Takes the piece types from the spawner and wraps them in a bomb-bonus task for the caller to
    /// run.
    /// </summary>
    public PuzzleTaskBase GenerateTaskBomeBonus()
    {
        List<BoardBitType> turnPlusPieceType = m_TurnPlusConter.SpownPiece();
        
        PuzzleTaskBase task = new PuzzleTaskBomeBonus(turnPlusPieceType);
        
        return task;
    }
    
    /// <summary>
    /// Converts randomly chosen pieces from normalPieceIndex into the initial bombs listed by
    /// init_arrangement_bom_bit_types and init_arrangement_bom_nums. Indices without a piece are
    /// dropped.
    /// </summary>
    public void InfinityPuzzleRandomBomeSet(PuzzleBoardManager boardManager, List<int> normalPieceIndex)
    {
        if(m_CurrentSetting == null)
        {
            Debug.LogError(new object[]{"m_CurrentSetting -> null",});
            return;
        }
        
        List<int> types = m_CurrentSetting.init_arrangement_bom_bit_types;
        List<int> nums = m_CurrentSetting.init_arrangement_bom_nums;
        
        if((types == null) || (nums == null))
        {
            Debug.LogError(new object[]{"m_CurrentSetting.init_arrangement_bom_bit_types or init_arrangement_bom_nums -> null",});
            return;
        }
        
        //ボードからアイテムのピースを取得
        List<BasePiece> pieces = normalPieceIndex.Select(i => boardManager.GetPieceByIndex(i)).Where(p => p != null).ToList();
        int num = pieces.Count;
        
        //ランダムに取得
        pieces.Shuffle();
        
        //初期設置用のボムBitを作成
        List<BoardBitType> initBoardBitList = MakeBoardBitList(types, nums, 1);

        int len = initBoardBitList.Count;
        // Places only as many bombs as there are pieces. Types [A, B] with counts [2, 1] give [A,
        // A, B]; with two pieces, only the two A bombs are placed.
        int len2 = Mathf.Min(len, num);

        //ボードに初期ボムを配置
        for(int i = 0; i < len2; ++i)
        {
            BasePiece piece = pieces[i];
            BoardBitType bit = initBoardBitList[i];
            
            // The colour flag comes from the piece's current colour, so the bomb keeps that
            // colour.
            BoardObjectData data = new BoardObjectData(bit, BasePiece.GetBoardColorFlag(piece.ThisPieceColor));
            boardManager.ChangeNoSound(piece, data);
        }
    }
    
    /// <summary>
    /// Repeats each type nums[i] × makeGroupCount times, in list order. Zero or negative counts are
    /// skipped, and nums needs at least as many entries as types.
    /// </summary>
    private List<BoardBitType> MakeBoardBitList(List<int> types, List<int> nums, int makeGroupCount)
    {
        List<BoardBitType> returnList = new List<BoardBitType>();
        
        //指示された数でリストを作成する
        for(int i = 0; i < types.Count; ++i)
        {
            int num = nums[i];
            
            if(num > 0)
            {
                returnList.AddRange(Enumerable.Repeat((BoardBitType)types[i], num * makeGroupCount));
            }
        }

        return returnList;
    }

	/// <summary>
	/// Draws m_AddValueCreateGimic obstacles from the current group by weight, then advances the
	/// index and reloads the next threshold, count and group through SetObstavleData. It returns
	/// null when spawning is off or no group data is loaded.
	/// </summary>
	public List<BoardObjectData> CreateGimicDataByScore()
	{
		if (m_CurrentSetting == null)
		{
			return null;
		}

		// 生成しない設定
		if (m_NextCreateGimicScoreValue < 0)
		{
			return null;
		}
		if (m_NextCreateGimicDataList == null)
		{
			return null;
		}

		List<BoardObjectData> resultList = new List<BoardObjectData>();
		// A null draw adds nothing, so the loop keeps drawing until the count is reached.
		while (resultList.Count < m_AddValueCreateGimic)
		{
			BoardObjectData gimicData = GetObstacleDataByRate();
			if (gimicData != null)
			{
				resultList.Add(gimicData);
			}
		}

		// 現在値を１つ進める
		if (m_NextCreateGimicScoreIndex < m_NextCreateGimicScoreLength)
		{
			m_NextCreateGimicScoreIndex += 1;
		}

		// 配列を条件に次の値を設定
		SetObstavleData();

		return resultList;
	}

	/// <summary>
	/// Returns true when the score reaches the pending threshold. Unlike the turn-plus check, it
	/// reloads index, count and group only for thresholds strictly above the pending one. The spawn
	/// that follows therefore uses the settings of the last threshold passed.
	/// </summary>
	public bool IsEnableCreateGimic(int currentScore)
	{
		if (m_CurrentSetting == null)
		{
			return false;
		}

		// 生成しない設定
		if (m_NextCreateGimicScoreValue < 0)
		{
			return false;
		}

		// 前回値より小さい点数は無視
		if (currentScore < m_NextCreateGimicScoreValue)
		{
			return false;
		}

		// For example, with table [100, 200, 500], 100 pending and a score of 250: 100 is not
		// reloaded, 200 moves the index to 1 and loads its count and group, and 500 ends the loop.
		int score = m_NextCreateGimicScoreValue;
		int turn = m_NextCreateGimicScoreIndex;

		// 前回値と等しいときは、設定を行わない
		while (score <= currentScore)
		{
			if (score > m_NextCreateGimicScoreValue)
			{
				m_NextCreateGimicScoreIndex = turn;
				SetObstavleData();
			}

			// 配列を進める
			if (turn < m_NextCreateGimicScoreLength)
			{
				turn += 1;
			}

			// 配列を条件に次の点数値を設定
			if (turn < m_NextCreateGimicScoreLength)
			{
				score = m_CurrentSetting.obstacle_plus_timing_table[turn];
			}
			else
			{
				// Past the table each step adds obstacle_plus_timing_more_value; the loop ends
				// only if that value is positive.
				score += m_CurrentSetting.obstacle_plus_timing_more_value;
			}
		}

		return true;
	}

	/// <summary>
	/// Loads the pending threshold, spawn count and group for the current index.
	/// obstacle_plus_values and obstacle_group_id_list are read at the same index, so they need at
	/// least as many entries as the timing table.
	/// </summary>
	private void SetObstavleData()
	{
		if (m_CurrentSetting == null)
		{
			return;
		}

		// 生成しない設定
		if (m_CurrentSetting.obstacle_plus_timing_table == null)
		{
			return;
		} 
		// Obstacles are turned off when the obstacle timing table is empty or the obstacle index
		// is invalid.
		if ((m_NextCreateGimicScoreIndex < 0) || (m_NextCreateGimicScoreLength <= 0))
		{
			m_NextCreateGimicScoreValue = -1;
			m_AddValueCreateGimic = 0;
			m_ObsacleGroup = null;
			return;
		} 

		// 配列に残りがある間
		if (m_NextCreateGimicScoreIndex < m_NextCreateGimicScoreLength)
		{
			m_NextCreateGimicScoreValue = m_CurrentSetting.obstacle_plus_timing_table[m_NextCreateGimicScoreIndex];
			m_AddValueCreateGimic = m_CurrentSetting.obstacle_plus_values[m_NextCreateGimicScoreIndex];

			if ((m_ObsacleGroup == null) ||
				(m_ObsacleGroup.group_id != m_CurrentSetting.obstacle_group_id_list[m_NextCreateGimicScoreIndex]))
			{
				m_ObsacleGroup = InfinityObstacleGroupMasterData.GetData(m_CurrentSetting.obstacle_group_id_list[m_NextCreateGimicScoreIndex]);

				if (m_ObsacleGroup != null)
				{
					m_NextCreateGimicDataList = m_ObsacleGroup.ObstacleGroupData;
				}
			}
		}
		else
		{
			if (m_CurrentSetting == null)
			{
				return;
			}

			// Past the table only the threshold moves; the spawn count and group stay those of the
			// last table entry.
			m_NextCreateGimicScoreValue += m_CurrentSetting.obstacle_plus_timing_more_value;
		}
	}


	/// <summary>
	/// Weighted pick: sums all rates, draws an integer in [0, total) and walks the running sum.
	/// With rates [3, 1], draws 0 to 2 pick the first entry and 3 picks the second. A total of 0
	/// gives null, since Random.Range(0, 0) returns 0 and no running sum exceeds it.
	/// </summary>
	private BoardObjectData GetObstacleDataByRate()
	{
		int maxNum = 0;
		for (int i = 0; i < m_NextCreateGimicDataList.Count; ++i)
		{
			maxNum += m_NextCreateGimicDataList[i].rate;
		}

		int select = Random.Range(0, maxNum);
		int num = 0; 
		InfinityObstacleGroupData selectData = null;
		for (int i = 0; i < m_NextCreateGimicDataList.Count; ++i)
		{
			num += m_NextCreateGimicDataList[i].rate;
			if (select < num)
			{
				selectData = m_NextCreateGimicDataList[i];
				break;
			}
		}
		if (selectData == null)
		{
			return null;
		}

		// The entry's hp fills the slot that turn-plus pieces use for their turn bonus.
		return new BoardObjectData(selectData.gimic_type, BoardBitType.ColorRandom, BoardBitType.RotateDown, selectData.hp);
	}

	/// <summary>
	/// 無限Puzzlの初見ページのurlを取得
	/// </summary>
	public string[] GetFirstPuzzlePageUrl()
	{
		// Returns the event key and a tips URL only on the player's first play for that key;
		// otherwise, or when the master URL is empty, it returns null. Without an active Infinity
		// event, the key joins the weekly schedule's category and week id, and the URL is bound
		// with category 7. With one, both the key and the URL use the event id.
		EventInfo activeEvent = SingletonBase<EventInfoManager>.GetInstance().GetActiveEventInfo(AppDefine.EventType.Infinity);
		string url = System.String.Empty;
		string infinityPuzzleEventKey = System.String.Empty;
		if(activeEvent == null)
		{
			PuzzleScheduleWeekly schedule = SingletonMonoBehaviour<GamePlayData>.GetInstance().GetApiData(ApiDataType.puzzle_schedule_weekly) as PuzzleScheduleWeekly;
			PuzzleScheduleWeekly.ScheduleInfo currentSchedule = schedule.current;
			infinityPuzzleEventKey = string.Format("{0}{1}",currentSchedule.category,currentSchedule.week_id);
			Debug.Log("InfinityPuzzleEventKey: " + infinityPuzzleEventKey);
            if(SingletonMonoBehaviour<GamePlayData>.GetInstance().Player.GetIsFirstPlayInfinityPuzzle(infinityPuzzleEventKey))
			{
				url = UrlMasterData.Data.infintiy_puzzle_normal_tips;
				if(string.IsNullOrEmpty(url))
				{
					Debug.LogError("URL is Empty!");
					return null;
				}
				url = UrlHelper.DefaultBindWithCategory(url, 7);
				
				if(!PuzzleTutorialController.IsTutorialPlaying)
				{
					SingletonBase<PuzzleTutorialController>.GetInstance();
				}
				
				return new string[]{infinityPuzzleEventKey,url};
			}
			else
			{
				return null;
			}
		}
		else
		{
			infinityPuzzleEventKey = activeEvent.id.ToString();
			Debug.Log("InfinityPuzzleEventKey: " + infinityPuzzleEventKey);
			if(SingletonMonoBehaviour<GamePlayData>.GetInstance().Player.GetIsFirstPlayInfinityPuzzle(infinityPuzzleEventKey))
			{
				url = UrlMasterData.Data.infintiy_puzzle_event_tips;
				if(string.IsNullOrEmpty(url))
				{
					Debug.LogError("URL is Empty!");
					return null;
				}
				url = UrlHelper.DefaultBindWithId(url, activeEvent.id);
				
				if(!PuzzleTutorialController.IsTutorialPlaying)
				{
					SingletonBase<PuzzleTutorialController>.GetInstance();
				}
				
				return new string[]{infinityPuzzleEventKey,url};
			}
			else
			{
				return null;
			}
		}
	}
}
