using System;
using UnityEngine;

/// <summary>
/// スタートアップマップに置くキャラクター1体分の配置データ
/// </summary>
[Serializable]
public class StartupCharaData
{
	public MapCharaController.Chara chara;	// キャラクター
	public int order;						// 描画順（UIレイヤー上）
	public Vector3 pos;						// ワールド座標
	public Vector3 scale = Vector3.one;		// スケール
}
