/*
 * Finds the run of same-colored pieces that passes through one cell, along its row or its column,
 * in a board array laid out row by row with BOARD_MAX_SIZE_HORIZONTAL cells per row. The public
 * scans work out the row or column bounds and hand them to Matching, which fills one of two reused
 * lists with the run's indices and reports the run's lowest index. TestReplaceAndMatching tries a
 * replacement with ReplaceTest, scans from the target cell and calls ReplaceTest again with the
 * same arguments to undo it. The results stay in HorizontalList and VerticalList. IsPairing and
 * SynthesisBombOrUseColorBomb only look at the two pieces involved.
 */
using System.Collections.Generic;
using UnityEngine;

public class PuzzleMatchChecker
{
	private BaseBoard[] m_boards;
	private int m_boardsLength;
    private List<int> m_tempHorizontalList;
    private List<int> m_tempVerticalList;

	public PuzzleMatchChecker( BaseBoard[] boards )
    {
        m_boards = boards;
        // With a null array the length is 0, so Matching and GetPiece return before indexing.
        m_boardsLength = null != m_boards ? m_boards.Length : 0;
        m_tempHorizontalList = new List<int>();
        m_tempVerticalList = new List<int>();
    }

    /// <summary>
    /// Both properties expose the same list objects that every scan clears and refills, so a caller
    /// must copy them before the next call if the result has to be kept.
    /// </summary>
    public List<int> HorizontalList { get { return m_tempHorizontalList; } }
    public List<int> VerticalList { get { return m_tempVerticalList; } }
    
    public void ClearList()
    {
        if(null != m_tempHorizontalList)
        {
            m_tempHorizontalList.Clear();
        }
        if(null != m_tempVerticalList)
        {
            m_tempVerticalList.Clear();
        }
    }

    /// <summary>
    /// マッチングのチェック
    /// </summary>
    private void Matching(int selfIndex, int beginIndex, int endIndex, int addIndex, ref int mostIndex, ref List<int> tempList)
    {
        // Outputs are reset first, so every early return below leaves mostIndex at -1 and an empty
        // list.
        mostIndex = -1;
        tempList.Clear();

        if (null == m_boards) { return; }

        // 範囲外はもう計算しない
        if(selfIndex < 0 || m_boardsLength <= selfIndex) { return; }
        // 板情報が無い時
        if (null == m_boards[selfIndex]) { return; }
        // 判定の一番最初の箇所
        BasePiece targetPiece = m_boards[selfIndex].Piece;
        // 駒が無い
        if (null == targetPiece) { return; }
        // マッチングの判定なし
        if (m_boards[selfIndex].IsNoMatchGimicOnPiece) { return; }
        // マッチングできない駒だから終わり
        if (false == targetPiece.IsMatchable()) { return; }
        // 自分が入ったか
        bool isSelfFind = false;
        // 自分の駒の色
        BasePiece.PieceColor myColor = targetPiece.ThisPieceColor;

        // Example, a row scan for index 21 on a 9-wide board visits cells 18 to 26. With colors A
        // A B B B A A A A and cell 21 being B, cells 18 and 19 clear the list. Cells 20 to 22 are
        // added with mostIndex 20, and cell 23 ends the loop because self was found, giving {20,
        // 21, 22}.
        for (int i = beginIndex; i < endIndex; i += addIndex)
        {
            // 色が違う時はダメ
            if (null == m_boards[i] || false == m_boards[i].IsMatchingPiece(myColor))
            {
                // A non-matching cell before self starts a fresh run; one after self closes the
                // run that contains self.
                if (true == isSelfFind)
                {
                    break; 
                }
                tempList.Clear();
                mostIndex = -1; 
            }
            else
            {
                tempList.Add(i);

                // 自分チェック
                if(i == selfIndex)
                {
                    isSelfFind = true;
                }

                // mostIndex is the first cell added to the current run, which is the lowest index
                // in it.
                if (1 == tempList.Count)
                {
                    mostIndex = i;
                }
            }
        }

        // 最後まで自分が見つからなかったら、リストもクリアする
        if(false == isSelfFind)
        {
            // Reached when self is never added, for instance when its own cell does not pass
            // IsMatchingPiece for its own color.
            tempList.Clear();
            mostIndex = -1;
        }
    }

    /// <summary>
    /// 横にマッチングをしていってどこまでマッチングがあったかを見る
    /// </summary>
    public void MatchingInHorizonal(int index, ref int mostLeftIndex)
    {
        // Integer division gives the row start: index 21 on a 9-wide row gives top 18 and end 27.
        int top = (index / PuzzleSetting.BOARD_MAX_SIZE_HORIZONTAL) * PuzzleSetting.BOARD_MAX_SIZE_HORIZONTAL; // この一列の先頭の値
        int end = top + PuzzleSetting.BOARD_MAX_SIZE_HORIZONTAL;
        Matching( index, top, end, 1, ref mostLeftIndex, ref m_tempHorizontalList );
    }

    /// <summary>
    /// 縦にマッチングをしていってどこまでマッチングがあったかを見る
    /// </summary>
    public void MatchingInVertical( int index, ref int mostBottomIndex )
    {
        // The column is walked upward in steps of the row width. Index 21 gives bottom 3 and end 3
        // + 9 × 11 = 102, so cells 3, 12, …, 93 are visited.
        int bottom = index % PuzzleSetting.BOARD_MAX_SIZE_HORIZONTAL;  // 縦の一列の最下部の値
        int top = bottom + (PuzzleSetting.BOARD_MAX_SIZE_HORIZONTAL * PuzzleSetting.PUZZLE_VERTICAL_MAX_LINE); // この縦の一列の最上部の値
        Matching( index, bottom, top, PuzzleSetting.BOARD_MAX_SIZE_HORIZONTAL, ref mostBottomIndex, ref m_tempVerticalList );
    }

    /// <summary>
    /// 置き換え時のマッチングチェック
    /// </summary>
    public void TestReplaceAndMatching(int index, int replaceTargetIndex)
    {
        // Clearing first means a missing piece leaves both lists empty.
        ClearList();

        BasePiece source = GetPiece(index);
        BasePiece target = GetPiece(replaceTargetIndex);
        
        // 確認対象が居ない
        if(null == source || null == target)
        {
            return;
        }

        // 試しに置き換えて見る
        m_boards[index].ReplaceTest(m_boards[replaceTargetIndex]);

        // 2つの値を一端初期化しておく
        int horizontalMostLeft = -1;
        int verticalMostBottom = -1;

        // Scans run only from replaceTargetIndex while the trial replacement is in place. The
        // second ReplaceTest call afterwards undoes it, and the lists keep the results.
        MatchingInHorizonal( replaceTargetIndex, ref horizontalMostLeft );
        MatchingInVertical( replaceTargetIndex, ref verticalMostBottom );

        // 確認処理終了なので戻しておく
        m_boards[index].ReplaceTest(m_boards[replaceTargetIndex]);
    }

    /// <summary>
    /// ペア消去できるかどうか
    /// </summary> 
    public bool IsPairing( int index, int replaceTargetIndex )
    {
        BasePiece source = GetPiece( index );
        BasePiece target = GetPiece( replaceTargetIndex );
        // 確認対象が居ない
        if( null == source || null == target )
        {
            return false;
        }

        return source.IsPairing( target );
    }

    /// <summary>
    /// ボム合成 もしくはカラーボム使用時か
    /// </summary>
    public bool SynthesisBombOrUseColorBomb( int index, int replaceTargetIndex )
    {
        // True when both pieces allow color or synthesis combination and either is a color bomb or
        // both are SP pieces; a missing piece gives false.
        BasePiece source = GetPiece( index );
        BasePiece target = GetPiece( replaceTargetIndex );
        // 確認対象が居ない
        if( null == source || null == target )
        {
            return false;
        }

        // ターゲット同士でアウト（お邪魔の時は合成できない様に消す）
        if( false == source.IsTargetOfColorOrSynthsize || false == target.IsTargetOfColorOrSynthsize )
        {
            return false;
        }

        // どちらがカラーボム、もしくはスペシャル両方の場合
        return ( source.IsColorBomb || target.IsColorBomb || ( source.IsSPPiece && target.IsSPPiece ) );
    }

    /// <summary>
    /// 指定したインデックスのピースを取得する
    /// </summary>
    public BasePiece GetPiece(int index)
    {
        if(null == m_boards) { return null; }
        if(index < 0 || m_boardsLength <= index) { return null; }
        // m_boards[index] is null-checked here, as in Matching.
        if(null == m_boards[index]) { return null; }
        // Null is returned for a null array, an index outside 0 to length - 1, or a missing board
        // entry.
        return m_boards[index].Piece;
    }
}
