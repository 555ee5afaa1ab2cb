/*
 * Shows a card's skill level and maximum level, the percentage toward the next level, how many
 * cards are still needed, and a gauge. Init reads the user's card and its skill gauge data. At max
 * level it shows the max marker instead of the next-level block, and the percentage stays at 100.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// キャラクター詳細画面用pレベル表示
/// </summary>
public class CardSkillLevelViewer : MonoBehaviour
{
	private const int MAX_VALUE = 100;
	[SerializeField]private NumberViewer		m_SkillLevelNum;
	[SerializeField]private NumberViewer		m_SkillLevelNum2;
	[SerializeField]private Text				m_Parameter;
	[SerializeField]private GaugeBase			m_Gauge;
	[SerializeField]private GameObject			m_NextLevel;
	[SerializeField]private GameObject			m_NextLevel_Max;
	[SerializeField]private Text				m_NextSkillLevelText;
	private int m_CardId;

	public void Init(int cardId)
	{
		this.Init(cardId, true);
	}
	
	public void Init(int cardId , bool isAnimation)
	{
		m_CardId = cardId;

		CardMasterData cdata			= CardMasterData.GetMasterData( m_CardId );
		UserCardData usercard	= UserCardData.GetUserCardData( m_CardId );
		SkillGaugeData sGdata = usercard.GetSkillGaugeData();
		// If either master or user data is missing, the method returns and the previous display
		// stays as it was.
		if(cdata.CardId < 0 || usercard.CardId < 0)
		{
			return;
		}
		int skil_lv = usercard.GetSkillLevel();
		int max_lv = usercard.GetSkillMaxLevel();
		string max_skil_lv=(skil_lv < max_lv ? max_lv.ToString() : "MAX");
		if (m_SkillLevelNum != null) m_SkillLevelNum.SetValue( skil_lv, false, false);
		if (m_SkillLevelNum2 != null) m_SkillLevelNum2.SetValue( max_lv, false, false);
		
		int skill_rate = MAX_VALUE;
		if(skil_lv < max_lv)
		{
			// The value is current over max, scaled to a percentage and rounded. With float gauge
			// values 3 of 10, the label reads 30％.
			skill_rate = Mathf.RoundToInt((sGdata.GetCurrentValue() / sGdata.GetMaxValue())*100);
			m_NextLevel.SetActive(true);
			m_NextLevel_Max.SetActive(false);
			// The gap between the gauge maximum and its current value is shown as the count still
			// needed, with the 枚 suffix.
			m_NextSkillLevelText.text = (sGdata.GetMaxValue() - sGdata.GetCurrentValue()) + "枚";
		}
		else
		{
			m_NextLevel.SetActive(false);
			m_NextLevel_Max.SetActive(true);
		}
		
		if (m_Parameter != null)
		{
			m_Parameter.text = skill_rate + "％";
		}
		
		if( m_Gauge != null )
		{
			// The gauge runs from 0 to 100 and is fed the gauge rate as a percentage, animated
			// only when isAnimation is true.
			m_Gauge.SetInit( 0, MAX_VALUE );
			m_Gauge.SetValue( sGdata.GetGaugeRate()*100 , isAnimation );
		}
		if( m_Gauge != null )
		{
			m_Gauge.gameObject.SetActive( true );
		}
	}
}
