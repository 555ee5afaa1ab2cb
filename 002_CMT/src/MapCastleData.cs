/*
 * Serializable per-world record listing the names of map objects, with the world id defaulting to
 * 1.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using MapControl;

[Serializable]
public class MapCastleData
{
    /// <summary>ワールドID</summary>
    public int WorldID = 1;

    /// <summary>エリア内に存在するマップオブジェクトリスト</summary>
    public List<string> MapObjNames = new List<string>();
}
