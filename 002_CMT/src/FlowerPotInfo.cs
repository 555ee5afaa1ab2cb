/*
 * Holds one flower pot's id and harvest time. CreateFlowerPotList turns a parsed list of key/value
 * dictionaries into a list of exactly FLOWER_POT_MAX pots, placing each entry in the slot its
 * 1-based id names.
 */
using System;
using System.Collections.Generic;

public struct FlowerPotInfo
{
    public const int FLOWER_POT_MAX = 6;

    //──────────────────────────────────
    // Public Data
    //──────────────────────────────────

    public int m_Id;                    // ID
    public DateTime m_HarvestDate;      // 収穫日時

    //──────────────────────────────────
    // Function
    //──────────────────────────────────

    public static List<FlowerPotInfo> CreateFlowerPotList(List<object> list)
    {
        // Both a null list and an empty list return null rather than six empty pots.
        if (list == null)
            return null;

        if (list.Count <= 0)
            return null;

        try
        {
            // list[{"id" : 1, "harvest": "2018-02-01 18:00:00"}, ...]

            // 返却値リスト作成
            List<FlowerPotInfo> result = new List<FlowerPotInfo>();
            // All six slots are first filled with reset pots (id 0, harvest UNIX_EPOCH), so pots
            // missing from the input keep those defaults.
            for (int i = 0; i < FLOWER_POT_MAX; i++)
            {
                FlowerPotInfo pot = new FlowerPotInfo();
                pot.Init(null);
                result.Add(pot);
            }

            // リスト内容
            Dictionary<string, object> info = null;

            // 対応するリストの位置に入れていく
            foreach (object li in list)
            {
                // Each entry must be a Dictionary<string, object> with an Int64 id. Any other
                // shape throws, and the catch below turns that into null.
                info = (Dictionary<string, object>)li;

                // For example, id 3 maps to slot 2. Ids below 1 or above FLOWER_POT_MAX are
                // skipped, and a later duplicate id overwrites an earlier one.
                int index = ((int)((Int64)info[KEY_ID])) - 1;

                if (index < 0 || index >= FLOWER_POT_MAX)
                    continue;

                // FlowerPotInfo is a struct, so Init changes a copy, which must be written back
                // into the list.
                FlowerPotInfo pot = result[index];
                pot.Init(info);
                result[index] = pot;
            }

            return result;
        }
        catch (Exception e)
        {
            Log.e("CreateFlowerPotList Exception: " + e.ToString());
            // Any failure returns null, never a partly filled list.
            return null;
        }
    }

    //──────────────────────────────────
    // Function
    //──────────────────────────────────
    /// <summary>
    /// データ設定
    /// </summary>
    /// <param name="info">キーと値</param>
    public void Init(Dictionary<string, object> info)
    {
        // Fields are reset first, so keys missing from info leave id 0 and the epoch harvest date.
        m_Id = 0;
        m_HarvestDate = DateUtils.UNIX_EPOCH;

        if (info == null)
            return;

        if (info.ContainsKey(KEY_ID))
            m_Id = (int)((Int64)info[KEY_ID]);

        if (info.ContainsKey(KEY_HARVEST))
            m_HarvestDate = DateUtils.GetDateTimeFromString((string)info[KEY_HARVEST]);
    }

    //──────────────────────────────────
    // Const
    //──────────────────────────────────
    private const string KEY_LIST = "list";
    private const string KEY_ID = "id";
    private const string KEY_HARVEST = "harvest";
}
