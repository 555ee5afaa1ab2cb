/// <summary>
/// キャラクターメイン追加リザルトパラメータ
/// </summary>
public class CharacterMain
{
#region メンバ変数

    /// <summary>
    /// ID of the main character.
    /// </summary>
    public int main_id { get; set; }
#endregion
}
