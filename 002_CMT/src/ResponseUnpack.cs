/*
 * Parses a JSON response with MiniJSON, first as a dictionary with every "<br>" turned into a
 * newline, and falls back to a list when that cast fails. It records which generic collection type
 * it produced so IsList and IsDict can answer; empty text or text that does not parse returns
 * null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Base;
using Data;
using UnityEngine;
public class ResponseUnpack : ResponseParam
{
	#region Fields
	protected object m_Data;
	private Type m_Type;
	#endregion
	#region Public Methods
	public override object Unpack(AppDefine.ApiDefine api, string json)
	{
		if(string.IsNullOrEmpty(json))
		{
			return null;
		}

		// Returns null when the text does not parse to any JSON value; arrays are handled below.
		if (MiniJSON.Json.Deserialize(json) == null)
		{
			return null;
		}

		try
		{
			// A JSON array parses to a list, so this cast throws and control moves to the list
			// branch below.
			this.m_Data = (IDictionary)MiniJSON.Json.Deserialize(json.Replace("<br>", "\n"));
			this.m_Type = typeof(Dictionary<,>);
		}
		catch(Exception e)
		{
			Log.i("@@ ResponseUnpack:Unpack() Error " + e.ToString());
			// The list branch parses the original text, so "<br>" stays unchanged in array
			// responses.
			this.m_Data = (IList)MiniJSON.Json.Deserialize(json);
			this.m_Type = typeof (List<>);
		}

		return m_Data;
	}
	#endregion

	#region Protected Methods
	/// <summary>
	/// False until an Unpack call has stored a type.
	/// </summary>
	protected bool IsList()
	{
		if(this.m_Type == null)
		{
			return false;
		}
		return Utility.IsListType(this.m_Type);
	}
	protected bool IsDict()
	{
		if (this.m_Type == null)
		{
			return false;
		}
		return Utility.IsDictionaryType(this.m_Type);
	}
	#endregion
}
