/*
 * Static helpers shared across the app. The parsers return a given default instead of throwing,
 * the type lookup caches only successful finds, and the random helpers wrap Unity's generator. Two
 * scene helpers search live MonoBehaviours or walk up the parent transforms. The shared builder
 * and type cache use no locking.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;
using UnityEngine;

/// <summary>
/// アプリ共通の小物: 文字列変換、乱数、型名からの型、共有 StringBuilder など。
/// </summary>
public static class AppUtils
{
	/// <summary>上下左右 (None は方向なし)</summary>
	public enum Direction
	{
		None = -1,
		Up,
		Down,
		Left,
		Right,
	}

	private static readonly StringBuilder s_CommonStringBuilder = new StringBuilder(1024);
	private static readonly Dictionary<string, Type> s_TypeCache = new Dictionary<string, Type>();

	/// <summary>使い回しの StringBuilder。使う前後に ClearCommonStringBuilder する</summary>
	public static StringBuilder CommonStringBuilder { get { return s_CommonStringBuilder; } }

	public static void ClearCommonStringBuilder()
	{
		// Setting Length to 0 keeps the allocated capacity for reuse.
		s_CommonStringBuilder.Length = 0;
	}

	public static int StringToInt(string text, int defaultValue)
	{
		int value;
		// The text is trimmed and parsed with the invariant culture; e.g. " 42 " gives 42, while
		// "4.2" or an overflowing value returns defaultValue.
		if (!string.IsNullOrEmpty(text) && int.TryParse(text.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
		{
			return value;
		}
		return defaultValue;
	}

	public static float StringToFloat(string text, float defaultValue)
	{
		float value;
		// NumberStyles.Float allows a decimal point and an exponent but no group separators; e.g.
		// "1.5" parses on every locale, while "1,5" returns defaultValue.
		if (!string.IsNullOrEmpty(text) && float.TryParse(text.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out value))
		{
			return value;
		}
		return defaultValue;
	}

	/// <summary>型名 (名前空間付きも可) から型を探す。無ければ null</summary>
	public static Type StringToType(string typeName)
	{
		if (string.IsNullOrEmpty(typeName)) return null;
		Type type;
		if (s_TypeCache.TryGetValue(typeName, out type)) return type;
		// Without an assembly name, Type.GetType searches only the calling assembly and mscorlib,
		// hence the scan of every loaded assembly.
		type = Type.GetType(typeName);
		if (type == null)
		{
			foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				type = assembly.GetType(typeName);
				if (type != null) break;
			}
		}
		// Misses are not cached, so an unknown name repeats the full scan on each call.
		if (type != null) s_TypeCache[typeName] = type;
		return type;
	}

	/// <summary>min 以上 max 未満</summary>
	public static int GetRandom(int min, int max)
	{
		return UnityEngine.Random.Range(min, max);
	}

	/// <summary>min 以上 max 以下</summary>
	public static float GetRandom(float min, float max)
	{
		return UnityEngine.Random.Range(min, max);
	}

	public static int CheckValueLimit(int value, int min, int max)
	{
		// If min is greater than max, the result is min, because that test comes first.
		return value < min ? min : (value > max ? max : value);
	}

	public static float CheckValueLimit(float value, float min, float max)
	{
		return value < min ? min : (value > max ? max : value);
	}

	/// <summary>list をその場で num 個のランダムな要素に絞る (num 以下ならそのまま)</summary>
	public static void PickupRandomElements<T>(ref List<T> list, int num)
	{
		if (list == null) return;
		if (num <= 0)
		{
			list.Clear();
			return;
		}
		if (list.Count <= num) return;
		// A partial Fisher–Yates pass: slot i takes a random element from i onward, so the first
		// num entries are drawn without repeats; e.g. num 2 from 5 fills slots 0 and 1, then the
		// other 3 are removed.
		for (int i = 0; i < num; i++)
		{
			int j = UnityEngine.Random.Range(i, list.Count);
			T tmp = list[i];
			list[i] = list[j];
			list[j] = tmp;
		}
		list.RemoveRange(num, list.Count - num);
	}

	/// <summary>list から重ならずに num 個 (多くても要素数まで) を選ぶ。list が null なら null</summary>
	public static T[] GetRandomElements<T>(List<T> list, int num)
	{
		if (list == null) return null;
		List<T> work = new List<T>(list);
		PickupRandomElements(ref work, num);
		return work.ToArray();
	}

	/// <summary>シーン中の有効なスクリプトから、T を実装している最初のものを返す</summary>
	public static T FindObjectOfInterface<T>() where T : class
	{
		// Inactive objects are not returned by FindObjectsOfType; the first match in its order
		// wins.
		foreach (MonoBehaviour behaviour in UnityEngine.Object.FindObjectsOfType<MonoBehaviour>())
		{
			T found = behaviour as T;
			if (found != null) return found;
		}
		return null;
	}

	/// <summary>親をたどり、T を持つ最も近い親の T すべてに action を渡す</summary>
	public static void DoParentEventSystemHandler<T>(Transform self, Action<T> action) where T : class
	{
		if (self == null || action == null) return;
		for (Transform parent = self.parent; parent != null; parent = parent.parent)
		{
			bool found = false;
			foreach (Component component in parent.GetComponents<Component>())
			{
				T handler = component as T;
				if (handler == null) continue;
				action(handler);
				found = true;
			}
			// Stops at the nearest parent that has any handler; the components on self are never
			// checked.
			if (found) return;
		}
	}
}
