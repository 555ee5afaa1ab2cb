/*
 * Loads stage definitions stored as JSON text and turns them into StageData objects.
 * LoadAndCacheStageData reads every text asset of a category's asset bundle in a coroutine and
 * stores the results in m_StageDataDictionary, keyed first by
 * StageMasterData.ConvertDictionaryKey(category, eventId) and then by file name. GetStageData and
 * GetTutorialStageData only read that cache and return an empty StageData until the load has
 * finished. LoadStageData instead reads one stage from a resource prefab or a file. Parsing goes
 * through ConvertTextToStageData, which splits rules in ConvertClearInfos and builds board cells
 * in ConvertStageBoardInfos.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using MiniJSON;
using UnityEngine;

/// <summary>
/// ステージデータ読み込み.
/// </summary>
public class StageDataLoader : SingletonBase<StageDataLoader>
{

    /// <summary>
    /// Folder for tutorial stages; GetFileName also returns this same string as the file name for
    /// Tutorial.
    /// </summary>
    public const string TUTORIAL_STAGEDATA_PATH = "StageData/TutorialStageAsset";
    /// <summary>
    /// With {0:D4} and {1:D1}, arguments 7 and 2 give tstage_0007_2.
    /// </summary>
    private const string TUTORIAL_STAGE_FILE_NAME_FORMAT = "tstage_{0:D4}_{1:D1}";
    private const string TUTORIAL_STAGE_LIST_NAME_FORMAT = "TutorialStageListObject";

    private const string STAGEDATA_PATH = "StageData/NormalStageAsset";
    /// <summary>
    /// Example: stage id 12 gives stage0012, and GetStageIdFromFileName reads the last four
    /// characters back as 12.
    /// </summary>
    private const string STAGE_FILE_NAME_FORMAT = "stage{0:D4}";
    /// <summary>
    /// List prefab name that LoadStageData_Resouce uses for Normal, Drop and Point stages.
    /// </summary>
    private const string STAGE_LIST_NAME_FORMAT = "NormalStageListObject";

    //	ここで定義
    private const string VILLAINS_STAGEDATA_PATH = "StageData/Villains";

    private const string IP_STAGEDATA_PATH = "StageData/IPStageAsset";
    /// <summary>
    /// Example: IP id 3 and stage 5 give ipstage_0003_05; only the last two characters are parsed
    /// back as the stage id.
    /// </summary>
    private const string IP_STAGE_FILE_NAME_FORMAT = "ipstage_{0:D4}_{1:D2}";

    private const string INF_STAGEDATA_PATH = "StageData/Infinity";
    /// <summary>
    /// Used only when master data for an Infinity stage has no stage_file_name; stage 7 gives
    /// infstage0007.
    /// </summary>
    private const string INF_STAGE_FILE_NAME_FORMAT = "infstage{0:D4}";
    private const string INF_STAGE_LIST_NAME_FORMAT = "InfStageListObject";

    /// <summary>
    /// Top-level JSON keys read by ConvertTextToStageData: turn count, color count, rule list and
    /// board string.
    /// </summary>
    private const string KEY_TURN = "Count";
    private const string KEY_COLOR_NUM = "Color";
    private const string KEY_CLEAR_TARGET = "Rule";
    private const string KEY_BOARDINFO = "Board";

    /// <summary>
    /// Scratch list reused by ConvertStageBoardInfos; created in Initialize and emptied before and
    /// after each use.
    /// </summary>
    private List<BoardDataSet> tempBoards;

    /// <summary>
    /// Padding cells: rows of DEFAULT_BOARD_TOP_INFO go above the stage rows and rows of
    /// DEFAUL_BOARD_BOTTOM_INFO below, with the same static value added for every padding cell.
    /// </summary>
    private static readonly BoardDataSet DEFAULT_BOARD_TOP_INFO = new BoardDataSet(null, new BoardObjectData(PuzzleSetting.BoardBitType.Through), null, null);
    private static readonly BoardDataSet DEFAUL_BOARD_BOTTOM_INFO = new BoardDataSet(null, new BoardObjectData(PuzzleSetting.BoardBitType.NoThrough), null, null);

    /// <summary>
    /// 過去に読み込んだステージ一覧.
    /// Dictionary<"Category_拠点(キャラ)Id", Dictionary<"ステージi", StageData>>.
    /// </summary>
    private Dictionary<int, Dictionary<string, StageData>> m_StageDataDictionary = new Dictionary<int, Dictionary<string, StageData>>();


    /// <summary>
    /// Receives true when the category's data is in the cache at the end of the load, false when
    /// nothing could be loaded.
    /// </summary>
    public delegate void OnCacheEndCallback(bool success);



    public StageDataLoader()
    {

    }

    /// <summary>
    /// Creates the scratch list that ConvertStageBoardInfos clears and fills.
    /// </summary>
    protected override void Initialize()
    {
        tempBoards = new List<BoardDataSet>();
    }

    public override void Release()
    {
        // Drops all cached stages before the singleton itself is released.
        CacheClear();

        base.Release();
    }

    /// <summary>
    /// ステージデータを読み込み.
    /// </summary>
    public StageData GetStageData(AppDefine.EventType category, int eventId, int stageId)
    {
        // The file name is built first because even the empty fallback StageData carries it.
        string fileName = GetFileName(category, eventId, stageId);
        StageData noData = new StageData(category, eventId, stageId, fileName);
        // Stage ids of zero or below never reach the cache.
        if (stageId <= 0) return noData;

        // Tutorial stages are served only by GetTutorialStageData, which takes an explicit file
        // name.
        if (category == AppDefine.EventType.Tutorial)
        {
            return noData;
        }

        if (string.IsNullOrEmpty(fileName) == true)
        {
            return noData;
        }
        

        // The same key must have been filled by LoadAndCacheStageData with this category and event
        // id; otherwise the empty fallback comes back.
        int key = StageMasterData.ConvertDictionaryKey((int)category, eventId);
        return GetCacheStageData(key, fileName, noData);
    }

    /// <summary>
    /// Looks up a tutorial stage by the given file name; the stage id is fixed at 1, matching what
    /// GetStageIdFromFileName assigns to every tutorial asset at load time.
    /// </summary>
    public StageData GetTutorialStageData(AppDefine.EventType category, int eventId, string fileName)
    {
        // ここでは指定されたステージしか返さない。
        StageData noData = new StageData(category, eventId, 1, fileName);

        if (string.IsNullOrEmpty(fileName) == true)
        {
            return noData;
        }

        int key = StageMasterData.ConvertDictionaryKey((int)category, eventId);
        return GetCacheStageData(key, fileName, noData);
    }

    /// <summary>
    /// Pure cache read: returns the fallback when either the key or the file name is missing, and
    /// never starts a load.
    /// </summary>
    private StageData GetCacheStageData(int key, string fileName, StageData noData)
    {
        Log.i("[GetCacheStageData(" + key + ", " + fileName + ")]");

        if(m_StageDataDictionary == null || m_StageDataDictionary.ContainsKey(key) == false)
        {
            return noData;
        }
        if(m_StageDataDictionary[key].ContainsKey(fileName))
        {
            return m_StageDataDictionary[key][fileName];
        }
        return noData;
    }

    public void CacheClear()
    {
        Log.i("@@ StageData Cache AllCler()");

        m_StageDataDictionary.Clear();
    }

    /// <summary>
    /// Removes only one category and event entry, so the next LoadAndCacheStageData for it reloads
    /// the bundle.
    /// </summary>
    public void CacheClear(AppDefine.EventType category, int eventId)
    {
        Log.i("@@ StageData Cache Clear(" + category + "/" + eventId + ")");

        int key = StageMasterData.ConvertDictionaryKey((int)category, eventId);
        if(m_StageDataDictionary.ContainsKey(key))
        {
            m_StageDataDictionary.Remove(key);
        }
    }

    /// <summary>
    /// Runs the load as a coroutine. The callback gets true when the data is cached or already was,
    /// and false when the event type has no asset path or its bundle yields no asset names.
    /// </summary>
    public void LoadAndCacheStageData(AppDefine.EventType category, int eventId, OnCacheEndCallback callback)
    {
        AppSystemManager appSys = SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance();
        // The work runs as a coroutine owned by AppSystemManager, so this returns at once and the
        // result arrives only through the callback.
        appSys.RegisterCoroutine(OnLoadAndCacheStageData(category, eventId, callback));
    }

    /// <summary>
    /// Checks the cache, loads the bundle and parses each text asset into a local dictionary. It
    /// stores that dictionary only after parsing ends, so readers see either nothing or the full
    /// set for the key.
    /// </summary>
    private IEnumerator OnLoadAndCacheStageData(AppDefine.EventType category, int eventId, OnCacheEndCallback callback)
    {
        int key = StageMasterData.ConvertDictionaryKey((int)category, eventId);
        // An entry already cached counts as success and is not reloaded; call CacheClear for the
        // key first to force a reload.
        if (m_StageDataDictionary.ContainsKey(key))
        {
            if (callback != null)
            {
                callback(true);
            }
            yield break;
        }

        Dictionary<string, StageData> datas = new Dictionary<string, StageData>();
        
        // 読み込むステージの設定
        string path = GetPath(category, eventId);
        // GetPath returns an empty string for categories it doesn't handle, which ends the load
        // with false.
        bool isStageExist = string.IsNullOrEmpty(path) == false;

        if (isStageExist == false)
        {
            if (callback != null)
            {
                callback(false);
            }
            yield break;
        }

        // Polls once per frame until the bundle finishes loading.
        AssetBundleLoader loader = AssetBundleLoader.Create(path, null);
        while(loader.IsLoading) yield return null;

        yield return new WaitForEndOfFrame();

        string[] assetNames = loader.GetAllAssetNames();
        // A bundle without asset names is unloaded at once and nothing is cached, so a later call
        // tries again.
        if (assetNames == null || assetNames.Length == 0)
        {
            loader.UnLoad();
            if (callback != null)
            {
                callback(false);
            }
            yield break;
        }
        if(assetNames != null)
        {
            for (int i = 0, iMax = assetNames.Length; i < iMax; i++)
            {
                string fileName = assetNames[i];
                if (string.IsNullOrEmpty(fileName)) continue;

                // Asset names containing object are skipped; every other name is treated as a pack
                // of stage texts.
                if (fileName.Contains("object")) continue;

                // The name without folder and extension is passed to LoadTextOfScriptable, which
                // yields the text assets of that pack.
                string prefabName = Path.GetFileNameWithoutExtension(fileName);
                TextAsset[] readTexts = loader.LoadTextOfScriptable(prefabName);
                foreach(TextAsset eAsset in readTexts)
                {
                    string readFileName = eAsset.name.ToString();
                    // Example: a Normal asset named stage0012 gets stage id 12.
                    int readStageId = GetStageIdFromFileName(category, readFileName);

                    if (eAsset == null)
                    {
                        // Dictionary.Add throws on a repeated key, so every text asset name must
                        // be unique across all packs of the bundle.
                        datas.Add(readFileName, ConvertTextToStageData(category, eventId, readStageId, readFileName, null));
                    }
                    else
                    {
                        datas.Add(readFileName, ConvertTextToStageData(category, eventId, readStageId, readFileName, eAsset.text));
                    }
                }
                readTexts = null;
            }
        }

        yield return new WaitForEndOfFrame();

        // Unloading happens only after every text has been converted into StageData.
        loader.UnLoad();
        loader = null;

        // Assigned through the indexer, so this replaces any entry stored for the key in the
        // meantime.
        m_StageDataDictionary[key] = datas;



        // Loading Normal stages also loads Infinity stages for event 0, without a callback. The
        // Infinity load is yielded on before calling back, and the Normal result stays true even
        // if that load finds nothing.
        if(category == AppDefine.EventType.Normal)
        {
            AppSystemManager appSys = SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance();
            yield return appSys.RegisterCoroutine(OnLoadAndCacheStageData(AppDefine.EventType.Infinity, 0, null));

        }

        if (callback != null)
        {
            callback(true);
        }
    }




    /// <summary>
    /// Maps a category to its asset folder; Drop and Point share the Normal folder, and any other
    /// category gets an empty string.
    /// </summary>
    private string GetPath(AppDefine.EventType eventType, int ipId)
    {
        string path = string.Empty;

        switch (eventType)
        {
            case AppDefine.EventType.Tutorial :
                path = TUTORIAL_STAGEDATA_PATH;
                break;
            case AppDefine.EventType.Normal:
                path = STAGEDATA_PATH;
                break;
            case AppDefine.EventType.Villains:
                path = VILLAINS_STAGEDATA_PATH;
                break;
            case AppDefine.EventType.Drop:
            case AppDefine.EventType.Point:
                path = STAGEDATA_PATH;
                break;
            case AppDefine.EventType.IP:
                path = IP_STAGEDATA_PATH;
                break;
            case AppDefine.EventType.Infinity:
                path = INF_STAGEDATA_PATH;
                break;
        }

        return path;
    }

    /// <summary>
    /// Builds the per-stage name used as the cache key. Tutorial and Villains return their folder
    /// constants instead of a per-stage name. IP and Infinity prefer stage_file_name from
    /// StageMasterData and fall back to the format constants when it is empty.
    /// </summary>
    private string GetFileName(AppDefine.EventType eventType, int ipId, int stageId)
    {
        string fileName = string.Empty;
        switch (eventType)
        {
            case AppDefine.EventType.Tutorial:
                fileName = TUTORIAL_STAGEDATA_PATH;
                break;
            case AppDefine.EventType.Normal:
                fileName = string.Format(STAGE_FILE_NAME_FORMAT, stageId);
                break;
            case AppDefine.EventType.Villains:
                fileName = VILLAINS_STAGEDATA_PATH;
                break;
            case AppDefine.EventType.Drop:
            case AppDefine.EventType.Point:
                fileName = string.Format(STAGE_FILE_NAME_FORMAT, stageId);
                break;
            case AppDefine.EventType.IP:
                // Read from master data for this IP id and stage; the formatted name is used only
                // when that field is null or empty.
                fileName = StageMasterData.GetData(AppDefine.EventType.IP, ipId, stageId).stage_file_name;
                if(string.IsNullOrEmpty(fileName))
                {
                    fileName = string.Format(IP_STAGE_FILE_NAME_FORMAT, ipId, stageId);
                }
                break;
            case AppDefine.EventType.Infinity:
                fileName = StageMasterData.GetData(AppDefine.EventType.Infinity, ipId, stageId).stage_file_name;
                if (string.IsNullOrEmpty(fileName))
                {
                    fileName = string.Format(INF_STAGE_FILE_NAME_FORMAT, stageId);
                }
                break;
        }

        return fileName;
    }

    /// <summary>
    /// Recovers the stage id from an asset name by parsing its trailing digits. Returns 0 for an
    /// empty name or for digits that don't parse, since TryParse sets the output to 0 on failure.
    /// </summary>
    private int GetStageIdFromFileName(AppDefine.EventType eventType, string fileName)
    {
        if (string.IsNullOrEmpty(fileName))
        {
            return 0;
        }

        int stageId = 0;
        switch (eventType)
        {
            case AppDefine.EventType.Tutorial:
                // Every tutorial asset gets id 1, the same id GetTutorialStageData uses.
                stageId = 1;
                break;
            case AppDefine.EventType.Normal:
                // Needs a name of at least four characters; Substring throws on shorter names.
                int.TryParse(fileName.Substring(fileName.Length - 4), out stageId);
                break;
            case AppDefine.EventType.Villains:
            case AppDefine.EventType.Drop:
            case AppDefine.EventType.Point:
            case AppDefine.EventType.Infinity:
                int.TryParse(fileName.Substring(fileName.Length - 4), out stageId);
                break;
            case AppDefine.EventType.IP:
                // 2桁.
                int.TryParse(fileName.Substring(fileName.Length - 2), out stageId);
                break;
        }
        return stageId;
    }

    /// <summary>
    /// Picks the list prefab name for LoadStageData_Resouce; Villains and IP have none and yield an
    /// empty string, so the prefab path then ends with a slash.
    /// </summary>
    private string GetListName(AppDefine.EventType eventType)
    {
        string fileName = string.Empty;
        switch (eventType)
        {
            case AppDefine.EventType.Tutorial:
                fileName = TUTORIAL_STAGE_LIST_NAME_FORMAT;
                break;
            case AppDefine.EventType.Normal:
                fileName = STAGE_LIST_NAME_FORMAT;
                break;
            case AppDefine.EventType.Villains:
                break;
            case AppDefine.EventType.Drop:
            case AppDefine.EventType.Point:
                fileName = STAGE_LIST_NAME_FORMAT;
                break;
            case AppDefine.EventType.IP:
                break;
            case AppDefine.EventType.Infinity :
                fileName = INF_STAGE_LIST_NAME_FORMAT;
                break;
        }

        return fileName;
    }


    /// <summary>
    /// ステージデータ読み込み.
    /// </summary>
    public StageData LoadStageData(AppDefine.EventType eventType, int ipId, int stageId, string fileName)
    {
        // Resource route: resolves the category folder and hands off to LoadStageData_Resouce.
        return LoadStageData_Resouce(eventType, ipId, stageId, GetPath(eventType, ipId), fileName);
    }

    /// <summary>
    /// ステージデータ(リソースロード専用)読み込み.
    /// </summary>
    public StageData LoadStageData_Resouce(AppDefine.EventType eventType, int ipId, int stageId, string path, string fileName)
    {
        //読み込み
        GameObject prefab = SingletonBase<ResourceManager>.GetInstance().LoadPrefab(path + "/" + GetListName(eventType));
        // A missing list prefab gives an empty StageData rather than an error.
        if(prefab == null)
        {
            StageData emptyStageData = new StageData(eventType, ipId, stageId, fileName);
            return emptyStageData;
        }

        // The prefab's TextAssetPackageRead component holds the stage texts and is looked up by
        // file name.
        TextAsset data = prefab.GetComponent<TextAssetPackageRead>().ReadText(fileName);
        StageData stageData = ConvertTextToStageData(eventType, ipId, stageId, fileName, data.text);

        return stageData;
    }

    /// <summary>
    /// ステージデータ読み込み.
    /// </summary>
    public StageData LoadStageData(AppDefine.EventType eventType, int ipId, int stageId, string path, string fileName)
    {
        // File route: reads the text parts at path and fileName through FileManager.
        AppTextFile file = FileManager.ReadText(path, fileName);

        if (file == null)
        {
            StageData noData = new StageData(eventType, ipId, stageId, fileName);
            return noData;
        }
        // A file with no text parts also gives the empty StageData.
        if(file.texts == null || file.texts.Length <= 0)
        {
            StageData noData = new StageData(eventType, ipId, stageId, fileName);
            return noData;
        }

        // 共通変数を使用。メソッド内でステートレスに使用する場合は安全。
        AppUtils.ClearCommonStringBuilder();
        StringBuilder sb = AppUtils.CommonStringBuilder;
        // The parts are appended with nothing between them before JSON parsing.
        for (int i = 0, iMax = file.texts.Length; i < iMax; i++)
        {
            sb.Append(file.texts[i]);
        }
        string jsonText = sb.ToString();
        // Clearing again leaves the shared builder empty for its next user.
        AppUtils.ClearCommonStringBuilder();

        StageData stageData = ConvertTextToStageData(eventType, ipId, stageId, fileName, jsonText);
        
        return stageData;
    }

    /// <summary>
    /// Always returns a StageData with its identity set; when the JSON is empty or doesn't
    /// deserialize, nothing else is filled in, and SetBoardInfo is not called.
    /// </summary>
    private StageData ConvertTextToStageData(AppDefine.EventType eventType, int ipId, int stageId, string fileName, string json)
    {
        StageData stageData = new StageData(eventType, ipId, stageId, fileName);
        if (string.IsNullOrEmpty(json))
        {
            return stageData;
        }

        Dictionary<string, object> data = (Dictionary<string, object>)Json.Deserialize(json);

        if (data == null)
        {
            return stageData;
        }

        // ステージ情報変換
        // ---------------------------------
        // ステージクリアスコア
        //各星の必要スコア
        int[] clearScoreStarts = null;
        //get the clear condition
        PuzzleSetting.ClearCondition clearCondition = PuzzleSetting.ClearCondition.Score;
        //get the clear targets
        ClearTargetData[] clearTargets = null;
        //get the obstacle drop
        ObstacleDropData[] obstacleDrops = null;
        //get the gimic turn
        GimicTurnData[] gimicTurns = null;
        //get the piece placement upper limit
        PlacementUpperLimitData[] placementUpperLimits = null;

        //get the ruletarget
        ClearTargetData[] ruleTargetDatas = null;

        ClearTargetData[] woodenBoxDatas = null;

        //くじ引き箱
        QuestionBoxLotteryCountData lotteryCountData = new QuestionBoxLotteryCountData();


        // Without a Rule key the condition stays Score, the arrays stay null and the lottery data
        // keeps its default value.
        if (data.ContainsKey(KEY_CLEAR_TARGET))
        {
            clearCondition = ConvertClearInfos((List<object>)data[KEY_CLEAR_TARGET], ref clearScoreStarts, ref clearTargets, ref obstacleDrops, ref gimicTurns, ref placementUpperLimits, ref ruleTargetDatas, ref lotteryCountData, ref woodenBoxDatas);
        }

        // The setters run even for null values, so StageData receives an explicit null for each
        // missing rule group.
        stageData.SetClearScore(clearScoreStarts);
        stageData.SetClearCondition(clearCondition, clearTargets);
        stageData.SetObstacleDrop(obstacleDrops);
        stageData.SetGimicTurn(gimicTurns);
        stageData.SetPlacementUpperLimit(placementUpperLimits);
        stageData.SetQuestionBoxDatas(ruleTargetDatas);
        stageData.SetQuestionBoxLotteryCountDatas(lotteryCountData);
        stageData.SetWoodBoxDatas(woodenBoxDatas);
        
        
        

        // ターン数取得
        int turn = 0;
        if (data.ContainsKey(KEY_TURN))
        {
            // MiniJSON yields integers as Int64, hence the unboxing to long before narrowing to
            // int.
            turn = (int)(System.Int64)data[KEY_TURN];
        }

        // 色数取得
        int colorNum = 0;
        if (data.ContainsKey(KEY_COLOR_NUM))
        {
            colorNum = (int)(System.Int64)data[KEY_COLOR_NUM];
        }

        // メインボード情報取得
        BoardDataSet[] boardDataSets = null;
        // Board cells come as one comma-separated string; without it boardDataSets stays null.
        if (data.ContainsKey(KEY_BOARDINFO))
        {
            string boardInfos = (string)data[KEY_BOARDINFO];

            boardDataSets = ConvertStageBoardInfos(boardInfos);
        }
        stageData.SetBoardInfo(turn, colorNum, boardDataSets);
        return stageData;
    }




    
    /// <summary>
    /// ステージのマスの配置データ変換.
    /// </summary>
    private BoardDataSet[] ConvertStageBoardInfos(string boardInfos)
    {
        // Returns null for a missing board string, which the caller passes straight into
        // SetBoardInfo.
        if (string.IsNullOrEmpty(boardInfos))
        {
            return null;
        }

        string[] boardInfo = boardInfos.Split(',');

        //まず全てのマスデータを用意したコンテナにつめつめする
        tempBoards.Clear();

        // Integer division, so trailing cells that don't fill a whole row are ignored.
        int countMainBoards = boardInfo.Length / (int)PuzzleSetting.PUZZLE_HORIZON_MAX_LINE;
        
        // The resulting order in tempBoards is a bottom padding row, then the stage rows in
        // reverse order, then a top padding row.
        if (countMainBoards < 11)
        {
            //ボードが10段以下の時は下の段を挿入
            for (int i = 0; i < (int)PuzzleSetting.PUZZLE_HORIZON_MAX_LINE; i++)
            {
                tempBoards.Add(DEFAUL_BOARD_BOTTOM_INFO);
            }
        }
        for (int index_row = 0; index_row < countMainBoards; index_row++)
        {
            // Rows are read from the end of the list backwards with a stride of 9: with 99 cells,
            // row 0 starts at cell 90 and row 1 at 81, so the last nine cells become the first
            // stage row.
            int board_index = boardInfo.Length - 9 * (index_row + 1);

            for (int index_col = 0; index_col < (int)PuzzleSetting.PUZZLE_HORIZON_MAX_LINE; index_col++)
            {
                // 変換してコンテナに格納
                tempBoards.Add(ConvertBoardBitInfos(boardInfo[board_index + index_col].Trim()));
            }
        }

        // Top padding is appended only while the row count stays below PUZZLE_HORIZON_MAX_LINE +
        // 2.
        if (countMainBoards < (int)PuzzleSetting.PUZZLE_HORIZON_MAX_LINE + 2)
        {
            //ボードが10段以下の時は上の段を挿入
            for (int i = 0; i < (int)PuzzleSetting.PUZZLE_HORIZON_MAX_LINE; i++)
            {
                tempBoards.Add(DEFAULT_BOARD_TOP_INFO);
            }
        }

        //今度はコンテナのボードデータを全て取得
        BoardDataSet[] boards = tempBoards.ToArray();
        // Emptied again so the scratch list doesn't keep the cells.
        tempBoards.Clear();

        return boards;
    }


    /// <summary>
    /// ステージポケットのマスデータ変換.
    /// </summary>
    private BoardDataSet ConvertBoardBitInfos(string info)
    {
        // Parses one cell whose layers are separated by slashes; an empty cell gives a default
        // BoardDataSet.
        BoardDataSet boardDataSet = new BoardDataSet();

        if (string.IsNullOrEmpty(info))
        {
            return boardDataSet;
        }
        
        string[] infos = info.Split('/');
        // Number of color values from Color1 up to C_RANDOM; piece categories inside this range
        // become a fixed color.
        int pieceCategoryCount = (int)PuzzleSetting.BoardBitType.C_RANDOM - (int)PuzzleSetting.BoardBitType.Color1;
        for (int index_layer = 0, layerSize = infos.Length; index_layer < layerSize; index_layer++)
        {
            if (string.IsNullOrEmpty(infos[index_layer]))
            {
                continue;
            }

            // Each non-empty layer is parsed by RuleTargetData.Create.
            RuleTargetData ruleData = RuleTargetData.Create(infos[index_layer].Trim());
            PuzzleSetting.BoardBitType colorType = PuzzleSetting.BoardBitType.ColorRandom;
            PuzzleSetting.BoardBitType viewRotate = PuzzleSetting.BoardBitType.RotateDown;
            // Rotation values from 0 up to RotateType.MAX map onto RotateLeft plus the value, so 2
            // gives RotateLeft + 2; anything else keeps RotateDown.
            if(ruleData.viewRotate >= 0 && ruleData.viewRotate < (int)AppDefine.RotateType.MAX)
            {
                viewRotate = (PuzzleSetting.BoardBitType)((int)PuzzleSetting.BoardBitType.RotateLeft + ruleData.viewRotate);
            }
            // Extra life is expressed as AddLife0 plus ruleData.addLife, so 1 gives AddLife0 + 1.
            PuzzleSetting.BoardBitType addLife = (PuzzleSetting.BoardBitType)((int)PuzzleSetting.BoardBitType.AddLife0 + ruleData.addLife);
            
            // The category decides the layer kind: pieces and boards are set, gimics and marks,
            // including warp in and out, are added, and a layer matching none of these is dropped.
            if (PuzzleSetting.IsPieceCategory(ruleData.category))
            {
                if (ruleData.category < pieceCategoryCount && ruleData.category >= 0)
                {
                    // Only piece layers get a fixed color, so category 2 gives Color1 + 2; every
                    // other layer passes ColorRandom.
                    colorType = (PuzzleSetting.BoardBitType)((int)PuzzleSetting.BoardBitType.Color1 + ruleData.category);
                }
                boardDataSet.SetPiece(ruleData.boardBit, colorType, viewRotate, addLife);
            }
            else if(PuzzleSetting.IsGimicCategory(ruleData.category))
            {
                boardDataSet.AddGimic(ruleData.boardBit, colorType, viewRotate, addLife);
            }
            else if(PuzzleSetting.IsBoardCategory(ruleData.category))
            {
                boardDataSet.SetBoard(ruleData.boardBit, colorType, viewRotate, addLife);
            }
            else if(PuzzleSetting.IsMarkCategory(ruleData.category) || PuzzleSetting.IsWarpOutCategory(ruleData.category) || PuzzleSetting.IsWarpInCategory(ruleData.category))
            {
                boardDataSet.AddMark(ruleData.boardBit, colorType, viewRotate, addLife);
            }
        }

        return boardDataSet;
    }



    /// <summary>
    /// ルール変換.
    /// </summary>
    private PuzzleSetting.ClearCondition ConvertClearInfos(List<object> clearInfoList, ref int[] clearScores, ref ClearTargetData[] clearDatas, ref ObstacleDropData[] dropDatas, ref GimicTurnData[] turnDatas, ref PlacementUpperLimitData[] upperDatas, 
            ref ClearTargetData[] ruleTargetDatas, ref QuestionBoxLotteryCountData lotteryCountData, ref ClearTargetData[] woodenBoxCountDatas)
    {
        // Splits the JSON rule list into score thresholds, side data (obstacle drops, gimic turns,
        // placement limits, question box and wooden box data, lottery count) and the real clear
        // targets. It then derives the clear condition from those targets.
        PuzzleSetting.ClearCondition clearCondition = PuzzleSetting.ClearCondition.Score;
        
        // An empty or missing list returns Score and leaves every ref argument as the caller
        // passed it.
        if (clearInfoList == null || clearInfoList.Count <= 0)
        {
            return clearCondition;
        }

        //クリアルールをルール(とか)数の分だけバラす(ターンのルールも分けちゃう)
        List<ClearTargetData> allRuleDatas = new List<ClearTargetData>();

        for (int i = 0, size = clearInfoList.Count; i < size; i++)
        {
            Dictionary<string, object> infoDict = (Dictionary<string, object>)clearInfoList[i];
            
            foreach (var info in infoDict)
            {
                // Every key and value pair of every rule object becomes its own ClearTargetData,
                // with the value unboxed from Int64.
                allRuleDatas.Add(ClearTargetData.Create(info.Key, (int)(System.Int64)info.Value));
            }
        }

        //クリアスコアはここで分ける
        List<ClearTargetData> clearScoreList = new List<ClearTargetData>();

        // Three score slots indexed by targetData.kind, so each TargetScore rule needs a kind from
        // 0 to 2; slots without a rule stay 0.
        clearScores = new int[3];

        // Walks backwards so RemoveAt doesn't shift entries that are still to be visited.
        for (int i = (allRuleDatas.Count - 1); i >= 0; --i)
        {
            // スコアクリアは先に取り出し, Lv表示データを別に退避しておいて
            if (allRuleDatas[i].ruleCode == (int)PuzzleSetting.StageRule.TargetScore)
            {
                clearScores[allRuleDatas[i].targetData.kind] = allRuleDatas[i].targetNum;
                clearScoreList.Add(allRuleDatas[i]);
                allRuleDatas.RemoveAt(i);
            }
        }



        List<ObstacleDropData> dropList = new List<ObstacleDropData>();
        // Reset before filling so groups with no rules come back null.
        dropDatas = null;

        List<GimicTurnData> turnList = new List<GimicTurnData>();
        turnDatas = null;

        List<PlacementUpperLimitData> upperList = new List<PlacementUpperLimitData>();
        upperDatas = null;
        
        List<ClearTargetData> ruleTargetList = new List<ClearTargetData>();
        ruleTargetDatas = null;

        List<ClearTargetData> woodenBoxCountList = new List<ClearTargetData>();
        woodenBoxCountDatas = null;


        for (int i = (allRuleDatas.Count - 1); i >= 0; --i)
        {
            int code = allRuleDatas[i].ruleCode;

            if(code == (int)PuzzleSetting.StageRule.DropObstacle)
            {
                //おじゃまドロップ
                dropList.Add(new ObstacleDropData(allRuleDatas[i].targetData.boardBit, allRuleDatas[i].targetNum));
                allRuleDatas.RemoveAt(i);
            }
            else if(code == (int)PuzzleSetting.StageRule.GimicTurn)
            {
                //ギミックターン
                turnList.Add(new GimicTurnData(allRuleDatas[i].targetData.boardBit, allRuleDatas[i].targetNum));
                allRuleDatas.RemoveAt(i);
            }
            else if(code == (int)PuzzleSetting.StageRule.PlacementLimit)
            {
                //配置上限
                upperList.Add(new PlacementUpperLimitData(allRuleDatas[i].targetData.boardBit, allRuleDatas[i].targetNum));
                allRuleDatas.RemoveAt(i);
            }
            else if (code == (int)PuzzleSetting.StageRule.QuestionBoxProbability)
            {
                ruleTargetList.Add(allRuleDatas[i]);
                allRuleDatas.RemoveAt(i);
            }
            else if(code == (int)PuzzleSetting.StageRule.QuestionBoxLotteryCount)
            {
                // Only one lottery count is kept; since the walk is backwards, the earliest such
                // rule in the list is written last and wins.
                lotteryCountData = new QuestionBoxLotteryCountData(allRuleDatas[i].targetData.boardBit, allRuleDatas[i].targetNum);
                allRuleDatas.RemoveAt(i);
            }
            else if(code == (int)PuzzleSetting.StageRule.WoodenBoxProbability)
            {
                woodenBoxCountList.Add(allRuleDatas[i]);
                allRuleDatas.RemoveAt(i);
            }
        }

        // These three groups stay null when empty, while the question box and wooden box arrays
        // below are always created, possibly empty.
        if (dropList.Count > 0)
        {
            dropDatas = dropList.ToArray();
        }
        dropList.Clear();

        if (turnList.Count > 0)
        {
            turnDatas = turnList.ToArray();
        }
        turnList.Clear();

        if (upperList.Count > 0)
        {
            upperDatas = upperList.ToArray();
        }
        upperList.Clear();

        ruleTargetDatas = ruleTargetList.ToArray();
        ruleTargetList.Clear();
        
        woodenBoxCountDatas = woodenBoxCountList.ToArray();
        woodenBoxCountList.Clear();
        

        //クリア条件判定
        if (allRuleDatas.Count > 0)
        {
            // What remains after removing scores and side data are the clear targets.
            int previousCode = allRuleDatas[0].ruleCode;
            // The condition comes from the first target's ruleCategory divided by 100, minus 1, so
            // 300 gives 2 before the cast.
            clearCondition = (PuzzleSetting.ClearCondition)(byte)((allRuleDatas[0].ruleCategory / 100) - 1);
            // Index 0 is the reference, so the loop stops at index 1.
            for (int i = (allRuleDatas.Count - 1); i > 0; --i)
            {
                // Targets whose category gives 0 this way are ignored; any other target whose
                // ruleCode differs from the first one turns the condition into Multi.
                if((byte)((allRuleDatas[i].ruleCategory / 100) - 1) == 0)
                {
                    continue;
                }
                if (allRuleDatas[i].ruleCode != previousCode)
                {
                    clearCondition = PuzzleSetting.ClearCondition.Multi;
                    break;
                }
            }
            clearDatas = allRuleDatas.ToArray();
        }
        else
        {
            // With only score rules, the score entries become the clear targets and the condition
            // stays Score.
            clearDatas = clearScoreList.ToArray();
        }
        clearScoreList.Clear();
        clearScoreList = null;

        return clearCondition;
    }

}
