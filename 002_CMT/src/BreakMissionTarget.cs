/*
 * Sets up a break-mission target by asking for the icon set and finishing initialisation through
 * the base Init overload once the request answers.
 */
using UnityEngine;
using UnityEngine.UI;

public class BreakMissionTarget : MissionTarget
{
    /// <summary>
    /// 初期化
    /// </summary>
    /// <param name="clearData">クリア条件（壊すもの・標的の数）</param>
    public override void Init(ClearTargetData clearData)
    {
        // The board bit, cast to an int, is both the icon lookup key and the target id.
        int targetId = (int)(clearData.targetData.boardBit);

        MissionIconRequest request = new MissionIconRequest();
        request.Request(
            (result, iconList) =>
            {
                Sprite sp = null;
                // Without an icon list the target is still initialised, only with a null sprite.
                if (iconList != null)
                {
                    sp = iconList.GetBreakTargetIcon(targetId,clearData.targetData.addLife);
                }

                Init(targetId, clearData.targetData.addLife, sp ,clearData.targetNum);
            }
        );
    }

}
