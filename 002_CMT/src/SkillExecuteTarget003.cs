/*
 * SkillExecuteTarget001 behaviour with the line shape switched to the Cross kind.
 */
using UnityEngine;

public class SkillExecuteTarget003 : SkillExecuteTarget001 {
	protected override CardSkillDefine.SlillLineKind lineKind { get { return CardSkillDefine.SlillLineKind.Cross; } }
}
