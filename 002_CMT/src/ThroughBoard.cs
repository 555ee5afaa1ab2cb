/**
 *  @file   ThroughBoard.cs
 *  @brief  裏、空が出てくるパネルを表示できる盤面用クラス定義
 *  @date   2015/01/14 初版
 */

// 裏返し盤面
public class ThroughBoard : BaseBoard {
    #region Initialize methods.
    /// <summary>
    /// Always true, letting this board show panels whose back or empty side comes up.
    /// </summary>
    public override bool PossibleThrough {
        get { return true; }
    }
    /// <summary>
    /// Identifies the board as Through.
    /// </summary>
    public override PuzzleSetting.BoardBitType BoardKind {
        get { return PuzzleSetting.BoardBitType.Through; }
    }
    #endregion
}
