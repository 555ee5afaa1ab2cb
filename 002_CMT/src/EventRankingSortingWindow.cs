/*
 * Popup for choosing which ranking view the ranking window shows. Init takes the ranking window
 * and its current view index from the init data, defaulting the index to 0, and turns on the
 * matching toggle. OnChangeValue records the first toggle that is on. OnSortingClose hands that
 * index back through OnChangeViewType before closing.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class EventRankingSortingWindow : PopupWindowBase
{
	#region enum

	#endregion



	#region constants
    public class InitParameter : BaseParameter
    {
        public const int RankingWindow  = 2;
        public const int ViewIndex      = 3;
    }
	#endregion

	#region variables

    EventRankingWindow m_Window;

    [SerializeField]
    Toggle[] m_Toggles = new Toggle[(int)EventRankingWindow.ViewType.Max];

    int m_ViewIndex = -1;
    #endregion

    #region mono
    public override void Init(Dictionary<int, object> initData)
    {
        base.Init(initData);

        m_ViewIndex = 0;

        if (initData != null)
        {
            if (initData.ContainsKey(InitParameter.RankingWindow))
            {
                m_Window = (EventRankingWindow)initData[InitParameter.RankingWindow];
            }
            if (initData.ContainsKey(InitParameter.ViewIndex))
            {
                m_ViewIndex = (int)initData[InitParameter.ViewIndex];
            }
        }

        // An index of -1, as passed when the ranking window has shown no view yet, turns on no
        // toggle and would reach OnSortingClose unchanged.
        if (m_ViewIndex >= 0 && m_ViewIndex < m_Toggles.Length && m_Toggles[m_ViewIndex] != null)
        {
            // SetFlagを呼び出すだけではとおらない
            m_Toggles[m_ViewIndex].isOn = true;
        }
    }


    #endregion

    #region event
    public void OnSortingClose()
    {
        if (m_Window != null)
        {
            m_Window.OnChangeViewType(m_ViewIndex);
        }

        CloseAndDestroy();
    }


    public void OnChangeValue(bool isOn)
    {
        // Toggles fire for both turning off and turning on; only the on event is handled, and the
        // scan takes the lowest index whose toggle is on.
        if (!isOn)
        {
            return;
        }
        
        for (int i = 0, imax = m_Toggles.Length; i < imax; ++i)
        {
			if (m_Toggles[i] == null)
            {
                continue;
            }

            if (!m_Toggles[i].isOn)
            {
                continue;
            }

            m_ViewIndex = i;
            break;

        }
        Log.i("@@ OnChangeValue(" + m_ViewIndex + ")");
    }

	#endregion


}
