/// ステージデータの情報
public struct StageData {
	/// <summary>
	/// A struct constructor must assign every field. Optional data starts null, the clear condition
	/// defaults to score, MaxTurn starts at MIN_TURN and MaxColor at 6, and the lottery count data
	/// gets a fresh instance.
	/// </summary>
	public StageData(AppDefine.EventType eventType, int ipEventId, int stageId, string fileName) {
		this.EventType = eventType;
		this.EventId = ipEventId;
		this.StageId = stageId;


		this.StageFileName = fileName;
		this.ClearCondition = PuzzleSetting.ClearCondition.Score;
		this.ClearTargetScores = null;
		this.ClearTargetDatas = null;
		this.ObstacleDropDatas = null;
		this.GimicTurnDatas = null;
		this.PlacementUpperLimitDatas = null;
		this.questionBoxDatas = null;
		this.questionBoxLotteryCountDatas = new QuestionBoxLotteryCountData();
		this.woodBoxDatas = null;

		this.MaxTurn = MIN_TURN;
		this.MaxColor = 6;
		this.BoardInfos = null;
	}

	/// <summary>
	/// Lower bounds that SetBoardInfo enforces.
	/// </summary>
	private const int MIN_TURN = 1;			// 最小ターン
	private const int MIN_COLOR_NUM = 5;	// 最小色数

	public AppDefine.EventType EventType { get; private set; }
	public int EventId { get; private set; }
	public int StageId { get; private set; }

	// ステージ画像名
	public string StageFileName { get; private set; }

	// ステージの色
	public int StageColor
	{
		// Looked up from StageMasterData on every read using the current event type, event id and
		// stage id, so UpdateStageCategory changes the result.
		get
		{
			return StageMasterData.GetData(this.EventType, this.EventId, this.StageId).color;
		}
	}

	// クリア条件
	public PuzzleSetting.ClearCondition ClearCondition { get; private set; }

	// クリア条件スコア
	public int[] ClearTargetScores { get; private set; }

	// クリア条件目的データ
	public ClearTargetData[] ClearTargetDatas { get; private set; }

	// ボードに配置する障害物の詳細データ
	public ObstacleDropData[] ObstacleDropDatas { get; private set; }

	// どんぐりギミック秒数データ
	public GimicTurnData[] GimicTurnDatas { get; private set; }

	// 配置上限データ
	public PlacementUpperLimitData[] PlacementUpperLimitDatas { get; private set; }

	// ボードに設置するクエスチョンボックスの詳細データ
	public ClearTargetData[] questionBoxDatas { get; private set; }

	// ボードに設置するクエスチョンボックスの中身のち１回しか入らない抽選対象数の詳細データ
	public QuestionBoxLotteryCountData questionBoxLotteryCountDatas { get; private set; }

	// ボードに設置するウッドボックスの詳細データ
	public ClearTargetData[] woodBoxDatas { get; private set; }
	// ターン数
	public int MaxTurn { get; private set; }
	// 色数
	public int MaxColor { get; private set; }
	// 各マスに出現するものの情報
	public BoardDataSet[] BoardInfos { get; private set; }

	/// <summary>
	/// StageData is a struct, so this and every setter below change only the copy they are called
	/// on, such as a value read from a list or property. Only the identifiers change here; loaded
	/// board, target and gimmick data stay as they were.
	/// </summary>
	public void UpdateStageCategory(AppDefine.EventType eventType, int ipEventId, int stageId) {
		this.EventType = eventType;
		this.EventId = ipEventId;
		this.StageId = stageId;
	}

	/**
	 *  クリア条件スコアの出現をセットする
	 */
	public void SetClearScore(int[] scores) {
		// A null array, or one with fewer than three entries, is replaced by 2000, 4000 and 6000.
		// Otherwise the first three entries are sorted ascending in place, so the caller's array
		// is reordered too, and entries past index 2 stay untouched.
		if (null == scores || 3 > scores.Length) {
			scores = new int[3];
			for (int i=0; i < 3; i++) {
				scores[i] = (i+1) * 2000;
			}
		}
		int score;
		// Example: {5000, 1000, 3000} becomes {1000, 5000, 3000} when i is 0, then {1000, 3000,
		// 5000} when i is 1.
		for (int i=0, n=2; i<n; i++) {
			for (int j=i+1; j<3; j++) {
				if (scores[i] > scores[j]) {
					score = scores[i];
					scores[i] = scores[j];
					scores[j] = score;
				}
			}
		}
		this.ClearTargetScores = scores;
	}

	/**
	 * 障害物出現データ
	 */
	public void SetObstacleDrop(ObstacleDropData[] dropDatas) {
		this.ObstacleDropDatas = dropDatas;
	}

	/**
	 * どんぐりギミック秒数データのセット
	 */
	public void SetGimicTurn(GimicTurnData[] turnDatas) {
		this.GimicTurnDatas = turnDatas;
	}

	/**
	 * 指定したボタンのギミック秒数を返す
	 */
	public int GetTurn(PuzzleSetting.BoardBitType boardBit) {
		// Returns the turn of the first entry whose target matches; 0 means there is no data or no
		// match.
		if (null == this.GimicTurnDatas) {
			return 0;
		}

		for (int i = 0, num = GimicTurnDatas.Length; i < num; i++) {
			if (this.GimicTurnDatas[i].m_targetId == boardBit) {
				return this.GimicTurnDatas[i].m_turn;
			}
		}
		return 0;
	}

	/**
	 * 配置上限データのセット
	 */
	public void SetPlacementUpperLimit(PlacementUpperLimitData[] limitDatas) {
		this.PlacementUpperLimitDatas = limitDatas;
	}

	/**
	 * 指定したアイテムの配置上限数を返す
	 */
	public int GetPlacementUpperLimit(PuzzleSetting.BoardBitType boardBit) {
		// Returns -1 when there is no limit data or no entry for this bit. A matching entry of 0
		// or below comes back as 1, so a limit of -3 gives 1.
		if (null == this.PlacementUpperLimitDatas) {
			return -1;
		}

		for (int i = 0, num = PlacementUpperLimitDatas.Length; i < num; i++) {
			if (this.PlacementUpperLimitDatas[i].m_targetId == boardBit) {
				if (0 >= this.PlacementUpperLimitDatas[i].m_limitNum) {
					// 0以下はエラーなので１に丸め
					return 1;
				}
				return this.PlacementUpperLimitDatas[i].m_limitNum;
			}
		}
		return -1;
	}

	/**
	 * クエスチョンボックスの中身データのセット
	 */
	public void SetQuestionBoxDatas(ClearTargetData[] datas) {
		this.questionBoxDatas = datas;
	}

	/**
	 * クエスチョンボックスの中身の抽選対象数データのセット
	 */
	public void SetQuestionBoxLotteryCountDatas(QuestionBoxLotteryCountData datas)
	{
		this.questionBoxLotteryCountDatas = datas;
	}

	/**
	 * ウッドボックス中身データのセット
	 */
	public void SetWoodBoxDatas(ClearTargetData[] datas) {
		this.woodBoxDatas = datas;
	}



	/**
	 *  クリア条件条件、目的技データのセット
	 */
	public void SetClearCondition(PuzzleSetting.ClearCondition condition, ClearTargetData[] targetDatas) {
		this.ClearCondition = condition;
		this.ClearTargetDatas = targetDatas;
	}

	/**
	 *  ボードに配置する情報をセット
	 */
	public void SetBoardInfo( int maxTurn, int maxColor, BoardDataSet[] boardInfos) {
		// Values below the minimums are raised, so maxTurn 0 becomes 1 and maxColor 3 becomes 5;
		// boardInfos is stored as given, even when null.
		if (MIN_TURN > maxTurn) {
			maxTurn = MIN_TURN;
		}
		if ( MIN_COLOR_NUM > maxColor) {
			maxColor = MIN_COLOR_NUM;
		}
		this.MaxTurn = maxTurn;
		this.MaxColor = maxColor;
		this.BoardInfos = boardInfos;
	}

	/// <summary>
	/// Missing board data, or an index outside 0 to Length-1, gives null instead of an exception.
	/// </summary>
	public BoardDataSet GetBoardInfo(int boardIndex) {
		if (null == this.BoardInfos) {
			return null;
		}
		if (0 > boardIndex) {
			return null;
		}
		if (this.BoardInfos.Length <= boardIndex) {
			return null;
		}
		return this.BoardInfos[boardIndex];
	}
}
