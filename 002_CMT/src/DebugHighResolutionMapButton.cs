/*
 * Debug button that starts with its test map hidden and flips the map's active state on each
 * click; with no map assigned it does nothing.
 */
using UnityEngine;

public class DebugHighResolutionMapButton : ExclusionButton
{
    [SerializeField]
    private GameObject m_TestMap;

    void Start()
    {
        if (this.m_TestMap != null)
        {
            this.m_TestMap.SetActive(false);
        }
    }

    public void OnClicked()
    {
        if (this.m_TestMap != null)
        {
            this.m_TestMap.SetActive(!this.m_TestMap.activeSelf);
        }
    }
}
