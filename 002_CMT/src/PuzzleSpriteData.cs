/*
 * Looks up gimmick sprite animations by board bit, extra life and kind. It checks an attached
 * override first, then the first matching serialized entry. CheckGimicBitAndGetData chooses
 * between a base bit and an enhanced bit based on the current life, then calls GetData.
 */
using UnityEngine;

[System.Serializable]
public class GimicSpriteAnimeDataSet
{
    public enum Kind
    {
        Idle = 0,
        Max
    }

    public PuzzleSetting.BoardBitType m_BoardBit;
    public int m_AddLife;
    public SpriteAnimeData[] m_SpriteAnimeData = new SpriteAnimeData[1];

    public SpriteAnimeData GetData(int index)
    {
        if (index < 0 || index >= m_SpriteAnimeData.Length)
        {
            return null;
        }

        return m_SpriteAnimeData[index];
    }
}
public class GimicAnimeData : MonoBehaviour, PuzzleAnimeOverrideDataInterface
{
    private GimicAnimeData m_OverrideData = null;
    [SerializeField]
    private GimicSpriteAnimeDataSet[] m_SpriteAnimeDatas = null;

    public void SetOverrideData(object ovrData)
    {
        // The direct cast throws if the argument is not a GimicAnimeData.
        m_OverrideData = (GimicAnimeData)ovrData;
    }

    public SpriteAnimeData GetData(PuzzleSetting.BoardBitType bit, int addLife, GimicSpriteAnimeDataSet.Kind kind)
    {
        if (m_OverrideData != null)
        {
            SpriteAnimeData ovrRet = m_OverrideData.GetData(bit, addLife, kind);
            if (ovrRet != null)
            {
                return ovrRet;
            }
        }

        if(m_SpriteAnimeDatas == null)
        {
            return null;
        }

        // A negative extra life is treated as 0.
        if (addLife < 0)
        {
            addLife = 0;
        }

        for(int i = 0, max = m_SpriteAnimeDatas.Length; i < max; ++i)
        {
            if(m_SpriteAnimeDatas[i] == null)
            {
                continue;
            }
            if(m_SpriteAnimeDatas[i].m_BoardBit != bit)
            {
                continue;
            }
            // An entry must match both bit and addLife exactly. Only the first such entry is used,
            // and the kind is written into the stored data's animeId.
            if (m_SpriteAnimeDatas[i].m_AddLife != addLife)
            {
                continue;
            }
            SpriteAnimeData ret = m_SpriteAnimeDatas[i].GetData((int)kind);
            if(ret != null)
            {
                ret.animeId = (int)kind;
            }
            return ret; 
        }


        return null;
    }
    //ギミックを返す、無敵の場合は値が入れ替わる。
    public SpriteAnimeData CheckGimicBitAndGetData(PuzzleSetting.BoardBitType baseBit, PuzzleSetting.BoardBitType enhanceBit, int nowLife, GimicSpriteAnimeDataSet.Kind kind)
    {
        // Life 1 or below uses the base bit with addLife 0. Higher life uses the enhanced bit with
        // addLife reduced by 2; for example, nowLife 4 looks up enhanceBit with addLife 2, and
        // nowLife 2 uses addLife 0.
        if (nowLife <= 1)
        {
            return GetData(baseBit, 0, kind);
        }
        else
        {
            return GetData(enhanceBit, nowLife - 2, kind);
        }
    }
}
