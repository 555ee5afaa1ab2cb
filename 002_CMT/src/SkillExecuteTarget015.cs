/*
 * SkillExecuteTarget014 behaviour with the line shape switched to the BoarderN kind.
 */
using UnityEngine;

public class SkillExecuteTarget015 : SkillExecuteTarget014 {
	protected override CardSkillDefine.SlillLineKind lineKind { get { return CardSkillDefine.SlillLineKind.BoarderN; } }
}
