using UnityEngine;

public class CardDataDefine
{
    /// <summary>
    /// Declared as Byte, so the values must stay within 0 to 255. Max counts the real rarities and
    /// is followed by None.
    /// </summary>
    public enum Rarity : System.Byte
    {
        Normal,
        Special,
        Villains,
        Max,
        None
    }
}
