/*
 * Collects the record of one puzzle play in a single shared instance, for result screens and later
 * reporting to read. PrepareLogging must run when a stage starts: it wipes the previous record,
 * stores the event type, event id and stage id, and takes snapshots of the earlier star count,
 * play status and event points. During play the puzzle calls the counter methods, which add to
 * fixed arrays and to the skill lists. After play, the setters store the results received for the
 * stage. Item use is counted twice: once in a local array and once in the UserItemData held in
 * GamePlayData, and the item methods keep both counts in step.
 */
using System.Collections.Generic;

/// <summary>
/// パズルログ保存クラス
/// </summary>
public class PuzzlePlayLogInfo : SingletonBase<PuzzlePlayLogInfo> {
    /// <summary>イベント種別</summary>
    private AppDefine.EventType m_EventType;

    /// <summary>どのイベントか</summary>
    private int m_EventId;

    /// <summary>どのステージか</summary>
    private int m_StageId;

    /// <summary>プレイ後のステージの状態</summary>
    private AppDefine.StagePlayStatus m_PlayStatus;

    /// <summary>プレイ前の状態</summary>
    private AppDefine.StagePlayStatus m_OldPlayStatus;

    /// <summary>獲得したスコア</summary>
    private int m_Score;

    /// <summary>スコアアップ値</summary>
    private int m_ValueOfScoreUp;

    /// <summary>前回クリア時の星の数</summary>
    private int m_OldStarNum;

    /// <summary>獲得した星の数</summary>
    private int m_StarNum;

    /// <summary>クライアント側で保持したイベントポイント[0]がグループ、[1]がイベント</summary>
    private int[] m_OldEventPoint = new int[2];

    /// <summary>残りターン数</summary>
    private int m_RemainingTurn;

    /// <summary>各色のコマを消した数（添え字がBasePiece.PieceColor）</summary>
    private int[] m_DeletePieceColorCounts = new int[6];

    /// <summary>特殊コマの種類ごとに消した数</summary>
    private int[] m_DeletePieceKindCounts = new int[5];

    /// <summary>ミックス消しの種類ごとの数（添え字がAppDefine.MixDeleteKind - 1）</summary>
    private int[] m_DeletePieceMixCounts = new int[6];

    /// <summary>アイテムの使用数（添え字がItemInfo.PuzzleItemIndex）</summary>
    private int[] m_ItemUsedNum = new int[ 3 ];

    /// <summary>スキルピースの生成数を記録する一覧</summary>
    private List<int> m_SkillCreateNums;

    /// <summary>スキルピースの使用数を記録する一覧</summary>
    private List<int> m_SkillUseCounts;

    /// <summary>最大コンボ数</summary>
    private int m_ComboMaxCount;

    /// <summary>コンティニュー情報</summary>
    private ContinueInfo m_ContinueInfo;

    /// <summary>ステージ終了時の情報</summary>
    private PuzzleFinishInfo m_FinishInfo;

    /// <summary>ステージ報酬</summary>
    private StageRewardInfo m_RewardInfo;

    /// <summary>イベント報酬</summary>
    private EventReceiveRewardListInfo m_EventRewardInfo;

    /// <summary>ミッション報酬一覧</summary>
    private List<MissionReward> m_MissionRewardList;

    /// <summary>
    /// イベント情報
    /// </summary>
    public AppDefine.EventType EventType {
        get {
            return m_EventType;
        }
    }

    /// <summary>
    /// ステージ情報
    /// </summary>
    public int StageId {
        get {
            return m_StageId;
        }
    }

    /// <summary>
    /// 同じイベント種別かどうか
    /// </summary>
    public bool IsSameStage( AppDefine.EventType type ) {

        // ノーマルステージは同一扱い
        if( StageMasterData.IsUsedNormalStageEvent( m_EventType ) &&
            StageMasterData.IsUsedNormalStageEvent( type ) ) {
            // Two different event types count as the same when both use normal stage events.
            return true;
        }

        return m_EventType == type;
    }

    /// <summary>
    /// 同じイベントかどうか
    /// </summary>
    public bool IsSameStage( AppDefine.EventType type, int eventId ) {

        // 同じイベントでなければ不一致
        if( false == IsSameStage( type ) ) {
            return false;  
        }

        // 通常ステージはチェックしない
        if( AppDefine.EventType.Normal == type ||
            AppDefine.EventType.Normal == m_EventType ) {
            // When either side is Normal, the event id is not compared. If neither is Normal, the
            // ids are compared even when the types matched only through the normal-stage rule.
            return true;
        }

        return ( m_EventId == eventId );
    }

    /// <summary>
    /// 同じステージかどうか
    /// </summary>
    public bool IsSameStage( AppDefine.EventType type, int eventId, int stageId ) {

        // イベントが違えば不一致
        if( false == IsSameStage( type, eventId )) {    
            return false;
        }

        // The stage id is compared only after the type check and the event check have both passed.
        return ( m_StageId == stageId );
    }

    /// <summary>
    /// プレイ後の状態
    /// </summary>
    public AppDefine.StagePlayStatus PlayStatus {
        get {
            return m_PlayStatus;
        }
    }

    /// <summary>
    /// プレイ前の状態
    /// </summary>
    public AppDefine.StagePlayStatus OldPlayStatus {
        get {
            return m_OldPlayStatus;
        }
    }

    /// <summary>
    /// 獲得したスコア
    /// </summary>
    public int Score {
        get {
            return m_Score;
        }
    }

    /// <summary>
    /// 加算されたスコア値
    /// </summary>
    public int ValueOfScoreUp {
        get {
            return m_ValueOfScoreUp;
        }
    }

    /// <summary>
    /// 前回クリア時の星の数
    /// </summary>
    public int OldStarNum {
        get {
            return m_OldStarNum;
        }
    }

    /// <summary>
    /// 獲得した星の数
    /// </summary>
    public int StarNum {
        get {
            return m_StarNum;
        }
    }

    /// <summary>
    /// イベントポイント
    /// </summary>
    public int[] OldEventPoints {
        get {
            return m_OldEventPoint;
        }
    }

    /// <summary>
    /// 残りターン数
    /// </summary>
    public int RemainingTurn {
        get {
            return m_RemainingTurn;
        }
    }

    /// <summary>
    /// 各色のコマを消した総数
    /// </summary>
    public List<int> DeletePieceColorCountList {
        get {
            // Returns a new list copied from the array, so changing it does not change the record.
            return new List<int>(m_DeletePieceColorCounts);
        }
    }

    /// <summary>
    /// 各種類の特殊コマを消した総数
    /// </summary>
    public List<int> DeletePieceTypeCountList {
        get {
            return new List<int>(m_DeletePieceKindCounts);
        }
    }

    /// <summary>
    /// ミックス消しの種類ごとの総数
    /// </summary>
    public List<int> DeletePieceMixCountList {
        get {
            return new List<int>(m_DeletePieceMixCounts);
        }
    }

    /// <summary>
    /// スキルピースの生成数一覧
    /// </summary>
    public List<int> SkillPieceNums {
        get {
            // Returns null instead of an empty list. PrepareLogging creates an empty list, so this
            // stays null until PrepareSkillPieceCount adds slots.
            if ( null == m_SkillCreateNums || 0 >= m_SkillCreateNums.Count ) {
                return null;
            }
            // Unlike the piece count lists, this returns the live list, and changes to it change
            // the record.
            return m_SkillCreateNums;
        }
    }

    /// <summary>
    /// スキルピースの使用数一覧
    /// </summary>
    public List<int> SkillUsedCounts {
        get {
            // m_SkillUseCounts is created only by PrepareSkillPieceCount, so this is null before
            // that is called.
            if ( null == m_SkillUseCounts || 0 >= m_SkillUseCounts.Count ) {
                return null;
            }
            return m_SkillUseCounts;
        }
    }

    /// <summary>
    /// 最大連鎖数
    /// </summary>
    public int MaxCombo {
        get {
            return m_ComboMaxCount;
        }
    }

    /// <summary>
    /// コンティニュー数
    /// </summary>
    public int ContinueCount {
        get {
            if ( null == m_ContinueInfo ) {
                // With no continue info stored, the continue count is 0.
                return 0;
            }
            return m_ContinueInfo.continue_count;
        }
    }

    /// <summary>
    /// コンティニュー情報
    /// </summary>
    public ContinueInfo ContinueData {
        get {
            return m_ContinueInfo;
        }
    }

    /// <summary>
    /// 終了ステージの情報
    /// </summary>
    public PuzzleFinishInfo FinishInfo {
        get {
            return m_FinishInfo;
        }
    }

    /// <summary>
    /// 報酬
    /// </summary>
    public StageRewardInfo RewardInfo {
        get {
            return m_RewardInfo;
        }
    }

    /// <summary>
    /// イベント報酬
    /// </summary>
    public EventReceiveRewardListInfo EventRewardInfo {
        get {
            return m_EventRewardInfo;
        }
    }

    /// <summary>
    /// ミッション報酬
    /// </summary>
    public List<MissionReward> MissionRewardList {
        get {
            return m_MissionRewardList;
        }
    }

    /// <summary>
    /// 初期化
    /// </summary>
    protected override void Initialize() {
    }

    /// <summary>
    /// 解放
    /// </summary>
    public override void Release() {
        // The record is wiped before the base release runs.
        Clear();
        base.Release();
    }

    /// <summary>
    /// 記録をクリア
    /// </summary>
    private void Clear() {
        
        // m_PlayStatusを初期化
        m_PlayStatus = AppDefine.StagePlayStatus.None;
        // The earlier status stays None until PrepareLogging reads a stage status.
        m_OldPlayStatus = AppDefine.StagePlayStatus.None;

        // color配列の初期化
        for( int i = 0, max = m_DeletePieceColorCounts.Length; i < max; i++ ) {
            m_DeletePieceColorCounts[i] = 0;
        }

        // 配列の初期化
        for( int i = 0, max = m_DeletePieceKindCounts.Length; i < max; i++ ) {
            m_DeletePieceKindCounts[i] = 0;
        }

        // 配列の初期化
        for( int i = 0, max = m_DeletePieceMixCounts.Length; i < max; i++ ) {
            m_DeletePieceMixCounts[i] = 0;
        }

        // 配列の初期化 アイテム追加
        for( int i = 0, max = m_ItemUsedNum.Length; i < max; i++ ) {
            m_ItemUsedNum[i] = 0;
        }

        // パズル中に使用したアイテム数をクリア
        if( SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData.ContainsKey( ApiDataType.user_item_data ) ) { // user_item_dataが取得済みかどうかチェック
            // ゲームプレイ情報から user_item_dataを arrayDataとして取得
            var arrayData = ( UserItemData )SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData[ApiDataType.user_item_data];
            // The shared item counts are cleared only when user_item_data is present and not null.
            // Otherwise only the local array is reset.
            if( null != arrayData ) { // 取得したUserItemDataに値があるか確認
                arrayData.ClearPuzzleUsedItemCount( PuzzleItem.None ); // 全アイテムの使用数をクリア
            }
        }

        // Every result field is reset so that nothing from the previous play leaks into the next
        // one's results.
        m_Score = 0;
        m_OldStarNum = 0;
        m_StarNum = 0;
        m_OldEventPoint[0] = 0;
        m_OldEventPoint[1] = 0;
        // Both skill lists become null here. PrepareLogging recreates only the creation list.
        m_SkillCreateNums = null;
        m_SkillUseCounts = null;
        m_ComboMaxCount = 0;
        m_RemainingTurn = 0;
        m_ContinueInfo = null;
        m_FinishInfo = null;
        m_RewardInfo = null;
        m_EventRewardInfo = null;
        m_MissionRewardList = null;
    }

    /// <summary>
    /// 初期化処理
    /// </summary>
    public void PrepareLogging( AppDefine.EventType eventType, int eventId, int stageId ) {
        // Clear runs first, so every counter starts at zero for each new stage.
        Clear();

        // 必要な情報を記録
        m_EventType = eventType;
        m_EventId = eventId;
        m_StageId = stageId;

        // 前回結果取得
        StageStatus stageStatus = StageList.GetInstance().GetStageStatus( eventType, eventId, stageId );

        // When no stage status is found, the earlier star count stays 0 and the earlier status
        // stays None.
        if( null != stageStatus ) {
            m_OldStarNum = stageStatus.GetStarNum();
            // The stored integer status is cast directly to the enum.
            m_OldPlayStatus = ( AppDefine.StagePlayStatus )stageStatus.status;
        }

        // ドロップ・ポイント時のポイントをとりあえず格納
        if( AppDefine.EventType.Drop == eventType ||
            AppDefine.EventType.Point == eventType ) {
            // Points are taken only for Drop and Point events. Slot 0 holds the group point and
            // slot 1 the event point. For other event types, or when no point data exists, both
            // stay 0.
            var point = SingletonBase<EventInfoManager>.GetInstance().GetEventPoint( eventId );
			if (point != null) {
				m_OldEventPoint[0] = point.group_point;
				m_OldEventPoint[1] = point.event_point;
			}
        }

        // スキルピースは可変数を考慮。
        m_SkillCreateNums = new List<int>();
    }

    /// <summary>
    /// プレイの結果を記録する
    /// </summary>
    public void SetPlayStatus( AppDefine.StagePlayStatus status ) {
        m_PlayStatus = status;
    }

    /// <summary>
    /// 獲得したスコアを記録する
    /// </summary>
    public void SetScore( int score, int add ) {
        m_Score = score;
        m_ValueOfScoreUp = add;
    }

    /// <summary>
    /// 獲得した星数を記録する
    /// </summary>
    public void SetStarNum( int starNum ) {
        m_StarNum = starNum;
    }

    /// <summary>
    /// 色を指定したコマを消した事を記録する
    /// </summary>
    public void DeletePieceColorCountUp( BasePiece.PieceColor color ) {
        // Colors at or above MAX are ignored. Any other color's enum value is used directly as the
        // array index.
        if( color >= BasePiece.PieceColor.MAX ) {
            return;
        }
        m_DeletePieceColorCounts[( int )color]++;
    }

    /// <summary>
    /// 特殊コマの種類にてコマを消した事を記録する
    /// </summary>
    public void DeletePieceKindCountUp( PuzzleSetting.BoardBitType bit ) {
        // Each listed bit type goes to its own slot from 0 to 4. Any other bit type is not
        // counted.
        switch( bit ) {
            case PuzzleSetting.BoardBitType.Normal: {
                    m_DeletePieceKindCounts[0]++;
                }
                break;
            case PuzzleSetting.BoardBitType.Stripe: {
                    m_DeletePieceKindCounts[1]++;
                }
                break;
            case PuzzleSetting.BoardBitType.Border: {
                    m_DeletePieceKindCounts[2]++;
                }
                break;
            case PuzzleSetting.BoardBitType.Wrapping: {
                    m_DeletePieceKindCounts[3]++;
                }
                break;
            case PuzzleSetting.BoardBitType.ColorBomb: {
                    m_DeletePieceKindCounts[4]++;
                }
                break;
        }
    }

    /// <summary>
    /// ミックス消しの種類を記録する
    /// </summary>
    public void DeletePieceMixCountUp( AppDefine.MixDeleteKind kind ) {
        if( AppDefine.MixDeleteKind.NONE == kind ) {    // NONEの場合は記録しない
            return;
        }
        // For example, a kind with value 1 is counted in slot 0, and value 3 in slot 2.
        m_DeletePieceMixCounts[( int )kind - 1]++;      // NONEを除いて-1番目
    }

    /// <summary>
    /// スキルピースの記録枠を準備する
    /// </summary>
    public void PrepareSkillPieceCount( int index ) {
        // A negative index is ignored and no lists are created.
        if( index < 0 ) {
            return;
        }

        if ( null == m_SkillCreateNums ) {
            m_SkillCreateNums = new List<int>();
        }
        if ( null == m_SkillUseCounts ) {
            m_SkillUseCounts = new List<int>();
        }

        // Both lists grow together until the given index exists. For example, with Count 2 and
        // index 4, the loop adds zeros at 2, 3 and 4, giving Count 5. A smaller index adds nothing
        // and keeps the existing counts. The loop count comes from the creation list only.
        int max = m_SkillCreateNums.Count;
        for ( int i=max; i<=index; i++ ) {
            m_SkillCreateNums.Add( 0 );
            m_SkillUseCounts.Add( 0 );
        }
    }

    /// <summary>
    /// スキルピースが生成されたことを記録する
    /// </summary>
    public void CreateSkillPiece( int index ) {
        if( index < 0 ) {
            return;
        }

        if( null == m_SkillCreateNums ) {
            return;
        }

        // The index must already exist through PrepareSkillPieceCount; if it does not, the List
        // indexer throws ArgumentOutOfRangeException.
        m_SkillCreateNums[index]++;
    }

    /// <summary>
    /// スキルピースが使用されたことを記録する
    /// </summary>
    public void SkillUseCountUp( int index ) {
        if( index < 0 ) {
            return;
        }

        if ( null == m_SkillUseCounts ) {
            return;
        }

        // Same precondition as CreateSkillPiece: the slot must have been prepared first.
        m_SkillUseCounts[index]++;
    }

    /// <summary>
    /// 連鎖数をアップデート
    /// </summary>
    public void UpdateComboCount( int count ) {

        // Only the largest value is kept. For example, the calls 3, 5, 2 leave 5.
        if( count > m_ComboMaxCount ) {
            m_ComboMaxCount = count;
        }
    }

    // パズルアイテムの種類を配列のインデックスに変換する
    private ItemInfo.PuzzleItemIndex ConvertPuzzleItemToIndex( PuzzleItem itemKind ) {
        // Maps the item kind to the slot in m_ItemUsedNum. Any unmapped kind returns Max, which
        // the callers treat as out of range and skip.
        switch (itemKind) {
            case PuzzleItem.MagicalRod:
                return ItemInfo.PuzzleItemIndex.Wand;
            case PuzzleItem.MagicalShovel:
                return ItemInfo.PuzzleItemIndex.Hummer;
            case PuzzleItem.SkillMax:
                return ItemInfo.PuzzleItemIndex.SkillMax;
        }

        return ItemInfo.PuzzleItemIndex.Max;
    }

    /// <summary>
    /// パズル中に道具を使った記録をする。
    /// </summary>
    public void UsedItem( ItemInfo.PuzzleItemIndex itemKind, PuzzleItem serverItemKind) {
        // itemKind is used directly as the index, so callers must pass a value below Max.
        // serverItemKind adds to the shared count as well.
        m_ItemUsedNum[(int)itemKind]++;

        // 使ったアイテムを使用数として記録する
        var apiData = (UserItemData)SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData[ApiDataType.user_item_data];
        if (apiData != null ) {
            apiData.PuzzleUsedItemCountUp(serverItemKind);
        }
    }

    /// <summary>
    /// 記録したアイテムの使用数を戻す。
    /// </summary>
    public void ReUsedItem( PuzzleItem itemKind ) {
        int usedItemNum = 0;
        // The reverse of UsedItem. It takes the whole local count for the item, sets it to zero
        // and hands that many back to UserItemData. For example, a rod used twice calls
        // PuzzleUsedItemCountDown with MagicalRod and 2.
        int itemKindIndex = (int)ConvertPuzzleItemToIndex(itemKind);
        // オーバー対策
        if( itemKindIndex >= (int)ItemInfo.PuzzleItemIndex.Max )
            return;

        // 使用数を取得しつつ クリアしておく
        usedItemNum = m_ItemUsedNum[itemKindIndex];
        // Because the count is zeroed first, a second call hands back 0.
        m_ItemUsedNum[itemKindIndex] = 0;

        // 使ったアイテムを所持数に戻す
        var apiData = (UserItemData)SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData[ApiDataType.user_item_data];
        if (apiData != null ) {
            apiData.PuzzleUsedItemCountDown(itemKind, usedItemNum);
        }
    }

    /// <summary>
    /// 記録された個数を返す
    /// </summary>
    public int GetItemUsedNum( PuzzleItem itemKind ) { // アイテム種別で
        int itemKindIndex = (int)ConvertPuzzleItemToIndex(itemKind);
        // オーバー対策
        if( itemKindIndex >= (int)ItemInfo.PuzzleItemIndex.Max )
            return 0;

        // Any item kind without a mapping reads as 0.
        return m_ItemUsedNum[itemKindIndex];
    }

    /// <summary>
    /// 記録された個数をAPIデータと同時にクリアする。
    /// </summary>
    public void ClearItemUsedNum( PuzzleItem itemKind ) {
        int itemKindIndex = (int)ConvertPuzzleItemToIndex(itemKind);
        // オーバー対策
        if( itemKindIndex >= (int)ItemInfo.PuzzleItemIndex.Max )
            return;

       
        // Clears one item in both places, while Clear resets every item at once.
        m_ItemUsedNum[itemKindIndex] = 0; // アイテム個数を0にする。
        
        // ゲームプレイ情報から user_item_dataを arrayDataとして取得
        var arrayData = ( UserItemData )SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData[ApiDataType.user_item_data];
        if( null != arrayData ) { // 取得したUserItemDataに値があるか確認
            arrayData.ClearPuzzleUsedItemCount(itemKind); // パズル中に使用したアイテム数をクリア
        }
    }

    /// <summary>
    /// クリア時の残りターンを設定
    /// </summary>
    public void SetCleraedRemainingTurn( int turn ) {
        m_RemainingTurn = turn;
    }

    /// <summary>
    /// 継続ログを設定
    /// </summary>
    public void SetContinueInfo( ContinueInfo info ) {
        m_ContinueInfo = info;
    }

    /// <summary>
    /// 終了したステージの情報を保持する
    /// </summary>
    public void SetFinishData( PuzzleFinishInfo info ) {
        // A null info is still stored. Villain encounters are updated only when the info and its
        // villain list both exist.
        m_FinishInfo = info;

        // 遭遇したヴィランの情報を更新
        if ( m_FinishInfo != null && m_FinishInfo.encounter_villains != null ) {
            VillainsEncounter.UpdateData( m_FinishInfo.encounter_villains );
        }
    }

    /// <summary>
    /// 報酬用
    /// </summary>
    public void SetRewardData( StageRewardInfo info ) {
        m_RewardInfo = info;
    }

    /// <summary>
    /// 報酬用
    /// </summary>
    public void SetEventRewardData( EventReceiveRewardListInfo info ) {
        m_EventRewardInfo = info;
    }

    /// <summary>
    /// ミッション報酬
    /// </summary>
    public void SetMissionRewardList( List<MissionReward> list ) {
        m_MissionRewardList = list;
    }
}
