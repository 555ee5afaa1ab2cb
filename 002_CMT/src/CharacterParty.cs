using System.Collections.Generic;

/// <summary>
/// キャラクターパーティ追加リザルトパラメータ
/// </summary>
public class CharacterParty
{
#region メンバ変数
    /// <summary>
    /// パーティメンバー
    /// </summary>
    public List<int> character_party { get; set; }
#endregion
}
