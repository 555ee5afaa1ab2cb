/*
 * Shows star progress either as three-digit earned and total counts for a world, or as up to three
 * icons for one stage. Both read stage records from StageList and totals from StageMasterData.
 */
using UnityEngine;
using UnityEngine.UI;

public class StarViewer : MonoBehaviour
{
    private const string STAR_NUM_TEXT_FORMAT = "{0}";

    [SerializeField]
    private Text m_GetStarNum;
    [SerializeField]
    private Text m_TotalStarNum;
    [SerializeField]
    private Image[] m_StarIcons = new Image[3];
    
    /// <summary>
    /// Awakes this instance.
    /// </summary>
    private void Awake()
    {
        // Only stops Unity's per-frame callbacks; the public setters still work.
        this.enabled = false;
    }

    /// <summary>
    /// ワールド内
    /// </summary>
    /// <param name="worldId"></param>
    /// <param name="areaId"></param>
    public void SetInWorld( AppDefine.EventType category, int viewMapId,int worldId)
	{
		// Without the earned-count text, nothing is written, not even the total.
		if( m_GetStarNum == null ){ return; }

		int getStarNum = StageList.GetInstance().GetStarNumInWorld( category, viewMapId, worldId );
		int totalStarNum = StageMasterData.GetTotalStarInWorld(category, viewMapId, worldId );

		// "000" pads to three digits: 7 shows "007", and 1234 stays "1234".
		m_GetStarNum.text = getStarNum.ToString("000");
		
		if( m_TotalStarNum != null )
		{
			m_TotalStarNum.text = totalStarNum.ToString("000");
		}
	}

    /// <summary>
    /// 星３つの段階
    /// </summary>
    /// <param name="worldId"></param>
    /// <param name="areaId"></param>
    /// <param name="stageIndex"></param>
    public void SetInStage(AppDefine.EventType category, int viewMapId, int worldId, int areaId, int stageIndex)
	{
        if (m_StarIcons == null)
        {
            return;
        }

		// The stage id is the area's first stage plus stageIndex, for example 21 + 2 = 23.
		int stageId = StageMasterData.GetFirstStageIdInArea(category, viewMapId, worldId, areaId) + stageIndex;
		int starNum = StageList.GetInstance().GetStageStarNum(category, viewMapId, stageId);

		// Icon i shows when i is below the star count: 2 stars light icons 0 and 1, and 0 stars
		// hides all three.
		for (int i = 0; i < 3; ++i)
        {
			if (m_StarIcons [i] == null)
            {
				continue;
			}
			m_StarIcons [i].enabled = (i < starNum);
		}
	}

    
}
