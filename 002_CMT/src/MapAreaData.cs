/*
 * Serializable description of one map area (ids, camera center, object name lists and texture
 * indexes) plus completion flags derived from stage records. The completion checks all use the
 * normal event type with event id 0. They find the area's last stage through StageMasterData and
 * compare the stars earned in that world and area with the area's total. IsNeedShowCompleteObj
 * keeps "stars are full" apart from "status is Complete", so it reports the gap between the two.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using AppDefine;

[Serializable]
public class MapAreaData
{
    /// <summary>ワールドID</summary>
    public int WorldID = 1;
    /// <summary>エリアのID</summary>
    public int AreaID = 1;
    /// <summary>これまでの歴史通して数えるエリアのシリアル番号</summary>
    public int SerialAreaID = 1;

    /// <summary>エリア内の中央の座標位置（カメラを移動させる位置）</summary>
    public Vector3 CenterWorldPos = new Vector3(0, 0, 0);

    /// <summary>必要完成度以上で現れる</summary>
    public string FullStarObjIDs;

    /// <summary>エリア最後のステージ</summary>
    public int LastStageIDInArea;
    /// <summary>エリア内に存在する キャラクター</summary>
    /// <remarks>デバッグ表示 or 座標データ取得用</remarks>
    public List<MapStageData.CharaPosInfo> Chara = new List<MapStageData.CharaPosInfo>();
        /// <summary>エリア内に存在するマップオブジェクトリスト</summary>
    public List<string> MapObjNames = new List<string>();
    /// <summary>エリアクリアオブジェクトリスト</summary>
    public List<string> MapObjNames_Destroy = new List<string>();
    /// <summary>3S以降エリアクリアオブジェクトリスト</summary>
    public List<string> MapObjNames_3SDestroy = new List<string>();

    /// <summary>TextureIndex情報</summary>
    /// <remarks>(-1 == 切替無し)</remarks>
    public Vector2 TexIndex1 = new Vector2(-1, -1);
    public Vector2 TexIndex2 = new Vector2(-1, -1);

    public bool IsCompleted; // 全ステージクリアしたならtrue
    public bool IsNeedPlayCompletedEffect; // クリアしただけで、まだ全ステージ クリア演出をしていない場合はtrue
    

    /// <summary>
    /// The id list comes from parsing the FullStarObjIDs string with Helper.GetIntArray, in
    /// whatever format that helper expects.
    /// </summary>
    public List<int> GetFullStarUnlockObjIDs()
    {
        var retList = Helper.GetIntArray(this.FullStarObjIDs);
        return retList;
    }

    /// <summary>そのステージIDは任意のエリアのラストか判定</summary>
    public static bool IsLastStageInAnyArea(int stageID)
    {
        // Only the normal event with id 0 is consulted, whatever event the stage id came from.
        if (StageMasterData.IsLastStageIdInArea(AppDefine.EventType.Normal, 0, stageID))
        { 
            return true;
        }

        return false;
    }

    public void CheckAreaCompletedState()
    {
        // LastStageIDInArea is overwritten from SerialAreaID on every call, replacing any
        // serialized value; the status of that last stage then decides both flags.
        LastStageIDInArea = StageMasterData.GetLastStageIdInSerialArea(AppDefine.EventType.Normal, 0, SerialAreaID);
        var getStatus = StageList.GetInstance().GetMapObjectStatus(AppDefine.EventType.Normal, 0, LastStageIDInArea);
        // A Complete area needs no effect; otherwise the effect is wanted only when the area's
        // stars are already full.
        if (getStatus == AppDefine.MapObjectGetStatus.Complete)
        {
            this.IsCompleted = true;
            this.IsNeedPlayCompletedEffect = false;
        }
        else
        {
            this.IsCompleted = false;
            this.IsNeedPlayCompletedEffect = IsNeedPlayAreaCompletedEffect(LastStageIDInArea);
        }
    }

    /// <summary>全ステージクリア時の演出をしばらくされていない場合にtrueを返す</summary>
    private bool IsNeedPlayAreaCompletedEffect(int stageID)
    {
        StageMasterData stageData = StageMasterData.GetData(AppDefine.EventType.Normal, 0, stageID);
        // If GetData returns a record with another stage id, the area counts as not found and the
        // answer is false.
        if (stageData.stage_id != stageID)
        {
            return false;
        }

        int nowStarNum = StageList.GetInstance().GetStarNumInArea(AppDefine.EventType.Normal, 0, stageData.world_id, stageData.area_id);
        int maxStarNum = StageMasterData.GetTotalStarInArea(AppDefine.EventType.Normal, 0, stageData.world_id, stageData.area_id);
        // E.g. 15 of 15 stars returns true and 14 of 15 returns false; more stars than the total
        // also counts as full.
        if (nowStarNum >= maxStarNum)
        {
            return true;
        }

        return false;
    }

    /// <summary>リザルト表示用：エリアクリアしているかどうか</summary>
    public bool IsAreaCompleted(int lastStageIdInArea)
    {
        // Same star test as IsNeedPlayAreaCompletedEffect but with no status check, so it stays
        // true after the area is marked Complete.
        StageMasterData stageData = StageMasterData.GetData(AppDefine.EventType.Normal, 0, lastStageIdInArea);

        // エリアを特定できなかった
        if (stageData.stage_id != lastStageIdInArea)
        {
            return false;
        }

        // ワールド・エリア単位から、累計星数を求める
        int currentStarNum = StageList.GetInstance().GetStarNumInArea(AppDefine.EventType.Normal, 0, stageData.world_id, stageData.area_id);
        int perfectStarNum = StageMasterData.GetTotalStarInArea(AppDefine.EventType.Normal, 0, stageData.world_id, stageData.area_id);
        // このエリアが全ステージクリアしてたらtrue
        if (currentStarNum >= perfectStarNum)
        {
            return true;
        }

        return false;
    }

    /// <summary>全ステージクリアしているかどうかを判定:リザルトで再生されるエリアクリア演出の再生用 or 開始最初の演出再生用</summary>
    /// <remarks>決着探知用に、同じものが呼びだせるよう static関数にした</remarks>
    public static bool IsNeedShowCompleteObj(int stageID)
    {
        int lastStageId = StageMasterData.GetLastStageIdInArea(AppDefine.EventType.Normal, 0, stageID);
        StageMasterData stageData = StageMasterData.GetData(AppDefine.EventType.Normal, 0, lastStageId);

        // エリアを特定できなかった(´･ω･`)
        if (stageData.stage_id != lastStageId)
        {
            return false;
        }

        // ワールド・エリア単位から、累計星数を求める
        int currentStarNum = StageList.GetInstance().GetStarNumInArea(AppDefine.EventType.Normal, 0, stageData.world_id, stageData.area_id);
        int perfectStarNum = StageMasterData.GetTotalStarInArea(AppDefine.EventType.Normal, 0, stageData.world_id, stageData.area_id);
        // With 15 of 15 stars the result is true while the last stage's status is not Complete and
        // false once it is; any missing star gives false.
        bool isCompleted = StageList.GetInstance().GetMapObjectStatus(AppDefine.EventType.Normal, 0, lastStageId) == AppDefine.MapObjectGetStatus.Complete; // エリアクリア済みかどうか
        
        // このエリアが全ステージクリアしてたらtrue
        if (isCompleted == false && currentStarNum >= perfectStarNum)
        {
            return true;
        }

        return false;
    }
}
