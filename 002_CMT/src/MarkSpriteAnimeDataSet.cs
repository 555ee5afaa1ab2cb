/*
 * Looks up sprite animations for board marks by board bit type and animation kind. It prefers an
 * attached override object of the same type whenever that object returns data, and otherwise
 * searches this object's own serialized entries.
 */
using UnityEngine;

[System.Serializable]
public class MarkSpriteAnimeDataSet
{
    public enum Kind
    {
        Idle = 0,
        Max
    }

    public PuzzleSetting.BoardBitType m_BoardBit;
    public SpriteAnimeData[] m_SpriteAnimeData = new SpriteAnimeData[1];

    public SpriteAnimeData GetData(int index)
    {
        // A kind outside the array returns null instead of throwing.
        if (index < 0 || index >= m_SpriteAnimeData.Length)
        {
            return null;
        }

        return m_SpriteAnimeData[index];
    }
}
public class MarkAnimeData : MonoBehaviour, PuzzleAnimeOverrideDataInterface
{
    private MarkAnimeData m_OverrideData = null;
    [SerializeField]
    private MarkSpriteAnimeDataSet[] m_SpriteAnimeDatas = null;

    public void SetOverrideData(object ovrData)
    {
        // The direct cast throws if the argument is not a MarkAnimeData.
        m_OverrideData = (MarkAnimeData)ovrData;
    }

    public SpriteAnimeData GetData(PuzzleSetting.BoardBitType bit, MarkSpriteAnimeDataSet.Kind kind)
    {
        if (m_OverrideData != null)
        {
            SpriteAnimeData ovrRet = m_OverrideData.GetData(bit, kind);
            if (ovrRet != null)
            {
                return ovrRet;
            }
        }

        if (m_SpriteAnimeDatas == null)
        {
            return null;
        }

        for (int i = 0, max = m_SpriteAnimeDatas.Length; i < max; ++i)
        {
            if (m_SpriteAnimeDatas[i] == null)
            {
                continue;
            }
            // Only the first entry with a matching board bit is used. If that entry lacks the
            // kind, later entries with the same bit are not searched.
            if (m_SpriteAnimeDatas[i].m_BoardBit != bit)
            {
                continue;
            }

            SpriteAnimeData ret = m_SpriteAnimeDatas[i].GetData((int)kind);
            if (ret != null)
            {
                // Writes the kind into the stored entry's animeId, not into a copy.
                ret.animeId = (int)kind;
            }
            return ret;
        }

        return null;
    }
}
