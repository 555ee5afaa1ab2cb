/*
 * Merges the text dictionaries of all records into one, where a later key overwrites an earlier
 * one, and passes the result to SystemTextManager.
 */
#pragma warning disable 0219
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
#pragma warning restore 0219

/// <summary>
/// System text masterdata
/// </summary>
public class SystemTextMasterData
{
	public SystemTextMasterData()
	{
	}

	public IDictionary text_data{ get; set; }
	public Dictionary<string,object> TextDict { get { return (Dictionary<string,object>)text_data; } }

	public static void SetMasterRecords(IList data)
	{
		Dictionary<string, object> textDict = new Dictionary<string, object>();

		foreach (SystemTextMasterData record in data)
		{
			var recordText = record.TextDict;	// 二重デコードを防止するために変数に入れておく

			if (recordText == null)
			{
				// The first record without a dictionary ends the merge, so any records after it
				// are not read.
				break;
			}

			foreach (KeyValuePair<string, object> recordT in recordText)
			{
				textDict[recordT.Key] = recordT.Value;
			}
		}

		// 文字列管理クラスに保存する
		SystemTextManager.UpdateMasterData(textDict);
	}
}
