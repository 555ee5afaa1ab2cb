/*
 * Stores text assets alongside a parallel array of lowercase paths and finds an asset by path,
 * pairing index i of one array with index i of the other.
 */
using UnityEngine;
using System;

public class TextAssetPackage : ScriptableObject
{
	/// <summary>テキストファイルのリスト</summary>
	[SerializeField]
	private TextAsset[] _textAssets;

	/// <summary>テキストファイルと線対応するパス</summary>
	[SerializeField]
	private string[] _assetPaths;

	/// <summary>パスリストのゲッター</summary>
	public string[] paths
	{
		get { return _assetPaths; }
	}

	/// <summary>テキストアセット一覧</summary>
	public TextAsset[] assets
	{
		get { return _textAssets; }
	}

	/// <summary>指定したパス用のアセットを取得する</summary>
	public TextAsset this[string path]
	{
		get
		{
			if (string.IsNullOrEmpty(path))
			{
				return null;
			}

			// パックファイルのパスは小文字に変換されているので、ここで小文字に変換する
			path = path.ToLower();
			// The path is lowercased first, so "Scenario/A.txt" is looked up as "scenario/a.txt",
			// and no exact match returns null.
			var textAssetIndex = Array.IndexOf(_assetPaths, path);
			if (textAssetIndex == -1)
			{
				return null;
			}

			// アセットを返す
			return _textAssets[textAssetIndex];
		}
	}
}
