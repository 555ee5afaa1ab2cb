/*
 * Result parameter holding a list of integer character collection IDs.
 */
using System.Collections.Generic;

/// <summary>
/// キャラクターコレクション追加リザルトパラメータ
/// </summary>
public class CharacterCollection
{
#region メンバ変数

    public List<int> character_collection { get; set; }
#endregion
}
