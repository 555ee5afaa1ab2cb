/*
 * Request parameters filled and read by reflection over the runtime subclass's public properties.
 * Init(IDictionary) copies each entry into the property of the same name, converting with
 * Convert.ChangeType; Pack reads every public property back into a new name-to-value dictionary.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public class RequestPack : RequestParam
{
	Dictionary<string, object> m_Data;

	public override void Init()
	{
		return;
	}

	public override void Init(IDictionary initParam)
	{
		if (initParam == null)
		{
			return;
		}
		if(initParam.Count == 0)
		{
			return;
		}

		Dictionary<string, object> param = null;

		// Dictionary<string,object>へのキャスト
		try
		{
			// Throws and aborts Init when the argument is any IDictionary other than
			// Dictionary<string, object>.
			param = (Dictionary<string, object>)initParam;
		}
		catch (Exception e)
		{
			Debug.LogError("RequetPack Init Cast Error:" + e.ToString());
			return;
		}


		foreach (KeyValuePair<string, object> pair in param)
		{
			try
			{
				// Dictionaryのキーを参照して、プロパティ値を設定する
				PropertyInfo property = this.GetType().GetProperty(pair.Key);
				// Keys with no matching property are ignored; a failing conversion is logged and
				// the remaining keys are still applied.
				if(property != null)
				{
					property.SetValue(
						this,
						Convert.ChangeType(pair.Value, property.PropertyType),
						null);
				}
			}
			catch (Exception e)
			{
				Debug.LogError("RequestPack Init Error:" + e.ToString());
			}
		}
	}

	public override object Pack()
	{
		// A new dictionary on each call, so earlier Pack results are not changed.
		this.m_Data = new Dictionary<string, object>();

		PropertyInfo[] propertyList = this.GetType().GetProperties();
		foreach (PropertyInfo property in propertyList)
		{
			object value = property.GetValue(this, null);

			// Properties whose value is null are left out of the packed dictionary.
			if (value != null)
			{
				this.m_Data[property.Name] = value;
			}
		}

		return this.m_Data;
	}
}
