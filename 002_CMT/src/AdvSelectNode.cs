/*
 * A choice button that shows its label and, when OnSelected is called, reports the index given by
 * Set to the stored callback; with no callback it does nothing.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class AdvSelectNode : ExclusionButton
{
    private int m_SelectIndex;
    [SerializeField] private Text m_SelectText;

    private Action<int> OnSelectCallback;

    public void Set(int index, string text, Action<int> callback)
    {
        m_SelectIndex = index;
        if(m_SelectText != null)
        {
            m_SelectText.text = text;
        }
        OnSelectCallback = callback;
    }

    public void OnSelected()
    {
        if (OnSelectCallback != null)
        {
            OnSelectCallback(m_SelectIndex);
        }
    }
}
