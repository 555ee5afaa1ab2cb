/*
 * SkillExecuteTarget010 behaviour with the line shape switched to the Cross kind.
 */
using UnityEngine;

public class SkillExecuteTarget012 : SkillExecuteTarget010 {
	protected override CardSkillDefine.SlillLineKind lineKind { get { return CardSkillDefine.SlillLineKind.Cross; } }
}
