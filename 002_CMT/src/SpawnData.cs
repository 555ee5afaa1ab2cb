using UnityEngine;

// 不足していた定義: GuideSpawner が出すガイド (指) の置き場所とプレハブ (インスペクタで設定)。
[System.Serializable]
public class SpawnData
{
	public Vector3 pos;
	public GameObject prefab;
}
