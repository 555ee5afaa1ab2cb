/*
 * SkillExecuteTarget023 behaviour with the line shape switched to the BoarderN kind.
 */
using UnityEngine;

public class SkillExecuteTarget024 : SkillExecuteTarget023 {
	protected override CardSkillDefine.SlillLineKind lineKind { get { return CardSkillDefine.SlillLineKind.BoarderN; } }
}
