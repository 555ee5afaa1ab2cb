/*
 * Builds a snapshot of normal-mode progress on map 0 through GetMapStageInfo: last cleared stage,
 * last played stage and its area, whether a clear effect is pending, and all area and castle data.
 * The private constructor leaves the factory as the only way to create one. It also refreshes each
 * area's completed state as it builds.
 */
using System.Collections.Generic;

public class StageProgressInfo
{
    private StageProgressInfo() { }

	public bool IsTutorialStage {get;private set;}

	public MapStageMasterData LastClearStage {get;private set;}
	public bool IsNeedPlayClearEffect {get;private set;}
	public MapStageMasterData LastPlayStage {get;private set;}

	public MapAreaMasterData LastPlayArea {get;private set;}

	public List<MapAreaMasterData> AllAreas {get;private set;}
	public List<MapCastleMasterData> AllCatsles { get; private set; }

	public static StageProgressInfo GetMapStageInfo()
	{
		StageProgressInfo info = new StageProgressInfo ();

		int clearStageId = StageList.GetInstance().GetLastClearStageId (AppDefine.EventType.Normal, 0);

        info.LastClearStage = MapStageMasterData.GetMasterData(clearStageId);

		// The last played stage defaults to the last cleared stage. A positive stage id in the
		// play log replaces it.
		info.LastPlayStage = MapStageMasterData.GetMasterData (clearStageId);

        if (SingletonBase<PuzzlePlayLogInfo>.GetInstance().StageId > 0)
        {
            info.LastPlayStage = MapStageMasterData.GetMasterData(SingletonBase<PuzzlePlayLogInfo>.GetInstance().StageId);
        }

        // A clear effect is pending only when the last play ended cleared and that stage's map
        // object status is still None.
        if (SingletonBase<PuzzlePlayLogInfo>.GetInstance().PlayStatus == AppDefine.StagePlayStatus.Cleared)
            info.IsNeedPlayClearEffect = StageList.GetInstance().GetMapObjectStatus(AppDefine.EventType.Normal, 0, info.LastPlayStage.StageId) == AppDefine.MapObjectGetStatus.None;
        else
            info.IsNeedPlayClearEffect = false;

		// With no stage cleared yet, no clear effect is ever pending.
		if (clearStageId == 0)
			info.IsNeedPlayClearEffect = false;

        info.LastPlayArea = MapAreaMasterData.GetMasterData(info.LastPlayStage.SerialAreaId);
        
        info.LastPlayArea.CheckAreaCompletedState();


		info.AllAreas = MapAreaMasterData.DataList;

		foreach(MapAreaMasterData area in info.AllAreas)
		{
			area.CheckAreaCompletedState ();
		}
        info.AllCatsles = MapCastleMasterData.DataList;

        return info;
	}

    /// <summary>
    /// True when the stars earned in the stage's area reach the area total, for example 9 of 9.
    /// False when the lookup returns a different stage id.
    /// </summary>
    private static bool IsAreaCompleted(int stageID)
    {
        StageMasterData stageMasterData = StageMasterData.GetData(AppDefine.EventType.Normal, 0, stageID);
        if (stageMasterData.stage_id == stageID)
        {
            var starNum = StageList.GetInstance().GetStarNumInArea(AppDefine.EventType.Normal, 0, stageMasterData.world_id, stageMasterData.area_id);

            var totalStarNum = StageMasterData.GetTotalStarInArea(AppDefine.EventType.Normal, 0, stageMasterData.world_id, stageMasterData.area_id);
            if (starNum >= totalStarNum)
                return true;
        }
        return false;
    }

    public override string ToString()
    {
        var data1 = string.Format("<<< StageProgressInfo >>> lastClearStageID : {0} ,lastPlayStageID : {1},IsNeedPlayClearEffect : {2} , IsTutorialStage : {3} ,\nLastPlayArea<SerialID: {4}, IsCompleted:  {5}, NeedPlayComEffect: {6} ,LastStageIDInArea: {7}>", LastClearStage.StageId, LastPlayStage.StageId, IsNeedPlayClearEffect, IsTutorialStage, LastPlayArea.SerialAreaId, LastPlayArea.IsCompleted, LastPlayArea.IsNeedPlayCompletedEffect, LastPlayArea.LastStageIdInArea);
        // Wraps the text in a green rich-text color tag.
        return string.Format("<color={0}>{1}</color>\n\n\n", "green", data1);
    }
}
