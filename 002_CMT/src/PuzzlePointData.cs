/*
 * Converts between board indices, (x, y) grid points and Unity positions for the row-major puzzle
 * board. Width, height, length and the center offset are static and set by Initialize from
 * PuzzleSetting, so Initialize must run first: with the width still 0, GetLineX and GetLineY
 * return -1 and GetBoardIndexByPoint returns -1 for any point. Each struct value stores a point
 * and its index, and its constructors and setters recompute one from the other. The static helpers
 * do the same conversions, plus neighbor lookups by shifting x and y, for callers without a value.
 */
using UnityEngine;

/// <summary>
/// 座標を取得する構造体
/// </summary>
public struct PuzzlePointData
{
    // ◆座標や場所を取得する際の便利な処理をまとめた構造体

    // 横の最大数(プロパティでアクセス）
    static private int m_HorizonMax = 0;
    // 縦の最大数
    static private int m_VerticalMax = 0;
    // 最大長
    static private int m_MaxLength = 0;
    // 板の真ん中の位置 Unity上での座標
    static private Vector3 m_CenterPosition = Vector3.zero;

    // ポイント
    public Vector2 m_Point { get; private set; }
    // インデックス
    public int m_Index { get; private set; }

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public PuzzlePointData(Vector2 point)
    {
        m_Point = point;
        // An out-of-range point gets index -1 while m_Point still keeps the given point.
        m_Index = GetBoardIndexByPoint(point);
    }
    public PuzzlePointData(int index)
    {
        m_Index = index;
        m_Point = new Vector2(GetLineX(index), GetLineY(index));
    }
    
    /// <summary>
    /// 指定座標を変更する
    /// </summary>
    public void SetPoint(Vector2 point)
    {
        m_Point = point;
        m_Index = GetBoardIndexByPoint(point);
    }
    /// <summary>
    /// 指定インデックスを変更する
    /// </summary>
    public void SetIndex(int index)
    {
        // Setting the same index again skips recomputing the point.
        if(m_Index == index) { return; }

        m_Index = index;
        m_Point = new Vector2(GetLineX(index), GetLineY(index));
    }

    /// <summary>
    /// 最大長を知らせる
    /// </summary>
    static public int MaxLength { get { return m_MaxLength; } }

    /// <summary>
    /// 初期化
    /// </summary>
    static public void Initialize()
    {
        m_HorizonMax = PuzzleSetting.BOARD_MAX_SIZE_HORIZONTAL;
        m_VerticalMax = PuzzleSetting.PUZZLE_VERTICAL_MAX_LINE;
        m_MaxLength = m_HorizonMax * m_VerticalMax;
        // Integer halves of 9 and 11 are 4 and 5, so with 66-unit cells the center offset is
        // (-264, -330). That places cell (4, 5), index 49, at the origin.
        m_CenterPosition = new Vector3(
            -(m_HorizonMax / 2) * PuzzleSetting.BOARD_BASE_PIECE_SIZE,
            -(m_VerticalMax / 2) * PuzzleSetting.BOARD_BASE_PIECE_SIZE,
            0.0f);
    }

    /// <summary>
    /// 指定インデックスからX軸の値取得
    /// </summary>
    static public int GetLineX(int index)
    {
        if(0 >= m_HorizonMax) { return -1; }
        return index % m_HorizonMax;
    }

    /// <summary>
    /// 指定インデックスからY軸の値取得
    /// </summary>
    static public int GetLineY(int index)
    {
        if (0 >= m_HorizonMax) { return -1; }
        return index / m_HorizonMax;
    }

    /// <summary>
    /// 有効な値かどうか
    /// </summary>
    static public bool IsEnablePoint(int x, int y)
    {
        // X絶対値オーバー
        if (x < 0 || PuzzleSetting.PUZZLE_HORIZONTAL_LIMIT_X < x) { return false; }
        // Y絶対値オーバー
        if (y <= 0 || PuzzleSetting.PUZZLE_VERTICAL_LIMIT_Y <= y) { return false; }

        // Valid x runs from 0 to PUZZLE_HORIZONTAL_LIMIT_X inclusive, and valid y from 1 up to but
        // excluding PUZZLE_VERTICAL_LIMIT_Y, so row 0 is never enabled. With a limit of 10 that is
        // x 0 to 8 and y 1 to 9.
        return true;
    }

    /// <summary>
    /// 座標の値 Unityの表示位置
    /// </summary>
    static public Vector3 GetBoardPosition(int index) { return GetBoardPosition(GetLineX(index), GetLineY(index)); }
    static public Vector3 GetBoardPosition(Vector2 point) { return GetBoardPosition(point.x, point.y); }
    /// <summary>
    /// Each grid unit adds one cell size to the center offset, so x 0 maps to -264 and x 8 to 264.
    /// </summary>
    static public Vector3 GetBoardPosition(float x, float y)
    {
        return new Vector3(
           (x * PuzzleSetting.BOARD_BASE_PIECE_SIZE) + m_CenterPosition.x,
            (y * PuzzleSetting.BOARD_BASE_PIECE_SIZE) + m_CenterPosition.y,
            0.0f
        );
    }

    static public int GetBoardIndexByPoint(Vector2 point) { return GetBoardIndexByPoint((int)point.x, (int)point.y); }
    // ポイントからインデックスを取得する
    static public int GetBoardIndexByPoint(int x, int y)
    {
        // 範囲内か
        if(x < 0 || m_HorizonMax <= x || y < 0 || m_VerticalMax <= y) { return -1; }
        // Row-major order: (5, 3) gives 9 × 3 + 5 = 32.
        return ((m_HorizonMax * y) + x);
    }

    /// <summary>
    /// Unityの位置情報から板情報のインデックスを取得する
    /// </summary>
    static public int GetBoardIndexByPosition(Vector2 position, bool correctionByBasePosition = false)
    {
        int boardPieceSize = PuzzleSetting.BOARD_BASE_PIECE_SIZE;
        Vector2 boardRange = new Vector2(PuzzleSetting.BOARD_BASE_PIECE_SIZE * m_HorizonMax, PuzzleSetting.BOARD_BASE_PIECE_SIZE * m_VerticalMax);

        // The correction moves a Unity position into board space and takes off one more cell in y,
        // which lines it up with the +1 row added below.
        if (correctionByBasePosition)
        {
            position -= (Vector2)m_CenterPosition;
            position.y -= PuzzleSetting.BOARD_BASE_PIECE_SIZE;   // 取れるYの値は 実際の位置から+1された値が取れる
        }

        // 範囲内かどうか
        if (position.x < 0 || boardRange.x < position.x || position.y < -boardPieceSize || boardRange.y < position.y) { return -1; }

        // Example with correction: position (0, 0) becomes (264, 264). That gives column 4 and row
        // 264 / 66 + 1 = 5, index 49, matching GetBoardPosition(49). Any y between -66 and 0 lands
        // on row 0.
        int pointX = (int)position.x / boardPieceSize;
        int pointY = 0;
        if(0 <= position.y)
        {
            pointY = ((int)position.y / boardPieceSize) + 1;
        }
        return pointY * m_HorizonMax + pointX;
    }

    /// <summary>
    /// 横ポイント、縦ポイントのシフト計算して板のインデックスを取得
    /// </summary>
    static public int ShiftBoardIndex(int baseIndex, int shiftX, int shiftY)
    {
        // 基本的な範囲外
        if (baseIndex < 0 || MaxLength < baseIndex)
        {
            return -1;
        }

        // Splits the index into x and y and shifts those: 40 shifted by (1, -1) goes from (4, 4)
        // to (5, 3), index 32.
        return ShiftBoardIndex(GetLineX(baseIndex), GetLineY(baseIndex), shiftX, shiftY);
    }
    public int ShiftBoardIndex(int shiftX, int shiftY)
    {
        if(m_Index < 0) { return -1; }

        // Uses the stored point rather than the index; a negative index returns -1 before the
        // point is read.
        return ShiftBoardIndex((int)m_Point.x, (int)m_Point.y, shiftX, shiftY);
    }
    static public int ShiftBoardIndex(int x, int y, int shiftX, int shiftY)
    {
        x += shiftX;
        y += shiftY;
        // 横範囲外
        if (x < 0 || m_HorizonMax <= x)
        {
            return -1;
        }

        // 縦範囲外
        if (y < 0 || m_VerticalMax <= y)
        {
            return -1;
        }

        // Each axis is checked on its own, so moving past a row end gives -1 rather than wrapping
        // into the next row.
        return y * m_HorizonMax + x;
    }

    /// <summary>
    /// Unityの位置取得
    /// </summary>
    public Vector3 GetBoardPosition() { return GetBoardPosition(m_Point); }
}
