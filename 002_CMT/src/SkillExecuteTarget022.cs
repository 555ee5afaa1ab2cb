/*
 * SkillExecuteTarget019 behaviour with the line shape switched to the X kind.
 */
using UnityEngine;

public class SkillExecuteTarget022 : SkillExecuteTarget019 {
	protected override CardSkillDefine.SlillLineKind lineKind { get { return CardSkillDefine.SlillLineKind.X; } }
}
