/*
 * Persistent player settings built on GameInfoBase, stored under the "playerInfo" key through
 * typed bool, int and string slots named by the enums below. Values such as gems, pecos, tickets,
 * user IDs and the main card are not stored here but read from GamePlayData's apiData cache, with
 * fallbacks when the relevant entry is absent. Setters that change persisted state usually call
 * LocalSave(true) straight after, except UpdatePlatformId, which relies on its caller to save. The
 * adventure-timing methods combine the saved highest seen world ID with stage master data and the
 * player's cleared stages.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// プレイ情報
/// </summary>
public class PlayerInfo : GameInfoBase {

    //デフォルト値------------------------

    public const string DEFAULT_NAME = "あなた";//プレイヤー名

    private const string DEFAULT_ID_TEXT = "-1";//プレイヤーIDテキスト

	//無料コイン最大値
    public const int MAX_FREE_COIN  = 499999;
	//有料コイン最大値
    public const int MAX_PAID_COIN  = 499999;

	//ドロップ最大値
	public const int MAX_DROP = 999999999;
	//ペコス最大値
	public const int MAX_PECOS = 9999999;
	//メダル最大値
	public const int MAX_MEDAL = 99999;

	//メイン装備キャラクターIDデフォ値
	public const int DEFAULT_MAIN_CARD_ID = 1;

	//サブ装備キャラクターIDデフォ値
	private const int DEFAULT_SUB_CARD_ID = 0;

    //ユーザーIDデフォ値
    public const int DEFAULT_USER_ID = 2;

    //エリアアドベンチャーを再生する必要がなくなるワールド
    private const int SHOW_AREA_ADV_MIN_WORLD_ID = 3;

    //ローカル保存データのキー
    private const string SAVE_KEY_PLAYER_DATA = "playerInfo";

    public enum BoolDataIndex {
        ShowedTeamsConfirmation,    //Team付け替え案内スキップ判定
        DontShowReviewWindow,        //Review付け替え案内スキップ判定
        NotificationOn,             //プッシュ通知オンオフ判定
        UserName,               //ユーザー名決定中かどうか
		FirstAdvAfterTutorialShown,		//チュートリアル後のプロローグ再生判定

        FirstPlayInfintiyPuzzle,

    };

    //Int値
    public enum IntDataIndex
    {
        LifeNum,            //ライフ残数
        ShowNewAreaAdv,     //新エリア開放時のアドベンチャー再生ワールドID
        InfinityCardSortType,   //無限パズルの抜いたカードの取得タイプ
    };

    //String値
    public enum StrDataIndex
    {
        LastLifeRecoverDate,//最終ライフをカウントした時間
        InfinityLifeEndDate,//無限ライフ終了時間
        PlatformId,         //プラットフォームID
        CheckedPartsProductIdList,		//表示済みパーツ変更通知対象商品IDリスト

		InfintiyPuzzleEventKey,
    }

    //--------------------------------------------
    //初期化メソッド
    protected override void CheckInitializeData()
    {
        //存在確認、デフォルト値挿入
        CheckInitializeData((int)IntDataIndex.LifeNum, 5, 0, 5);
        // A stored value of 0 means no world has been recorded yet; IsShowNewAreaAdvTiming then
        // starts from world 2.
        CheckInitializeData((int)IntDataIndex.ShowNewAreaAdv, 0);
        CheckInitializeData((int)StrDataIndex.LastLifeRecoverDate, string.Empty);
        CheckInitializeData((int)StrDataIndex.InfinityLifeEndDate, string.Empty);
        CheckInitializeData((int)StrDataIndex.PlatformId, string.Empty);

        CheckInitializeData((int)StrDataIndex.CheckedPartsProductIdList, string.Empty);
        
        CheckInitializeData((int)BoolDataIndex.ShowedTeamsConfirmation, false);
        CheckInitializeData((int)BoolDataIndex.DontShowReviewWindow, false);
        CheckInitializeData((int)BoolDataIndex.NotificationOn, true);
        CheckInitializeData((int)BoolDataIndex.UserName, false);
        CheckInitializeData((int)BoolDataIndex.FirstAdvAfterTutorialShown, false);
        //無限時間をセット
        SingletonMonoBehaviour<LifeManager>.GetInstance().SetInfinityLifeEndDate(GetStringData((int)StrDataIndex.InfinityLifeEndDate));
    }

    //--------------------------------------------
    //セットメソッド

    /// <summary>
    /// ライフ関連の情報を更新
    /// </summary>
    /// <param name="life">ライフ値</param>
    /// <param name="deteText">保存対象日付</param>
    public void UpdateLifeInfo(int life, string deteText)
    {

        //設定
        SetIntData((int)IntDataIndex.LifeNum, life);
        // Life count and the time it was last counted are stored together and saved immediately so
        // they stay consistent.
        SetStringData((int)StrDataIndex.LastLifeRecoverDate, deteText);
        LocalSave(true);
    }

	//宝石使用
	public bool UseGem(int value, bool isLackOpen)
	{
		// The total comes from the cached user_info; when that entry is missing the total is 0, so
		// any positive value fails.
		if (GetTotalGemValue() < value)
		{
			if (isLackOpen)
			{
				// The lack-of-gems popup is shown only when the caller asks for it with
				// isLackOpen.
				SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PushWindow(PopupWindowManager.PopupKind.LackGem);
			}

			return false;
		}
	
		// Only reports that the balance covers the value; the balance itself is not changed here.
		return true;
	}

	//宝石取得
	public int GetTotalGemValue()
	{
		// No cached user_info counts as zero gems.
		if (!SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData.ContainsKey(ApiDataType.user_info)) return 0;

		return ((UserInfo)(SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData[ApiDataType.user_info])).totalGem;
	}


	/// <summary>
	/// ペコス使用
	/// </summary>
	public bool UsePecos(int value)
	{
		int pecos = GetPecosValue();
		// Example: 100 pecos and a request for 150 returns false; a missing user_info counts as 0
		// pecos.
		return (pecos >= value);
	}

	/// <summary>
	/// ペコス取得
	/// </summary>
	public int GetPecosValue()
	{
		int pecos = 0;
		if (SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData.ContainsKey(ApiDataType.user_info))
		{
			pecos = ((UserInfo)(SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData[ApiDataType.user_info])).pecos;
		}
		return pecos;
	}

	/// <summary>
	/// ガシャポン使用
	/// </summary>
	public bool UseGashaTickets(int value)
	{
		int gasha = GetGashaTicketsValue();
		// Compares against the gacha ticket count in user_item_data, which counts as 0 when that
		// entry is missing.
		return (gasha >= value);
	}
	
	/// <summary>
	/// ガシャポン取得
	/// </summary>
	public int GetGashaTicketsValue()
	{
		int gasha = 0;
		if (SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData.ContainsKey(ApiDataType.user_item_data))
		{
			gasha = ((UserItemData)(SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData[ApiDataType.user_item_data])).TicketCount(TicketItem.Gacha);
		}
		return gasha;
	}

    /// <summary>
    /// ユーザーIDデフォ値
    /// </summary>
    public int GetUserIdNum()
    {
        if ( SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData.ContainsKey( ApiDataType.user_info) )
        {
            // user_id is held as a string and parsed here; int.Parse throws if it is not a valid
            // integer.
            return int.Parse( ((UserInfo)(SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData[ApiDataType.user_info])).user_id );
        }
        // Without user_info the fixed fallback ID 2 is returned.
        return DEFAULT_USER_ID;
    }

    /// <summary>
    /// ユーザーIDの暗号化テキスト
    /// </summary>
	public string GetUserIdText()
	{
		if (SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData.ContainsKey(ApiDataType.user_info))
		{
			return ((UserInfo)(SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData[ApiDataType.user_info])).crypted_user_id;
		}
		return string.Empty;
	}

    //--------------------------------------------
    //ゲーム取得メソッド
    public CharacterMain GetMainCard()
    {
        if( SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData.ContainsKey( ApiDataType.main_card))
        {
            return (CharacterMain)SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData[ ApiDataType.main_card];
        }
        return null;
    }

    /// <summary>
    /// メインキャラクターIDを取得
    /// </summary>
    /// <returns></returns>
    public int GetMainCardId()
    {
        CharacterMain card = GetMainCard();
        // Falls back to card ID 1 when no main card has been received.
        int id = (card!=null)? card.main_id:DEFAULT_MAIN_CARD_ID;
        return id;
    }

	/// <summary>
	///  プラットフォームIDを生成
	/// </summary>
	/// <returns></returns>
	public string CreatePlatformId()
	{
		string pId = GetStringData ((int)StrDataIndex.PlatformId);

		// The ID is generated only once: while the stored value is empty, the Android ID from the
		// plugin is stored and saved at once; afterwards the stored value is returned unchanged.
		if (string.IsNullOrEmpty (pId)) {
			pId = UtilsPlugin.GetAndroidId();
			Log.i ("**** Create Platform Id:" + pId + " ****", "red");
			SetStringData((int)StrDataIndex.PlatformId, pId);
			LocalSave(true);
		}
		return pId;
	}

	/// <summary>
	/// プラットフォームIDを取得
	/// </summary>
	/// <returns></returns>
	public string GetPlatformId(){
		return GetStringData ((int)StrDataIndex.PlatformId);
	}

	/// <summary>
	///  プラットフォームIDを更新
	/// </summary>
	/// <returns></returns>
	public void UpdatePlatformId(string pId)
	{
		Log.i ("**** Update Platform Id:" + pId + " ****", "red");
		// Only sets the slot; the caller saves, as LocalDataClear does with LocalDataSave.
		SetStringData((int)StrDataIndex.PlatformId, pId);
	}

    //--------------------------------------------
    //アドベンチャー再生タイミング確認
    public string IsShowNewAreaAdvTiming()
    {
        int wordId = GetIntData((int)IntDataIndex.ShowNewAreaAdv);
        // Unset or non-positive values start the check at world 2, one below the first world that
        // needs the adventure.
        if( wordId<=0 ) wordId=SHOW_AREA_ADV_MIN_WORLD_ID -1;
        
        //通常の周回全てクリアしているなら判定無し
        int wordNum = StageMasterData.GetWorldNum(AppDefine.EventType.Normal, 0);
        // Once the saved world reaches the number of normal worlds there is nothing left to show,
        // so null is returned.
        if( wordId >= wordNum ) return null;
        
        //未クリアの中で一番若いワールドIDを割り出す
        int checkFromStageId = StageMasterData.GetLastStageIdInWorld(AppDefine.EventType.Normal, 0, wordId);
        int lastStageId = StageList.GetInstance().GetLastClearStageId(AppDefine.EventType.Normal, 0);
        // The adventure for the next world is due only after the last stage of the saved world has
        // been cleared. Example: saved 0 gives world 2; if that world's last stage ID is 40 and
        // the last cleared stage is 45, the file name for stage 40 is returned; if only 30 is
        // cleared, null.
        if( checkFromStageId > lastStageId ) return null;
        
        //ファイル名を返す
        return AdvManager.GetWorldOpenAdvFileName(checkFromStageId);
    }

    //--------------------------------------------
    //アドベンチャー再生タイミング確認
    public bool IsShowNewAreaAdv( int worldId )
    {
        //周回はの対象はユーザーが見てき次第で決めますため。省略
        if( worldId < SHOW_AREA_ADV_MIN_WORLD_ID )return true;
        
        //見てきたワールドIDで判定
        int readLastWorldId = GetIntData((int)IntDataIndex.ShowNewAreaAdv);
        // Worlds below 3 always count as seen; otherwise a world counts as seen when the saved ID
        // is at least that world. Example: saved 4 means world 4 is seen and world 5 is not.
        if( readLastWorldId >= worldId )return true;
        return false;
    }
    
    //--------------------------------------------
    //見たアドベンチャー情報のセーブ
    public void SaveShowNewAreaAdv( int worldId )
    {
        // Writes only when the world is unseen, which means the new ID is at least 3 and larger
        // than the saved one, so this method never lowers the saved value.
        if( IsShowNewAreaAdv( worldId )) return;
        
        Log.i("@@ SaveShowNewAreaAdv("+worldId+")", "green");
        SetIntData((int)IntDataIndex.ShowNewAreaAdv, worldId );
        LocalSave(true);
    }
    
    /// <summary>
    /// 無限パズルのカードソートタイプ取得
    /// </summary>
    /// <returns>The infinity card sort type.</returns>
    public InfinityPuzzleCardSorting.SortParam.SortType GetInfinityCardSortType()
    {
		var idx = (int)IntDataIndex.InfinityCardSortType;
        var value = GetIntData(idx);
        Log.i("@@ GetInfinityCardSortType("+value+")", "green");
        // Values are forced into 1..3 before the cast; an unset 0 becomes 1 and 7 becomes 3.
        value = Mathf.Clamp(value, 1, 3);
        return (InfinityPuzzleCardSorting.SortParam.SortType)value;
    }

	/// <summary>
	/// 無限パズルのカードソートタイプ保存
	/// </summary>
	/// <param name="sortType">保存する並び替えタイプ.</param>
	public void SaveInfinityCardSortType(InfinityPuzzleCardSorting.SortParam.SortType sortType)
	{
		Log.i("@@ SaveInfinityCardSortType("+sortType+")", "green");
		SetIntData((int)IntDataIndex.InfinityCardSortType, (int)sortType);
		LocalSave(true);
	}
	
	/// <summary>
	/// 無限パズルの初回プレイ状況取得
	/// 初回プレイでない場合.falseを返す
	/// </summary>
	/// <returns>初回プレイかどうか.</returns>
	public bool GetIsFirstPlayInfinityPuzzle(string key)
	{
		///無限パズルのイベントキーが保存されていない場合は初回実行とみなして.trueを返す。
		var eventKey = GetStringData ((int)StrDataIndex.InfintiyPuzzleEventKey);
		// No saved event key means the infinity puzzle has never been played, so it counts as a
		// first play.
		if (string.IsNullOrEmpty (eventKey)) {
			Log.i("@@ InfinityPuzzleEventKey(NULL)", "green");
			return true;
		}

		Log.i("@@ InfinityPuzzleEventKey("+eventKey+")", "green");
		//保存されているキーと、引数.keyが等しい場合.falseを返す。
		if (string.Equals (key, eventKey)) {
			// The saved key matches the current event, so it has been played before.
			return false;
		}

		// A different saved key belongs to another event, so this event counts as a first play.
		return true;
	}

	/// <summary>
	/// 無限パズルのイベント状況保存
	/// </summary>
	/// <param name="key">保存するイベントキー.</param>
	public void SaveInfinityPuzzleEventKey(string key)
	{
		Log.i("@@ SaveInfinityPuzzleEventKey("+key+")", "green");
		SetStringData((int)StrDataIndex.InfintiyPuzzleEventKey, key);
		LocalSave(true);
	}

	/// <summary>
	/// 表示済みパーツ変更通知対象商品IDリストを取得
	/// 保存されていない場合は、空のリストを返す。
	/// </summary>
	/// <returns>表示済みのパーツ変更先商品IDリストを返す</returns>
	public List<int> GetCheckedPartsProductIdList()
	{
		List<int> idList = new List<int>();
		string save = GetStringData((int)StrDataIndex.CheckedPartsProductIdList);
		if (string.IsNullOrEmpty (save)) {
			return idList;
		}

		// The stored text is a comma-separated list such as "3,10,25", giving [3, 10, 25]; any
		// entry that is not an integer makes int.Parse throw.
		string[] productIds = save.Split(new char[] {','});
		foreach(string productId in productIds){
			idList.Add(int.Parse(productId));
		}
		
		return idList;
	}

	/// <summary>
	/// 表示済みパーツ変更通知対象商品IDリストを保存
	/// </summary>
	/// <param name="idList">保存する商品IDリスト.</param>
	public void SaveCheckedPartsProductIdList(List<int> idList)
	{
		// A null or empty list leaves the stored list untouched instead of clearing it.
		if (idList == null || idList.Count <= 0) {
			return;
		}
		
		string save = string.Empty;
		// Builds the same comma-separated format that GetCheckedPartsProductIdList parses, for
		// example [3, 10, 25] becomes "3,10,25".
		save += idList[0].ToString();
		for (int i = 1; i < idList.Count; ++i) {
			save += string.Format (",{0}", idList [i]);
		}

		SetStringData((int)StrDataIndex.CheckedPartsProductIdList, save);
		LocalSave(true);
	}

    /// <summary>
    /// ローカル保存データのキー取得
    /// </summary>
    protected override string GetSaveDataKey()
    {
        return SAVE_KEY_PLAYER_DATA;
    }
}
