/*
 * SkillExecuteTarget019 behaviour with the line shape switched to the Cross kind.
 */
using UnityEngine;

public class SkillExecuteTarget021 : SkillExecuteTarget019 {
	protected override CardSkillDefine.SlillLineKind lineKind { get { return CardSkillDefine.SlillLineKind.Cross; } }
}
