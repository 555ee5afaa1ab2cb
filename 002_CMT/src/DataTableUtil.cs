using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;

/// <summary>
/// JSON を読んだ値 (辞書 / リスト / long / double / bool / string) を、指定の型のオブジェクトにする。
/// クラスと構造体は公開フィールドと set できる公開プロパティを同じ名前のキーから埋める (無いキーはそのまま)。
/// </summary>
public static class DataTableUtil
{
	private static readonly Dictionary<Type, Dictionary<string, MemberInfo>> s_Members = new Dictionary<Type, Dictionary<string, MemberInfo>>();

	/// <summary>source を type にする。source が null なら null</summary>
	public static object ParseFromObject(object source, Type type)
	{
		if (source == null || type == null) return null;
		return Convert(source, type);
	}

	private static object Convert(object value, Type type)
	{
		if (value == null)
		{
			return type.IsValueType ? Activator.CreateInstance(type) : null;
		}
		Type nullable = Nullable.GetUnderlyingType(type);
		if (nullable != null) type = nullable;

		if (type == typeof(object) || type.IsInstanceOfType(value))
		{
			return value;
		}
		if (type == typeof(string))
		{
			if (value is bool) return (bool)value ? "true" : "false";
			return System.Convert.ToString(value, CultureInfo.InvariantCulture);
		}
		if (type.IsEnum)
		{
			string text = value as string;
			if (text != null)
			{
				long number;
				if (long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out number)) return Enum.ToObject(type, number);
				return Enum.Parse(type, text, true);
			}
			return Enum.ToObject(type, System.Convert.ToInt64(value, CultureInfo.InvariantCulture));
		}
		if (type == typeof(bool))
		{
			string text = value as string;
			if (text != null)
			{
				double number;
				if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out number)) return number != 0.0;
				return bool.Parse(text.Trim());
			}
			return System.Convert.ToBoolean(value, CultureInfo.InvariantCulture);
		}
		if (type == typeof(DateTime))
		{
			string text = value as string;
			if (text != null) return DateUtils.GetDateTimeFromString(text);
			return DateUtils.UNIX_EPOCH.AddSeconds(System.Convert.ToDouble(value, CultureInfo.InvariantCulture));
		}
		if (type.IsPrimitive || type == typeof(decimal))
		{
			if (value is bool) value = (bool)value ? 1 : 0;
			string text = value as string;
			if (text != null && text.Trim().Length == 0) return Activator.CreateInstance(type);
			if (text == null && value is double && IsIntegerType(type))
			{
				// 整数の欄に小数が来たら切り捨て
				value = Math.Truncate((double)value);
			}
			return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
		}

		// 文字列に入った JSON
		string json = value as string;
		if (json != null)
		{
			object parsed = MiniJSON.Json.Deserialize(json);
			if (parsed == null) throw new InvalidCastException("\"" + json + "\" is not " + type.Name);
			return Convert(parsed, type);
		}

		IList list = value as IList;
		if (list != null)
		{
			return ConvertList(list, type);
		}
		IDictionary dict = value as IDictionary;
		if (dict != null)
		{
			if (IsGenericOf(type, typeof(Dictionary<,>)) || IsGenericOf(type, typeof(IDictionary<,>)))
			{
				return ConvertDictionary(dict, type);
			}
			return ConvertObject(dict, type);
		}
		throw new InvalidCastException(value.GetType().Name + " cannot be " + type.Name);
	}

	private static object ConvertList(IList list, Type type)
	{
		if (type.IsArray)
		{
			Type elementType = type.GetElementType();
			Array array = Array.CreateInstance(elementType, list.Count);
			for (int i = 0; i < list.Count; i++) array.SetValue(Convert(list[i], elementType), i);
			return array;
		}
		Type itemType = typeof(object);
		Type listType = typeof(List<object>);
		if (type.IsGenericType)
		{
			itemType = type.GetGenericArguments()[0];
			listType = type.IsInterface ? typeof(List<>).MakeGenericType(itemType) : type;
		}
		else if (!type.IsInterface && typeof(IList).IsAssignableFrom(type))
		{
			listType = type;
		}
		IList result = (IList)Activator.CreateInstance(listType);
		foreach (object item in list) result.Add(Convert(item, itemType));
		return result;
	}

	private static object ConvertDictionary(IDictionary dict, Type type)
	{
		Type[] args = type.GetGenericArguments();
		Type dictType = type.IsInterface ? typeof(Dictionary<,>).MakeGenericType(args) : type;
		IDictionary result = (IDictionary)Activator.CreateInstance(dictType);
		foreach (DictionaryEntry entry in dict)
		{
			result[Convert(entry.Key, args[0])] = Convert(entry.Value, args[1]);
		}
		return result;
	}

	private static object ConvertObject(IDictionary dict, Type type)
	{
		object obj = type.IsValueType || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
			? Activator.CreateInstance(type, true)
			: RuntimeHelpers.GetUninitializedObject(type);
		Dictionary<string, MemberInfo> members = GetMembers(type);
		foreach (DictionaryEntry entry in dict)
		{
			string key = entry.Key as string;
			MemberInfo member;
			if (key == null || !FindMember(members, key, out member)) continue;
			try
			{
				FieldInfo field = member as FieldInfo;
				if (field != null)
				{
					if (entry.Value != null || !field.FieldType.IsValueType) field.SetValue(obj, Convert(entry.Value, field.FieldType));
				}
				else
				{
					PropertyInfo property = (PropertyInfo)member;
					if (entry.Value != null || !property.PropertyType.IsValueType) property.SetValue(obj, Convert(entry.Value, property.PropertyType));
				}
			}
			catch (Exception e)
			{
				Log.e("DataTableUtil: " + type.Name + "." + key + " : " + e.Message);
			}
		}
		return obj;
	}

	/// <summary>同じ名前、無ければ大文字小文字だけ違う名前</summary>
	private static bool FindMember(Dictionary<string, MemberInfo> members, string key, out MemberInfo member)
	{
		if (members.TryGetValue(key, out member)) return true;
		foreach (KeyValuePair<string, MemberInfo> pair in members)
		{
			if (string.Equals(pair.Key, key, StringComparison.OrdinalIgnoreCase))
			{
				member = pair.Value;
				return true;
			}
		}
		return false;
	}

	/// <summary>公開フィールドと set できる公開プロパティ</summary>
	private static Dictionary<string, MemberInfo> GetMembers(Type type)
	{
		Dictionary<string, MemberInfo> members;
		if (s_Members.TryGetValue(type, out members)) return members;
		members = new Dictionary<string, MemberInfo>();
		foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public))
		{
			if (!field.IsInitOnly) members[field.Name] = field;
		}
		foreach (PropertyInfo property in type.GetProperties(BindingFlags.Instance | BindingFlags.Public))
		{
			if (property.GetSetMethod() != null && property.GetIndexParameters().Length == 0) members[property.Name] = property;
		}
		s_Members[type] = members;
		return members;
	}

	private static bool IsIntegerType(Type type)
	{
		return type != typeof(float) && type != typeof(double) && type != typeof(decimal) && type != typeof(char);
	}

	private static bool IsGenericOf(Type type, Type definition)
	{
		return type.IsGenericType && type.GetGenericTypeDefinition() == definition;
	}
}
