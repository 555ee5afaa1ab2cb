/*
 * Maps anime ids to entries of a serialized animation array. The lookup table is built once, on
 * first use. An entry with overrideAnimeId set reuses the data of another id instead of its own.
 */
using System;
using UnityEngine;

[Serializable]
public class PuzzleSpriteAnimeList
{
    [Serializable]
    public class SetData
    {
        public SpriteAnimeData animeData;
        /// <summary>
        /// When this is 0 or more, the entry's own id resolves to whatever entry the given id
        /// resolves to.
        /// </summary>
        public int overrideAnimeId = -1;
    }

    public SetData[] animeDatas;

    private int[] animeIdConvertIndexList;
    private int animeDefaultId = 0;
    /// <summary>
    /// -1 means the table is not built yet. Prepare builds it once and returns early on later
    /// calls.
    /// </summary>
    private int animeDataLength = -1;

    public void Prepare()
    {
        if (animeDataLength >= 0) { return; }
        if (animeDatas == null || animeDatas.Length <= 0)
        {
            animeIdConvertIndexList = null;
            animeDataLength = 0;
            return;
        }

        // The table size is the largest animeId plus one. For example, ids 0, 2 and 5 give 6
        // slots, and slots 1, 3 and 4 stay at -1.
        int max = 0;
        int min = 9999;
        int len = animeDatas.Length;
        for (int i = 0; i < len; ++i)
        {
            int animeId = animeDatas[i].animeData.animeId;
            if (max < animeId) { max = animeId; }
            if (min > animeId) { min = animeId; }
        }
        animeDataLength = max + 1;

        animeIdConvertIndexList = new int[animeDataLength];
        for (int i = 0; i < animeDataLength; ++i)
        {
            animeIdConvertIndexList[i] = -1;
        }

        // Direct entries are filled first so that the override pass below can copy their indices.
        // If two direct entries share an id, the later one wins.
        for (int i = 0; i < len; ++i)
        {
            if (animeDatas[i].overrideAnimeId >= 0)
            {
                continue;
            }
            int animeId = animeDatas[i].animeData.animeId;
            animeIdConvertIndexList[animeId] = i;
        }
        // An override that points at an id with no direct entry copies -1, and lookups of that id
        // return null.
        for (int i = 0; i < len; ++i)
        {
            int id = animeDatas[i].overrideAnimeId;
            if (id >= 0)
            {
                int animeId = animeDatas[i].animeData.animeId;
                animeIdConvertIndexList[animeId] = animeIdConvertIndexList[id];
            }
        }
    }

    public SpriteAnimeData GetAnimeData(int animeId)
    {
        Prepare();

        if (animeDataLength <= 0) { return null; }

        // Ids outside the table fall back to default id 0. For example, GetAnimeData(9) on a
        // 6-slot table returns id 0's data, while an unassigned id inside the table returns null.
        int idx = animeIdConvertIndexList[animeDefaultId];

        if (animeId >= 0 && animeId < animeDataLength)
        {
            idx = animeIdConvertIndexList[animeId];
        }
        if (idx < 0) { return null; }

        return animeDatas[idx].animeData;
    }
}
