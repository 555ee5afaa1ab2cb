/**
 *  @file   BoardFactory.cs
 *  @brief  盤面生成クラス
 *  @date   2014/12/20 初版
 */

using System;
using System.Collections.Generic;
using UnityEngine;

/**
 *  @brief ボード作成クラス
 */
public class BoardFactory : MonoBehaviour, PuzzleAnimeOverrideDataInterface {
    /** インスタンス */
    private static BoardFactory m_Instance = null;
    /** 通常ボードのタイプ */
    private static Type m_defaultBoardType;

    /** 盤面のプレファブテーブル */
    [SerializeField]
    private FactoryActivateData[] m_prefabTable;

    /**
     *  @brief インスタンスを取得
     */
    public static BoardFactory Instance {
        get {
            return m_Instance;
        }
    }

    /**
     *  @brief ボードを作成する
     *  @param index     盤面のインデックス
     *  @param boardInfo 生成するボード情報
     *  @return 生成したボードインスタンス
     */
    public static BaseBoard CreateBoard(int index, BoardObjectData boardInfo) {
        // Without a live factory no board is made and Initialize is never called.
        if (m_Instance == null) return null;

        // LocalCreateBoard falls back to a NormalBoard, so a board comes back even when the info's
        // type has no table entry.
        var board = m_Instance.LocalCreateBoard(boardInfo);
        if (board != null) {
            // Initialize receives the index once, right after creation, before the caller gets the
            // board.
            board.Initialize(index);
        }

        return board;
    }

    /**
     *  @brief ボードを作成する
     *  @param index    盤面のインデックス
     *  @param boardBit 生成するボードタイプ
     *  @return 生成したボードインスタンス
     */
    public static BaseBoard CreateBoard(int index, PuzzleSetting.BoardBitType boardBit) {
        if (m_Instance == null) return null;

        // Unlike the BoardObjectData overload, the bit is handed to every table entry in turn, and
        // the first entry that yields a board is used.
        var board = m_Instance.LocalCreateBoard(boardBit);
        if (board != null) {
            board.Initialize(index);
        }

        return board;
    }

    /**
     *  @brief ボードのオブジェクトのみ作成する
     *  @param boardBit 生成するボードタイプ
     *  @return 生成したオブジェクト参照
     */
    public static GameObject CreateBoardObject(PuzzleSetting.BoardBitType boardBit) {
        if (m_Instance == null) return null;
        // No default is substituted here: if no table entry yields an object, null is returned.
        return m_Instance.LocalCreateBoardObject(boardBit);
    }

    #region MonoBehaviourBase methods.
    /**
     *  @brief アウェイク
     */
    private void Awake() {
        m_Instance = this;
        // Recorded so both LocalCreateBoard overloads can fall back to a plain NormalBoard when
        // the table yields nothing.
        m_defaultBoardType = typeof(NormalBoard);

        // 更新処理を止めておく
        enabled = false;
    }

    /**
     *  @brief 破棄
     */
    private void OnDestroy() {
        if (m_Instance == null) {
            m_Instance = this;
        }
    }
    #endregion

    #region PuzzleAnimeOverrideDataInterface methods.
    public void SetOverrideData(object ovrData) {
        if (ovrData == null) return;
        if (m_prefabTable == null) return;

        // ovrData must be a List<FactoryActivateData>; any other type makes this cast throw
        // InvalidCastException.
        var dataTable = (List<FactoryActivateData>)ovrData;
        var len = m_prefabTable.Length;
        foreach (var data in dataTable) {
            if (data == null) continue;

            var boardBit = data.BoardBit;
            // There is no break, so if several table entries share a BoardBit, every one of them
            // gets the override, and a later list item with the same bit is applied after an
            // earlier one.
            for (int i = 0; i < len; i++) {
                if (boardBit != m_prefabTable[i].BoardBit) continue;
                m_prefabTable[i].SetOverridePrefab(data);
            }
        }
    }
    #endregion

    #region Private methods.
    /**
     *  @brief ボードを作成する
     *  @param boardInfo 生成するボード情報
     *  @return 生成したボードインスタンス
     */
    private BaseBoard LocalCreateBoard(BoardObjectData boardInfo) {
        BaseBoard ans = null;

        if (boardInfo != null) {
            var boardBit = boardInfo.BitType;
            for (int i = 0, len = m_prefabTable.Length; i < len; i++) {
                if (boardBit != m_prefabTable[i].BoardBit) continue;

                // Only the first entry whose BoardBit equals the info's bit is asked, and the
                // search stops there even if that entry returns null.
                ans = m_prefabTable[i].CreateInstance<BaseBoard>(m_prefabTable[i].BoardBit);
                break;
            }
        }

        if (ans == null) {
            // Reached when boardInfo is null, when no entry matches, or when the matching entry
            // yields null.
            ans = (BaseBoard)Activator.CreateInstance(m_defaultBoardType);
        }

        return ans;
    }

    /**
     *  @brief ボードを作成する
     *  @param boardBit 生成するボードタイプ
     *  @return 生成したボードインスタンス
     */
    private BaseBoard LocalCreateBoard(PuzzleSetting.BoardBitType boardBit) {
        BaseBoard board = null;
        for (int i = 0, len = m_prefabTable.Length; i < len; i++) {
            // An entry that returns null passes the request to the next, so the order of
            // m_prefabTable sets which entry wins.
            board = m_prefabTable[i].CreateInstance<BaseBoard>(boardBit);
            if (board != null) {
                return board;
            }
        }

        return (BaseBoard)Activator.CreateInstance(m_defaultBoardType);
    }

    /**
     *  @brief ボードのオブジェクトを作成する
     *  @param boardBit 生成するボードタイプ
     *  @return 生成したボードゲームオブジェクト
     */
    private GameObject LocalCreateBoardObject(PuzzleSetting.BoardBitType boardBit) {
        GameObject createObj = null;
        for (int i = 0, len = m_prefabTable.Length; i < len; i++) {
            // As with boards, the first entry returning a non-null object wins.
            createObj = m_prefabTable[i].CreateObject(boardBit);
            if (createObj != null) {
                return createObj;
            }
        }
        return null;
    }
    #endregion
}
