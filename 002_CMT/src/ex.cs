using UnityEngine;

public static class ex {
	/// <summary>
	/// Finds a child by name or path and returns its T component, or null.
	/// </summary>
	public static T FindChild<T>(this Transform t, string childName) where T: Component {
		Transform childTransform = t.Find(childName);

		if (childTransform == null) {
			return null;
		}

		return childTransform.GetComponent<T>();
	}
}
