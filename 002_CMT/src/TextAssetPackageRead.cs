/*
 * Returns the first asset in the package whose name contains the given text, or null when none
 * does.
 */
using UnityEngine;

/// <summary>
/// アセットパッケージのテキストを必要な時に読み込む簡易クラス
/// </summary>
public class TextAssetPackageRead : MonoBehaviour
{
	/// <summary>読み込み時の参照として使用するテキストパッケージ</summary>
	[SerializeField]
	private TextAssetPackage textPacakge;

	/// <summary>
	/// ファイル名テキストを検索＆読み込んで内容を返す
	/// </summary>
	/// <param name="filename">２つを多段に指定しないで下さい（検索-> _filename.Contains()）</param>
	/// <returns></returns>
	public TextAsset ReadText(string filename)
	{
		var targetIndex = -1;
		for (var i = 0; i < textPacakge.assets.Length; i++)
		{
			var text = textPacakge.assets[i];
			// This is a substring match on the asset name, and the first hit wins, so "ch1" finds
			// "ch10" if that asset comes before "ch1".
			if (text.name.Contains(filename) == false)
			{
				continue;
			}

			targetIndex = i;
			break;
		}

		if (targetIndex == -1)
		{
			// 指定したファイル名で見つからなければnullを返す
			return null;
		}

		return textPacakge.assets[targetIndex];
	}
}
