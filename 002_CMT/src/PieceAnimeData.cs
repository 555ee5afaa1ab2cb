/*
 * Supplies sprite animation data for puzzle pieces: normal pieces by color, the color bomb,
 * dead-bomb sprites by color, and gimmick pieces by board bit, each split by animation kind. Every
 * getter first asks an attached override object of the same type and uses its result when it is
 * non-null. Otherwise it reads this object's serialized lists, which map kind values to frames
 * through PuzzleSpriteAnimeList.
 */
using System;
using UnityEngine;

[Serializable]
public class PieceAnimeDataList
{
    public PuzzleSetting.BoardBitType m_BoardBit;
    public PuzzleSpriteAnimeList animeDataList = new PuzzleSpriteAnimeList();

    public SpriteAnimeData GetAnimeData(int index)
    {
        return animeDataList.GetAnimeData(index);
    }
}

public class PieceAnimeData : MonoBehaviour, PuzzleAnimeOverrideDataInterface
{
    /// <summary>
    /// The numeric values of Kind are used directly as anime ids when reading the lists.
    /// </summary>
    public enum Kind
    {
        Idle = 0,
        Fall,
        Delete,
        Hint,
        Replace,
        Select,
        Wait,
        Max
    }

    private PieceAnimeData m_OverrideData = null;

    [SerializeField, Header("色消し")]
    private PuzzleSpriteAnimeList m_ColorBombPiece;

    [SerializeField, Header("ギミックコマ")]
    private PieceAnimeDataList[] m_GimicPieces;

    /// <summary>
    /// Six entries indexed by color. In the getters, a color index outside the array is caught and
    /// logged, and null is returned.
    /// </summary>
    [SerializeField, Header("通常")]
    public PuzzleSpriteAnimeList[] m_NormalPieces = new PuzzleSpriteAnimeList[6];

    [SerializeField, Header("爆弾")]
    public PuzzleSpriteAnimeList[] m_DeadBombPieces = new PuzzleSpriteAnimeList[6];

    public void SetOverrideData(object ovrData)
    {
        m_OverrideData = (PieceAnimeData)ovrData;
    }

    public SpriteAnimeData GetNormalPieceData(int colorIndex, Kind kind)
    {
        if (m_OverrideData != null)
        {
            SpriteAnimeData ovrRet = m_OverrideData.GetNormalPieceData(colorIndex, kind);
            if (ovrRet != null)
            {
                return ovrRet;
            }
        }

        // Kinds outside Idle to Max-1 return null before any indexing.
        if ((int)kind < 0 || kind >= Kind.Max)
        {
            return null;
        }
        if(m_NormalPieces == null || m_NormalPieces.Length <= 0)
        {
            return null;
        }
        SpriteAnimeData ret = null;
        // An out-of-range color index or a null list entry throws here. The exception is logged
        // and null is returned.
        try
        {
            ret = m_NormalPieces[colorIndex].GetAnimeData((int)kind);
        }
        catch(Exception e)
        {
            Log.i("GetNormalPieceData Error:" + e.ToString());
        }
        return ret;
    }

    public Sprite GetNormalPieceSprite(int colorIndex, Kind kind, float rate)
    {
        SpriteAnimeData data = GetNormalPieceData(colorIndex, kind);
        if (data == null)
        {
            return null;
        }
        // The rate is passed to the animation data, which picks the frame.
        return data.GetSprite(rate);
    }

    public SpriteAnimeData GetColorBombPieceData(Kind kind)
    {
        if (m_OverrideData != null)
        {
            SpriteAnimeData ovrRet = m_OverrideData.GetColorBombPieceData(kind);
            if (ovrRet != null)
            {
                return ovrRet;
            }
        }

        if (m_ColorBombPiece == null)
        {
            return null;
        }
        // Kind is not range-checked here. PuzzleSpriteAnimeList falls back to its default id for
        // ids outside its table.
        return m_ColorBombPiece.GetAnimeData((int)kind);
    }


    public Sprite GetDeadBombFlowerSprite(int colorIndex)
    {
        if (m_OverrideData != null)
        {
            Sprite ovrRet = m_OverrideData.GetDeadBombFlowerSprite(colorIndex);
            if (ovrRet != null)
            {
                return ovrRet;
            }
        }

        if (m_DeadBombPieces == null || m_DeadBombPieces.Length <= 0)
        {
            return null;
        }
        try
        {
            // The first frame of kind 0 serves as the single sprite for each color.
            SpriteAnimeData tmpData = m_DeadBombPieces[colorIndex].GetAnimeData(0);
            if(tmpData != null)
            {
                return tmpData.GetSprite(0);
            }
        }
        catch(Exception e)
        {
            Log.i("GetDeadBombFlowerSprite Error:" + e.ToString());
        }
        return null;
    }

    public SpriteAnimeData GetGimicPieceData(PuzzleSetting.BoardBitType bit, Kind kind)
    {
        if (m_OverrideData != null)
        {
            SpriteAnimeData ovrRet = m_OverrideData.GetGimicPieceData(bit, kind);
            if (ovrRet != null)
            {
                return ovrRet;
            }
        }

        if (m_GimicPieces == null)
        {
            return null;
        }
        // Only the first entry with a matching bit is used.
        for (int i = 0, max = m_GimicPieces.Length; i < max; ++i)
        {
            if (m_GimicPieces[i].m_BoardBit == bit)
            {
                SpriteAnimeData ret = m_GimicPieces[i].GetAnimeData((int)kind);
                return ret;
            }
        }
        return null;
    }
}
