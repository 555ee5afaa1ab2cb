/*
 * Inspector entry that links a board object kind and an extra-life count to an icon sprite.
 */
using UnityEngine;

[System.Serializable]
public class BoardObjectIconSet
{
    public PuzzleSetting.BoardBitType m_Kind;
    public int m_AddLife = 0;
    public Sprite m_IconImage = null;
}
