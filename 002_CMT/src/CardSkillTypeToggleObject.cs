/*
 * One skill-type filter row. Init must run before use: it stores the SkillTypeData and shows its
 * name. IsOn reads and writes the Toggle directly, so callers can pair the stored data with the
 * toggle state.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// カード抽出スキルタイプ項目
/// </summary>
public class CardSkillTypeToggleObject : MonoBehaviour
{
	[SerializeField]private Toggle			m_Toggle;
	[SerializeField]private Text			m_Text;
	private SkillTypeData m_SkillTypeData;
	
	/// <summary>
	/// 抽出対象のSkillType取得
	/// </summary>
	public SkillTypeData SkillTypeData
	{
		get
		{
			return this.m_SkillTypeData;
		}
	}
	
	/// <summary>
	/// ON OFF
	/// </summary>
	public bool IsOn
	{
		set
		{
			this.m_Toggle.isOn = value;
		}
		get
		{
			return this.m_Toggle.isOn;
		}
	}
	
	public void Init(SkillTypeData skillTypeData)
	{
		this.m_SkillTypeData = skillTypeData;
		this.m_Text.text = this.m_SkillTypeData.SkillTypeName;
	}
}
