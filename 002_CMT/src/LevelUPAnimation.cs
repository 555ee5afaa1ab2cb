using UnityEngine;

/// <summary>
/// レベルアップ演出用クラス
/// </summary>
public class LevelUPAnimation : MecanimAnimation
{
    [SerializeField]
    /// <summary>
    /// レベル表示用オブジェクト。
    /// </summary>
    private AppRenderer m_LevelIcond;


    /// <summary>
    /// レベルアイコンの表示化。
    /// </summary>
    public void DisplayLevelIcon()
    {
        if (m_LevelIcond != null)
        {
            // Only turns the renderer on; nothing in this class turns it off.
            m_LevelIcond.IsRendererEnable = true;
        }
    }
}
