/**
 *  @file   MoleEndBoard.cs
 *  @brief  もぐら終了盤面用クラス定義
 *  @date   2018/11/14
 */


// 盤面
public class MoleEndBoard : BaseBoard {
    #region Public Property.
    public override PuzzleSetting.BoardBitType BoardKind {
        // Reported to the factory table as the MoleEnd bit.
        get { return PuzzleSetting.BoardBitType.MoleEnd; }
    }
    #endregion
}
