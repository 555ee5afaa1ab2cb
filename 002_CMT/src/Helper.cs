/*
 * Static helpers for UI objects, hierarchy searches, popup shortcuts and API replies. The reply
 * helpers share GetApiData: it parses the JSON with MiniJSON, reads api_return, and takes the
 * entry named after the ApiDefine value. The list and single-item helpers then turn that entry
 * into T with DataTableUtil.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// 画面部品と通信結果の小物。
/// </summary>
public static class Helper
{
	/// <summary>values から一つを選ぶ</summary>
	public static T Random<T>(params T[] values)
	{
		if (values == null || values.Length == 0) return default(T);
		// The int Range excludes its upper bound, so every index from 0 to Length-1 is possible.
		// An empty or null array gives default(T).
		return values[UnityEngine.Random.Range(0, values.Length)];
	}

	public static void SetAlpha(Graphic graphic, float alpha)
	{
		if (graphic == null) return;
		// Color is a struct, so it is copied, changed and assigned back; setting the alpha on the
		// returned value alone would have no effect.
		Color color = graphic.color;
		color.a = alpha;
		graphic.color = color;
	}

	public static string GetTypeName(Type type)
	{
		return type == null ? string.Empty : type.Name;
	}

	/// <summary>original を同じ親の下に複製する</summary>
	public static GameObject GetCopy(GameObject original)
	{
		if (original == null) return null;
		// The copy keeps the original's local transform under the same parent. Its name is reset,
		// so Unity's "(Clone)" suffix is not added.
		GameObject copy = UnityEngine.Object.Instantiate(original, original.transform.parent, false);
		copy.name = original.name;
		return copy;
	}

	/// <summary>ポインタ (タッチ) が UI の上にあるか</summary>
	public static bool IsTouchUI()
	{
		EventSystem eventSystem = EventSystem.current;
		if (eventSystem == null) return false;
		for (int i = 0; i < Input.touchCount; i++)
		{
			// Each touch is checked by its fingerId. The final check without an id covers the
			// mouse pointer.
			if (eventSystem.IsPointerOverGameObject(Input.GetTouch(i).fingerId)) return true;
		}
		return eventSystem.IsPointerOverGameObject();
	}

	/// <summary>子孫 (非アクティブも) から名前で探す</summary>
	public static GameObject FindChild(GameObject parent, string name)
	{
		if (parent == null) return null;
		Transform found = FindChildTransform(parent.transform, name);
		return found != null ? found.gameObject : null;
	}

	public static GameObject FindChild(Component parent, string name)
	{
		return parent == null ? null : FindChild(parent.gameObject, name);
	}

	public static T FindChild<T>(GameObject parent, string name) where T : Component
	{
		GameObject child = FindChild(parent, name);
		return child != null ? child.GetComponent<T>() : null;
	}

	/// <summary>自分と子孫 (非アクティブも) の T すべて</summary>
	public static List<T> GetAllComponents<T>(GameObject root)
	{
		List<T> list = new List<T>();
		if (root != null) list.AddRange(root.GetComponentsInChildren<T>(true));
		return list;
	}

	/// <summary>直下の子すべて</summary>
	public static List<GameObject> GetAllDirectChildren(GameObject parent)
	{
		List<GameObject> list = new List<GameObject>();
		if (parent == null) return list;
		Transform t = parent.transform;
		for (int i = 0; i < t.childCount; i++) list.Add(t.GetChild(i).gameObject);
		return list;
	}

	/// <summary>正なら 1、負なら -1、0 なら 0</summary>
	public static float GetSign(float value)
	{
		return value > 0f ? 1f : (value < 0f ? -1f : 0f);
	}

	/// <summary>del を一度だけ呼んで空にする</summary>
	public static void DelegateExeAndDel(ref NoParameterDel del)
	{
		// The delegate is cleared before it is called, so a callback that registers again is kept,
		// and a re-entrant call cannot run the old delegate twice.
		NoParameterDel call = del;
		del = null;
		if (call != null) call();
	}

	/// <summary>"1,2,3" のような並びを数の一覧にする (読めないものは飛ばす)</summary>
	public static List<int> GetIntArray(string text)
	{
		List<int> list = new List<int>();
		if (string.IsNullOrEmpty(text)) return list;
		// Commas, pipes, semicolons, spaces and brackets all split the text. For example, "[1,
		// 2|x;3]" gives 1, 2, 3, with x skipped.
		foreach (string part in text.Split(new[] { ',', '|', ';', ' ', '[', ']' }, StringSplitOptions.RemoveEmptyEntries))
		{
			int value;
			if (int.TryParse(part, NumberStyles.Integer, CultureInfo.InvariantCulture, out value)) list.Add(value);
		}
		return list;
	}

	/// <summary>題と本文のシステム文言で OK ウィンドウを出す</summary>
	public static void ShowOkWindow(SystemTextManager.Keywords title, SystemTextManager.Keywords body, bool isNewLayer = false)
	{
		PopupWindowManager.TempInitParam.Clear();
		PopupWindowManager.TempInitParam.Add(0, SystemTextManager.GetText(title));
		PopupWindowManager.TempInitParam.Add(1, SystemTextManager.GetText(body));
		PopupWindowManager manager = SingletonMonoBehaviour<PopupWindowManager>.GetInstance();
		// A new layer opens the popup above the current stack; otherwise it is pushed onto the
		// current layer.
		if (isNewLayer) manager.OpenWithNewLayer(PopupWindowManager.PopupKind.Ok, PopupWindowManager.TempInitParam);
		else manager.PushWindow(PopupWindowManager.PopupKind.Ok, PopupWindowManager.TempInitParam);
	}

	/// <summary>応答の api_return[api] をそのまま (辞書でなければ null)</summary>
	public static IDictionary GetDataRawFromResponseJson(AppDefine.ApiDefine api, string json)
	{
		return GetApiData(api, json) as IDictionary;
	}

	/// <summary>応答の api_return[api] を T の一覧にする (一件だけなら一件の一覧)</summary>
	public static List<T> GetDataListFromResponseJson<T>(AppDefine.ApiDefine api, string json)
	{
		object data = GetApiData(api, json);
		if (data == null) return null;
		List<T> list = new List<T>();
		IList items = data as IList;
		// A single value that is not a list still yields a one-element list; only a missing entry
		// returns null.
		if (items == null)
		{
			list.Add(ToData<T>(data));
			return list;
		}
		foreach (object item in items) list.Add(ToData<T>(item));
		return list;
	}

	/// <summary>応答の api_return[api] を T 一件にする。無ければ default(T)</summary>
	public static T GetOneDataFromResponseJson<T>(AppDefine.ApiDefine api, string json)
	{
		return ToData<T>(GetApiData(api, json));
	}

	private static T ToData<T>(object data)
	{
		object obj = DataTableUtil.ParseFromObject(data, typeof(T));
		// A failed conversion returns default(T) instead of throwing on the cast.
		return obj == null ? default(T) : (T)obj;
	}

	private static object GetApiData(AppDefine.ApiDefine api, string json)
	{
		if (string.IsNullOrEmpty(json)) return null;
		// "<br>" becomes the JSON escape for a newline, so it turns into a line break inside
		// strings when parsed.
		IDictionary root = MiniJSON.Json.Deserialize(json.Replace("<br>", "\\n")) as IDictionary;
		IDictionary apiReturn = Data.Utility.GetChildAsDict(root, "api_return");
		// The key is the enum member's name, so it must match the key in api_return exactly.
		if (apiReturn == null || !apiReturn.Contains(api.ToString())) return null;
		return apiReturn[api.ToString()];
	}

	private static Transform FindChildTransform(Transform parent, string name)
	{
		for (int i = 0; i < parent.childCount; i++)
		{
			Transform child = parent.GetChild(i);
			// Depth-first search: each child is checked, then its whole subtree, before the next
			// sibling. The first match wins, and the parent itself is never matched.
			if (child.name == name) return child;
			Transform found = FindChildTransform(child, name);
			if (found != null) return found;
		}
		return null;
	}
}
