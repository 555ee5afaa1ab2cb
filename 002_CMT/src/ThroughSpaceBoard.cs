/**
 *  @file   ThroughSpaceBoard.cs
 *  @brief  裏、空が出てくるパネルを表示できる盤面用クラス定義
 *  @date   2015/01/14 初版
 *  @date   2015/01/27 マスク生成不可へ移行
 */

// 裏返し盤面
public class ThroughSpaceBoard : BaseBoard {
    #region Initialize methods.
    /// <summary>
    /// Always true, so panels on this board may show their back or empty side.
    /// </summary>
    public override bool PossibleThrough {
        get { return true; }
    }
    /// <summary>
    /// Identifies the board as ThroughSpace.
    /// </summary>
    public override PuzzleSetting.BoardBitType BoardKind {
        get { return PuzzleSetting.BoardBitType.ThroughSpace; }
    }
    /// <summary>
    /// Always false for this board type.
    /// </summary>
    public override bool IsUnableMaskBoard {
        get { return false; }
    }
    #endregion
}
