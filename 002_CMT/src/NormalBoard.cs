/**
 *  @file   NormalBoard.cs
 *  @brief  通常盤面用クラス定義
 *  @date   2015/01/14 初版
 */

// 通常盤面
public class NormalBoard : BaseBoard {
    #region Initialize methods.
    public override PuzzleSetting.BoardBitType BoardKind {
        // Only this board type reports itself as the normal board.
        get { return PuzzleSetting.BoardBitType.Normal; }
    }
    public override bool IsNormalBoard {
        get { return true; }
    }
    #endregion
}
