/*
 * Statue target that fetches its icon by statue kind and then initializes with the fixed id 0, so
 * statue targets differ only by sub index.
 */
using UnityEngine;

public class StatueMissionTarget : MissionTarget
{
    /// <summary>
    /// 全部終わらせる時とかに使うかも
    /// </summary>
    public const int MISSION_STATUE_TARGET_ID = 0;

    public override void Init( ClearTargetData clearData )
    {
		int statueId = clearData.targetData.kind;
		MissionIconRequest iconReq = new MissionIconRequest();
		iconReq.Request((result, iconList) => {
			Sprite spr = null;
			if ( iconList != null ) {
				spr = iconList.GetStatueTarget( statueId );
			}
			Init( StatueMissionTarget.MISSION_STATUE_TARGET_ID, clearData.targetData.addLife, spr, clearData.targetNum );
		});
	}
}
