/*
 * Sends requests to the game server through the ApiDataManager singleton for characters, events,
 * friends, gacha, shops, maps, missions, presents, puzzles, SNS links, tutorials and user data.
 * Most public methods fill parameter dictionaries and collect them in a list whose entries line up
 * by position with the API names passed to FetchApi; a null entry holds the slot of an API that
 * takes no parameter. They return the int that FetchApi gives back, and guarded methods return -1
 * when they send nothing. Each private On… handler acts only on HTTP_REQUEST_EVENT.COMPLETE and
 * calls ResponseUnpack once per API name, so data from one packet is fed into the shared stores.
 * The CallAPI family instead parses the reply itself and passes typed results, with an error flag,
 * to a caller's delegate. Puzzle start, continue and finish must come in a set order, which a
 * static status enforces across all instances.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Instances keep only the pending login bonus callback. The puzzle connection status and the boot
/// time are static, so every Connections object sees and changes the same values, including the
/// extra instance that TutorialStepUpdate creates.
/// </summary>
public class Connections
{

    //=========================================================================
    // Fetch APIs
    //=========================================================================

    public int FetchCharacterCollection(bool isSkillLevelMax = true)
    {
        // The single parameter entry lines up with character_collection, the only API requested
        // here. The flag defaults to true when the caller passes nothing.
        Dictionary<string, object> param = ApiDataManager.RequestParam();
        param["is_skill_level_max"] = isSkillLevelMax;
        List<IDictionary> paramList = ApiDataManager.RequestParams();
        paramList.Add(param);

        // The int from FetchApi identifies the request; OnFinishTutorialPuzzle passes a value of
        // the same kind to HTTP.PacketCanceled and HTTP.PacketSuccession.
        return ApiDataManager.GetInstance().FetchApi(paramList.ToArray(), OnFetchCardCollection, AppDefine.ApiDefine.character_collection);
    }

    /// <summary>
    /// The handler ignores every event other than COMPLETE, so a failed or cancelled request
    /// unpacks nothing. The handlers below follow the same rule.
    /// </summary>
    private void OnFetchCardCollection(HTTP_REQUEST_EVENT req, HTTPPacket packet) {
        if(req == HTTP_REQUEST_EVENT.COMPLETE) {
            ApiDataManager.GetInstance().ResponseUnpack(AppDefine.ApiDefine.character_collection , packet );
        }
    }

    public int FetchCharacterInfo(bool isSkillLevelMax = true) {
        Dictionary<string, object> param = ApiDataManager.RequestParam();
        param["is_skill_level_max"] = isSkillLevelMax;
        List<IDictionary> paramList = ApiDataManager.RequestParams();
        paramList.Add(param);
        // One request asks for three APIs but carries one parameter entry, which lines up with
        // character_collection; character_main and character_party get no entry. The handler
        // unpacks all three from the same packet in request order.
        return ApiDataManager.GetInstance().FetchApi(paramList.ToArray(),OnFetchCharacterInfo, 
            AppDefine.ApiDefine.character_collection,
            AppDefine.ApiDefine.character_main,
            AppDefine.ApiDefine.character_party);
    }
    private void OnFetchCharacterInfo(HTTP_REQUEST_EVENT req, HTTPPacket packet) {
        if(req == HTTP_REQUEST_EVENT.COMPLETE) {
            ApiDataManager.GetInstance().ResponseUnpack(AppDefine.ApiDefine.character_collection, packet);
            ApiDataManager.GetInstance().ResponseUnpack(AppDefine.ApiDefine.character_main, packet);
            ApiDataManager.GetInstance().ResponseUnpack(AppDefine.ApiDefine.character_party, packet);

        }
    }

    public int FetchCards() {
        // Passing null instead of a parameter array sends character_list with no parameters. Every
        // Fetch method below that takes no arguments follows this pattern.
        return ApiDataManager.GetInstance().FetchApi(null, OnFetchCards, AppDefine.ApiDefine.character_list);
    }
    private void OnFetchCards(HTTP_REQUEST_EVENT req, HTTPPacket packet) {
        if(req == HTTP_REQUEST_EVENT.COMPLETE) {
            ApiDataManager.GetInstance().ResponseUnpack(AppDefine.ApiDefine.character_list , packet);
        }
    }

    public int FetchCharacterMain () {
        // player_idはつけずに、まずは取ってくる
        return ApiDataManager.GetInstance().FetchApi(null, OnFetchCharacterMain , AppDefine.ApiDefine.character_main);
    }
    private void OnFetchCharacterMain(HTTP_REQUEST_EVENT req , HTTPPacket packet) {
        if(req == HTTP_REQUEST_EVENT.COMPLETE) {
            ApiDataManager.GetInstance().ResponseUnpack(AppDefine.ApiDefine.character_main , packet );
        }
    }

    public int UpdateCharacterMain(int charaId) {
        Dictionary<string , object> param = ApiDataManager.RequestParam();
        param["chara_id"] = charaId;
        List<IDictionary> paramList = ApiDataManager.RequestParams() ;
        paramList.Add(param) ;

        // chara_id is the only parameter. OnUpdateCharacterMain has an empty body, so nothing from
        // this reply is unpacked here.
        return ApiDataManager.GetInstance().FetchApi( paramList.ToArray() , OnUpdateCharacterMain , AppDefine.ApiDefine.character_main_update );
    }
    private void OnUpdateCharacterMain (HTTP_REQUEST_EVENT req , HTTPPacket packet) {
    }

    public int UpdateNewCharacterState(List<int> charaId) {
        Dictionary<string, object> param = ApiDataManager.RequestParam();
        // The whole List<int> is stored under the single chara_id key, so a list such as [3, 7]
        // travels as one value in one request. OnEmptyCallback discards the reply.
        param["chara_id"] = charaId;
        List<IDictionary> paramList = ApiDataManager.RequestParams() ;
        paramList.Add(param) ;
        return ApiDataManager.GetInstance().FetchApi( paramList.ToArray() , OnEmptyCallback , AppDefine.ApiDefine.character_new_checked_update );
    }

    /// <summary>
    /// Do-nothing handler for requests whose reply needs no unpacking. It returns on every event.
    /// </summary>
    private void OnEmptyCallback (HTTP_REQUEST_EVENT req , HTTPPacket packet) {
        
    }


    public int FetchCharacterParty() {
        return ApiDataManager.GetInstance().FetchApi(null, OnFetchCharacterParty, AppDefine.ApiDefine.character_party);
    }
    private void OnFetchCharacterParty(HTTP_REQUEST_EVENT req, HTTPPacket packet) {
        if(req == HTTP_REQUEST_EVENT.COMPLETE) {
            ApiDataManager.GetInstance().ResponseUnpack(AppDefine.ApiDefine.character_party , packet );
        }
    }

    public int UpdateCharacterParty(List<int> charaId) {
        Dictionary<string, object> param = ApiDataManager.RequestParam();
        param["chara_id"] = charaId;
        List<IDictionary> paramList = ApiDataManager.RequestParams() ;
        paramList.Add(param) ;
        // No handler is passed, so this class unpacks nothing from the character_party_update
        // reply. FetchCharacterParty is the method that unpacks character_party.
        return ApiDataManager.GetInstance().FetchApi( paramList.ToArray() , null, AppDefine.ApiDefine.character_party_update );
    }

    public int CallAPIRaw(AppDefine.ApiDefine api , CallbackReceiveRaw callback , IDictionary param = null) {
        IDictionary[] parameters = null;
        // The optional dictionary is wrapped in a one-element array, or null is sent when there is
        // none. The same wrapping is repeated in every CallAPI variant below.
        if( param != null ) parameters = new IDictionary[]{param};

        // The lambda logs the raw response first. On COMPLETE, if a callback exists, it turns the
        // response for this api into an IDictionary with Helper.GetDataRawFromResponseJson and
        // reports isError false. Any other event reports (null, true). With a null callback the
        // reply is only logged.
        return ApiDataManager.GetInstance().FetchApi_UseDicParam(parameters , (HTTP_REQUEST_EVENT req , HTTPPacket packet) => {
            Debug.Log(packet.response);
            if(req == HTTP_REQUEST_EVENT.COMPLETE) {
                if( callback != null ) {
                    IDictionary response = Helper.GetDataRawFromResponseJson(api , (string)packet.response);
                    callback(response , false);
                }
            } else {
                if( callback != null ) callback(null , true);
            }
        } , api);
    }
    public int CallAPI<T>(AppDefine.ApiDefine api , CallbackReceiveList<T> callback , Dictionary<string, object> param = null) {
        IDictionary[] parameters = null;
        if( param != null ) parameters = new IDictionary[]{param};

        // This variant follows the same flow as CallAPIRaw but parses the reply into a List<T>
        // with Helper.GetDataListFromResponseJson. The compiler picks between this and the
        // single-value overload below by the delegate type of the callback.
        return ApiDataManager.GetInstance().FetchApi_UseDicParam(parameters , (HTTP_REQUEST_EVENT req , HTTPPacket packet) => {
            Debug.Log(packet.response);
            if(req == HTTP_REQUEST_EVENT.COMPLETE) {
                if( callback != null ) {
                    List<T> response = Helper.GetDataListFromResponseJson<T>(api , (string)packet.response);
                    callback(response , false);
                }
            } else {
                if( callback != null ) callback(null , true);
            }
        } , api);
    }
    public int CallAPIAndUpdateUserInfo<T>(AppDefine.ApiDefine api , CallbackReceiveList<T> callback , Dictionary<string, object> param = null) {
        IDictionary[] parameters = null;
        if( param != null ) parameters = new IDictionary[]{param};

        // This variant also requests user_info. On COMPLETE the callback receives the parsed list
        // first, and only after it returns is user_info unpacked from the same packet. Both steps
        // sit inside the null-callback check, so with no callback user_info is not unpacked.
        return ApiDataManager.GetInstance().FetchApi_UseDicParam(parameters , (HTTP_REQUEST_EVENT req , HTTPPacket packet) => {
            if(req == HTTP_REQUEST_EVENT.COMPLETE) {
                if( callback != null ) {
                    List<T> response = Helper.GetDataListFromResponseJson<T>(api , (string)packet.response);
                    callback(response , false);
                    ApiDataManager.GetInstance().ResponseUnpack(AppDefine.ApiDefine.user_info , packet); 
                }
            } else {
                if( callback != null ) callback(null , true);
            }
        } , api , AppDefine.ApiDefine.user_info );
    }
    public int CallAPIAnd_PresentReceive<T>(AppDefine.ApiDefine api , CallbackReceiveList<T> callback , Dictionary<string, object> param = null) {
        IDictionary[] parameters = null;
        if( param != null ) parameters = new IDictionary[]{param};

        // This variant requests user_info, item_list, pinbatch_list and present_count along with
        // the given api. On COMPLETE it unpacks item_list, pinbatch_list and present_count before
        // the callback and user_info after it. A null callback skips all four unpacks.
        return ApiDataManager.GetInstance().FetchApi_UseDicParam(parameters , (HTTP_REQUEST_EVENT req , HTTPPacket packet) => {
            if(req == HTTP_REQUEST_EVENT.COMPLETE) {
                if( callback != null ) {
                    ApiDataManager.GetInstance().ResponseUnpack(AppDefine.ApiDefine.item_list , packet); 
                    ApiDataManager.GetInstance().ResponseUnpack(AppDefine.ApiDefine.pinbatch_list , packet);
                    ApiDataManager.GetInstance().ResponseUnpack(AppDefine.ApiDefine.present_count , packet);
                    List<T> response = Helper.GetDataListFromResponseJson<T>(api , (string)packet.response);
                    callback(response , false);
                    ApiDataManager.GetInstance().ResponseUnpack(AppDefine.ApiDefine.user_info , packet); 
                }
            } else {
                if( callback != null ) callback(null , true);
            }
        } , api , AppDefine.ApiDefine.user_info , AppDefine.ApiDefine.item_list , AppDefine.ApiDefine.pinbatch_list , AppDefine.ApiDefine.present_count );
    }

    public int CallAPI<T>(AppDefine.ApiDefine api , CallbackReceiveOneData<T> callback , Dictionary<string, object> param = null) {
        IDictionary[] parameters = null;
        if( param != null ) parameters = new IDictionary[]{param};

        // This single-value overload parses one value with Helper.GetOneDataFromResponseJson<T>.
        // On failure it reports default(T), for example false for bool or null for a reference
        // type, together with isError true.
        return ApiDataManager.GetInstance().FetchApi_UseDicParam(parameters , (HTTP_REQUEST_EVENT req , HTTPPacket packet) => {
            if(req == HTTP_REQUEST_EVENT.COMPLETE) {
                if( callback != null ) {
                    T response = Helper.GetOneDataFromResponseJson<T>(api , (string)packet.response);
                    callback(response , false);
                }
            } else {
                if( callback != null ) callback(default(T) , true);
            }
        } , api );
    }

    public int CallTwoAPI<T>(List<AppDefine.ApiDefine> apiList , CallbackReceiveList<T> callback , Dictionary<string, object> param = null) {
        IDictionary[] parameters = null;
        // apiList must hold at least two names, because apiList[0] and apiList[1] are read when
        // the request is built and the List indexer throws ArgumentOutOfRangeException for fewer.
        // Names after the second are ignored, and the optional param lines up only with the first
        // API.
        if( param != null ) parameters = new IDictionary[]{param};

        return ApiDataManager.GetInstance().FetchApi_UseDicParam(parameters , (HTTP_REQUEST_EVENT req , HTTPPacket packet) => {
            if(req == HTTP_REQUEST_EVENT.COMPLETE) {
                // The second API is unpacked into the shared store whether or not a callback
                // exists. Only the first API is parsed into a list and handed to the callback.
                ApiDataManager.GetInstance().ResponseUnpack(apiList[1] , packet);
                if( callback != null ) {
                    List<T> response = Helper.GetDataListFromResponseJson<T>(apiList[0] , (string)packet.response);
                    callback(response , false);
                }
            } else {
                if( callback != null ) callback(null , true);
            }
        } , apiList[0] , apiList[1]  );
    }

    public int FetchCustomMapInfo(int mapId = 1) {
        // map_id defaults to 1. Its dictionary lines up with map_location_list, while
        // map_object_list is requested without a parameter; OnFetchCustomMapInfo unpacks both.
        Dictionary<string, object> param = ApiDataManager.RequestParam();
        param["map_id"] = mapId;
        List<IDictionary> paramList = ApiDataManager.RequestParams();
        paramList.Add(param);

        return ApiDataManager.GetInstance().FetchApi(paramList.ToArray(), OnFetchCustomMapInfo,
            AppDefine.ApiDefine.map_location_list,
            AppDefine.ApiDefine.map_object_list);
    }
    private void OnFetchCustomMapInfo(HTTP_REQUEST_EVENT req, HTTPPacket packet) {
        if(req == HTTP_REQUEST_EVENT.COMPLETE) {
            ApiDataManager.GetInstance().ResponseUnpack(AppDefine.ApiDefine.map_location_list, packet);
            ApiDataManager.GetInstance().ResponseUnpack(AppDefine.ApiDefine.map_object_list, packet);
        }
    }

    public int RequestEmpty(CallbackReceiveOneData<bool> cb) {
        // Goes through the single-value CallAPI overload, so cb receives a bool parsed from the
        // reply, or false with isError true when the request does not complete.
        return this.CallAPI<bool>( AppDefine.ApiDefine.empty , cb );
    }


    //------------------------------------------------
    // イベント情報取得(まとめ)
    //------------------------------------------------
    [Obsolete("EventTopResource.Downloadを利用して実装してください。")]
    public int FetchActiveEventInitInfo(AppDefine.EventType category, int game_id, int shop_id) {
        // Parameters and API names are built in two parallel lists, kept in step so that entry i
        // of one belongs to entry i of the other. With shop_id 0 and the stage list already
        // cached, the request has two entries: event_point and event_reward_info_list, both with
        // the game_id dictionary. With shop_id 5 and no cached list it grows to four, adding
        // payment_list_item and stage_list.
        List<AppDefine.ApiDefine> rc_api = new List<AppDefine.ApiDefine>();
        Dictionary<string, object> param = ApiDataManager.RequestParam();
        List<IDictionary> paramList = ApiDataManager.RequestParams();

        param["game_id"] = game_id;
        paramList.Add(param);
        rc_api.Add(AppDefine.ApiDefine.event_point);

        // The same dictionary object is added a second time, so event_point and
        // event_reward_info_list share one game_id parameter. Changing it after this point would
        // change both entries.
        paramList.Add(param);
        rc_api.Add(AppDefine.ApiDefine.event_reward_info_list);

        if(shop_id > 0) {
            // A fresh dictionary is taken before shop_id is set, so the game_id dictionary already
            // in the list is left unchanged. object_kind_list is sent as an explicit null.
            param = ApiDataManager.RequestParam();
            param["shop_id"] = shop_id;
            param["object_kind_list"] = null;

            paramList.Add(param);
            rc_api.Add(AppDefine.ApiDefine.payment_list_item);
        }

        // stage_list is requested only when StageList holds no stage list for this category and
        // game id, so a list that is already stored is not requested again here.
        if( StageList.GetInstance().GetStageListInEvent((int)category , game_id) == null ) {
            IDictionary param_stage = StageListRequestParam.CreateRequestParam(category , game_id , 0 , 0);
            paramList.Add(param_stage);
            rc_api.Add(AppDefine.ApiDefine.stage_list);
        }
        return ApiDataManager.GetInstance().FetchApi(paramList.ToArray(), OnFetchActiveEventInitInfo, rc_api.ToArray());
    }
    [Obsolete("EventTopResource.Downloadを利用して実装してください。")]
    private void OnFetchActiveEventInitInfo(HTTP_REQUEST_EVENT req, HTTPPacket packet) {
        if(req == HTTP_REQUEST_EVENT.COMPLETE) {
            ApiDataManager.GetInstance().ResponseUnpack(AppDefine.ApiDefine.event_point, packet);
            ApiDataManager.GetInstance().ResponseUnpack(AppDefine.ApiDefine.payment_list_item, packet);
            ApiDataManager.GetInstance().ResponseUnpack(AppDefine.ApiDefine.stage_list, packet);
            ApiDataManager.GetInstance().ResponseUnpack(AppDefine.ApiDefine.event_reward_info_list, packet);
        }
    }

    //------------------------------------------------
    // IPステージの報酬一覧
    //------------------------------------------------
    [Obsolete("EventTopResource.Downloadを利用して実装してください。")]
    public int FetchIPStageRewardList(int game_id) {
        // The single parameter is built by StageRewardInfoListRequestParam with the IP event type
        // and the given game id, and it lines up with stage_reward_info_list.
        IDictionary paramIPStageRewardList = StageRewardInfoListRequestParam.CreateRequestParam(AppDefine.EventType.IP, game_id);
        List<IDictionary> paramList = ApiDataManager.RequestParams();
        paramList.Add(paramIPStageRewardList);
        return ApiDataManager.GetInstance().FetchApi(paramList.ToArray(), OnFetchIPStageRewardList, AppDefine.ApiDefine.stage_reward_info_list);
    }

    [Obsolete("EventTopResource.Downloadを利用して実装してください。")]
    private void OnFetchIPStageRewardList(HTTP_REQUEST_EVENT req, HTTPPacket packet) {
        if(req == HTTP_REQUEST_EVENT.COMPLETE) {
            ApiDataManager.GetInstance().ResponseUnpack(AppDefine.ApiDefine.stage_reward_info_list, packet);
        }
    }

    //------------------------------------------------
    // ドロップポイントの報酬一覧
    //------------------------------------------------
    [Obsolete("EventTopResource.Downloadを利用して実装してください。")]
    public int FetchDropPointRewardList(int game_id) {
        Dictionary<string, object> param = ApiDataManager.RequestParam();
        // game_id is sent to event_reward_info_list alone. FetchEventPoint and
        // FetchActiveEventInitInfo ask for the same API together with others.
        param["game_id"] = game_id;
        List<IDictionary> paramList = ApiDataManager.RequestParams();
        paramList.Add(param);
        return ApiDataManager.GetInstance().FetchApi(paramList.ToArray(), OnFetchDropPointRewardList, AppDefine.ApiDefine.event_reward_info_list);
    }

    [Obsolete("EventTopResource.Downloadを利用して実装してください。")]
    private void OnFetchDropPointRewardList(HTTP_REQUEST_EVENT req, HTTPPacket packet) {
        if(req == HTTP_REQUEST_EVENT.COMPLETE) {
            ApiDataManager.GetInstance().ResponseUnpack(AppDefine.ApiDefine.event_reward_info_list, packet);
        }
    }
    //------------------------------------------------
    // イベント報酬情報一覧取得(まとめ)
    //------------------------------------------------
    /// <summary>
    /// イベント報酬情報一覧取得とマイイベントランキング情報の取得をまとめて行う
    /// 削除する
    /// </summary>
    /// <param name="game_id"></param>
    /// <returns></returns>
    [Obsolete("EventTopResource.Downloadを利用して実装してください。")]
    public int FetchRewardAndMyRank(int game_id) {
        Dictionary<string, object> param = ApiDataManager.RequestParam();
        param["game_id"] = game_id;
        List<IDictionary> paramList = ApiDataManager.RequestParams();
        // The one game_id dictionary is added three times, so each of the three APIs below gets it
        // in its own slot.
        paramList.Add(param);
        paramList.Add(param);
        paramList.Add(param);
        return ApiDataManager.GetInstance().FetchApi(paramList.ToArray(), OnFetchRewardAndMyRank,
            AppDefine.ApiDefine.event_next_reward_point,
            AppDefine.ApiDefine.myrank_list_event,
            AppDefine.ApiDefine.event_reward_info_list);
    }
    /// <summary>
    /// RankingResourceを利用して実装してください
    /// </summary>
    /// <param name="packet"></param>
    [Obsolete("EventTopResource.Downloadを利用して実装してください。")]
    public void OnFetchRewardAndMyRank(HTTP_REQUEST_EVENT req, HTTPPacket packet) {
        if(req == HTTP_REQUEST_EVENT.COMPLETE) {
            ApiDataManager.GetInstance().ResponseUnpack(AppDefine.ApiDefine.event_next_reward_point, packet);
            ApiDataManager.GetInstance().ResponseUnpack(AppDefine.ApiDefine.myrank_list_event, packet);
            ApiDataManager.GetInstance().ResponseUnpack(AppDefine.ApiDefine.event_reward_info_list, packet);
            // After the three unpacks, BoardConnectionDone is set when a MapManager instance
            // exists. Without an instance the flag is skipped but the unpacks still happen.
            if(MapManager.instance != null) MapManager.instance.BoardConnectionDone = true;   // 接続が最後まで終わったフラグ to Mapシーンのドロップステージ
        }
    }

    /// <summary>
    /// RankingResourceを利用して実装してください
    /// イベント　自分のランキング情報呼び出し
    /// </summary>
    /// <param name="game_id"></param>
    /// <returns></returns>
    [Obsolete("EventTopResource.Downloadを利用して実装してください。")]
    public int FetchMyRank(int game_id) {
        Dictionary<string, object> param = ApiDataManager.RequestParam();
        param["game_id"] = game_id;
        List<IDictionary> paramList = ApiDataManager.RequestParams();
        paramList.Add(param);
        return ApiDataManager.GetInstance().FetchApi(paramList.ToArray(), OnFetchMyRank, AppDefine.ApiDefine.myrank_list_event);
    }
    [Obsolete("EventTopResource.Downloadを利用して実装してください。")]
    private void OnFetchMyRank(HTTP_REQUEST_EVENT req, HTTPPacket packet) {
        if(req == HTTP_REQUEST_EVENT.COMPLETE) {
            ApiDataManager.GetInstance().ResponseUnpack(AppDefine.ApiDefine.myrank_list_event, packet);
        }
    }

    /// <summary>
    /// RankingResourceを利用して実装してください
    /// </summary>
    /// <param name="viewType"></param>
    /// <param name="info"></param>
    /// <param name="limit"></param>
    /// <param name="offset"></param>
    /// <returns></returns>
    [Obsolete("EventTopResource.Downloadを利用して実装してください。")]
    public int FetchEventRankingList(EventRankingWindow.ViewType viewType , EventInfo info, int limit , int offset) {
        // The view type is stored on the EventRankingData singleton before the request goes out,
        // so it is already in place when the ranking_set_event reply is unpacked.
        EventRankingData.GetInstance().ranking_view_type = viewType;
        // RankingSetEventRequestParam builds the only parameter from the event info, limit and
        // offset. The parameter lines up with ranking_set_event.
        IDictionary param_ranking_set = RankingSetEventRequestParam.CreateRequestParam(info , limit , offset);
        List<IDictionary> paramList = ApiDataManager.RequestParams();
        paramList.Add(param_ranking_set);

        return ApiDataManager.GetInstance().FetchApi(paramList.ToArray(), OnFetchEventRankingList, AppDefine.ApiDefine.ranking_set_event);
    }
    [Obsolete("EventTopResource.Downloadを利用して実装してください。")]
    private void OnFetchEventRankingList(HTTP_REQUEST_EVENT req, HTTPPacket packet) {
        if(req == HTTP_REQUEST_EVENT.COMPLETE) {
            ApiDataManager.GetInstance().ResponseUnpack(AppDefine.ApiDefine.ranking_set_event, packet);
        }
    }
    //------------------------------------------------
    // イベント情報取得(まとめ)
    //------------------------------------------------
    [Obsolete("EventTopResource.Downloadを利用して実装してください。")]
    public int FetchEventPoint(int game_id, int shop_id) {
        // The two ids are logged with Log.i before the request is built. The request is the same
        // as FetchActiveEventInitInfo's, minus the stage_list part.
        Log.i("@@ FetchEventPoint:" + game_id + "/" + shop_id);

        // The same parallel-list rule applies: shop_id 0 gives two entries, and any positive
        // shop_id adds a third for payment_list_item with its own dictionary.
        List<AppDefine.ApiDefine> rc_api = new List<AppDefine.ApiDefine>();
        Dictionary<string, object> param = ApiDataManager.RequestParam();
        List<IDictionary> paramList = ApiDataManager.RequestParams();

        param["game_id"] = game_id;
        paramList.Add(param);
        rc_api.Add(AppDefine.ApiDefine.event_point);

        paramList.Add(param);
        rc_api.Add(AppDefine.ApiDefine.event_reward_info_list);

        if(shop_id > 0) {
            param = ApiDataManager.RequestParam();
            param["shop_id"] = shop_id;
            param["object_kind_list"] = null;

            paramList.Add(param);
            rc_api.Add(AppDefine.ApiDefine.payment_list_item);
        }

        return ApiDataManager.GetInstance().FetchApi(paramList.ToArray(), OnFetchEventPoint, rc_api.ToArray());
    }
    [Obsolete("EventTopResource.Downloadを利用して実装してください。")]
    private void OnFetchEventPoint(HTTP_REQUEST_EVENT req, HTTPPacket packet) {
        if(req == HTTP_REQUEST_EVENT.COMPLETE) {
            ApiDataManager.GetInstance().ResponseUnpack(AppDefine.ApiDefine.event_point, packet);
            ApiDataManager.GetInstance().ResponseUnpack(AppDefine.ApiDefine.payment_list_item, packet);
            ApiDataManager.GetInstance().ResponseUnpack(AppDefine.ApiDefine.event_reward_info_list, packet);
        }
    }

    /// <summary>
    /// RankingResourceを利用して実装してください
    /// でも使われていないかも
    /// </summary>
    /// <param name="game_id"></param>
    /// <returns></returns>
    [Obsolete("EventTopResource.Downloadを利用して実装してください。")]
    public int ReceiveEventReward(int game_id) {
        Dictionary<string, object> param = ApiDataManager.RequestParam();
        param["game_id"] = game_id;
        List<IDictionary> paramList = ApiDataManager.RequestParams();
        // The game_id dictionary fills the first three slots, for event_point, event_reward and
        // myrank_list_event.
        paramList.Add(param);
        paramList.Add(param);
        paramList.Add(param);
        // For a point stage, a null holds the user_info slot and the dictionary fills a fifth slot
        // for event_next_reward_point, giving five entries for five APIs. Otherwise three entries
        // are sent for four APIs, and user_info gets none.
        if(PuzzleStageSelectInfo.GetInstance().IsPointStage) {
            paramList.Add(null);
            paramList.Add(param);
            return ApiDataManager.GetInstance().FetchApi(paramList.ToArray(), OnReceiveEventReward,
                AppDefine.ApiDefine.event_point,
                AppDefine.ApiDefine.event_reward,
                AppDefine.ApiDefine.myrank_list_event,
                AppDefine.ApiDefine.user_info,
                AppDefine.ApiDefine.event_next_reward_point);
        } else {
            return ApiDataManager.GetInstance().FetchApi(paramList.ToArray(), OnReceiveEventReward,
                AppDefine.ApiDefine.event_point,
                AppDefine.ApiDefine.event_reward,
                AppDefine.ApiDefine.myrank_list_event,
                AppDefine.ApiDefine.user_info);
        }
    }
    /// <summary>
    /// RankingResourceを利用して実装してください
    /// でも実際に使われていないかも
    /// </summary>
    /// <param name="packet"></param>
    [Obsolete("EventTopResource.Downloadを利用して実装してください。")]
    private void OnReceiveEventReward(HTTP_REQUEST_EVENT req, HTTPPacket packet) {
        if(req == HTTP_REQUEST_EVENT.COMPLETE) {
            ApiDataManager.GetInstance().ResponseUnpack(AppDefine.ApiDefine.event_point, packet);
            ApiDataManager.GetInstance().ResponseUnpack(AppDefine.ApiDefine.event_reward, packet);
            ApiDataManager.GetInstance().ResponseUnpack(AppDefine.ApiDefine.myrank_list_event, packet);
            ApiDataManager.GetInstance().ResponseUnpack(AppDefine.ApiDefine.user_info, packet);
            // The extra unpack depends on IsPointStage read again when the reply arrives, not on
            // the value used when the request was built. The two reads agree only if the flag did
            // not change in between.
            if(PuzzleStageSelectInfo.GetInstance().IsPointStage) {
                ApiDataManager.GetInstance().ResponseUnpack(AppDefine.ApiDefine.event_next_reward_point, packet);
            }
        }
    }

    /// <summary>
    /// RankingResourceを利用して実装してください
    /// 賞品受取A
    /// </summary>
    /// <param name="game_id"></param>
    /// <returns></returns>
    [Obsolete("EventTopResource.Downloadを利用して実装してください。")]
    public int ReceiveVillainsReward(int game_id) {
        Dictionary<string, object> param = ApiDataManager.RequestParam();
        // game_id lines up with event_reward; user_info is requested alongside with no entry, and
        // the handler unpacks both.
        param["game_id"] = game_id;
        List<IDictionary> paramList = ApiDataManager.RequestParams();
        paramList.Add(param);

        return ApiDataManager.GetInstance().FetchApi(paramList.ToArray(), OnReceiveVillainsReward,
            AppDefine.ApiDefine.event_reward,
            AppDefine.ApiDefine.user_info);
    }
    /// <summary>
    /// RankingResourceを利用して実装してください
    /// </summary>
    /// <param name="packet"></param>
    [Obsolete("EventTopResource.Downloadを利用して実装してください。")]
    private void OnReceiveVillainsReward(HTTP_REQUEST_EVENT req, HTTPPacket packet) {
        if(req == HTTP_REQUEST_EVENT.COMPLETE) {
            ApiDataManager.GetInstance().ResponseUnpack(AppDefine.ApiDefine.event_reward, packet);
            ApiDataManager.GetInstance().ResponseUnpack(AppDefine.ApiDefine.user_info, packet);
        }
    }


    /// <summary>
    /// RankingResourceを利用して実装してください
    /// </summary>
    /// <param name="game_id"></param>
    /// <param name="step"></param>
    /// <returns></returns>
    [Obsolete("EventTopResource.Downloadを利用して実装してください。")]
    public int UpdateEventProgress(int game_id, int step) {
        // The static EventProgressUpdateResponseParam.m_Response is cleared before sending, so no
        // value from an earlier call stays in it while this request is pending.
        EventProgressUpdateResponseParam.m_Response = null;

        // EventProgressUpdateRequestParam builds the only parameter from the game id and step, and
        // it lines up with event_progress_update.
        IDictionary param = EventProgressUpdateRequestParam.CreateRequestParam(game_id, step);
        List<IDictionary> paramList = ApiDataManager.RequestParams();
        paramList.Add(param);

        return ApiDataManager.GetInstance().FetchApi(paramList.ToArray(), OnUpdateEventProgress, AppDefine.ApiDefine.event_progress_update);
    }

    /// <summary>
    /// RankingResourceを利用して実装してください
    /// </summary>
    /// <param name="packet"></param>
    [Obsolete("EventTopResource.Downloadを利用して実装してください。")]
    private void OnUpdateEventProgress(HTTP_REQUEST_EVENT req, HTTPPacket packet) {
        if(req == HTTP_REQUEST_EVENT.COMPLETE) {
            ApiDataManager.GetInstance().ResponseUnpack(AppDefine.ApiDefine.event_progress_update, packet);
        }
    }


    //------------------------------------------------
    // イベントステージ情報取得
    //------------------------------------------------
    public int FetchEventStageInfo(AppDefine.EventType category, int eventId, int worldId, int areaId, int stageId) {
        // Returns -1 without a request when EventStageInfo already holds info for this event and
        // stage. Each stage is therefore requested only while no info for it is stored.
        if(EventStageInfo.GetInfo(eventId, stageId) != null) return -1;

        Dictionary<string, object> param = ApiDataManager.RequestParam();
        // The category enum is sent as its int value in one dictionary together with the four ids.
        param["category"] = (int)category;
        param["event_id"] = eventId;
        param["world_id"] = worldId;
        param["area_id"] = areaId;
        param["stage_id"] = stageId;
        List<IDictionary> paramList = ApiDataManager.RequestParams();
        paramList.Add(param);
        return ApiDataManager.GetInstance().FetchApi(paramList.ToArray(), OnFetchEventStageInfo, AppDefine.ApiDefine.event_stage_info);
    }
    private void OnFetchEventStageInfo(HTTP_REQUEST_EVENT req, HTTPPacket packet) {
        if(req == HTTP_REQUEST_EVENT.COMPLETE) {
            ApiDataManager.GetInstance().ResponseUnpack(AppDefine.ApiDefine.event_stage_info, packet);
        }
    }


    //------------------------------------------------
    // イベントでイベント管理テーブルからイベント情報を取得する
    //------------------------------------------------
    public int FetchEventMapObjectInfo(int eventId) {
        Log.i("@@ FetchEventMapObjectInfo:" + eventId);

        Dictionary<string, object> param = ApiDataManager.RequestParam();
        List<IDictionary> paramList = ApiDataManager.RequestParams();

        // event_id lines up with event_map_object_info, the only API in this request.
        param["event_id"] = eventId;
        paramList.Add(param);

        return ApiDataManager.GetInstance().FetchApi(paramList.ToArray(), OnFetchEventMapObjectInfo, AppDefine.ApiDefine.event_map_object_info);

    }
    private void OnFetchEventMapObjectInfo(HTTP_REQUEST_EVENT req, HTTPPacket packet) {
        if(req == HTTP_REQUEST_EVENT.COMPLETE) {
            ApiDataManager.GetInstance().ResponseUnpack(AppDefine.ApiDefine.event_map_object_info, packet);
        }
    }

    //=========================================================================
    // フレンド一覧取得
    //=========================================================================
    public int FriendList_GetAllFriend(CallbackReceiveList<FriendInfoSer> callback) {
        // Parses friend_list into FriendInfoSer items through the list overload of CallAPI, with
        // no parameters.
        return this.CallAPI(AppDefine.ApiDefine.friend_list, callback);
    }

    //=========================================================================
    // フレンド削除
    //=========================================================================
    public int FriendList_Delete(CallbackReceiveOneData<bool> callback) {
        // Calls friend_delete with no parameters. Friend_Release calls the same API with a
        // target_user_id.
        return this.CallAPI(AppDefine.ApiDefine.friend_delete, callback);
    }

    //=========================================================================
    // フレンド申請
    //=========================================================================
    public int FriendList_Request(int target_user_id, CallbackReceiveOneData<bool> callback) {
        Dictionary<string, object> param = ApiDataManager.RequestParam();
        param["target_user_id"] = target_user_id;
        // target_user_id is the only key. The single-value overload parses the reply as a bool.
        return this.CallAPI(AppDefine.ApiDefine.friend_request, callback , param);
    }

    //=========================================================================
    // フレンド申請認証
    //=========================================================================
    public int FriendList_Request_Auth(int target_user_id , bool auth_flag , CallbackReceiveOneData<bool> callback) {
        Dictionary<string, object> param = ApiDataManager.RequestParam();
        param["target_user_id"] = target_user_id;
        // auth_flag is sent as given, next to the target user id, in one dictionary for
        // friend_request_auth.
        param["auth_flag"] = auth_flag;
        return this.CallAPI(AppDefine.ApiDefine.friend_request_auth, callback , param);
    }

    //=========================================================================
    // フレンド申請削除
    // 他者が送ったフレンド申請を削除（許可しない）
    //=========================================================================
    public int FriendList_Request_Delete(int target_user_id, CallbackReceiveOneData<bool> callback)
    {
        Dictionary<string, object> param = ApiDataManager.RequestParam();
        param["target_user_id"] = target_user_id;
        // This call sends the target to friend_request_delete; friend_delete is the API that
        // Friend_Release calls.
        return this.CallAPI(AppDefine.ApiDefine.friend_request_delete, callback, param);
    }

	//=========================================================================
	// フレンド申請受取一覧
	//=========================================================================
    public int FriendList_Request_ReceiveList(CallbackReceiveList<FriendInfoSer> callback) {
        return this.CallAPI(AppDefine.ApiDefine.friend_request_receive_list, callback);
    }
    public int FetchFriendReceiveCount() {
        // Unlike the callback-based friend methods, this count goes into the shared store through
        // OnFetchFriendReceiveCount rather than to a caller's delegate.
        return ApiDataManager.GetInstance().FetchApi(null, OnFetchFriendReceiveCount, AppDefine.ApiDefine.friend_request_receive_count);
    }

    private void OnFetchFriendReceiveCount(HTTP_REQUEST_EVENT req, HTTPPacket packet) {
        if(req == HTTP_REQUEST_EVENT.COMPLETE) {
            ApiDataManager.GetInstance().ResponseUnpack(AppDefine.ApiDefine.friend_request_receive_count, packet);
        }
    }

    //=========================================================================
    // フレンド申請送信一覧
    //=========================================================================
    public int FriendList_Request_SendList(CallbackReceiveList<FriendInfoSer> callback) {
        // Parses friend_request_send_list into FriendInfoSer items, as the receive list above
        // does.
        return this.CallAPI(AppDefine.ApiDefine.friend_request_send_list, callback);
    }
    public int Friend_Search(string inputID, CallbackReceiveOneData<FriendSearchInfo> callback) {
        Dictionary<string, object> param = ApiDataManager.RequestParam();
        // The typed text is sent under name, with limit 1 and offset 0. The single-value overload
        // parses the reply into one FriendSearchInfo.
        param["name"] = inputID;
        param["limit"] = 1;
        param["offset"] = 0;
        return this.CallAPI(AppDefine.ApiDefine.friend_search, callback , param);
    }

    /// <summary>
    /// フレンドにハート送る
    /// </summary>
    /// <param name="target_user_id"></param>
    /// <param name="callback"></param>
    /// <returns></returns>
    public int Friend_SendHeart(int target_user_id , CallbackReceiveOneData<bool> callback) {
        Dictionary<string, object> param = ApiDataManager.RequestParam();
        param["target_user_id"] = target_user_id;
        // One target per call through present_heart, reported back as a bool.
        return this.CallAPI(AppDefine.ApiDefine.present_heart , callback , param);
    }


    /// <summary>
    /// フレンド全員にハート送る
    /// </summary>
    /// <param name="callback"></param>
    /// <returns></returns>
    public int Friend_SendHeartAll(CallbackReceiveList<string> callback) {
        // present_heart_all is sent with no parameters, and its reply is parsed as a list of
        // strings.
        return this.CallAPI(AppDefine.ApiDefine.present_heart_all , callback ) ;
    }

    /// <summary>
    /// フレンド解除
    /// </summary>
    /// <param name="target_user_id"></param>
    /// <param name="callback"></param>
    /// <returns></returns>
    public int Friend_Release(int target_user_id , CallbackReceiveOneData<bool> callback) {
        Dictionary<string, object> param = ApiDataManager.RequestParam();
        param["target_user_id"] = target_user_id;
        // The target goes to friend_delete, the same API that FriendList_Delete calls with no
        // parameters.
        return this.CallAPI(AppDefine.ApiDefine.friend_delete , callback , param);
    }

    //=========================================================================
    // ガチャリクエスト
    //=========================================================================
    public int GashaDo(int gashaId , int num , int ticket , bool isSkillLevelMax = true) {
        // Two dictionaries are built. The first holds gasha_id, num and ticket for gasha_do. The
        // second holds is_skill_level_max for character_collection, matching what
        // FetchCharacterCollection sends. user_info and item_list get no entry.
        Dictionary<string, object> param = ApiDataManager.RequestParam();
        param["gasha_id"] = gashaId;
        param["num"] = num;
        param["ticket"] = ticket;
        Dictionary<string, object> param2 = ApiDataManager.RequestParam();
        param2["is_skill_level_max"] = isSkillLevelMax;

        List<IDictionary> paramList = ApiDataManager.RequestParams();
        paramList.Add(param);
        paramList.Add(param2);

        return ApiDataManager.GetInstance().FetchApi(paramList.ToArray(), OnGashaDo,
            AppDefine.ApiDefine.gasha_do,
            AppDefine.ApiDefine.character_collection,
            AppDefine.ApiDefine.user_info,
            AppDefine.ApiDefine.item_list);
    }
    private void OnGashaDo(HTTP_REQUEST_EVENT req, HTTPPacket packet) {
        if(req == HTTP_REQUEST_EVENT.COMPLETE) {
            // The draw result, the updated collection, user info and items are all unpacked from
            // one packet, in the order they were requested.
            ApiDataManager.GetInstance().ResponseUnpack(AppDefine.ApiDefine.gasha_do, packet);
            ApiDataManager.GetInstance().ResponseUnpack(AppDefine.ApiDefine.character_collection, packet);
            ApiDataManager.GetInstance().ResponseUnpack(AppDefine.ApiDefine.user_info, packet);
            ApiDataManager.GetInstance().ResponseUnpack(AppDefine.ApiDefine.item_list, packet);
        }
    }

    public int FetchGashaList(int kind) {
        Dictionary<string, object> param = ApiDataManager.RequestParam();
        // kind is the only parameter, and it lines up with gasha_list.
        param["kind"] = kind;
        List<IDictionary> paramList = ApiDataManager.RequestParams();
        paramList.Add(param);
        return ApiDataManager.GetInstance().FetchApi(paramList.ToArray(), OnFetchGashaList, AppDefine.ApiDefine.gasha_list);
    }
    private void OnFetchGashaList(HTTP_REQUEST_EVENT req, HTTPPacket packet) {
        if(req == HTTP_REQUEST_EVENT.COMPLETE) {
            ApiDataManager.GetInstance().ResponseUnpack(AppDefine.ApiDefine.gasha_list, packet);
        }
    }

    //=========================================================================
    // ショップ (gems) 情報取得
    //=========================================================================
    public int FetchGemsShop() {
        // the packs' rows read the age limit too (GemSelectEndlessListItem.CheckOverNumAndPaymentLimit)
        return ApiDataManager.GetInstance().FetchApi(null, OnShopGemsFetch, AppDefine.ApiDefine.payment_list_gem, AppDefine.ApiDefine.payment_age_limit);
    }
    private void OnShopGemsFetch(HTTP_REQUEST_EVENT req, HTTPPacket packet) {
        if(req == HTTP_REQUEST_EVENT.COMPLETE) {
            // Both payment lists requested by FetchGemsShop are unpacked from the same packet.
            ApiDataManager.GetInstance().ResponseUnpack(AppDefine.ApiDefine.payment_list_gem, packet);
            ApiDataManager.GetInstance().ResponseUnpack(AppDefine.ApiDefine.payment_age_limit, packet);
        }
    }

    /// <summary>
    /// AppBootでGrecoServerに送信した時刻(UnixTime)
    /// </summary>
    static private int m_GrecoBootTime = 0;
    /// <summary>
    /// Read-only view of the boot time. It stays 0 until a RequestGrecoAppBoot reply has completed,
    /// and UpdateUserTutorial sends whatever value it holds at that moment.
    /// </summary>
    static public int GrecoBootTime { get { return m_GrecoBootTime; } }

    public int RequestGrecoAppBoot() {
        Dictionary<string, object> param = ApiDataManager.RequestParam();
        // The platform user id comes from Player.CreatePlatformId here, whereas
        // FetchLoginBonusAndRewards and UpdateUserTutorial use Player.GetPlatformId.
        param["platform_user_id"] = GamePlayData.GetInstance().Player.CreatePlatformId();
        List<IDictionary> paramList = ApiDataManager.RequestParams();
        paramList.Add(param);
        return ApiDataManager.GetInstance().FetchApi(paramList.ToArray(), OnRequestGrecoAppBoot, AppDefine.ApiDefine.greco_app_boot);
    }
    private void OnRequestGrecoAppBoot(HTTP_REQUEST_EVENT req, HTTPPacket packet)  {
        if(req == HTTP_REQUEST_EVENT.COMPLETE) {
            Log.i("OnRequestGrecoAppBoot BootDate(" + AppServerTimer.Instance.GetServerDate() + ")");
            // The stored time is the server date read when the reply is handled, converted by
            // DateUtils.GetUnixTime and narrowed to int by a cast. Nothing from the packet is
            // unpacked here.
            m_GrecoBootTime = (int)DateUtils.GetUnixTime(AppServerTimer.Instance.GetServerDate(), false);
        }
    }

    //=========================================================================
    // アイテム一覧取得
    //=========================================================================
    public int FetchUserItems(int type = 0) {
        IDictionary param = null;
        // With type 0 or less, the parameter stays null but is still added, so the list holds one
        // null entry lined up with item_list. With type 2, for example, a dictionary with type 2
        // is sent instead.
        if(type > 0) {
            param = ApiDataManager.RequestParam();
            param["type"] = type;
        }

        List<IDictionary> paramList = ApiDataManager.RequestParams();
        paramList.Add(param);
        return ApiDataManager.GetInstance().FetchApi(paramList.ToArray(), OnUserItemFetched, AppDefine.ApiDefine.item_list);
    }

    private void OnUserItemFetched(HTTP_REQUEST_EVENT req, HTTPPacket packet) {
        if(req == HTTP_REQUEST_EVENT.COMPLETE) {
            ApiDataManager.GetInstance().ResponseUnpack(AppDefine.ApiDefine.item_list, packet);
        }
    }

    //=========================================================================
    // ショップ情報取得
    //=========================================================================
    public int FetchShopItems(int shopID = 1, List<ObjKind> obj_kind_list = null) {
        Dictionary<string, object> param = ApiDataManager.RequestParam();
        // shop_id defaults to 1, and object_kind_list is sent as given, including null when the
        // caller passes none.
        param["shop_id"] = shopID;
        param["object_kind_list"] = obj_kind_list;
        List<IDictionary> paramList = ApiDataManager.RequestParams();
        paramList.Add(param);
        return ApiDataManager.GetInstance().FetchApi(paramList.ToArray(), OnShopItemsFetch, AppDefine.ApiDefine.payment_list_item);
    }
    private void OnShopItemsFetch(HTTP_REQUEST_EVENT req, HTTPPacket packet) {
        if(req == HTTP_REQUEST_EVENT.COMPLETE) {
            ApiDataManager.GetInstance().ResponseUnpack(AppDefine.ApiDefine.payment_list_item, packet);
        }
    }

    //=========================================================================
    // ログインボーナス＆ランキング報酬取得
    //=========================================================================
    public int FetchLoginBonusAndRewards() {
        Dictionary<string, object> param = ApiDataManager.RequestParam();
        // The platform id dictionary lines up with login_bonus. ranking_reward and present_count
        // are requested without parameters and unpacked from the same packet.
        param["platform_user_id"] = GamePlayData.GetInstance().Player.GetPlatformId();
        List<IDictionary> paramList = ApiDataManager.RequestParams();
        paramList.Add(param);
        return ApiDataManager.GetInstance().FetchApi(paramList.ToArray(), OnFetchLoginBonusAndRewards,
            AppDefine.ApiDefine.login_bonus,
            AppDefine.ApiDefine.ranking_reward,
            AppDefine.ApiDefine.present_count);
    }
    private void OnFetchLoginBonusAndRewards(HTTP_REQUEST_EVENT req, HTTPPacket packet) {
        if(req == HTTP_REQUEST_EVENT.COMPLETE) {
            ApiDataManager.GetInstance().ResponseUnpack(AppDefine.ApiDefine.login_bonus, packet);
            ApiDataManager.GetInstance().ResponseUnpack(AppDefine.ApiDefine.ranking_reward, packet);
            ApiDataManager.GetInstance().ResponseUnpack(AppDefine.ApiDefine.present_count, packet);
        }
    }

    //-------------------------------------------------
    // ログインボーナス基本情報取得
    //-------------------------------------------------
    private CallbackReceiveList<LoginBonusInfo> m_LoginBonusGetDataCallback = null;
    public int LoginBonus_GetDatas(CallbackReceiveList<LoginBonusInfo> callback) {
        // The callback goes into the single m_LoginBonusGetDataCallback field, so only one caller
        // is held at a time; a second call before the first reply replaces the first callback.
        m_LoginBonusGetDataCallback = callback;

        List<IDictionary> paramList = ApiDataManager.RequestParams();
        // The parameter comes from LoginBonusRequestParam.GetRequestParam and lines up with
        // login_bonus. present_count is requested without one.
        paramList.Add(LoginBonusRequestParam.GetRequestParam());

        return ApiDataManager.GetInstance().FetchApi(paramList.ToArray() , OnReceiveLoginBonus_GetDatas , AppDefine.ApiDefine.login_bonus , AppDefine.ApiDefine.present_count);
    }
    private void OnReceiveLoginBonus_GetDatas(HTTP_REQUEST_EVENT req, HTTPPacket packet) {
        // The result starts as an error: response null and isError true. Only COMPLETE switches
        // it, so every other event reaches the callback as (null, true).
        List<LoginBonusInfo> response = null;
        bool isError = true;
        if(req == HTTP_REQUEST_EVENT.COMPLETE) {
            isError = false;
            // The login bonus list goes to the caller as parsed data, while present_count is the
            // only name unpacked into the shared store.
            response = Helper.GetDataListFromResponseJson<LoginBonusInfo>(AppDefine.ApiDefine.login_bonus , (string)packet.response);
            ApiDataManager.GetInstance().ResponseUnpack(AppDefine.ApiDefine.present_count , packet); 
        }
        if( m_LoginBonusGetDataCallback != null ) m_LoginBonusGetDataCallback(response , isError);
        // The field is cleared after the call, so a later reply cannot reach the same caller
        // again.
        m_LoginBonusGetDataCallback = null;
    }

    //=========================================================================
    // マップ上のオブジェクト情報取得
    //=========================================================================
    public int FetchMapLocationList(int mapId = 1) {
        Dictionary<string, object> param = ApiDataManager.RequestParam();
        // map_id defaults to 1, and it lines up with map_location_list, the only API requested.
        param["map_id"] = mapId;
        List<IDictionary> paramList = ApiDataManager.RequestParams();
        paramList.Add(param);
        return ApiDataManager.GetInstance().FetchApi(paramList.ToArray(), OnFetchMapLocationList,
            AppDefine.ApiDefine.map_location_list);
    }
    private void OnFetchMapLocationList(HTTP_REQUEST_EVENT req, HTTPPacket packet) {
        if(req == HTTP_REQUEST_EVENT.COMPLETE) {
            ApiDataManager.GetInstance().ResponseUnpack(AppDefine.ApiDefine.map_location_list, packet);
        }
    }
    //=========================================================================
    // マップ上のオブジェクト情報更新（配置）
    //=========================================================================
    public int UpdateMapLocation(int mapId, int locationId, int objId) {
        Dictionary<string, object> param = ApiDataManager.RequestParam();
        param["map_id"] = mapId;
        param["location_id"] = locationId;
        param["map_object_id"] = objId;

        List<IDictionary> paramList = ApiDataManager.RequestParams();
        paramList.Add(param);
        // The location dictionary lines up with map_location_update. map_location_list follows
        // without a parameter, and OnUpdateMapLocation unpacks the lists.
        return ApiDataManager.GetInstance().FetchApi(paramList.ToArray(), OnUpdateMapLocation, AppDefine.ApiDefine.map_location_update ,AppDefine.ApiDefine.map_location_list );
    }

    public int UpdateMapLocationWithNewFlag(int mapId, int locationId, int objId , List<int> removeTargetIdList) {
        Dictionary<string, object> param = ApiDataManager.RequestParam();
        param["map_id"] = mapId;
        param["location_id"] = locationId;
        param["map_object_id"] = objId;

        List<IDictionary> paramList = ApiDataManager.RequestParams();
        paramList.Add(param);

        Dictionary<string, object> newUpdateParam = ApiDataManager.RequestParam();
        newUpdateParam["map_object_id_list"] = removeTargetIdList;

        // The list becomes [location dictionary, null, id list dictionary] for
        // map_location_update, map_location_list and map_new_update. The null keeps
        // map_new_update's parameter in the third slot, and map_object_list, fourth, has none.
        paramList.Add(null);
        paramList.Add(newUpdateParam);
        return ApiDataManager.GetInstance().FetchApi(paramList.ToArray(), OnUpdateMapLocation, 
            AppDefine.ApiDefine.map_location_update ,
            AppDefine.ApiDefine.map_location_list , 
            AppDefine.ApiDefine.map_new_update , 
            AppDefine.ApiDefine.map_object_list );
    }

    /// <summary>
    /// This handler serves both UpdateMapLocation and UpdateMapLocationWithNewFlag, and it unpacks
    /// the same three names for either one.
    /// </summary>
    private void OnUpdateMapLocation(HTTP_REQUEST_EVENT req, HTTPPacket packet) {
        if(req == HTTP_REQUEST_EVENT.COMPLETE) {
            ApiDataManager.GetInstance().ResponseUnpack(AppDefine.ApiDefine.map_location_update, packet);
            ApiDataManager.GetInstance().ResponseUnpack(AppDefine.ApiDefine.map_location_list, packet);
            ApiDataManager.GetInstance().ResponseUnpack(AppDefine.ApiDefine.map_object_list, packet);
        }
    }

    //=========================================================================
    // マップ上のオブジェクト情報取得（定期取りにいくやつ）
    //=========================================================================
    public int FetchMapNeedInfo(int game_id = 0) {
        Dictionary<string, object> param = ApiDataManager.RequestParam();
        // game_id defaults to 0 and is sent even then. Its dictionary lines up with event_info,
        // and the other three APIs have no entry.
        param["game_id"] = game_id;
        List<IDictionary> paramList = ApiDataManager.RequestParams();
        paramList.Add(param);
        return ApiDataManager.GetInstance().FetchApi(paramList.ToArray(), OnFetchMapNeedInfo,
            AppDefine.ApiDefine.event_info,
            AppDefine.ApiDefine.present_count,
            AppDefine.ApiDefine.friend_list,
            AppDefine.ApiDefine.friend_request_receive_count);
    }
    private void OnFetchMapNeedInfo(HTTP_REQUEST_EVENT req, HTTPPacket packet) {
        if(req == HTTP_REQUEST_EVENT.COMPLETE) {
            ApiDataManager.GetInstance().ResponseUnpack(AppDefine.ApiDefine.event_info, packet);
            ApiDataManager.GetInstance().ResponseUnpack(AppDefine.ApiDefine.present_count, packet);
            ApiDataManager.GetInstance().ResponseUnpack(AppDefine.ApiDefine.friend_list, packet);
            ApiDataManager.GetInstance().ResponseUnpack(AppDefine.ApiDefine.friend_request_receive_count, packet);
        }
    }

    /// <summary>
    /// MapNeedInfoのシーン情報取得
    /// </summary>
    /// <param name="game_id"></param>
    /// <returns></returns>
    public int FetchMapNeedInfo2(int game_id = 0) {
        Dictionary<string, object> param = ApiDataManager.RequestParam();
        // type 1 lines up with scene_info, and mission_status_count has no entry.
        // OnFetchMapNeedInfo2 unpacks both.
        param["type"] = 1;
        List<IDictionary> paramList = ApiDataManager.RequestParams();
        paramList.Add(param);
        return ApiDataManager.GetInstance().FetchApi(paramList.ToArray(), 
            OnFetchMapNeedInfo2,
            AppDefine.ApiDefine.scene_info,
            AppDefine.ApiDefine.mission_status_count);
    }

    /// <summary>
    /// MapNeedInfoの発生したイベント取得
    /// </summary>
    /// <param name="game_id"></param>
    /// <returns></returns>
    public int FetchMapNeedInfo3(int game_id = 0) {
        // mission_notice_clear is requested with no parameters and unpacked by
        // OnFetchMapNeedInfo3.
        return ApiDataManager.GetInstance().FetchApi(null, 
            OnFetchMapNeedInfo3, AppDefine.ApiDefine.mission_notice_clear
        );
    }



    private void OnFetchMapNeedInfo2(HTTP_REQUEST_EVENT req, HTTPPacket packet) {
        if(req == HTTP_REQUEST_EVENT.COMPLETE) {
            ApiDataManager.GetInstance().ResponseUnpack(AppDefine.ApiDefine.scene_info, packet);
            ApiDataManager.GetInstance().ResponseUnpack(AppDefine.ApiDefine.mission_status_count, packet);
        }
    }

    private void OnFetchMapNeedInfo3(HTTP_REQUEST_EVENT req, HTTPPacket packet)  {
        if(req == HTTP_REQUEST_EVENT.COMPLETE) {
            ApiDataManager.GetInstance().ResponseUnpack(AppDefine.ApiDefine.mission_notice_clear, packet);
        }
    }

    //=========================================================================
    // マップ上のオブジェクト情報取得につける　ショップ情報
    //=========================================================================
    public int FetchMapNeedShopInfo() {
        // The gem list and the event shop list come in one request with no parameters, and both
        // are unpacked.
        return ApiDataManager.GetInstance().FetchApi(null, OnFetchMapNeedShopInfo,
            AppDefine.ApiDefine.payment_list_gem,
            AppDefine.ApiDefine.payment_shop_event);
    }
    private void OnFetchMapNeedShopInfo(HTTP_REQUEST_EVENT req, HTTPPacket packet)  {
        if(req == HTTP_REQUEST_EVENT.COMPLETE) {
            ApiDataManager.GetInstance().ResponseUnpack(AppDefine.ApiDefine.payment_list_gem, packet);
            ApiDataManager.GetInstance().ResponseUnpack(AppDefine.ApiDefine.payment_shop_event, packet);
        }
    }
    //=========================================================================
    // マップ上オブジェクト取得 全て
    //=========================================================================
    public int FetchMapObjectList(int type = 0) {
        Dictionary<string, object> param = ApiDataManager.RequestParam();
        // Unlike FetchUserItems, the dictionary from RequestParam is always sent here. The type
        // key is added only when type is positive.
        if(type > 0) {
            param["type"] = type;
        }
        List<IDictionary> paramList = ApiDataManager.RequestParams();
        paramList.Add(param);
        return ApiDataManager.GetInstance().FetchApi(paramList.ToArray() , OnFetchMapObjectList , AppDefine.ApiDefine.map_object_list );
    }

    public int UpdateCheckedMapObjectIdList(List<int> idList) {
        Dictionary<string, object> param = ApiDataManager.RequestParam();
        param["map_object_id_list"] = idList;

        List<IDictionary> paramList = ApiDataManager.RequestParams();
        paramList.Add(param);

        // The id list lines up with map_new_update, and map_object_list follows without a
        // parameter. OnFetchMapObjectList unpacks only map_object_list.
        return ApiDataManager.GetInstance().FetchApi(paramList.ToArray(), OnFetchMapObjectList , AppDefine.ApiDefine.map_new_update , AppDefine.ApiDefine.map_object_list );
    }

    private void OnFetchMapObjectList(HTTP_REQUEST_EVENT req, HTTPPacket packet) {
        if(req == HTTP_REQUEST_EVENT.COMPLETE) {
            ApiDataManager.GetInstance().ResponseUnpack(AppDefine.ApiDefine.map_object_list, packet);
        }
    }
    
    //=========================================================================
	// ミッション一括受取&通知elseのミッション情報を取得
	//=========================================================================
    public int MissionList_ReceiveAll(bool done, CallbackReceiveList<MissionInfo> callback) {
        // done is sent as a bool. Every mission method below goes through
        // CallAPIAndUpdateUserInfo, so user_info is unpacked after the callback returns.
        Dictionary<string, object> param = ApiDataManager.RequestParam();
        param["done"] = done;

        return this.CallAPIAndUpdateUserInfo(AppDefine.ApiDefine.mission_info, callback, param);
    }
	//=========================================================================
	// 通常ミッション切替to指定ミッションタイプ
	//=========================================================================
    public int NormalMissionList_Receive(int done , CallbackReceiveList<MissionInfo> callback) {
        Dictionary<string, object> param = ApiDataManager.RequestParam();
        // Here done is an int and event_id is fixed at 1. EventMissionList_Receive sends the
        // caller's event_id with a bool done instead.
        param["done"] = done;
        param["event_id"] = 1;

        return this.CallAPIAndUpdateUserInfo(AppDefine.ApiDefine.mission_info, callback, param);
    }
	//=========================================================================
	// イベントミッション切替to指定ミッションタイプ
	//=========================================================================
    public int EventMissionList_Receive(bool done, int event_id, CallbackReceiveList<MissionInfo> callback) {
        Dictionary<string, object> param = ApiDataManager.RequestParam();
        param["done"] = done;
        param["event_id"] = event_id;

        return this.CallAPIAndUpdateUserInfo(AppDefine.ApiDefine.mission_info, callback, param);
    }
	//=========================================================================
	// ミッション報酬受取
	//=========================================================================
    public int MissionList_Reward(List<int> id_list, CallbackReceiveList<MissionReward> callback) {
        Dictionary<string, object> param = ApiDataManager.RequestParam();
        // The id list is sent as one value under mission_id, and the reply is parsed into
        // MissionReward items.
        param["mission_id"] = id_list;

        return this.CallAPIAndUpdateUserInfo(AppDefine.ApiDefine.mission_reward, callback, param);
    }
	//=========================================================================
	// ミッションNewタグ非表示
	//=========================================================================
    public int MissionList_NewClose(List<int> id_list, CallbackReceiveList<MissionReward> callback) {
        Dictionary<string, object> param = ApiDataManager.RequestParam();
        // Same shape as MissionList_Reward, but the request goes to mission_new_close.
        param["mission_id"] = id_list;

        return this.CallAPIAndUpdateUserInfo(AppDefine.ApiDefine.mission_new_close, callback, param);
    }

    //=========================================================================
    // ミッションを確実に取ってくる用
    // ミッション進捗変わった後とか取り直す
    //=========================================================================
    public int FetchiMissionRequest(List<int> id_list) {

        Dictionary<string, object> param = ApiDataManager.RequestParam();
        // The id list lines up with mission_new_close, and mission_status_count follows without a
        // parameter. OnFetchiMissionStatusCount unpacks only mission_status_count.
        param["mission_id"] = id_list;
        List<IDictionary> paramList = ApiDataManager.RequestParams();
        paramList.Add(param);

        return ApiDataManager.GetInstance().FetchApi(paramList.ToArray(),
            OnFetchiMissionStatusCount,
            AppDefine.ApiDefine.mission_new_close,
            AppDefine.ApiDefine.mission_status_count
        );
    }

    private void OnFetchiMissionStatusCount(HTTP_REQUEST_EVENT req, HTTPPacket packet)  {
        if(req == HTTP_REQUEST_EVENT.COMPLETE) {
            ApiDataManager.GetInstance().ResponseUnpack(AppDefine.ApiDefine.mission_status_count, packet);
        }
    }

    //-------------------------------------------------
    // カード購入
    //-------------------------------------------------
    public int PurchaseListFetch(CallbackReceiveList<PurchaseInfo> callback) {
        // payment_history is parsed into PurchaseInfo items with no parameters.
        return this.CallAPI(AppDefine.ApiDefine.payment_history, callback);
    }


    //-------------------------------------------------
    // 年齢制限情報
    //-------------------------------------------------
    public int FetchPaymentAgeLimit() {
        return ApiDataManager.GetInstance().FetchApi(null, OnFetchPaymentAgeLimit, AppDefine.ApiDefine.payment_age_limit);
    }
    private void OnFetchPaymentAgeLimit(HTTP_REQUEST_EVENT req, HTTPPacket packet) {
        if( req == HTTP_REQUEST_EVENT.COMPLETE) {
            ApiDataManager.GetInstance().ResponseUnpack(AppDefine.ApiDefine.payment_age_limit, packet);
        }
    }

	//-------------------------------------------------
	// ジェム購入
	//-------------------------------------------------
    public int PaymentGem(string receipt, string signature) {
        Dictionary<string, object> param = ApiDataManager.RequestParam();
        // receipt and signature are sent as given to payment_google. user_info and
        // payment_age_limit follow without parameters.
        param["receipt"] = receipt;
        param["signature"] = signature;

        List<IDictionary> paramList = ApiDataManager.RequestParams();
        paramList.Add(param);

        return ApiDataManager.GetInstance().FetchApi(paramList.ToArray(), OnPaymentGem,
            AppDefine.ApiDefine.payment_google   // アカウント画面もガチャ画面も使うので戻り処理だけOnPaymentGemで切り替え
            , AppDefine.ApiDefine.user_info
            , AppDefine.ApiDefine.payment_age_limit);
    }
    private void OnPaymentGem(HTTP_REQUEST_EVENT req, HTTPPacket packet) {
        if(req == HTTP_REQUEST_EVENT.COMPLETE) {
            // Only user_info and payment_age_limit are unpacked; the payment_google part of the
            // reply is left in the packet.
            ApiDataManager.GetInstance().ResponseUnpack(AppDefine.ApiDefine.user_info, packet);
            ApiDataManager.GetInstance().ResponseUnpack(AppDefine.ApiDefine.payment_age_limit, packet);
        }
    }
	
    //-------------------------------------------------
	// アイテム購入
    //-------------------------------------------------
    public int PaymentItem(int id, int num = 1, bool life = false , int shopId = 0) {
        Dictionary<string, object> param = ApiDataManager.RequestParam();
        // The shop_item_id and num dictionary lines up with payment_item.
        param["shop_item_id"] = id;
        param["num"] = num;

        List<IDictionary> paramList = ApiDataManager.RequestParams();
        paramList.Add(param);

        if( shopId > 0 ) {
            Dictionary<string , object> param2 = ApiDataManager.RequestParam();
            param2["shop_id"] = shopId;

            // With shopId above 0, two nulls hold the item_list and user_info slots so that the
            // shop_id dictionary lands fourth, beside payment_list_item. For example, shopId 3
            // gives [item dictionary, null, null, {shop_id: 3}].
            paramList.Add(null);
            paramList.Add(null);
            paramList.Add(param2);
        }

        OnHTTPRequestEvent onEvent = null;
        // With life true the reply goes to OnFetchUserInfo, which unpacks user_info and
        // character_list. Otherwise it goes to OnPaymentItem, which unpacks item_list, user_info
        // and payment_list_item.
        if( life ) {
            onEvent = OnFetchUserInfo;
        } else {
            onEvent = OnPaymentItem;
        }

        return ApiDataManager.GetInstance().FetchApi(paramList.ToArray() , onEvent , 
            AppDefine.ApiDefine.payment_item , 
            AppDefine.ApiDefine.item_list , 
            AppDefine.ApiDefine.user_info , 
            AppDefine.ApiDefine.payment_list_item);
    }
    /// <summary>
    /// 宝箱をまとめて購入する
    /// </summary>
    /// <param name="changeCardDataList"></param>
    /// <returns></returns>
    public int PaymentItemList(List<ChangeCardData> changeCardDataList) {
        List<IDictionary> dataList = ApiDataManager.RequestParams();
            // Builds one dictionary per ChangeCardData, with its shop_id under shop_item_id and
            // trade_num under num. A null list throws NullReferenceException at ForEach, and an
            // empty list sends an empty item_list.
            changeCardDataList.ForEach (l=> {
                Dictionary<string , object> r = ApiDataManager.RequestParam();
                r["shop_item_id"] = l.shop_id;
                r["num"] = l.trade_num;

                dataList.Add(r);
            });

        Dictionary<string , object> param = ApiDataManager.RequestParam();
        // The whole list is nested under item_list in one dictionary for payment_item_multi. The
        // reply is handled by OnPaymentItem, as for a single purchase.
        param["item_list"] = dataList;


        List<IDictionary> paramList = ApiDataManager.RequestParams();
        paramList.Add(param);

        OnHTTPRequestEvent onEvent = null;
        onEvent = OnPaymentItem;
       
        return ApiDataManager.GetInstance().FetchApi(paramList.ToArray() , onEvent , 
            AppDefine.ApiDefine.payment_item_multi , 
            AppDefine.ApiDefine.item_list ,
            AppDefine.ApiDefine.user_info , 
            AppDefine.ApiDefine.payment_list_item);
    }

    private void OnPaymentItem(HTTP_REQUEST_EVENT req, HTTPPacket packet) {
        if(req == HTTP_REQUEST_EVENT.COMPLETE) {
            ApiDataManager.GetInstance().ResponseUnpack(AppDefine.ApiDefine.item_list, packet);
            ApiDataManager.GetInstance().ResponseUnpack(AppDefine.ApiDefine.user_info, packet);
            ApiDataManager.GetInstance().ResponseUnpack(AppDefine.ApiDefine.payment_list_item, packet);
        }
    }
	
    //-------------------------------------------------
	// マップ上オブジェクト削除（壊す）
	//-------------------------------------------------
    public int PaymentParts(int id, int num = 1) {
        Dictionary<string, object> param = ApiDataManager.RequestParam();
        param["shop_item_id"] = id;
        param["num"] = num;

        List<IDictionary> paramList = ApiDataManager.RequestParams();
        paramList.Add(param);
        // The purchase goes through payment_item, but map_object_list and user_info are requested
        // with it. The handler unpacks those two, not item_list.
        return ApiDataManager.GetInstance().FetchApi(paramList.ToArray(), OnPaymentParts , AppDefine.ApiDefine.payment_item , AppDefine.ApiDefine.map_object_list , AppDefine.ApiDefine.user_info );
    }
    private void OnPaymentParts(HTTP_REQUEST_EVENT req, HTTPPacket packet) {
        if(req == HTTP_REQUEST_EVENT.COMPLETE) {
            ApiDataManager.GetInstance().ResponseUnpack(AppDefine.ApiDefine.map_object_list, packet);
            ApiDataManager.GetInstance().ResponseUnpack(AppDefine.ApiDefine.user_info, packet);
        }
    }
    //-------------------------------------------------
	// ポイントでアイテム購入
    //-------------------------------------------------
    public int PaymentPointItem(ShopItemData data, int eventId) {
        List<AppDefine.ApiDefine> rc_api = new List<AppDefine.ApiDefine>();
        // The names start with payment_item, event_point and payment_list_item, and the branch
        // below appends two more.
        rc_api.Add( AppDefine.ApiDefine.payment_item );
        rc_api.Add( AppDefine.ApiDefine.event_point );
        rc_api.Add( AppDefine.ApiDefine.payment_list_item );

        Dictionary<string, object> param = ApiDataManager.RequestParam();

        // One dictionary carries game_id, shop_id and event_id all set to eventId, and it is added
        // for every API that takes a parameter. For eventId 12 all three keys hold 12.
        param["shop_item_id"] = data.id;
        param["num"] = 1;
        param["game_id"] = eventId;
        param["shop_id"] = eventId;
        param["event_id"] = eventId;

        List<IDictionary> paramList = ApiDataManager.RequestParams();

        paramList.Add(param);
        paramList.Add(param);
        paramList.Add(param);

        OnHTTPRequestEvent onEvent = null;

        // When data.obj_kind equals 260, event_map_object_info is added with the dictionary and
        // map_object_list with a null slot, and OnPaymentPointMapItem handles the reply. Any other
        // kind adds item_list and user_info, both with the dictionary, handled by
        // OnPaymentPointItem. Either way five parameters line up with five names.
        if(data.obj_kind == 260) {
            onEvent = OnPaymentPointMapItem;
            rc_api.Add( AppDefine.ApiDefine.event_map_object_info );
            rc_api.Add( AppDefine.ApiDefine.map_object_list );

            paramList.Add(param);
            paramList.Add(null);
        } else {
            onEvent = OnPaymentPointItem;
            rc_api.Add( AppDefine.ApiDefine.item_list );
            rc_api.Add( AppDefine.ApiDefine.user_info );

            paramList.Add(param);
            paramList.Add(param);
        }



        return ApiDataManager.GetInstance().FetchApi(paramList.ToArray() , onEvent , rc_api.ToArray());
    }
    private void OnPaymentPointMapItem(HTTP_REQUEST_EVENT req, HTTPPacket packet) {
        if(req == HTTP_REQUEST_EVENT.COMPLETE) {
            // The PointEventTop.RefreshMapObjectCount flag is set before any of the four unpacks.
            PointEventTop.RefreshMapObjectCount = true;
            ApiDataManager.GetInstance().ResponseUnpack(AppDefine.ApiDefine.event_point, packet);
            ApiDataManager.GetInstance().ResponseUnpack(AppDefine.ApiDefine.payment_list_item, packet);
            ApiDataManager.GetInstance().ResponseUnpack(AppDefine.ApiDefine.map_object_list, packet);
            ApiDataManager.GetInstance().ResponseUnpack(AppDefine.ApiDefine.event_map_object_info, packet);
        }
    }
    private void OnPaymentPointItem(HTTP_REQUEST_EVENT req, HTTPPacket packet) {
        if(req == HTTP_REQUEST_EVENT.COMPLETE) {
            ApiDataManager.GetInstance().ResponseUnpack(AppDefine.ApiDefine.item_list, packet);
            ApiDataManager.GetInstance().ResponseUnpack(AppDefine.ApiDefine.event_point, packet);
            ApiDataManager.GetInstance().ResponseUnpack(AppDefine.ApiDefine.payment_list_item, packet);
            ApiDataManager.GetInstance().ResponseUnpack(AppDefine.ApiDefine.user_info, packet);
        }
    }

    //=========================================================================
    // ユーザー所有アイテム情報取得
    //=========================================================================
    public int FetchUserPinbatchs() {
        return ApiDataManager.GetInstance().FetchApi(null, OnFetchUserPinbatchs, AppDefine.ApiDefine.pinbatch_list);
    }
    private void OnFetchUserPinbatchs(HTTP_REQUEST_EVENT req, HTTPPacket packet) {
        if(req == HTTP_REQUEST_EVENT.COMPLETE) {
            ApiDataManager.GetInstance().ResponseUnpack(AppDefine.ApiDefine.pinbatch_list, packet);
        }
    }

    //=========================================================================
	// プレゼントボックスの一覧を取得
    //=========================================================================
    public int PresentList_GetList(CallbackReceiveList<PresentInfo> callback) {
        // Both present list methods parse their API into PresentInfo items with no parameters.
        return this.CallAPI(AppDefine.ApiDefine.present_list, callback);
    }
    public int PresentList_GetReceivedList(CallbackReceiveList<PresentInfo> callback) {
        return this.CallAPI(AppDefine.ApiDefine.present_received_list, callback);
    }

    public int PresentList__Receive(int id , int kind , CallbackReceiveList<PresentReceive> callback) {
        Dictionary<string, object> param = ApiDataManager.RequestParam();
        // id and kind line up with present_receive. CallAPIAnd_PresentReceive also refreshes
        // items, pin badges, the present count and user info.
        param["id"] = id;
        param["kind"] = kind;
        return this.CallAPIAnd_PresentReceive(AppDefine.ApiDefine.present_receive, callback , param);
    }
    public int PresentList__ReceiveAll(CallbackReceiveList<PresentReceive> callback , Dictionary<string, object> param = null) {
        // The optional dictionary is passed through unchanged, and null sends no parameters.
        return this.CallAPIAnd_PresentReceive(AppDefine.ApiDefine.present_receive_all , callback , param);
    }

    //=========================================================================
    // プレゼントカウントの取得
    //=========================================================================
    public int FetchPresentCount()
    {
        return ApiDataManager.GetInstance().FetchApi(null, OnFetchPresentCount, AppDefine.ApiDefine.present_count);
    }
    private void OnFetchPresentCount(HTTP_REQUEST_EVENT req, HTTPPacket packet)  {
        if(req == HTTP_REQUEST_EVENT.COMPLETE) {
            ApiDataManager.GetInstance().ResponseUnpack(AppDefine.ApiDefine.present_count, packet);
        }
    }

    /// <summary>
    /// The status moves None → ConnectStart → DoPuzzle → ConnectFinish → None. A failed start drops
    /// back to None, and a failed finish drops back to DoPuzzle.
    /// </summary>
    private enum PuzzleConnectStatus {
        None,           // なにもしていない（パズルに入りたい）
        ConnectStart,   // パズルスタートし終わってない
        DoPuzzle,       // パズル中（終了受取待ち）
        ConnectFinish,  // パズル終了通信中
    }
    /// <summary>
    /// Because the field is static, the status outlives any single Connections object. Outside the
    /// handlers, only ClearPuzzleConnectStatus resets it.
    /// </summary>
    private static PuzzleConnectStatus m_PuzzleConnectStatus = PuzzleConnectStatus.None; // パズルコネクションの受付

    //-------------------------------------------------
    // 通信ステータスのクリア
    //-------------------------------------------------
    public static void ClearPuzzleConnectStatus() {
        // Forces None whatever the current state, so StartPuzzle is accepted again even while an
        // earlier puzzle request is still pending.
        m_PuzzleConnectStatus = PuzzleConnectStatus.None;
    }

	//-------------------------------------------------
	// パズル開始
    //-------------------------------------------------
    public int StartPuzzle() {
        // Tutorial stages never take this path, and -1 tells the caller that no request was sent.
        if(PuzzleStageSelectInfo.GetInstance().IsTutorialStage) return -1;
        if(m_PuzzleConnectStatus != PuzzleConnectStatus.None) return -1; // あり得ない
        // The status moves to ConnectStart before FetchApi runs, so another StartPuzzle made
        // before the reply also returns -1.
        m_PuzzleConnectStatus = PuzzleConnectStatus.ConnectStart;

        IDictionary paramPuzzleStart = PuzzleStartRequestParam.CreateRequestParam();
        List<IDictionary> paramList = ApiDataManager.RequestParams();
        paramList.Add(paramPuzzleStart);
        return ApiDataManager.GetInstance().FetchApi(paramList.ToArray() , OnStartPuzzle , AppDefine.ApiDefine.puzzle_start , AppDefine.ApiDefine.user_info );
    }
	private void OnStartPuzzle(HTTP_REQUEST_EVENT req , HTTPPacket packet) {
        if(req == HTTP_REQUEST_EVENT.COMPLETE) {
            ApiDataManager.GetInstance().ResponseUnpack(AppDefine.ApiDefine.puzzle_start , packet );
            ApiDataManager.GetInstance().ResponseUnpack(AppDefine.ApiDefine.user_info , packet );
            // DoPuzzle is set only after both unpacks. Any other event drops back to None, so the
            // start can be tried again.
            m_PuzzleConnectStatus = PuzzleConnectStatus.DoPuzzle;
        } else {
            m_PuzzleConnectStatus = PuzzleConnectStatus.None;
        }
    }

    //-------------------------------------------------
	// パズル続ける
    //-------------------------------------------------
    public int ContinuePuzzle(AppDefine.ContinueKind cKind) {
        if(PuzzleStageSelectInfo.GetInstance().IsTutorialStage) return -1;
        // Continue is allowed only during DoPuzzle and does not change the status, so several
        // continues can be sent within one puzzle.
        if(m_PuzzleConnectStatus != PuzzleConnectStatus.DoPuzzle) return -1;

        IDictionary paramPuzzleContinue = PuzzleContinueRequestParam.CreateRequestParam(cKind);
        List<IDictionary> paramList = ApiDataManager.RequestParams();
        paramList.Add(paramPuzzleContinue);

        return ApiDataManager.GetInstance().FetchApi(paramList.ToArray() , OnContinuePuzzle , AppDefine.ApiDefine.puzzle_continue , AppDefine.ApiDefine.user_info );
    }
    private void OnContinuePuzzle( HTTP_REQUEST_EVENT req , HTTPPacket packet) {
        if(req == HTTP_REQUEST_EVENT.COMPLETE) {
            ApiDataManager.GetInstance().ResponseUnpack(AppDefine.ApiDefine.puzzle_continue , packet );
            ApiDataManager.GetInstance().ResponseUnpack(AppDefine.ApiDefine.user_info , packet );
        }
    }

    //-------------------------------------------------
	// パズル終了
    //-------------------------------------------------
    public int FinishPuzzle() {

        // isFinishToTitle is cleared before either branch runs, tutorial or not.
        PuzzleManager.GetInstance().isFinishToTitle = false;

        // チュートリアルだったら別の終了処理
        if(PuzzleStageSelectInfo.GetInstance().IsTutorialStage) {
            // Tutorial stages finish by sending tutorial step 3 instead of puzzle_finish and leave
            // the puzzle status unchanged. The value returned is the tutorial request number.
            return TutorialStepUpdate(/* パズルのセーブ */ 3, null);
        }

        // Finish requires DoPuzzle. Switching to ConnectFinish blocks a second finish until the
        // reply arrives.
        if(m_PuzzleConnectStatus != PuzzleConnectStatus.DoPuzzle) return -1;
        m_PuzzleConnectStatus = PuzzleConnectStatus.ConnectFinish;

        IDictionary paramPuzzleFinish = PuzzleFinishRequestParam.CreateRequestParam();
        List<IDictionary> paramList = ApiDataManager.RequestParams();
        paramList.Add(paramPuzzleFinish);
        return ApiDataManager.GetInstance().FetchApi(paramList.ToArray(), OnFinishPuzzle, AppDefine.ApiDefine.puzzle_finish);
    }
    private void OnFinishPuzzle(HTTP_REQUEST_EVENT req, HTTPPacket packet) {
        // Reply handling is deferred to a coroutine registered with AppSystemManager, so the
        // unpack and status changes happen when that coroutine is stepped rather than inside this
        // callback.
        AppSystemManager.GetInstance().RegisterCoroutine(OpOnFinishPuzzle(req,packet));
    }

    private IEnumerator OpOnFinishPuzzle(HTTP_REQUEST_EVENT req, HTTPPacket packet)
    {
        if (req == HTTP_REQUEST_EVENT.COMPLETE)
        {
            // On COMPLETE the result is unpacked, PuzzleTemp drops what it has sent, and the
            // status returns to None so the next puzzle can start.
            ApiDataManager.GetInstance().ResponseUnpack(AppDefine.ApiDefine.puzzle_finish, packet);
            GamePlayData.GetInstance().PuzzleTemp.DeleteBySendedInfo();
            m_PuzzleConnectStatus = PuzzleConnectStatus.None;
        }
        else
        {
            // On failure, a ResponseHandler built from the packet is checked for a forced return
            // to title after a daily change, in which case isFinishToTitle is cleared. The status
            // goes back to DoPuzzle so FinishPuzzle can be called again.
            ResponseHandler responseHandler = new ResponseHandler(packet);
            if (responseHandler.IsForceToTitleDailyChange())
            {
                PuzzleManager.GetInstance().isFinishToTitle = false;
            }

            m_PuzzleConnectStatus = PuzzleConnectStatus.DoPuzzle;
        }

        // The coroutine yields nothing, so all of its work runs on its first step.
        yield break;

    }

    //-------------------------------------------------
    // チュートリアルステップ更新
    //-------------------------------------------------
    private int TutorialStepUpdate(int step, BoolParameterDel onOver) {
        // A separate Connections instance sends the step. Because the puzzle status and the boot
        // time are static, it shares them with this instance.
        Connections conn = new Connections();
        int packetNumber = conn.UpdateUserTutorial(step);
        // The watcher coroutine is registered after sending, so the caller gets the request number
        // at once and the outcome is reported later through onOver.
        AppSystemManager.GetInstance().RegisterCoroutine(OnFinishTutorialPuzzle(packetNumber, onOver));
        return packetNumber;
    }

    private IEnumerator OnFinishTutorialPuzzle(int packetNumber, BoolParameterDel onOver) {
        // Waits in CONNECTION_WAIT-second steps while ApiDataManager reports busy, and checks the
        // packet only after that.
        while(ApiDataManager.GetInstance().IsBusy) {
            yield return new WaitForSeconds(ApiDataManager.CONNECTION_WAIT);
        }

        // A cancelled packet ends with no onOver call; an unsuccessful one reports false and a
        // successful one true. With onOver null, as FinishPuzzle passes, nothing is reported
        // either way.
        if(HTTP.PacketCanceled(packetNumber)) yield break;
        if(!HTTP.PacketSuccession(packetNumber)) {
            if(onOver != null) onOver(false);
            yield break;
        }
        if(onOver != null) onOver(true);
    }

    //-------------------------------------------------
    // プレイ済みステージ報酬受け取り
    // ドロポイだったらイベント情報もってこないと！
    //-------------------------------------------------
    public int FetchPuzzleStageReward() {
        // Tutorial stages return -1 and send no reward request.
        if(PuzzleStageSelectInfo.GetInstance().IsTutorialStage) return -1;
        

        IDictionary paramStageReward = StageRewardRequestParam.CreateRequestParam();
        List<IDictionary> paramList = ApiDataManager.RequestParams();
        paramList.Add(paramStageReward);

        // ドロポイは報酬一覧も
        if(PuzzleStageSelectInfo.GetInstance().IsEventStage) {
            // For event stages, a second entry built by StageRewardInfoListRequestParam, with the
            // IP type and the selected event id, lines up with stage_reward_info_list, and
            // user_info comes third without a parameter. Otherwise the list has one entry, and
            // user_info follows stage_reward.
            paramStageReward = StageRewardInfoListRequestParam.CreateRequestParam(AppDefine.EventType.IP, PuzzleStageSelectInfo.GetInstance().SelectEventId);
            paramList.Add(paramStageReward);
            return ApiDataManager.GetInstance().FetchApi(paramList.ToArray(), OnFetchPuzzleStageReward, 
                AppDefine.ApiDefine.stage_reward
                , AppDefine.ApiDefine.stage_reward_info_list
                , AppDefine.ApiDefine.user_info);
        } else {
            return ApiDataManager.GetInstance().FetchApi(paramList.ToArray(), OnFetchPuzzleStageReward, 
                AppDefine.ApiDefine.stage_reward
                , AppDefine.ApiDefine.user_info);
        }

    }

    private void OnFetchPuzzleStageReward(HTTP_REQUEST_EVENT req, HTTPPacket packet) {
        if(req == HTTP_REQUEST_EVENT.COMPLETE) {
            ApiDataManager.GetInstance().ResponseUnpack(AppDefine.ApiDefine.stage_reward, packet);
            ApiDataManager.GetInstance().ResponseUnpack(AppDefine.ApiDefine.user_info, packet);
            ApiDataManager.GetInstance().ResponseUnpack(AppDefine.ApiDefine.stage_reward_info_list, packet);
        }
    }

    //-------------------------------------------------
    // パズル中のアイテム使用反映
    //-------------------------------------------------
    public int UpdatePuzzleUsedItem(PuzzleItem itemKind , int num) {
        if(PuzzleStageSelectInfo.GetInstance().IsTutorialStage) return -1;

        // The item enum is sent as its int value with the used count, and this dictionary lines up
        // with item_use.
        IDictionary paramItemUse = ItemUseRequestParam.CreateRequestParam((int)itemKind, num);

        IDictionary param = ApiDataManager.RequestParam();
        param["type"] = 10000;   // ここは固定

        // The fixed-type dictionary takes the second slot, beside item_list, so the item list is
        // requested with that filter.
        List<IDictionary> paramList = ApiDataManager.RequestParams();
        paramList.Add(paramItemUse);
        paramList.Add(param);

        return ApiDataManager.GetInstance().FetchApi(paramList.ToArray(), OnUpdatePuzzleUsedItem, 
            AppDefine.ApiDefine.item_use
            ,AppDefine.ApiDefine.item_list
        );

    }

    private void OnUpdatePuzzleUsedItem(HTTP_REQUEST_EVENT req, HTTPPacket packet)
    {
        if (req == HTTP_REQUEST_EVENT.COMPLETE)
        {
            // Only item_list is unpacked; the item_use part of the reply is not.
            ApiDataManager.GetInstance().ResponseUnpack(AppDefine.ApiDefine.item_list, packet);
        }
    }


    //=========================================================================
    // パズル開始時の編成キャラオーナー情報取得
    //=========================================================================
    public int FetchSupportMember()
    {
        // puzzle_support_list is requested with no parameters and unpacked by
        // OnFetchSupportMember.
        return ApiDataManager.GetInstance().FetchApi(null, OnFetchSupportMember, AppDefine.ApiDefine.puzzle_support_list);
    }
    private void OnFetchSupportMember(HTTP_REQUEST_EVENT req, HTTPPacket packet)
    {
        if (req == HTTP_REQUEST_EVENT.COMPLETE)
        {
            ApiDataManager.GetInstance().ResponseUnpack(AppDefine.ApiDefine.puzzle_support_list, packet);
        }
    }

    //-------------------------------------------------
    // 中断通知 
    // レスポンスコードでるまでアプリログ投げ続けるようにした fetchの形になってるけどぶっちゃけ違う
    //-------------------------------------------------
    public int SendSuspensionPuzzle() {
        // No request is sent. The handler is called at once with COMPLETE and a null packet, so it
        // runs ResponseUnpack for puzzle_suspension_upload and clears sent PuzzleTemp entries. The
        // method returns -1 because there is no request number.
        OnSendSuspensionPuzzle(HTTP_REQUEST_EVENT.COMPLETE, null);

        return -1;
    }

    private void OnSendSuspensionPuzzle(HTTP_REQUEST_EVENT req, HTTPPacket packet)  {
        if(req == HTTP_REQUEST_EVENT.COMPLETE) {
            ApiDataManager.GetInstance().ResponseUnpack(AppDefine.ApiDefine.puzzle_suspension_upload, packet);
            GamePlayData.GetInstance().PuzzleTemp.DeleteBySendedInfo();
        }
    }

    //-------------------------------------------------
    // スケジュール情報取得
    //-------------------------------------------------
    public int FetchPuzzleScheduleWeekly(int category) {
        Dictionary<string, object> param = ApiDataManager.RequestParam();
        // category is the only parameter, and it lines up with puzzle_schedule_weekly.
        param["category"] = category;
        List<IDictionary> paramList = ApiDataManager.RequestParams();
        paramList.Add(param);
        return ApiDataManager.GetInstance().FetchApi(paramList.ToArray(), OnFetchPuzzleScheduleWeekly, AppDefine.ApiDefine.puzzle_schedule_weekly);
    }
    private void OnFetchPuzzleScheduleWeekly(HTTP_REQUEST_EVENT req , HTTPPacket packet) {
        if(req == HTTP_REQUEST_EVENT.COMPLETE) {
            ApiDataManager.GetInstance().ResponseUnpack(AppDefine.ApiDefine.puzzle_schedule_weekly , packet );
        }
    }

    //=========================================================================
	// ランキング報酬情報一覧取得
    //=========================================================================
    public int FetchRankingReward() {
        // ranking_reward is requested with no parameters. FetchLoginBonusAndRewards also requests
        // and unpacks it.
        return ApiDataManager.GetInstance().FetchApi(null, OnFetchRankingReward, AppDefine.ApiDefine.ranking_reward);
    }
    private void OnFetchRankingReward(HTTP_REQUEST_EVENT req, HTTPPacket packet) {
        if(req == HTTP_REQUEST_EVENT.COMPLETE) {
            ApiDataManager.GetInstance().ResponseUnpack(AppDefine.ApiDefine.ranking_reward, packet);
        }
    }

    //=========================================================================
	// SNS登録
    //=========================================================================
    public int RegisterSNS(int snsType, string accessToken, string accessTokenSecret, string expire , string personId , string name ) {
        // All six values go in one dictionary for sns_register. user_info and user_profile are
        // requested without entries and unpacked from the reply, while sns_register itself is not.
        Dictionary<string, object> param = ApiDataManager.RequestParam();
        param["type"] = snsType;
        param["access_token"] = accessToken;
        param["access_token_secret"] = accessTokenSecret;
        param["expire"] = expire;
        param["person_id"] = personId;
        param["name"] = name;
        List<IDictionary> paramList = ApiDataManager.RequestParams();
        paramList.Add(param);

        return ApiDataManager.GetInstance().FetchApi(paramList.ToArray(), OnRegisterSNS, AppDefine.ApiDefine.sns_register ,AppDefine.ApiDefine.user_info,AppDefine.ApiDefine.user_profile);
    }
    private void OnRegisterSNS(HTTP_REQUEST_EVENT req, HTTPPacket packet) {
        if(req == HTTP_REQUEST_EVENT.COMPLETE) {
            ApiDataManager.GetInstance().ResponseUnpack(AppDefine.ApiDefine.user_info, packet);
            ApiDataManager.GetInstance().ResponseUnpack(AppDefine.ApiDefine.user_profile, packet);
        }
    }

    //=========================================================================
	// SNS解除
    //=========================================================================
    public int RemoveSNS(int snsType) {
        Dictionary<string, object> param = ApiDataManager.RequestParam();
        // type alone lines up with sns_remove. As in RegisterSNS, only user_info and user_profile
        // are unpacked.
        param["type"] = snsType;
        List<IDictionary> paramList = ApiDataManager.RequestParams();
        paramList.Add(param);
        return ApiDataManager.GetInstance().FetchApi(paramList.ToArray(), OnRemoveSNS, AppDefine.ApiDefine.sns_remove ,AppDefine.ApiDefine.user_info,AppDefine.ApiDefine.user_profile);
    }
    private void OnRemoveSNS(HTTP_REQUEST_EVENT req, HTTPPacket packet) {
        if(req == HTTP_REQUEST_EVENT.COMPLETE) {
            ApiDataManager.GetInstance().ResponseUnpack(AppDefine.ApiDefine.user_info, packet);
            ApiDataManager.GetInstance().ResponseUnpack(AppDefine.ApiDefine.user_profile, packet);
        }
    }

    //------------------------------------------------
    // ステージリスト詳細情報取得
    //------------------------------------------------
    public int FetchStageList(AppDefine.EventType category, int event_id, int world_id, int area_id) {
        // StageListRequestParam builds the single parameter from the category and the three ids,
        // and it lines up with stage_list.
        IDictionary param_stage = StageListRequestParam.CreateRequestParam(category, event_id, world_id, area_id);
        List<IDictionary> paramList = ApiDataManager.RequestParams();
        paramList.Add(param_stage);
        return ApiDataManager.GetInstance().FetchApi(paramList.ToArray(), OnFetchStageList, AppDefine.ApiDefine.stage_list);
    }
    private void OnFetchStageList(HTTP_REQUEST_EVENT req, HTTPPacket packet) {
        if(req == HTTP_REQUEST_EVENT.COMPLETE) {
            ApiDataManager.GetInstance().ResponseUnpack(AppDefine.ApiDefine.stage_list, packet);
        }
    }

    //------------------------------------------------
    // ステージリスト更新情報
    //------------------------------------------------
    public int UpdateStageList(AppDefine.EventType category, int event_id, int stage_id, AppDefine.MapObjectGetStatus st) {
        // Looks up the cached stage to supply its world_id and area_id. With no cached entry it
        // returns -1 and sends nothing, unlike the six-argument overload.
        StageStatus stageStatus = StageList.GetInstance().GetStageStatus(category, event_id, stage_id);
        if(stageStatus == null) return -1;
        return UpdateStageList(category, event_id, stageStatus.world_id, stageStatus.area_id, stage_id, st);
    }
    public int UpdateStageList(AppDefine.EventType category, int event_id, int world_id, int area_id, int stage_id, AppDefine.MapObjectGetStatus st) {
        StageStatus stageStatus = StageList.GetInstance().GetStageStatus(category, event_id, stage_id);
        if(stageStatus != null) {
            // Statuses compare as ints, so an update goes out only when st is higher than the
            // cached value. With cached 1 and st 2, the request is sent and 2 is cached; a later
            // call with 1 or 2 returns -1.
            if(stageStatus.object_status >= (int)st) return -1;		// 既に更新済みの場合は通信しない
            // The cached status is raised and written back to StageList before the request is
            // sent, and OnUpdateStageList does not lower it again.
            stageStatus.object_status = (int)st;
            StageList.GetInstance().UpdateStageList(stageStatus);	// アプリで保持している情報も更新
        }

        // When no cached entry exists, the request is still sent with the ids the caller gave.
        IDictionary param_stage_update = StageUpdateRequestParam.CreateRequestParam(category, event_id, world_id, area_id, stage_id, st);
        List<IDictionary> paramList = ApiDataManager.RequestParams();
        paramList.Add(param_stage_update);
        return ApiDataManager.GetInstance().FetchApi(paramList.ToArray(), OnUpdateStageList, AppDefine.ApiDefine.stage_update);
    }
    private void OnUpdateStageList(HTTP_REQUEST_EVENT req, HTTPPacket packet) {
        if(req == HTTP_REQUEST_EVENT.COMPLETE) {
            ApiDataManager.GetInstance().ResponseUnpack(AppDefine.ApiDefine.stage_update, packet);
        }
    }

    //=========================================================================
    // データ引き継ぎ
    //=========================================================================
    public int TransferDo(int type, string personId) {
        Dictionary<string, object> param = ApiDataManager.RequestParam();
        param["type"] = type;
        // person_id passes through CryptographicProtection.EncryptSNSID before it is put in the
        // dictionary, while type is sent as given.
        param["person_id"] = CryptographicProtection.EncryptSNSID(personId);
        List<IDictionary> paramList = ApiDataManager.RequestParams();
        paramList.Add(param);

        return ApiDataManager.GetInstance().FetchApi(paramList.ToArray(), OnTransfer, AppDefine.ApiDefine.transfer_do);
    }
    private void OnTransfer(HTTP_REQUEST_EVENT req, HTTPPacket packet) {
        if(req == HTTP_REQUEST_EVENT.COMPLETE) {
            ApiDataManager.GetInstance().ResponseUnpack(AppDefine.ApiDefine.transfer_do, packet);
        }
    }

    //-------------------------------------------------
    // ステップ状況取得
    //-------------------------------------------------
    public int FetchTutorialGuide() {
        // tutorial_guide is requested with no parameters. UpdateTutorialGuide and
        // FetchUserTutorialState also unpack it.
        return ApiDataManager.GetInstance().FetchApi(null, OnFetchTutorialGuide, AppDefine.ApiDefine.tutorial_guide);
    }
    private void OnFetchTutorialGuide(HTTP_REQUEST_EVENT req, HTTPPacket packet) {
        if(req == HTTP_REQUEST_EVENT.COMPLETE) {
            ApiDataManager.GetInstance().ResponseUnpack(AppDefine.ApiDefine.tutorial_guide, packet);
        }
    }

    //-------------------------------------------------
    // チュートリアルステータス情報
    //-------------------------------------------------
    public int UpdateTutorialGuide(int tutorial_id, bool tutorial_check_flag, int step = 0) {
        // step defaults to 0 and is always sent. tutorial_guide is fetched with the update, and it
        // is the only name the handler unpacks.
        Dictionary<string, object> param = ApiDataManager.RequestParam();
        param["tutorial_id"] = tutorial_id;
        param["tutorial_check_flag"] = tutorial_check_flag;
        param["step"] = step;

        List<IDictionary> paramList = ApiDataManager.RequestParams();
        paramList.Add(param);

        return ApiDataManager.GetInstance().FetchApi(paramList.ToArray(), OnUpdateTutorialGuide,
            AppDefine.ApiDefine.tutorial_guide_update, AppDefine.ApiDefine.tutorial_guide);
    }
    private void OnUpdateTutorialGuide(HTTP_REQUEST_EVENT req, HTTPPacket packet) {
        if(req == HTTP_REQUEST_EVENT.COMPLETE) {
            ApiDataManager.GetInstance().ResponseUnpack(AppDefine.ApiDefine.tutorial_guide, packet);
        }
    }

    //-------------------------------------------------
    // 生年月日更新
    //-------------------------------------------------
    public int UpdateUserBirthday(int year, int month, int day) {
        // year, month and day go as three ints to user_birthday_update. user_info and
        // payment_age_limit are fetched with it and both unpacked.
        Dictionary<string, object> param = ApiDataManager.RequestParam();
        param["year"] = year;
        param["month"] = month;
        param["day"] = day;
        List<IDictionary> paramList = ApiDataManager.RequestParams();
        paramList.Add(param);
        return ApiDataManager.GetInstance().FetchApi(paramList.ToArray(), OnUpdateUserBirthday,
            AppDefine.ApiDefine.user_birthday_update
            , AppDefine.ApiDefine.user_info
            , AppDefine.ApiDefine.payment_age_limit);
    }

    private void OnUpdateUserBirthday(HTTP_REQUEST_EVENT req, HTTPPacket packet)  {
        if(req == HTTP_REQUEST_EVENT.COMPLETE) {
            ApiDataManager.GetInstance().ResponseUnpack(AppDefine.ApiDefine.user_info, packet);
            ApiDataManager.GetInstance().ResponseUnpack(AppDefine.ApiDefine.payment_age_limit, packet);
        }
    }

    //=========================================================================
    // ユーザー汎用情報取得
    //=========================================================================
    public int FetchUserGeneralInfo(int type = 0) {
        IDictionary param = null;
        if(type > 0) {
            param = ApiDataManager.RequestParam();
            param["type"] = type;
        }
        List<IDictionary> paramList = ApiDataManager.RequestParams();
        paramList.Add(param);
        return ApiDataManager.GetInstance().FetchApi(null, OnFetchUserGeneralInfo,
            AppDefine.ApiDefine.item_list,
            AppDefine.ApiDefine.pinbatch_list,
            AppDefine.ApiDefine.user_profile);
    }
    private void OnFetchUserGeneralInfo(HTTP_REQUEST_EVENT req, HTTPPacket packet) {
        if(req == HTTP_REQUEST_EVENT.COMPLETE) {
            ApiDataManager.GetInstance().ResponseUnpack(AppDefine.ApiDefine.item_list, packet);
            ApiDataManager.GetInstance().ResponseUnpack(AppDefine.ApiDefine.pinbatch_list, packet);
            ApiDataManager.GetInstance().ResponseUnpack(AppDefine.ApiDefine.user_profile, packet);
        }
    }

    //=========================================================================
	// ユーザー不正検出用データ集計情報取得
	//=========================================================================
    public int FetchUserIllegalRegister() {
        // With null as the handler, this class unpacks nothing from the user_illegal_register
        // reply.
        return ApiDataManager.GetInstance().FetchApi(null, null, AppDefine.ApiDefine.user_illegal_register);
    }
    private void OnFetchUserIllegalRegister(HTTP_REQUEST_EVENT req, HTTPPacket packet)  {
        if(req == HTTP_REQUEST_EVENT.COMPLETE) {
            ApiDataManager.GetInstance().ResponseUnpack(AppDefine.ApiDefine.user_illegal_register, packet);
        }
    }

    //=========================================================================
    // ユーザー情報取得
    //=========================================================================
    public int FetchUserInfo() {
        // user_info and character_list come in one request. OnFetchUserInfo is also PaymentItem's
        // handler when life is true.
        return ApiDataManager.GetInstance().FetchApi(null, OnFetchUserInfo, 
            AppDefine.ApiDefine.user_info,
            AppDefine.ApiDefine.character_list
        );
    }
    private void OnFetchUserInfo(HTTP_REQUEST_EVENT req, HTTPPacket packet) {
        if(req == HTTP_REQUEST_EVENT.COMPLETE) {
            ApiDataManager.GetInstance().ResponseUnpack(AppDefine.ApiDefine.user_info, packet);
            ApiDataManager.GetInstance().ResponseUnpack(AppDefine.ApiDefine.character_list , packet);
        }

    }

    //=========================================================================
    // ユーザー新規登録
    //=========================================================================
    /// <summary>
    /// ユーザー新規登録
    /// </summary>
    /// <param name="chara_id">初期キャラクターID</param>
    /// <returns></returns>
    public int CreateUser(int chara_id) {
        Dictionary<string, object> param = ApiDataManager.RequestParam();
        // chara_id is the only parameter for user_init, and OnUserCreated unpacks user_init alone.
        param["chara_id"] = chara_id;
        
        List<IDictionary> paramList = ApiDataManager.RequestParams();
        paramList.Add(param);
        return ApiDataManager.GetInstance().FetchApi(paramList.ToArray(), OnUserCreated
            , AppDefine.ApiDefine.user_init);
    }
    private void OnUserCreated(HTTP_REQUEST_EVENT req, HTTPPacket packet) {
        if(req == HTTP_REQUEST_EVENT.COMPLETE) {
            ApiDataManager.GetInstance().ResponseUnpack(AppDefine.ApiDefine.user_init, packet);
        }
    }

    //=========================================================================
	// ユーザーお知らせ情報取得
    //=========================================================================
    public int FetchUserNews() {
        return ApiDataManager.GetInstance().FetchApi(null, OnFetchUserNews, AppDefine.ApiDefine.user_news);
    }
    private void OnFetchUserNews(HTTP_REQUEST_EVENT req, HTTPPacket packet) {
        if(req == HTTP_REQUEST_EVENT.COMPLETE) {
            ApiDataManager.GetInstance().ResponseUnpack(AppDefine.ApiDefine.user_news, packet);
        }
    }

    //=========================================================================
    // ユーザーお知らせ情報取得
    //=========================================================================
    public int FetchNews() {
        // Three APIs are requested with no parameters and unpacked in request order.
        return ApiDataManager.GetInstance().FetchApi(null, OnFetchNews,
            AppDefine.ApiDefine.user_news_popup,
            AppDefine.ApiDefine.user_news ,
            AppDefine.ApiDefine.present_count
            );
    }
    private void OnFetchNews(HTTP_REQUEST_EVENT req, HTTPPacket packet) {
        if(req == HTTP_REQUEST_EVENT.COMPLETE) {
            ApiDataManager.GetInstance().ResponseUnpack(AppDefine.ApiDefine.user_news_popup, packet);
            ApiDataManager.GetInstance().ResponseUnpack(AppDefine.ApiDefine.user_news, packet);
            ApiDataManager.GetInstance().ResponseUnpack(AppDefine.ApiDefine.present_count, packet);
        }
    }

    //=========================================================================
    // ユーザープロフィール取得
    //=========================================================================
    public int FetchUserProfile(int user_id) {
        Dictionary<string, object> param = ApiDataManager.RequestParam();
        // user_id selects whose profile is returned, and it lines up with user_profile.
        param["user_id"] = user_id;
        List<IDictionary> paramList = ApiDataManager.RequestParams();
        paramList.Add(param);
        return ApiDataManager.GetInstance().FetchApi(paramList.ToArray(), OnFetchUserProfile, AppDefine.ApiDefine.user_profile);
    }
    private void OnFetchUserProfile(HTTP_REQUEST_EVENT req, HTTPPacket packet) {
        if(req == HTTP_REQUEST_EVENT.COMPLETE) {
            ApiDataManager.GetInstance().ResponseUnpack(AppDefine.ApiDefine.user_profile, packet);
        }
    }

    //=========================================================================
    // ユーザープロフィール編集
    //=========================================================================
    public int EditUserProfileName(string name) {
        // Each wrapper sets one field and leaves the rest at 0 or empty. For example,
        // EditPinBatchId(5, 2) sends name_type 0, an empty name_value, pinbatch_id 5 and
        // pinbatch_level 2.
        string inputName = name;
        return EditUserProfile(0, 0, 0, inputName);
    }

    public int EditUserNameType(int type)  {
        return EditUserProfile(type, 0, 0, string.Empty);
    }

    public int EditPinBatchId(int id, int level) {
        int inputId = id;
        return EditUserProfile(0, inputId, level, string.Empty);
    }

    private int EditUserProfile(int type = 0, int pinbatchId = 0, int pinbatchLevel = 0, string name = ""){
        // All four keys are always sent. user_profile, user_info and pinbatch_list come back with
        // the update and are unpacked, but user_profile_update itself is not.
        Dictionary<string, object> param = ApiDataManager.RequestParam();
        param["name_type"] = type;
        param["name_value"] = name;
        param["pinbatch_id"] = pinbatchId;
        param["pinbatch_level"] = pinbatchLevel;
        List<IDictionary> paramList = ApiDataManager.RequestParams();
        paramList.Add(param);
        return ApiDataManager.GetInstance().FetchApi(paramList.ToArray(), OnEditUserProfile
            , AppDefine.ApiDefine.user_profile_update
            , AppDefine.ApiDefine.user_profile
            , AppDefine.ApiDefine.user_info
            , AppDefine.ApiDefine.pinbatch_list);
    }
    private void OnEditUserProfile(HTTP_REQUEST_EVENT req, HTTPPacket packet) {
        if(req == HTTP_REQUEST_EVENT.COMPLETE) {
            ApiDataManager.GetInstance().ResponseUnpack(AppDefine.ApiDefine.user_profile, packet);
            ApiDataManager.GetInstance().ResponseUnpack(AppDefine.ApiDefine.user_info, packet);
            ApiDataManager.GetInstance().ResponseUnpack(AppDefine.ApiDefine.pinbatch_list, packet);
        }
    }

    //-------------------------------------------------
    // チュートリアルステータス情報を取得する
    //-------------------------------------------------
    public int FetchUserTutorial() {
        return ApiDataManager.GetInstance().FetchApi(null, OnFetchUserTutorial, AppDefine.ApiDefine.user_tutorial);
    }
    private void OnFetchUserTutorial(HTTP_REQUEST_EVENT req, HTTPPacket packet) {
        if(req == HTTP_REQUEST_EVENT.COMPLETE) {
            ApiDataManager.GetInstance().ResponseUnpack(AppDefine.ApiDefine.user_tutorial, packet);
        }
    }

    //-------------------------------------------------
    // チュートリアルステータス情報更新
    //-------------------------------------------------
    public int UpdateUserTutorial(int step) {
        // Sends step with the platform id and m_GrecoBootTime as event_time, which is 0 if no boot
        // reply has completed. The reply is unpacked as user_tutorial, the API that
        // FetchUserTutorial reads.
        Dictionary<string, object> param = ApiDataManager.RequestParam();
        param["step"] = step;
        param["platform_user_id"] = GamePlayData.GetInstance().Player.GetPlatformId();
        param["event_time"] = m_GrecoBootTime;

        List<IDictionary> paramList = ApiDataManager.RequestParams();
        paramList.Add(param);

        return ApiDataManager.GetInstance().FetchApi(paramList.ToArray(), OnUpdateUserTutorial, AppDefine.ApiDefine.user_tutorial);
    }
    private void OnUpdateUserTutorial(HTTP_REQUEST_EVENT req, HTTPPacket packet) {
        if(req == HTTP_REQUEST_EVENT.COMPLETE) {
            ApiDataManager.GetInstance().ResponseUnpack(AppDefine.ApiDefine.user_tutorial, packet);
        }
    }
    //-------------------------------------------------
    // チュートリアルステート情報
    //-------------------------------------------------
    public int FetchUserTutorialState()
    {
        // Same as FetchUserTutorial, with tutorial_guide requested and unpacked from the same
        // packet.
        return ApiDataManager.GetInstance().FetchApi(null, OnUserFetchTutorialState, 
            AppDefine.ApiDefine.user_tutorial,
            AppDefine.ApiDefine.tutorial_guide);
    }

    private void OnUserFetchTutorialState(HTTP_REQUEST_EVENT req, HTTPPacket packet)
    {
        if (req == HTTP_REQUEST_EVENT.COMPLETE)
        {
            ApiDataManager.GetInstance().ResponseUnpack(AppDefine.ApiDefine.user_tutorial, packet);
            ApiDataManager.GetInstance().ResponseUnpack(AppDefine.ApiDefine.tutorial_guide, packet);
        }
    }
}
