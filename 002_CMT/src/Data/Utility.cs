using System;
using System.Collections;
using System.Collections.Generic;

namespace Data
{
	/// <summary>
	/// JSON を読んだ辞書 (Dictionary&lt;string, object&gt; / List&lt;object&gt;) を扱う補助。
	/// </summary>
	public static class Utility
	{
		/// <summary>新しい空の辞書 (リクエストの組み立て用)</summary>
		public static IDictionary NewDictionary { get { return new Dictionary<string, object>(); } }

		/// <summary>dict[key] が辞書ならそれを、無ければ null</summary>
		public static IDictionary GetChildAsDict(IDictionary dict, string key)
		{
			return GetChild(dict, key) as IDictionary;
		}

		/// <summary>dict[key] がリストならそれを、無ければ null</summary>
		public static IList GetChildAsList(IDictionary dict, string key)
		{
			return GetChild(dict, key) as IList;
		}

		/// <summary>dict[key] を T にして返す。無いか変換できなければ default(T)</summary>
		public static T CastChildWith<T>(IDictionary dict, string key)
		{
			object value = GetChild(dict, key);
			if (value == null) return default(T);
			if (value is T) return (T)value;
			try
			{
				object converted = DataTableUtil.ParseFromObject(value, typeof(T));
				return converted is T ? (T)converted : default(T);
			}
			catch (Exception)
			{
				return default(T);
			}
		}

		public static Type CreateGenericType(Type genericType, params Type[] typeArguments)
		{
			return genericType.MakeGenericType(typeArguments);
		}

		public static bool IsListType(Type type)
		{
			return IsOf(type, typeof(List<>)) || (type != null && !type.IsGenericTypeDefinition && typeof(IList).IsAssignableFrom(type));
		}

		public static bool IsDictionaryType(Type type)
		{
			return IsOf(type, typeof(Dictionary<,>)) || (type != null && !type.IsGenericTypeDefinition && typeof(IDictionary).IsAssignableFrom(type));
		}

		private static bool IsOf(Type type, Type genericDefinition)
		{
			if (type == null) return false;
			return type == genericDefinition || (type.IsGenericType && type.GetGenericTypeDefinition() == genericDefinition);
		}

		private static object GetChild(IDictionary dict, string key)
		{
			if (dict == null || key == null || !dict.Contains(key)) return null;
			return dict[key];
		}
	}
}
