using UnityEngine;

/// <summary>
/// リストに格納するデータ
/// </summary>
public class EndlessListItemData
{
    /// <summary>
    /// IDを取得
    /// </summary>
    /// <returns>ID</returns>
    public virtual int GetID()
    {
        // The base data has no ID, so it returns -1; subclasses override this.
        return -1;
    }
}
