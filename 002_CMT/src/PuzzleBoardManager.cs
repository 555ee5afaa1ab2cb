/*
 * Holds the board manager's shared state and builds a stage. Initialize creates the empty cell
 * array, the match checker over that same array and the singleton references. LoadStage then sets
 * colors, moves, score and missions, builds every cell through OnBoardCreate, creates the skill
 * back effects, generators and refill color buffer, and draws frames. OnBoardCreate recolors
 * unspecified pieces so no line starts, and arranges a move if none exists. The refill buffer
 * keeps upcoming colors per column for CheckCreatePiece.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using AltaviaExtensionMethod;

public partial class PuzzleBoardManager : SingletonMonoBehaviour<PuzzleBoardManager>
{
    /// <summary>
    /// Current phase. After Initialize sets Init, only ChangePhase changes it.
    /// </summary>
    private BoardPhase m_boardPhase;
    /// <summary>
    /// Latched by CheckPhase once the clear condition holds; while set, Inputtable is false.
    /// </summary>
    private bool m_ClearLock = false;

#region フレームを移動する過程

    [SerializeField, HeaderAttribute("コマ配置親オブジェクト")]
    protected Transform m_cubeParent;
    [SerializeField, HeaderAttribute("フレーム配置親オブジェクト")]
    protected Transform m_frameParent;

    /// <summary>
    /// One slot per board index, MaxLength long; slots stay null until CreateBoard fills them.
    /// </summary>
    private BaseBoard[] m_boards;		//! 盤面フレーム
	private int m_boardsLength = 0;
    /// <summary>
    /// Drop objects that left through a goal; PieceUpdate keeps updating them.
    /// </summary>
    private List<BasePiece> m_outsidePieceList;

    /// <summary>
    /// One effect per cell from index 9 on, so entry i serves board cell i + 9.
    /// </summary>
    private MecanimAnimation[] m_SkillTargetAnimations;

    public BoardPhase GetBoardPhase() {
        return m_boardPhase;
    }

    /// <summary>
    /// Input is refused while cleared, after a tutorial goal is achieved, during Event or EndEvent,
    /// and while a question box holds the lock.
    /// </summary>
    public bool Inputtable {
        get {
            if (m_ClearLock) {
                return false;
            }
            if (PuzzleTutorialController.IsTutorialPlaying && SingletonBase<PuzzleTutorialController>.GetInstance().IsAchieved) {
                return false;
            }
            if (m_boardPhase == PuzzleBoardManager.BoardPhase.Event) {
                return false;
            }
            if (m_boardPhase == PuzzleBoardManager.BoardPhase.EndEvent) {
                return false;
            }
            if (isInputQuestionBoxLock) {
                return false;
            }
            return true;
        }
    }

    public int BoardsLength() {
        return m_boardsLength;
    }

    public bool EnableShuffle {
        get {
            return m_EnableShuffle;
        }
        set {
            m_EnableShuffle = value;
        }
    }

    public bool IsFreeReplace {
        get {
            return m_IsFreeReplace;
        }
        set {
            m_IsFreeReplace = value;
        }
    }
	
	#endregion
	
	#region 初期化

	/// <summary>
	/// Upcoming refill colors, one entry per cell index. Entries 9 apart form a column, which
	/// GetPieceColorFromBuffer reads from the bottom.
	/// </summary>
	private BasePiece.PieceColor[] m_cubeBuffer;//! 配置バッファ
	
    [SerializeField]
	private SpritePiece_StencilMask m_PieceMask;

    [SerializeField]
    private MecanimAnimation m_TutorialAnimation;

    private bool m_EnableShuffle = true;
    /// <summary>
    /// Backing field of IsFreeReplace; ReplaceProcess clears it after each swap.
    /// </summary>
    private bool m_IsFreeReplace;
    /// <summary>
    /// Set for a committed non-free swap; CheckPhase uses it to choose end-of-swap processing.
    /// </summary>
    private bool m_IsUserReplace;
    private PuzzleUIManager m_UIManager;
    private HintView m_hintManager;
    private RandomPieceFallChecker m_randomPieceFallChecker;
    private BoardMarkChecker m_boardMarkChecker;
    private PuzzleMatchChecker m_matchChecker;
    public QuestionBoxGenerater questionBoxGenerater;
    /// <summary>
    /// Set by the question box generator's stock callback and cleared by its clear callback.
    /// </summary>
    private bool isInputQuestionBoxLock;
    public WoodenBoxGenerater woodenBoxGenerater;
    public VALMEBEX.PuzzleTaskExecuter taskExecuter = new VALMEBEX.PuzzleTaskExecuter();
    private SimpleTimer m_WaitingAnimationTimer = new SimpleTimer();
    /// <summary>
    /// One flag per FrameSEId, indexed by its value.
    /// </summary>
    private bool[] m_IsPlaySeIds = new bool[(int)FrameSEId.Max];

    [SerializeField]
    private GameObject m_DebugObjects;
	
	//! 盤面情報が有効かどうかを判定して初期化する
	protected override void Initialize() {
        // デバッグ用オブジェクトを破棄
        InitializeDebugObject();

		// PuzzlePointData is initialized before MaxLength is read. The match checker is built over
		// the same array object, so boards created later are visible to it.
		PuzzlePointData.Initialize();
		int maxIndex = PuzzlePointData.MaxLength;
        m_cubeBuffer = new BasePiece.PieceColor[maxIndex];
        m_randomPieceFallChecker = SingletonBase<RandomPieceFallChecker>.GetInstance();
        m_boardMarkChecker = SingletonBase<BoardMarkChecker>.GetInstance();
		m_boardPhase = BoardPhase.Init;
        m_ClearLock = false;

        m_boards = new BaseBoard[maxIndex];
        m_boardsLength = maxIndex;
        m_outsidePieceList = new List<BasePiece>();

        m_matchChecker = new PuzzleMatchChecker(m_boards);
        m_hintManager = SingletonMonoBehaviour<HintView>.GetInstance();	//ヒント
        m_UIManager = SingletonMonoBehaviour<PuzzleUIManager>.GetInstance();
        EnableShuffle = true;	//シャッフルカウント有効にする
        PondGimic.InitializeGrowth();
        DeadBombPiece.IsBurstBomb = false;
        m_IsInfinityExchangeCheck = false;
	}

    //! 解放時の処理
    protected override void Release() {
        // Stops the idle feedback and drops the hold feedback, then releases the checkers and
        // their references.
        StopWaitInputAction();
        ClearReleaseWaitingAnimation();
        DryLeavesGimic.ReleaseCheck();
        if (m_matchChecker != null) {
            m_matchChecker.ClearList();
        }
        m_matchChecker = null;
        m_randomPieceFallChecker.Release();
        m_randomPieceFallChecker = null;
        m_boardMarkChecker.Release();
        m_boardMarkChecker = null;
    }

    //! パズルゲーム初期設定処理
    public IEnumerator LoadStage(System.Action callback=null)
    {
        // Builds the stage over several frames. Colors come from the endless settings when they
        // exist, else from the stage. Cells are built before the effects, generators, refill
        // buffer, frames and mask that use them, and callback runs last.
        StageData stageData = SingletonBase<PuzzleStageSelectInfo>.GetInstance().SelectStageData;
        if (SingletonMonoBehaviour<InfinitySettingController>.IsExist) {
            BasePiece.InitializePieceColors(SingletonMonoBehaviour<InfinitySettingController>.GetInstance().GetCurrentColorNum());
        } else {
            BasePiece.InitializePieceColors(stageData.MaxColor);
        }
        m_UIManager.SetMove(stageData.MaxTurn);
        m_UIManager.InitScore(stageData.ClearTargetScores);
        m_UIManager.InitMission(stageData.ClearCondition, stageData.ClearTargetDatas);
        DeadBombPiece.BOMB_BURST_TURN = stageData.GetTurn(PuzzleSetting.BoardBitType.DeadBomb);

        yield return null;

        bool isInfinityPuzzle = SingletonMonoBehaviour<InfinitySettingController>.IsExist;
        IEnumerator boardCreateEnumerator = OnBoardCreate(stageData, true, false, isInfinityPuzzle);
        if (boardCreateEnumerator != null) {
            while (boardCreateEnumerator.MoveNext()) {
                yield return null;
            }
        }

        // One back effect per cell from index 9, placed at that cell's position scaled by 0.01 and
        // kept inactive until a skill targets it.
        m_SkillTargetAnimations = new MecanimAnimation[81];
        for (int i = 0, length = m_SkillTargetAnimations.Length; i < length; i++) {
            GameObject inst = SingletonMonoBehaviour<PuzzleAnimeDataList>.GetInstance().EffectList.CreateObject(PieceEffectPrefabList.Ids.SkillTargetBack);
            if (inst != null) {
                m_SkillTargetAnimations[i] = inst.GetComponent<MecanimAnimation>();
                if (m_SkillTargetAnimations[i] != null) {
                    m_SkillTargetAnimations[i].Stop();
                    CanvasOrderList.SetObjectParent(CanvasOrderList.CanvasKind.EffectBackArea, m_SkillTargetAnimations[i].transform);
                    m_SkillTargetAnimations[i].transform.localPosition = PuzzlePointData.GetBoardPosition(i + 9) * 0.01f;
                    m_SkillTargetAnimations[i].gameObject.SetActive(false);
                }
            }
            yield return null;
        }

        m_randomPieceFallChecker.InitDropObject(stageData);
        m_randomPieceFallChecker.InitObstacleDrop(stageData);
        DryLeavesGimic.PrepareCheck(stageData);

        questionBoxGenerater = new QuestionBoxGenerater(stageData.questionBoxDatas, stageData.questionBoxLotteryCountDatas);
        // The generator locks input while it holds stock and unlocks it on clear.
        questionBoxGenerater.SetGenerateStockCallBack(new NoParameterDel(() => {
            isInputQuestionBoxLock = true;
        }));
        questionBoxGenerater.SetClearCallBack(new NoParameterDel(() => {
            isInputQuestionBoxLock = false;
        }));

        woodenBoxGenerater = new WoodenBoxGenerater(this, stageData.woodBoxDatas);

		yield return null;

        //移動回数が減るベビーモグラ
        if (SingletonBase<PuzzleStageSelectInfo>.GetInstance().ActionLimit == PuzzleSetting.ActionLimitRule.Mole) {
            MoleLineGimic.MOLE_MOVE_TURN = stageData.GetTurn(PuzzleSetting.BoardBitType.MoleLine);
            m_UIManager.SetMove(MoleLineGimic.MOLE_MOVE_TURN);
            MoleLineGimic.PrepareMoleLine();
        }

        // The refill buffer is filled after the stage colors are set, so it uses the stage's
        // palette.
        CreateRandomPieceBuffer();

		yield return null;

        PondGimic.UpdatePondTotalNumber();

		yield return null;

        BoardFrameCreator.CreateFrame(m_boards, m_frameParent);

		// The serialized stencil mask object is destroyed once the board is built.
		if (m_PieceMask != null) {
            Object.Destroy(m_PieceMask.gameObject);
		}
		m_PieceMask = null;

        if (SingletonMonoBehaviour<PuzzleBoardMask>.IsExist) {
            SingletonMonoBehaviour<PuzzleBoardMask>.GetInstance().CreateBoardMask(m_boards);
        }

        if (callback != null) {
            callback();
        }
	}
    #endregion

    #region 各マスのリセット時に呼び出し
    //ボードのリセット時の処理
    private IEnumerator OnBoardCreate(StageData stageData, bool isCheckMatch, bool noWait = false, bool isInfinityPuzzle = false) {
        // Waits up to 30 seconds for the board factory, then builds all cells at once. Each
        // CreateBoard finishes without yielding, so the counter reaches MaxLength in the same
        // frame. With isCheckMatch, matchable pieces whose stage color is 0 are recolored from a
        // random color to a non-matching one. Only those that are replaceable normal pieces join
        // the shuffle lists, and other matchable pieces are grouped as fixed. If no hint exists,
        // one playable set is arranged.
        Dictionary<BasePiece.PieceColor, List<int>> replaceableColorList = new Dictionary<BasePiece.PieceColor, List<int>>(6);
        Dictionary<BasePiece.PieceColor, List<int>> unReplacableColorList = new Dictionary<BasePiece.PieceColor, List<int>>(6);
        List<int> replacableIndexList = new List<int>();
        List<int> matchableIndexList = new List<int>();

        // InstantiateがnullをReturnすることあり
        float timeout = 30.0f;
        float elapsedTime = 0.0f;
        while (BoardFactory.Instance == null) {
            yield return null;
            elapsedTime += Time.deltaTime;
            if (elapsedTime > timeout) {
                Debug.LogError("Not found BoardFFactory.");
                yield break;
            }
        }

        int count = 0;
        for (int i = 0, iNum = PuzzlePointData.MaxLength; i < iNum; i++) {
            StartCoroutine(CreateBoard(stageData, isCheckMatch, i, () => {
                count++;
            }));
        }
        while (count < PuzzlePointData.MaxLength) {
            yield return null;
        }

        for (int i = 0, iNum = PuzzlePointData.MaxLength; i < iNum; i++) {
            BoardDataSet DataSet = stageData.GetBoardInfo(i);

            BasePiece piece = m_boards[i].Piece;
            if (piece != null && isCheckMatch) {

                bool isSetMatchableIndexList = false;
                
                // コマドロップを用いるステージにおいてゴール状態になるピースは、そもそも初期盤面に出現しないように注意。
                if(piece.MatchableObject && DataSet.PieceData.Color == 0)
                {
                    matchableIndexList.Add(i);
                    isSetMatchableIndexList = true;
                }

                if (piece.MatchableObject) {
                    BasePiece.PieceColor col = piece.ThisPieceColor;
                    // 最初のマスの色をリプレースする必要がない条件を満たすか
                    if (isSetMatchableIndexList && piece.ReplaceableObject && piece.IsNormalPiece) {
                        replacableIndexList.Add(i);

                        if (!replaceableColorList.ContainsKey(col)) {
                            replaceableColorList.Add(col, new List<int>());
                        }
                        replaceableColorList[col].Add(i);
                    } else {
                        if (!unReplacableColorList.ContainsKey(col)) {
                            unReplacableColorList.Add(col, new List<int>());
                        }
                        unReplacableColorList[col].Add(i);
                    }
                }
            }
        }

        if (matchableIndexList.Count > 0) {
            foreach(int index in matchableIndexList)
            {
                ChangePieceNoMatchColor(index, BasePiece.GetRandomPieceColor());
            }
        }

        if (isCheckMatch) {
            UpdateHint();
            if (!m_hintManager.ExistHint) {
                ForcedSetReplaceMatchPosition(replacableIndexList, replaceableColorList, unReplacableColorList);
            }
        }

        if (isInfinityPuzzle) {
            SingletonMonoBehaviour<InfinitySettingController>.GetInstance().InfinityPuzzleRandomBomeSet(this, replacableIndexList);
        }
    }

    private IEnumerator CreateBoard(StageData stageData, bool isCheckMatch, int index, System.Action callback) {
        // A cell with no data becomes a plain normal board. Otherwise the board, gimmick, piece
        // (without its appear animation) and marks are created in that order before callback runs.
        BoardDataSet data = stageData.GetBoardInfo(index);
        if (data == null) {
            m_boards[index] = CreateBoard(index, PuzzleSetting.BoardBitType.Normal);
            if (callback != null) {
                callback();
            }
            yield break;
        }

        m_boards[index] = CreateBoard(index, data.BoardData);
        m_boards[index].CreateGimic(data.GimicData);
        CreatePiece(index, data.PieceData, false);
        m_boardMarkChecker.Check(index, data.MarkData);
        if (callback != null) {
            callback();
        }
        yield break;
    }

    /// <summary>
    /// Reloads the tutorial board inside an event, without the match recolor or arrangement;
    /// EndEvent settles it afterwards.
    /// </summary>
    public void ReLoadTutorialStage()
    {
        BeginEvent();
        RegisterProcess(ReLoadTutorialStageProcess());
        return;
    }


    // チュートリアルプレイ
    private IEnumerator ReLoadTutorialStageProcess() {
        StageData stageData = SingletonBase<PuzzleStageSelectInfo>.GetInstance().SelectStageData;

        IEnumerator boardCreateEnumerator = OnBoardCreate(stageData, false, true);
        if (boardCreateEnumerator != null) {
            while (boardCreateEnumerator.MoveNext()) {
                yield return null;
            }
        }

        CreateRandomPieceBuffer();

        yield return null;

        PondGimic.UpdatePondTotalNumber();

        yield return null;

        OnEndReLoadTutorialStageProcess();

    }
    private void OnEndReLoadTutorialStageProcess() {
        EndEvent();
    }
    #endregion

    #region 配置バッファ
    //! 盤面配置バッファを設定する
	private void CreateRandomPieceBuffer()
	{
		// Fills every buffer entry with a fresh stage color.
		int length = PuzzlePointData.MaxLength;

        if (m_cubeBuffer == null) {
            m_cubeBuffer = new BasePiece.PieceColor[length];
        }
        for (int i = 0; i < length; i++) {
            m_cubeBuffer[i] = BasePiece.GetStageRandomPieceColor();
        }
	}

	//! 配置バッファの降下
	/*!
	 * @param[in] row 配置バッファの行
	 * @param[in] num 降下数
	 * @return コマの色
	 */
	private List<BasePiece.PieceColor> m_ColorListFromBuffer = new List<BasePiece.PieceColor>();
	/// <summary>
	/// Takes num colors from the bottom of buffer column row, at most 11, then shifts the column
	/// down and refills the top. The returned list is a shared field cleared on the next call.
	/// Example: num 1 and row 4 return entry 4, then entries 13, 22, ... move to 4, 13, ..., and
	/// the top is refilled.
	/// </summary>
	private List<BasePiece.PieceColor> GetPieceColorFromBuffer(int row, int num)
	{
		m_ColorListFromBuffer.Clear();

		//! 配置バッファの行から降下数以内の前詰め
		
		if (num <= 0) {
            return m_ColorListFromBuffer;
        }

        if (num > 11) {
            num = 11;
        }

        int begin = row;
        int end = row + (9 * num);
        for (int i = begin; i < end; i += 9) {
            m_ColorListFromBuffer.Add(m_cubeBuffer[i]);
        }

		//! 配置バッファ終点以下に降下前の要素を再度コピーする
        FallBufferColorToTheMostBottom(end);
		
		return m_ColorListFromBuffer;
    }
	
	/// <summary>
	/// Copies the column's entries from begin down to the column bottom, then refills what is left
	/// above.
	/// </summary>
	private void FallBufferColorToTheMostBottom(int begin)
	{
        int maxNum = PuzzlePointData.MaxLength;
        int top = begin % 9;
		for (int i = begin; i < maxNum; i += 9) {
            m_cubeBuffer[top] = m_cubeBuffer[i];
            top += 9;
		}

		//! 配置バッファ終点以下をランダムに生成する
		FillBufferByRandomColor(top);
	}

    const int BUFFER_SAME_COUNT = 3;
    int m_BufferSameColorCount = 0;

    private BasePiece.PieceColor m_OldBufferColor = BasePiece.PieceColor.Max;
	/// <summary>
	/// Limits repeats. The counter counts draws equal to the previous one, and after more than
	/// three repeats the draw is replaced with another color. The counter and last color persist
	/// across calls and columns, so at most four equal colors are drawn in a row.
	/// </summary>
	private void FillBufferByRandomColor(int begin)
	{
		int maxNum = PuzzlePointData.MaxLength;
		
		for (int i = begin; i < maxNum; i += 9)
        {
            m_cubeBuffer[i] = BasePiece.GetStageRandomPieceColor();

            if (m_cubeBuffer[i] == m_OldBufferColor) {
                m_BufferSameColorCount++;
                if (m_BufferSameColorCount > BUFFER_SAME_COUNT) {
                    m_cubeBuffer[i] = BasePiece.GetRandomWithoutPieceColor(m_OldBufferColor);
                    m_BufferSameColorCount = 0;
                }
            } else {
                m_BufferSameColorCount = 0;
            }
            m_OldBufferColor = m_cubeBuffer[i];
		}
	}

    /// <summary>
    /// Names new piece objects with a five-digit sequence, for example 00042.
    /// </summary>
    int m_NewPieceCount = 0;
    private void InitNewPiece(int index, BasePiece piece) {
        if (piece == null) {
            return;
        }
        if (piece.ThisRenderer != null) {
            piece.ThisRenderer.SetParent(m_cubeParent);
            piece.SetDefault(PuzzlePointData.GetBoardPosition(index));
        }
        piece.gameObject.name = string.Format("{0:D5}", m_NewPieceCount++);

        if (m_boards[index] != null) {
            m_boards[index].SetPiece(piece);
        }
    }

    /// <summary>
    /// withGenerate plays the appear animation, passing deleteAnimator when one is given.
    /// </summary>
    public void CreatePiece(int index, BoardObjectData bit, bool withGenerate, PieceDeleteAnimator deleteAnimator = null) {
        BasePiece piece = PieceFactory.CreatePiece(index, bit);
        InitNewPiece(index, piece);

        if (piece != null && withGenerate) {
            piece.StartGenerate(deleteAnimator);
        }
    }
    public void CreatePiece(int index, BasePiece.PieceColor col, PuzzleSetting.BoardBitType bit, bool withGenerate, PieceDeleteAnimator deleteAnimator = null) {
        BasePiece piece = PieceFactory.CreatePiece(index, col, bit);
        InitNewPiece(index, piece);

        if (piece != null && withGenerate) {
            piece.StartGenerate(deleteAnimator);
        }
    }

    public void CreateNormalPiece(int index, BasePiece.PieceColor col) {
        if (m_boards[index].IsCreatableNewPiece(false)) {
            CreatePiece(index, col, PuzzleSetting.BoardBitType.Normal, true);
        }
    }

    public void ForcedDeletePieceAndCreatePiece(int index, BasePiece.PieceColor col, PuzzleSetting.BoardBitType kind) {
		// A piece still being deleted hands its delete animator to the new piece's appear
		// animation.
		BasePiece cube = GetPieceByIndex(index);
        PieceDeleteAnimator deleteAnimator = null;
        if (cube != null && cube.IsDeleted) {
            deleteAnimator = cube.DeleteAnimator;
        }
        ForcedDeletePiece(cube, false);
        CreatePiece(index, col, kind, true, deleteAnimator);
    }

    /// <summary>
    /// Walks from (x, y) in (dirX, dirY) while the next cell belongs to the run's delete list; the
    /// first cell that can take a new piece gets the bomb. Example: bomb cell (4,5) is blocked and
    /// the direction is (1,0), so (5,5), (6,5) and so on are tried until a cell outside the run is
    /// reached.
    /// </summary>
    private bool FindCreatableSPPiecePositionAndCreatePiece(int x, int y, int dirX, int dirY, MatchingData matchData) {
        x += dirX;
        y += dirY;
        int find_index = matchData.deleteTargetList.FindIndex(0, t => t == PuzzlePointData.GetBoardIndexByPoint(x, y));
        int index = 0;
        while (find_index >= 0) {
            index = matchData.deleteTargetList[find_index];
            if (m_boards[index].IsCreatableNewPiece(true)) {
                ForcedDeletePieceAndCreatePiece(index, matchData.bombColor, matchData.bombKind);
                return true;
            }
            x += dirX;
            y += dirY;
            find_index = matchData.deleteTargetList.FindIndex(0, t => t == PuzzlePointData.GetBoardIndexByPoint(x, y));
        }
        return false;
    }

    public BaseGimic CreateGimic(int index, PuzzleSetting.BoardBitType bit, PuzzleSetting.BoardBitType color, PuzzleSetting.BoardBitType rotate, PuzzleSetting.BoardBitType life) {
        BoardObjectData data = new BoardObjectData(bit, color, rotate, life);
        return CreateGimic(index, bit, data);
    }
    public BaseGimic CreateGimic(int index, PuzzleSetting.BoardBitType bit, BoardObjectData boardData = null) {
        // Only indexes 9 through MaxLength - 10 are accepted. A stone also gets a random normal
        // piece when its cell can take one.
        if (index < 9 || index >= PuzzlePointData.MaxLength - 9) {
            return null;
        }
        if (m_boards[index] == null) {
            return null;
        }

        BaseGimic gimic = m_boards[index].CreateGimic(bit, boardData);
        if (bit == PuzzleSetting.BoardBitType.Stone) {
            CreateNormalPiece(index, BasePiece.PieceColor.RandomColor);
        }

        if (gimic != null) {
            gimic.StartGenerate(null);
        }

        return gimic;
    }
    public BaseGimic CreateGimic(int index, BoardObjectData boardData) {
        return CreateGimic(index, boardData.BitType, boardData);
    }


    /// <summary>
    /// Both cells must lie in the same index range that CreateGimic accepts.
    /// </summary>
    public void ReplaceGimic(BaseGimic gimic, int fromIndex, int toIndex) {
        if (gimic == null) {
            return;
        }
        if (fromIndex == toIndex) {
            return;
        }
        if (fromIndex < 9 || fromIndex >= PuzzlePointData.MaxLength - 9) {
            return;
        }
        if (toIndex < 9 || toIndex >= PuzzlePointData.MaxLength - 9) {
            return;
        }
        if (m_boards[fromIndex] == null || m_boards[toIndex] == null) {
            return;
        }

        m_boards[fromIndex].ReplaceGimic(m_boards[toIndex], gimic);
    }

    /// <summary>
    /// Any existing board and its piece are removed first.
    /// </summary>
    public BaseBoard CreateBoard(int index, BoardObjectData boardInfo) {
        if (index < 0 || index >= PuzzlePointData.MaxLength) {
            return null;
        }
        ForcedDeleteBoard(index);

        m_boards[index] = BoardFactory.CreateBoard(index, boardInfo);

        return m_boards[index];
    }
    public BaseBoard CreateBoard(int index, PuzzleSetting.BoardBitType bit) {
        if (index < 0 || index >= PuzzlePointData.MaxLength) {
            return null;
        }
        ForcedDeleteBoard(index);

        m_boards[index] = BoardFactory.CreateBoard(index, bit);

        return m_boards[index];
    }
    private void ForcedDeleteBoard(int index) {
        if (index < 0 || index >= PuzzlePointData.MaxLength) {
            return;
        }
        if (m_boards == null) {
            return;
        }
        if (m_boards[index] == null) {
            return;
        }

        ForcedDeletePiece(index, true);
        m_boards[index].ForcedDelete();
        m_boards[index] = null;
    }

    /// <summary>
    /// The mark is not stored here; only its renderer is parented.
    /// </summary>
    public BaseMark CreateMark(int index, PuzzleSetting.BoardBitType bit, int subBit = 0) {
        if (index < 0 || index >= PuzzlePointData.MaxLength) {
            return null;
        }

        BaseMark mark = MarkFactory.CreateMark(index, (int)bit, subBit);
        if (mark == null) {
            return null;
        }

        if (mark.ThisRenderer != null) {
            mark.ThisRenderer.SetParent(m_cubeParent);
        }

        return mark;
    }
    #endregion

    /// <summary>
    /// Board pieces update first, then off-board pieces.
    /// </summary>
    private void PieceUpdate() {
        for (int i = 0, iNum = m_boardsLength; i < iNum; i++) {
            if (m_boards[i] != null && m_boards[i].Piece != null) {
                m_boards[i].Piece.PieceUpdate();
            }
        }
        // 盤面外のコマの更新
        for (int i = 0; i < m_outsidePieceList.Count; i++) {
            if (m_outsidePieceList[i] != null) {
                m_outsidePieceList[i].PieceUpdate();
            }
        }
    }

    /// <summary>
    /// Fixed list of at most 9 indexes. A bad call logs an error: Add ignores the value, while Get
    /// and RemoveAt return -1. RemoveAt shifts later entries down, and Clear only resets the
    /// length.
    /// </summary>
    public class TempPickupBoardIndexGroup {
        private int m_Length;
        private int[] m_Indexes = new int[9];

        public int Length {
            get {
                return m_Length;
            }
        }

        public void Add(int v) {
            if (m_Length >= 9) {
                Log.e(" TempPickupBoardIndexGroup Add Over Array ");
                return;
            }
            m_Indexes[m_Length] = v;
            m_Length++;
        }

        public int Get(int index) {
            if (index < 0 || index >= m_Length) {
                Log.e(" TempPickupBoardIndexGroup Get Over Array :" + index + "/" + m_Length);
                return -1;
            }
            return m_Indexes[index];
        }

        public int RemoveAt(int index) {
            if (index < 0 || index >= m_Length) {
                Log.e(" TempPickupBoardIndexGroup RemoveAt Over Array :" + index + "/" + m_Length);
                return -1;
            }
            int value = m_Indexes[index];
            for (int i = index + 1; i < m_Length; i++) {
                m_Indexes[i - 1] = m_Indexes[i];
            }
            m_Length--;
            return value;
        }

        /// <summary>
        /// Swaps each position with a randomly chosen one.
        /// </summary>
        public void Shuffle() {
            if (m_Length <= 0) {
                return;
            }
            for (int i = 0; i < m_Length; i++) {
                int target = AppUtils.GetRandom(0, m_Length);
                if (i == target) {
                    continue;
                }
                int tmp = m_Indexes[i];
                m_Indexes[i] = m_Indexes[target];
                m_Indexes[target] = tmp;
            }
        }

        public void Clear() {
            m_Length = 0;
        }
    }

    /// <summary>
    /// Init lasts until the first change, Event covers scripted sequences, EndEvent covers settling
    /// after one, WaitingInput covers player input, and Matching covers moving pieces.
    /// </summary>
    public enum BoardPhase {
        Init = 0,
        Event = 1,
        EndEvent = 2,
        WaitingInput = 3,
        Matching = 4,
        OpeningWindow = 5,
    }

    /// <summary>
    /// Max sizes m_IsPlaySeIds and bounds ReservePlayFrameSE.
    /// </summary>
    private enum FrameSEId {
        Fall = 0,
        Combo = 1,
        Max = 2,
    }
}
