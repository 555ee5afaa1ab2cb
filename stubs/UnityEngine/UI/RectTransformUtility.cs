// Stand-in for the Unity engine's RectTransformUtility: screen points to a RectTransform's local space. A screen-space
// canvas covers the screen: a screen pixel p lies at rect.min + p / scaleFactor in its root canvas (the camera is not
// needed for that); with no canvas above, screen pixels are world units.
namespace UnityEngine
{
	public static class RectTransformUtility
	{
		internal static Vector3 ScreenToWorld(Transform t, Vector2 screenPoint)
		{
			Canvas c = t != null ? t.GetComponentInParent<Canvas>() : null;
			if (c == null) return new Vector3(screenPoint.x, screenPoint.y, 0f);
			c = c.rootCanvas;
			RectTransform root = (RectTransform)c.transform;
			Vector2 local = root.rect.min + screenPoint / (c.scaleFactor > 0f ? c.scaleFactor : 1f);
			return root.TransformPoint(new Vector3(local.x, local.y, 0f));
		}

		public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
		{
			localPoint = rect.InverseTransformPoint(ScreenToWorld(rect, screenPoint));
			return true;
		}
	}
}
