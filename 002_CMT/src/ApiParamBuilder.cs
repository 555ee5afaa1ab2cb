/*
 * Turns an API enum name into a parameter class name and creates that class by reflection. When no
 * usable class exists, it falls back to a generic request or response object. Lookups are cached
 * per class name under a lock, and misses are cached as well.
 */
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 不足していた定義: API 名からリクエスト/レスポンスのパラメータクラスを作る。
/// クラス名は API 名をパスカル形にして RequestParam / ResponseParam を付けたもの (user_init → UserInitRequestParam)。
/// クラスの無い API は、リクエストなら渡された辞書をそのまま送るもの、レスポンスなら解析だけする ResponseUnpack を返す。
/// </summary>
public static class ApiParamBuilder
{
	private const string REQUEST_SUFFIX = "RequestParam";
	private const string RESPONSE_SUFFIX = "ResponseParam";

	// クラス名 → 型 (無ければ null) の控え
	private static readonly Dictionary<string, Type> m_TypeCache = new Dictionary<string, Type>();

	public static T MakeRequestParam<T>(AppDefine.ApiDefine api) where T : RequestParam
	{
		T param = Create<T>(api, REQUEST_SUFFIX);
		// The fallback reaches the caller only if RawRequestParam is a T; otherwise `as` gives
		// null.
		return param ?? new RawRequestParam() as T;
	}

	public static T MakeResponseParam<T>(AppDefine.ApiDefine api) where T : ResponseParam
	{
		T param = Create<T>(api, RESPONSE_SUFFIX);
		return param ?? new ResponseUnpack() as T;
	}

	/// <summary>user_tutorial → UserTutorial</summary>
	public static string ToClassName(AppDefine.ApiDefine api)
	{
		string[] words = api.ToString().Split('_');
		System.Text.StringBuilder sb = new System.Text.StringBuilder();
		foreach (string word in words)
		{
			if (word.Length == 0) continue;
			sb.Append(char.ToUpperInvariant(word[0]));
			// The rest of each word is kept as is; e.g. user_init gives UserInit, and a doubled
			// underscore only yields an empty word, which is skipped.
			sb.Append(word, 1, word.Length - 1);
		}
		return sb.ToString();
	}

	private static T Create<T>(AppDefine.ApiDefine api, string suffix) where T : class
	{
		string name = ToClassName(api) + suffix;
		Type type;
		lock (m_TypeCache)
		{
			if (!m_TypeCache.TryGetValue(name, out type))
			{
				type = typeof(ApiParamBuilder).Assembly.GetType(name);
				// A type that is abstract, is not a T, or has no public parameterless constructor
				// is cached as null, so the fallback is used.
				if (type != null && (type.IsAbstract || !typeof(T).IsAssignableFrom(type) || type.GetConstructor(Type.EmptyTypes) == null))
				{
					type = null;
				}
				m_TypeCache[name] = type;
			}
		}
		return type == null ? null : (T)Activator.CreateInstance(type);
	}

	/// <summary>
	/// クラスの無い API のリクエスト: Init で渡されたキーをそのまま送る (greco_app_boot の platform_user_id など)。
	/// </summary>
	private class RawRequestParam : RequestParam
	{
		private Dictionary<string, object> m_Data = new Dictionary<string, object>();

		public override void Init()
		{
			m_Data.Clear();
		}

		public override void Init(IDictionary initParam)
		{
			m_Data.Clear();
			if (initParam == null) return;
			foreach (DictionaryEntry entry in initParam)
			{
				// Keys become strings; two keys with the same string keep the later value.
				m_Data[entry.Key.ToString()] = entry.Value;
			}
		}

		public override object Pack()
		{
			// Returns a copy, so a later Init does not change a dictionary that was already
			// packed.
			return new Dictionary<string, object>(m_Data);
		}
	}
}
