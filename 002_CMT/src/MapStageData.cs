using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 通常マップ上の1ステージ分の配置データ（MapTester がマスターデータから組み立てる）
/// </summary>
[Serializable]
public class MapStageData
{
	/// <summary>ステージ上に立つキャラクターとその位置・移動範囲</summary>
	[Serializable]
	public class CharaPosInfo
	{
		public MapCharaController.Chara CharaName;
		/// <summary>元の位置からの移動範囲 [上, 下, 左, 右]</summary>
		public float[] MovementRange = new float[4];
		public Vector2 WorldPos;
	}

	public int StageID;
	public int WorldID = 1;
	/// <summary>通算エリアID（MapAreaData.SerialAreaID と同じ番号）</summary>
	public int AreaID = 1;
	/// <summary>このステージをクリアした時点のキャラクター配置</summary>
	public List<CharaPosInfo> Chara = new List<CharaPosInfo>();
}
