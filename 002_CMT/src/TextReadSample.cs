/*
 * Logs the package's first asset, its first path, and the asset found for that path through the
 * indexer. When no package is assigned, it reports an error instead.
 */
using UnityEngine;

public class TextReadSample : MonoBehaviour
{
	/// <summary>読み込み時の参照として使用するテキストパッケージ</summary>
	[SerializeField]
	private TextAssetPackage textPacakge;

	/// <summary>
	/// 全ファイルの何かを表示して終了
	/// </summary>
	private void Start()
	{
		if (textPacakge == null)
		{
			Debug.LogError("Dont Find Text Asset!");
			return;
		}

		if (textPacakge.assets[0] != null)
		{
			Debug.Log("Log out first text: " + textPacakge.assets[0]);
		}

		if (textPacakge.paths[0] != null)
		{
			Debug.Log("Log out first text path: " + textPacakge.paths[0]);
		}

		Debug.Log("Log out first text with assessor: " + textPacakge[textPacakge.paths[0]]);
	}
}
