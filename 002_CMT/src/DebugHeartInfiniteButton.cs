/*
 * Debug button that hides its heart-infinite object at start and, when clicked, hands a fixed
 * end-time string to the life manager's infinite-life setter.
 */
using UnityEngine;

public class DebugHeartInfiniteButton : ExclusionButton
{
    [SerializeField] GameObject m_HeartInfinite;

    void Start()
    {
        if (m_HeartInfinite != null)
        {
            m_HeartInfinite.SetActive(false);
        }
    }

    void Update()
    {

    }

    public void OnClicked()
    {
        string endTime = "2017-07-12 12:22:01";
        SingletonMonoBehaviour<LifeManager>.GetInstance().SetInfinityLifeEndDate(endTime);
    }
}
