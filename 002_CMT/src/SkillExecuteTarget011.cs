/*
 * SkillExecuteTarget010 behaviour with the line shape switched to the Border kind.
 */
using UnityEngine;

public class SkillExecuteTarget011 : SkillExecuteTarget010 {
	protected override CardSkillDefine.SlillLineKind lineKind { get { return CardSkillDefine.SlillLineKind.Border; } }
}
