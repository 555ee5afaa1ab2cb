/*
 * SkillExecuteTarget005 behaviour with the line shape switched to the BoarderN kind.
 */
using UnityEngine;

public class SkillExecuteTarget006 : SkillExecuteTarget005 {
	protected override CardSkillDefine.SlillLineKind lineKind { get { return CardSkillDefine.SlillLineKind.BoarderN; } }
}
