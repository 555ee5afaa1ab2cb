/*
 * SkillExecuteTarget010 behaviour with the line shape switched to the X kind.
 */
using UnityEngine;

public class SkillExecuteTarget013 : SkillExecuteTarget010 {
	protected override CardSkillDefine.SlillLineKind lineKind { get { return CardSkillDefine.SlillLineKind.X; } }
}
