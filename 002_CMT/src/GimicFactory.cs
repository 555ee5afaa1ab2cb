/*
 * Singleton MonoBehaviour that builds board gimmick objects from a serialized table of factory
 * entries keyed by board bit. Awake registers the instance and disables the component. The static
 * CreateGimic and CreateGimics return null until Awake has run. SetOverrideData can swap prefabs
 * on entries whose bit matches, which changes what later creations produce. Each created object's
 * BaseGimic is initialized with the board index, bit and board data before it is returned.
 */
using System.Collections.Generic;
using UnityEngine;

public class GimicFactory : MonoBehaviour, PuzzleAnimeOverrideDataInterface
{
    /// <summary>
    /// ギミック設定データ.
    /// </summary>
    [SerializeField]
    private FactoryObjectData[] m_prefabTable = null;

    // -----------------------------------------

    /// <summary>
    /// インスタンス.
    /// </summary>
    private static GimicFactory m_Instance = null;

    // -----------------------------------------

    /// <summary>
    /// インスタンス取得.
    /// </summary>
    public static GimicFactory Instance
    {
        get
        {
            return m_Instance;
        }
    }

    // -----------------------------------------

    /// <summary>
    /// ギミック作成.
    /// </summary>
    public static BaseGimic CreateGimic(int boardIndex, int bit, BoardObjectData boardInfo = null)
    {
        // Calls made before Awake, or with no instance in the scene, get null instead of an
        // exception.
        if (m_Instance == null)
        {
            return null;
        }

        return m_Instance.LocalCreateGimic(boardIndex, bit, boardInfo);
    }

    /// <summary>
    /// ギミック群を作成.
    /// </summary>
    public static List<BaseGimic> CreateGimics(int boardIndex, List<BoardObjectData> boardInfo)
    {
        if (m_Instance == null)
        {
            return null;
        }

        if (boardInfo == null)
        {
            return null;
        }

        return m_Instance.LocalCreateGimics(boardIndex, boardInfo);
    }

    // -----------------------------------------

    /// <summary>
    /// 起動処理.
    /// </summary>
    private void Awake()
    {
        // ここで初期化
        m_Instance = this;

        // The component is only a factory, so it is disabled after registering itself.
        this.enabled = false;
    }

    /// <summary>
    /// 消滅.
    /// </summary>
    private void OnDestroy()
    {
        if (m_Instance == null)
        {
            m_Instance = this;
        }
    }


    // -----------------------------------------

    /// <summary>
    /// 差し替えデータを設定する.
    /// </summary>
    public void SetOverrideData(object ovrData)
    {
        if (ovrData == null)
        {
            return;
        }

        if (m_prefabTable == null)
        {
            return;
        }

        // The object must be a List<FactoryObjectData>. Any other type makes this cast throw.
        var ovrList = (List<FactoryObjectData>)ovrData;

        int dataNum = m_prefabTable.Length;
        foreach (var item in ovrList)
        {
            if (item == null)
            {
                continue;
            }

            var boardBit = item.BoardBit;
            // Does not stop at the first match, so every entry with the same bit gets the
            // override.
            for (int ii = 0; ii < dataNum; ii++)
            {
                if (boardBit != m_prefabTable[ii].BoardBit)
                {
                    continue;
                }

                m_prefabTable[ii].SetOverridePrefab(item);
            }
        }
    }

    // -----------------------------------------

    /// <summary>
    /// ギミック作成.
    /// </summary>
    /// <param name="boardIndex">盤上インデックス.</param>
    /// <param name="bit">ビット.</param>
    /// <param name="boardInfo">盤上オブジェクト情報.</param>
    private BaseGimic LocalCreateGimic(int boardIndex, int bit, BoardObjectData boardInfo)
    {
        // A negative bit is rejected before the enum cast.
        if (bit < 0)
        {
            return null;
        }

        PuzzleSetting.BoardBitType boardBit = (PuzzleSetting.BoardBitType)bit;

        int dataNum = m_prefabTable.Length;
        for (int ii = 0; ii < dataNum; ii++)
        {
            // Every entry is asked to create, without a bit check here. The first entry that
            // returns an object wins, and the rest are not tried.
            var targetObject = m_prefabTable[ii].Create(boardBit);
            if (targetObject == null)
            {
                continue;
            }

            var item = targetObject.GetComponent<BaseGimic>();
            if (item != null)
            {
                item.Initialize( boardIndex, boardBit, boardInfo );
            }

            // Returns the component lookup even when it is null. An object without a BaseGimic is
            // created but not initialized.
            return item;
        }

        return null;
    }
    /// <summary>
    /// ギミック群を生成.
    /// </summary>
    /// <param name="boardIndex">盤上インデックス.</param>
    /// <param name="boardInfo">盤上オブジェクト情報.</param>
    private List<BaseGimic> LocalCreateGimics(int boardIndex, List<BoardObjectData> boardInfo)
    {
        var info = new List<BaseGimic>();

        int num = boardInfo.Count;
        for (int ii = 0; ii < num; ii++)
        {
            // boardInfo に基づいて、自分に対処できるギミックを作成する.
            var boardBit = boardInfo[ii].BitType;

            int dataNum = m_prefabTable.Length;
            for (int ii2 = 0; ii2 < dataNum; ii2++)
            {
                if (boardBit != m_prefabTable[ii2].BoardBit)
                {
                    continue;
                }

                var targetObject = m_prefabTable[ii2].Create(boardBit);
                if (targetObject == null)
                {
                    continue;
                }
                
                var item = targetObject.GetComponent<BaseGimic>();
                if (item != null)
                {
                    item.Initialize(boardIndex, (PuzzleSetting.BoardBitType)boardBit, boardInfo[ii]);
                    info.Add(item);
                }

                // Only the first successful matching entry is used for each piece of board data.
                break;
            }
        }

        return info;
    }
}
