/**
 *  @file   NoThroughBoard.cs
 *  @brief  既存パネルを裏返せる盤面用クラス定義
 *  @date   2015/01/14 初版
 */

// 裏返し盤面
public class NoThroughBoard : BaseBoard {
    #region Public Property.
    public override PuzzleSetting.BoardBitType BoardKind {
        // Reports the NoThrough bit but keeps the base through and mask behaviour.
        get { return PuzzleSetting.BoardBitType.NoThrough; }
    }
    #endregion
}
