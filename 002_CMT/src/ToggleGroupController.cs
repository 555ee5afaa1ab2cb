/*
 * Wraps a ToggleGroup and the list of toggles it manages, for reading and setting which toggle is
 * on.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class ToggleGroupController : MonoBehaviour
{
    [SerializeField]
    private UnityEngine.UI.ToggleGroup m_ToggleGroup;
    [SerializeField]
    private List<UnityEngine.UI.Toggle> m_ToggleList;

    public List<UnityEngine.UI.Toggle> ToggleList
    {
        get
        {
            return m_ToggleList;
        }
    }

    public UnityEngine.UI.Toggle GetActiveToggle()
    {
        // FirstOrDefault returns null when no toggle in the group is on.
        return m_ToggleGroup.ActiveToggles().FirstOrDefault();
    }

    public void SetActiveToggle(UnityEngine.UI.Toggle target, bool isOn)
    {
        // Toggles that are not in m_ToggleList are ignored.
        if (target == null || m_ToggleList.Contains(target) == false)
        {
            return;
        }

        target.isOn = isOn;
    }

    public void SetAllTogglesOff()
    {

        m_ToggleGroup.SetAllTogglesOff();
    }
}
