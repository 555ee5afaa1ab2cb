/*
 * Builds a readable dump of an object's instance fields, public and non-public, through
 * reflection. It is meant for classes that derive from OutputAll. A field that holds another
 * OutputAll is printed through that object's own ToString, so nested objects show as indented
 * blocks.
 */
using System.Reflection;

/// <summary>
/// リフレクションを使って実装した、フィールド一覧表示
/// </summary>
public class OutputAll
{
	public OutputAll() { }

	public override string ToString()
	{
		string buf = "---------" + Helper.GetTypeName(GetType()) + " : -----------";

		FieldInfo[] fields = GetType().GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);

		foreach (var field in fields)
		{
			System.Object val = field.GetValue(this);

			if (val != null && val is OutputAll)
			{
				buf += "\n    " + field.GetValue(this);
			}
			else
			{
				buf += "\n    " + GetFieldName(field) + " =  " + field.GetValue(this);
			}
		}

		buf += "\n    ===========================";

		return buf;
	}

	/// <summary>
	/// ディスプレイ用にフィールド名をフィルタリングする
	/// </summary>
	private string GetFieldName(FieldInfo f)
	{
		// Auto-property backing fields are named like "<Name>k__BackingField". This strips the
		// extra parts and leaves "Name".
		return f.Name.Replace("k__BackingField", string.Empty).Replace("<", string.Empty).Replace(">", string.Empty);
	}
}
