/*
 * SkillExecuteTarget019 behaviour with the line shape switched to the Border kind.
 */
using UnityEngine;

public class SkillExecuteTarget020 : SkillExecuteTarget019 {
	protected override CardSkillDefine.SlillLineKind lineKind { get { return CardSkillDefine.SlillLineKind.Border; } }
}
