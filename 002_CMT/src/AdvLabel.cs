/// <summary>
/// シナリオのジャンプ先ラベル（ラベル名と、その直後のコマンドのインデックス）
/// </summary>
public class AdvLabel
{
	private readonly string m_Name;
	private readonly int m_CommandIndex;

	/// <summary>
	/// The name is stored exactly as given, but IsSameLabel trims only its argument, so a name
	/// stored with surrounding spaces never matches.
	/// </summary>
	public AdvLabel(string name, int commandIndex)
	{
		m_Name = name;
		m_CommandIndex = commandIndex;
	}

	public string Name { get { return m_Name; } }

	/// <summary>ジャンプ先のコマンドインデックス</summary>
	public int CommandIndex { get { return m_CommandIndex; } }

	/// <summary>ラベル名が一致するか（大文字小文字を区別する）</summary>
	public bool IsSameLabel(string label)
	{
		// Null or empty returns false; e.g. " start " matches a label named "start", but "Start"
		// does not.
		return !string.IsNullOrEmpty(label) && string.Equals(m_Name, label.Trim(), System.StringComparison.Ordinal);
	}
}
