/*
 * SkillExecuteTarget001 behaviour with the line shape switched to the Border kind.
 */
using UnityEngine;

public class SkillExecuteTarget002 : SkillExecuteTarget001 {
	protected override CardSkillDefine.SlillLineKind lineKind { get { return CardSkillDefine.SlillLineKind.Border; } }
}
