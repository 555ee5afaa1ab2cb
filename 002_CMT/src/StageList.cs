/*
 * Tracks the player's stage progress as StageEventGroup objects, one per category and event pair,
 * held in a dictionary whose int key packs both values. Writers go through UpdateStageList or the
 * static UpdateData, which create a missing group; readers call GetStageListInEvent with isNew
 * false and fall back to null, 0 or None when the group is absent. Figures such as the next
 * playable stage, world and area counts and star totals combine a group's recorded statuses with
 * limits taken from StageMasterData. The shared instance lives in GamePlayData's apiData under
 * stage_list and is created on the first GetInstance call.
 */
using System.Collections.Generic;

/// <summary>
/// ステージリストクラス
/// </summary>
public class StageList
{
    /// <summary>
    /// ステージリスト
    /// </summary>
    private Dictionary<int, StageEventGroup> stage_list = new Dictionary<int, StageEventGroup>();

    /// <summary>
    /// new
    /// </summary>
    public StageList()
    {
    }

    /// <summary>
    /// ステージリスト更新
    /// </summary>
    /// <param name="st">ステージステータス</param>
    public void UpdateStageList(StageStatus st)
    {
        // A null status is ignored before any lookup, so no empty group is created for it.
        if (st == null)
        {
            return;
        }
        // isNew true makes a group for this category and event if none exists yet, so the first
        // status of an event always has a group to go into.
        StageEventGroup st_group = GetStageListInEvent(st.category, st.event_id, true);
        st_group.Set(st);
    }

    /// <summary>
    /// ステージリスト更新
    /// </summary>
    /// <param name="category">カテゴリータイプ</param>
    /// <param name="event_id">ゲームカテゴリ</param>
    /// <param name="list">入れるステータス</param>
    public void UpdateStageList(int category, int event_id, List<StageStatus> list)
    {
        // The group is created if needed and then given the whole list as an array; a null list
        // throws NullReferenceException at ToArray after the group has already been added.
        StageEventGroup st_group = GetStageListInEvent(category, event_id, true);
        st_group.Set(list.ToArray());
    }

    /// <summary>
    /// ステージ情報を持っているかどうか
    /// </summary>
    /// <param name="category">カテゴリータイプ</param>
    /// <param name="event_id">ゲームカテゴリ</param>
    /// <returns></returns>
    public StageEventGroup GetStageListInEvent(int category, int event_id, bool isNew = false)
    {
        // Lookup uses the packed key, so categories that StageMasterData.ConvertCheckCategory maps
        // to the same value share one group.
        int key = ConvertDictionaryKey(category, event_id);
        if (!stage_list.ContainsKey(key))
        {
            // Read-only callers pass isNew false and get null for an unknown event rather than
            // having an empty group stored.
            if (isNew == false)
            {
                return null;
            }
            // The group is built with event_id as passed, even for Tutorial, where the key itself
            // uses 0.
            stage_list.Add(key, new StageEventGroup(event_id));
        }
        return stage_list[key];
    }

    /// <summary>
    /// Dictionaryのキーは「カテゴリタイプ + ゲーム区分」を合わせて出来ています。
    /// </summary>
    /// <param name="category">カテゴリータイプ</param>
    /// <param name="event_id">ゲームカテゴリ</param>
    /// <returns></returns>
    private static int ConvertDictionaryKey(int category, int event_id)
    {
        // The category is normalised through StageMasterData before packing, so every lookup for
        // the same normalised category meets the same keys.
        category = StageMasterData.ConvertCheckCategory(category);
        // Tutorial keys ignore event_id, so every tutorial status lands in a single group.
        if (category == (int)AppDefine.EventType.Tutorial)
        {
            event_id = 0;
        }
        // Example: category 2 with event_id 15 gives 20015. Keys stay distinct only while event_id
        // lies in 0 to 9999.
        return (category * 10000) + event_id;
    }

    /// <summary>
    /// マップオブジェクト獲得状態
    /// </summary>
    /// <param name="category">カテゴリータイプ</param>
    /// <param name="event_id">ゲームカテゴリ</param>
    /// <param name="stage_id">ステージID</param>
    /// <returns></returns>
    public AppDefine.MapObjectGetStatus GetMapObjectStatus(AppDefine.EventType category, int event_id, int stage_id)
    {
        // No group means nothing has been recorded for this event, which is reported as None.
        StageEventGroup st_group = GetStageListInEvent((int)category, event_id, false);
        if (st_group == null)
        {
            return AppDefine.MapObjectGetStatus.None;
        }
        return st_group.GetMapObjectStatus(stage_id);
    }

    /// <summary>
    /// 選択したカテゴリータイプ、ゲームカテゴリの最終クリアステージIDまで達成しているかどうか
    /// </summary>
    /// <param name="category">カテゴリータイプ</param>
    /// <param name="event_id">ゲームカテゴリ</param>
    /// <returns></returns>
    public bool IsClearedAllStage(AppDefine.EventType category, int event_id)
    {
        // True once the last cleared stage reaches the last stage StageMasterData allows; cleared
        // 20 of playable 20 gives true, cleared 12 gives false. With no group the cleared id is 0,
        // so the result is true only when the master data allows stage 0 or less.
        int lastClearStageId = GetLastClearStageId(category, event_id);
        int lastPlayStageId = StageMasterData.GetLastEnablePlayStageId(category, event_id);
        return lastPlayStageId <= lastClearStageId;
    }

    /// <summary>
    /// 最終クリアステージID
    /// </summary>
    /// <param name="category">カテゴリータイプ</param>
    /// <param name="event_id">ゲームカテゴリ</param>
    /// <returns></returns>
    public int GetLastClearStageId(AppDefine.EventType category, int event_id)
    {
        // 0 stands for no stage cleared when the event has no group.
        StageEventGroup st_group = GetStageListInEvent((int)category, event_id, false);
        if (st_group == null)
        {
            return 0;
        }
        return st_group.GetLastClearStageId();
    }

    /// <summary>
    /// 次プレイできるステージを求める
    /// </summary>
    /// <param name="category">カテゴリータイプ</param>
    /// <param name="event_id">ゲームカテゴリ</param>
    /// <returns></returns>
    public int GetNewPlayStageId(AppDefine.EventType category, int event_id)
    {
        // Normalised the same way as the dictionary key, so the Tutorial check also catches any
        // category mapped to Tutorial.
        category = (AppDefine.EventType)StageMasterData.ConvertCheckCategory((int)category);
        // チュートリアルは専用処理
        if (category == AppDefine.EventType.Tutorial)
        {
            int ret = -1;
            // Tutorial progress comes from the tutorial_step entry instead of stage data: a step
            // of 3 or more yields -1, while a lower step or a missing entry yields stage 1.
            if (GamePlayData.GetInstance().apiData.ContainsKey(ApiDataType.tutorial_step))
            {
                // The entry is cast to UserTutorial, so the tutorial_step key must hold a
                // UserTutorial or the cast throws.
                if (((UserTutorial)GamePlayData.GetInstance().apiData[ApiDataType.tutorial_step]).step >= 3)
                {
                    ret = -1;
                }
                else
                {
                    ret = 1;
                }
            }
            else
            {
                ret = 1;
            }
            return ret;
        }
        // Both ids come from different sources: the cleared id from the recorded group, the
        // playable limit from StageMasterData.
        int lastClearStageId = GetLastClearStageId(category, event_id);
        int lastPlayStageId = StageMasterData.GetLastEnablePlayStageId(category, event_id);

        // 最終プレイ可能ステージが最終クリアしたステージより進んでいたら、その次・・・
        if (lastPlayStageId > lastClearStageId)
        {
            // Example: last cleared 12 and last playable 20 gives 13; with nothing cleared it
            // gives 1.
            return lastClearStageId + 1;
        }
        // When every playable stage is cleared, the last playable id itself is returned, e.g. 20
        // for cleared 20 of 20, so callers can tell this case apart by comparing with
        // GetLastClearStageId.
        return lastPlayStageId;
    }

    /// <summary>
    /// ステージ基本情報のリストを取得
    /// </summary>
    /// <param name="category">カテゴリータイプ</param>
    /// <param name="event_id">ゲームカテゴリ</param>
    /// <param name="world_id">ワールド番号</param>
    /// <returns></returns>
    public List<StageStatus> GetStageStatusList(AppDefine.EventType category, int event_id, int world_id)
    {
        // Returns null, not an empty list, when the event has no group; the count methods below
        // turn that null into 0.
        StageEventGroup st_group = GetStageListInEvent((int)category, event_id, false);
        if (st_group == null)
        {
            return null;
        }
        return st_group.GetStageStatusList(world_id);
    }

    /// <summary>
    /// ステージ基本情報のリストを取得
    /// </summary>
    /// <param name="category">カテゴリータイプ</param>
    /// <param name="event_id">ゲームカテゴリ</param>
    /// <param name="world_id">ワールド番号</param>
    /// <param name="area_id">エリア番号</param>
    /// <returns></returns>
    public List<StageStatus> GetStageStatusList(AppDefine.EventType category, int event_id, int world_id, int area_id)
    {
        StageEventGroup st_group = GetStageListInEvent((int)category, event_id, false);
        if (st_group == null)
        {
            return null;
        }
        return st_group.GetStageStatusList(world_id, area_id);
    }

    /// <summary>
    /// ステージ基本情報を取得
    /// </summary>
    /// <param name="category">カテゴリータイプ</param>
    /// <param name="event_id">ゲームカテゴリ</param>
    /// <param name="stage_id">ステージID</param>
    /// <returns></returns>
    public StageStatus GetStageStatus(AppDefine.EventType category, int event_id, int stage_id)
    {
        StageEventGroup st_group = GetStageListInEvent((int)category, event_id, false);
        if (st_group == null)
        {
            return null;
        }
        return st_group.GetStageStatus(stage_id);
    }

    /// <summary>
    /// 指定したワールド・エリア内で実際開放されているステージの数を取得
    /// </summary>
    /// <param name="category">カテゴリータイプ</param>
    /// <param name="event_id">ゲームカテゴリ</param>
    /// <param name="world_id">ワールドID</param>
    /// <param name="area_id">エリアID</param>
    /// <returns></returns>
    public int GetEnablePlayStageNum(AppDefine.EventType category, int event_id, int world_id, int area_id)
    {
        // The count is the number of statuses StageEventGroup returns for that world and area.
        List<StageStatus> stage_status_list = GetStageStatusList(category, event_id, world_id, area_id);
        if (stage_status_list == null)
        {
            return 0;
        }
        return stage_status_list.Count;
    }

    /// <summary>
    /// 指定したワールドで実際開放されているエリアの数を取得
    /// </summary>
    /// <param name="category">カテゴリータイプ</param>
    /// <param name="event_id">ゲームカテゴリ</param>
    /// <param name="world_id">ワールドID</param>
    /// <returns></returns>
    public int GetEnablePlayAreaNum(AppDefine.EventType category, int event_id, int world_id)
    {
        // Only the world's statuses are fetched; the area count is derived from them below.
        List<StageStatus> stage_info_list = GetStageStatusList(category, event_id, world_id);
        if (stage_info_list == null)
        {
            return 0;
        }
        // Scans from the end and returns the area_id of the last non-null status, so the result
        // counts areas only when statuses are ordered by area and areas are numbered from 1; a
        // last entry in area 4 gives 4.
        for (int i = stage_info_list.Count - 1; i >= 0; --i)
        {
            var info = stage_info_list[i];
            if (info == null)
            {
                continue;
            }
            return info.area_id;
        }
        // An empty list or one holding only nulls yields 0.
        return 0;
    }

    /// <summary>
    /// 全ワールド中の実際開放されている全エリアの数を取得
    /// </summary>
    /// <param name="category">カテゴリータイプ</param>
    /// <param name="event_id">ゲームカテゴリ</param>
    /// <returns></returns>
    public int GetEnablePlayTotalAreaNum(AppDefine.EventType category, int event_id)
    {
        // The world count is already capped by StageMasterData in GetEnablePlayWorldNum.
        int world_num = GetEnablePlayWorldNum(category, event_id);
        int total_area_num = 0;
        // Worlds are visited as 1 to world_num, so world ids are taken to run from 1 without gaps.
        for (int i = 1; i <= world_num; ++i)
        {
            total_area_num += GetEnablePlayAreaNum(category, event_id, i);
        }
        return total_area_num;
    }

    /// <summary>
    /// 指定したワールド・エリア内で実際開放されているステージの数を取得
    /// </summary>
    /// <param name="category">カテゴリータイプ</param>
    /// <param name="event_id">ゲームカテゴリ</param>
    /// <param name="world_id">ワールドID</param>
    /// <param name="area_id">エリアID</param>
    /// <returns></returns>
    public int GetEnablePlayStageNumOfOneArea(AppDefine.EventType category, int event_id, int world_id, int area_id)
    {
        // Same lookup and result as GetEnablePlayStageNum.
        List<StageStatus> stage_status_list = GetStageStatusList(category, event_id, world_id, area_id);
        if (stage_status_list == null)
        {
            return 0;
        }
        return stage_status_list.Count;
    }

    /// <summary>
    /// 指定したワールドで実際開放されているステージの数を取得
    /// </summary>
    /// <param name="category">カテゴリータイプ</param>
    /// <param name="event_id">ゲームカテゴリ</param>
    /// <param name="world_id">ワールドID</param>
    /// <returns></returns>
    public int GetEnablePlayStageNumOfOneWorld(AppDefine.EventType category, int event_id, int world_id)
    {
        // Counts every status the group returns for the world, across all its areas.
        var stage_status_list = GetStageStatusList(category, event_id, world_id);
        if (stage_status_list == null)
        {
            return 0;
        }
        return stage_status_list.Count;
    }

    /// <summary>
    /// 指定したワールド数の取得
    /// </summary>
    /// <param name="category">カテゴリータイプ</param>
    /// <param name="event_id">ゲームカテゴリ</param>
    /// <returns></returns>
    public int GetEnablePlayWorldNum(AppDefine.EventType category, int event_id)
    {
        StageEventGroup st_group = GetStageListInEvent((int)category, event_id, false);
        if (st_group == null)
        {
            return 0;
        }
        // The group's world count is capped by the master data's world count; 5 recorded against 4
        // defined gives 4.
        int stageListWorldNum = st_group.world_num;
        int stageDataWorldNum = StageMasterData.GetWorldNum(category, event_id);
        if (stageListWorldNum > stageDataWorldNum)
        {
            stageListWorldNum = stageDataWorldNum;
        }
        return stageListWorldNum;
    }

    /// <summary>
    /// 指定したステージのスター獲得数を取得します
    /// </summary>
    /// <param name="category">カテゴリータイプ</param>
    /// <param name="event_id">ゲームカテゴリ</param>
    /// <param name="stage_id">ステージID</param>
    /// <returns></returns>
    public int GetStageStarNum(AppDefine.EventType category, int event_id, int stage_id)
    {
        // Stages without a status count as 0 stars.
        StageStatus info = GetStageStatus(category, event_id, stage_id);
        if (info != null)
        {
            return info.GetStarNum();
        }
        return 0;
    }

    /// <summary>
    /// 指定したエリアのスター獲得数を取得
    /// </summary>
    /// <param name="category">カテゴリータイプ</param>
    /// <param name="event_id">ゲームカテゴリ</param>
    /// <param name="world_id">ワールド</param>
    /// <param name="area_id">エリア</param>
    /// <returns></returns>
    public int GetStarNumInArea(AppDefine.EventType category, int event_id, int world_id, int area_id)
    {
        List<StageStatus> stage_status_list = GetStageStatusList(category, event_id, world_id, area_id);
        // Null or empty lists give 0, and null entries are skipped in the sum.
        if (stage_status_list == null || stage_status_list.Count <= 0)
        {
            return 0;
        }
        int star_num = 0;
        for (int i = 0, max = stage_status_list.Count; i < max; ++i)
        {
            if (stage_status_list[i] == null)
            {
                continue;
            }
            star_num += stage_status_list[i].GetStarNum();
        }
        return star_num;
    }

    /// <summary>
    /// 指定したワールドのスター獲得数 ステージプレイ可能かは関係なし
    /// </summary>
    /// <param name="category">カテゴリータイプ</param>
    /// <param name="event_id">ゲームカテゴリ</param>
    /// <param name="world_id">ワールドID</param>
    /// <returns></returns>
    public int GetStarNumInWorld(AppDefine.EventType category, int event_id, int world_id)
    {
        int star_num = 0;
        // Areas come from StageMasterData rather than recorded statuses and are numbered 1 to
        // max_area; areas with no statuses add 0.
        int max_area = StageMasterData.GetAreaNum(category, event_id, world_id);
        for (int i = 0; i < max_area; ++i)
        {
            star_num += GetStarNumInArea(category, event_id, world_id, i + 1);
        }
        return star_num;
    }

    /// <summary>
    /// その区分で取得した総スターを計算
    /// </summary>
    /// <param name="category">カテゴリータイプ</param>
    /// <param name="event_id">ゲームカテゴリ</param>
    /// <returns></returns>
    public int GetTotalStarNum(AppDefine.EventType category, int event_id)
    {
        int total_star_num = 0;
        // This local stage_list is the event group, not the class's dictionary field of the same
        // name.
        StageEventGroup stage_list = GetStageListInEvent((int)category, event_id, false);
        if (stage_list != null)
        {
            if (stage_list.stage_num > 0)
            {
                // Walks the group's stage_list array up to stage_num, skipping null slots, so the
                // total covers every recorded stage regardless of world or area.
                for (int i = 0, max = stage_list.stage_num; i < max; ++i)
                {
                    if (stage_list.stage_list[i] == null)
                    {
                        continue;
                    }
                    total_star_num += stage_list.stage_list[i].GetStarNum();
                }
            }
        }
        return total_star_num;
    }
    /// <summary>
    /// ステージハイスコアを取得
    /// </summary>
    /// <param name="category">カテゴリータイプ</param>
    /// <param name="event_id">ゲームカテゴリ</param>
    /// <param name="stage_id">ステージID</param>
    /// <returns></returns>
    public int GetStageHighScore(AppDefine.EventType category, int event_id, int stage_id)
    {
        // 0 when the stage has no status.
        StageStatus info = GetStageStatus(category, event_id, stage_id);
        if (info != null)
        {
            return info.high_score;
        }
        return 0;
    }

    /// <summary>
    /// ステージドロップイベントで誤った値を入力している（最終クリアステージ、もしくは最終クリアステージ+1以外の値が指定されている）
    /// </summary>
    /// <param name="stageId"></param>
    /// <returns></returns>
    public bool IsErrorDropStageId(int stageId)
    {
        // 無効なステージが設定されていたら防ぐ
        if (stageId <= 0)
        {
            // Ids of 0 or below are always rejected; the remaining checks use the Normal category
            // with event 0.
            return true;
        }

        // Example: last cleared 12 with next 13 accepts only 13; with all 20 cleared and next also
        // 20, ids 1 to 20 are accepted.
        int nextPlayStageId = GetNewPlayStageId(AppDefine.EventType.Normal, 0);
        int lastClearStageId = GetLastClearStageId(AppDefine.EventType.Normal, 0);

        // 最終クリアステージがまだ到達していないエリアだったら
        if (nextPlayStageId > lastClearStageId)
        {
            // 直前でリザルト画面になった時の（未クリアステージの）ステージIDかどうか
            return stageId != nextPlayStageId;
        }
        // 最終クリアステージが到達済みならば
        else
        {
            // Once no uncleared playable stage remains, any already cleared stage id is accepted.
            return stageId > lastClearStageId;
        }
    }

    /// <summary>
    /// ドロップイベントで、登場するステージIDを取得
    /// </summary>
    public int GetDropEventPlayStageId()
    {
        // 次にプレイできるステージIDを取得
        int nextPlayStageId = GetNewPlayStageId(AppDefine.EventType.Normal, 0);
        // 最終クリアステージIDを取得
        int lastClearStageId = GetLastClearStageId(AppDefine.EventType.Normal, 0);

        // 最終クリアステージがまだ開放されていないエリアならば
        if (nextPlayStageId > lastClearStageId)
        {
            // 次にプレイできるステージを返す
            return nextPlayStageId;
        }

        // 最終クリア済みステージまでのサーチ用リスト
        List<int> noGet3StarPlayStageIdList = new List<int>();

        // サーチする
        for (int i = 1; i <= lastClearStageId; i++)
        {
            // スター3獲得してないなら対象に入れる
            if (GetStageStarNum(AppDefine.EventType.Normal, 0, i) < 3)
            {
                // Stages from 1 to the last cleared id with fewer than 3 stars become candidates;
                // a stage with no status counts as 0 stars and is included.
                noGet3StarPlayStageIdList.Add(i);
            }
        }

        // 3つ星でないステージがあるならば
        int num = noGet3StarPlayStageIdList.Count;
        // The pick uses AppUtils.GetRandom with bounds 0 and num as a list index; when every
        // cleared stage has 3 stars the fallback draws with bounds 1 and lastClearStageId + 1.
        // With lastClearStageId 0 the list stays empty and the fallback gets 1 and 1.
        if (num > 0)
        {
            // リストからランダムで取得
            return noGet3StarPlayStageIdList[AppUtils.GetRandom(0, num)];
        }

        // 全てクリアしていたらランダムでステージIDを決める
        return AppUtils.GetRandom(1, lastClearStageId + 1);
    }

    /// <summary>
    /// ゲームプレイデータを取得します
    /// </summary>
    /// <returns></returns>
    public static StageList GetInstance()
    {
        // Creates and registers the shared instance on first use; later calls return the same
        // object while the apiData entry is kept.
        if (!GamePlayData.GetInstance().apiData.ContainsKey(ApiDataType.stage_list))
        {
            GamePlayData.GetInstance().apiData.Add(ApiDataType.stage_list, new StageList());
        }
        // The entry under stage_list must be a StageList or the cast throws InvalidCastException.
        return (StageList)GamePlayData.GetInstance().apiData[ApiDataType.stage_list];
    }

    /// <summary>
    /// ステージ基本情報を更新
    /// </summary>
    /// <param name="st">ステージ情報。ゲームカテゴリ情報があることが前提</param>
    public static void UpdateData(StageStatus st)
    {
        // Null is ignored before the instance is touched, so no instance is created for it.
        if (st == null)
        {
            return;
        }
        StageList inst = GetInstance();
        inst.UpdateStageList(st);
    }

    /// <summary>
    /// ステージ基本情報を更新
    /// </summary>
    /// <param name="category">カテゴリータイプ</param>
    /// <param name="event_id">ゲームカテゴリ</param>
    /// <param name="list">ステージステータスリスト</param>
    public static void UpdateData(int category, int event_id, List<StageStatus> list)
    {
        // Goes through GetInstance, so both the shared instance and the event group are created if
        // missing.
        StageList inst = GetInstance();
        inst.UpdateStageList(category, event_id, list);
    }
}
