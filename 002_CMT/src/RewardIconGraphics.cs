/*
 * Serializable group of UI graphics tied to one reward icon type. SetEnalbe turns every non-null
 * graphic on or off, and the Type overload enables them only when the given type equals m_Type.
 */
using UnityEngine;
using System;

[Serializable]
public class RewardIconGraphics
{
    public enum Type
    {
        None,
        Star,
        Stage,
        Drop,
        Max
    }

    public Type m_Type;

    public UnityEngine.UI.Graphic[] m_GraphicGroups;


    public void SetEnalbe(bool flag)
    {
        if (m_GraphicGroups == null)
        {
            return;
        }

        for (int i = 0, imax = m_GraphicGroups.Length; i < imax; ++i)
        {
            if (m_GraphicGroups[i] == null)
            {
                continue;
            }

            m_GraphicGroups[i].enabled = flag;
        }
    }

    public void SetEnalbe(Type type)
    {
        SetEnalbe(m_Type == type);
    }
}
