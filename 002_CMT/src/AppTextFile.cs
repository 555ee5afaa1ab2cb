/// <summary>
/// 読み込んだテキストファイル (行ごと)。
/// </summary>
public class AppTextFile
{
	public string[] texts;

	public AppTextFile(string[] lines)
	{
		texts = lines;
	}
}
