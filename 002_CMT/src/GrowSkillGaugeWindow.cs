/*
 * Popup showing a card's name and its skill growth gauge. SetSkillGauge reads the skill max level
 * from master data and prepares the gauge at the before level and current gauge rate. It then
 * plays the gauge toward the after level and end rate straight away. SetDisplayTapType switches
 * between two tap prompts.
 */
using UnityEngine;

public class GrowSkillGaugeWindow : PopupWindowBase 
{
    [SerializeField]
    private GrowSkillGauge m_SkillLevelGauge = null;

    [SerializeField]
    private GameObject m_TapText = null;
    [SerializeField]
    private GameObject m_TapResultText = null;


    public void SetCardName(int cardId)
    {
        if(m_TitleText == null) { return; }

        CardMasterData cardMasterData = CardMasterData.GetMasterData(cardId);
        m_TitleText.text = cardMasterData.CharaName;
    }

    public void SetSkillGauge(GrowSubData growData, System.Action<int> levelUpCall)
    {
        if(m_SkillLevelGauge == null) { return; }

        SkillGrowData           growSkillMasterData = CardMasterData.GetMasterData(growData.chara_id).GetSkillMasterData().GetGrowData();
        int                     skillMaxLevel       = growSkillMasterData.GetSkillMaxLevel();
        // Points left to the next level, before and after growth: a max of 100 with a current
        // value of 40 gives 60. Both values are cast to int before subtracting.
        int                     nowNum              = (int)growData.current_gauge.GetMaxValue() - (int)growData.current_gauge.GetCurrentValue();
        int                     afterNum            = (int)growData.end_gauge.GetMaxValue() - (int)growData.end_gauge.GetCurrentValue();
        m_SkillLevelGauge.SetInitView(growData.before_skill_lv, growData.current_gauge.GetGaugeRate(), skillMaxLevel, nowNum, afterNum, levelUpCall);
        m_SkillLevelGauge.PlayGrowing(growData.after_skill_lv,  growData.end_gauge.GetGaugeRate());
    }

    /// <summary>
    /// When isEnd is true, the result prompt shows and the tap prompt hides; false does the
    /// reverse. Missing objects are skipped.
    /// </summary>
    public void SetDisplayTapType(bool isEnd)
    {
        if(isEnd)
        {
            if(m_TapResultText != null)
            {
                m_TapResultText.SetActive(true);
            }
            if(m_TapText != null)
            {
                m_TapText.SetActive(false);
            }
        }
        else
        {
            if(m_TapText != null)
            {
                m_TapText.SetActive(true);
            }
            if(m_TapResultText != null)
            {
                m_TapResultText.SetActive(false);
            }
        }
    }
}
