/*
 * SkillExecuteTarget001 behaviour with the line shape switched to the X kind.
 */
using UnityEngine;

public class SkillExecuteTarget004 : SkillExecuteTarget001 {
	protected override CardSkillDefine.SlillLineKind lineKind { get { return CardSkillDefine.SlillLineKind.X; } }
}
