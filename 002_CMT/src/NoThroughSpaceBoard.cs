/**
 *  @file   NoThroughSpaceBoard.cs
 *  @brief  既存パネルを裏返せる盤面用クラス定義
 *  @date   2015/01/14 初版
 *  @date   2015/01/27 マスク生成不可へ移行
 */

// 裏返し盤面
public class NoThroughSpaceBoard : BaseBoard {
    #region Initialize methods.
    public override PuzzleSetting.BoardBitType BoardKind {
        get { return PuzzleSetting.BoardBitType.NoThroughSpace; }
    }
    /// <summary>
    /// Returns false, so masks are allowed on this board despite the space variant.
    /// </summary>
    public override bool IsUnableMaskBoard {
        get { return false; }
    }
    #endregion
}
