/*
 * Loads a text asset from Resources and splits it into lines for AppTextFile.
 */
using UnityEngine;

/// <summary>
/// アプリに入っているテキストファイル (Resources) を読む。
/// </summary>
public static class FileManager
{
	/// <summary>path/fileName のテキストを行に分けて返す。無ければ null</summary>
	public static AppTextFile ReadText(string path, string fileName)
	{
		// A trailing slash is trimmed, so a path of "a/b/" and a name of "x" give "a/b/x". The
		// name is passed as given, because Resources paths take no extension.
		string resourcePath = string.IsNullOrEmpty(path) ? fileName : path.TrimEnd('/') + "/" + fileName;
		TextAsset asset = Resources.Load<TextAsset>(resourcePath);
		if (asset == null)
		{
			return null;
		}
		// CRLF is replaced first so it becomes one newline, not two. Stray CRs are then converted.
		// A trailing newline leaves an empty last line.
		string text = asset.text.Replace("\r\n", "\n").Replace('\r', '\n');
		return new AppTextFile(text.Split('\n'));
	}
}
