using UnityEngine;

/// <summary>
/// マルチスプライトのアセットを表すスクリプタブルオブジェクト.
/// </summary>
public class MSAsset : ScriptableObject
{
	/// <summary>マルチスプライト情報のリスト.</summary>
	public MultiSprite[] data;

	/// <summary>アセットのセーブパス.</summary>
	public static readonly string SavePath = "Assets/MultiSprites/Resources/MSAsset.asset";
}
