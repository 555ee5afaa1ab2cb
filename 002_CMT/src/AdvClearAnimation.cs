/*
 * Animation component that takes the last played area and loads a clear-screen sprite into its
 * renderer, picking the all-star or the all-stage-clear folder by the flag passed in.
 */
using UnityEngine;

public class AdvClearAnimation : MecanimAnimation
{

    [SerializeField]
    private SpriteRenderer m_SpriteRenderer;

    [SerializeField]
    private string m_ForceLoadFileName;

    public void SetClearAreaSprite(StageProgressInfo mInfo, bool isAllStarGet)
    {
        if (this.m_SpriteRenderer == null)
        {
            return;
        }
        
        // The name comes from the last played area's world and area ids, e.g. world 2 area 5 gives
        // Area2_5; a non-empty serialized override replaces it.
        string fileName = "Area" + mInfo.LastPlayArea.WorldId +"_" + mInfo.LastPlayArea.AreaId;
        if (m_ForceLoadFileName != null && m_ForceLoadFileName != string.Empty)
        {
            fileName = m_ForceLoadFileName;
        }

        if (isAllStarGet == true)
        {
            this.m_SpriteRenderer.sprite = SingletonBase<ResourceManager>.GetInstance().LoadSprite("AdvClear/AreaAllStarGet/" + fileName, fileName);
        }
        else
        {
            this.m_SpriteRenderer.sprite = SingletonBase<ResourceManager>.GetInstance().LoadSprite("AdvClear/AreaAllStageClear/" + fileName, fileName);
        }
    }
}
