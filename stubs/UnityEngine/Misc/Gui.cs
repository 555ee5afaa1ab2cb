// Stand-in for the Unity engine: the immediate-mode debug GUI (GUI, GUIStyle) and Gizmos. Nothing is drawn; the
// loop sends no OnGUI. A GUI button reports a click when the mouse button is let go inside it.
namespace UnityEngine
{
	public class GUIStyle { }

	public static class GUI
	{
		public delegate void WindowFunction(int id);

		/// <summary>True on the frame the mouse button is let go inside the rect (GUI rects count y from the top).</summary>
		public static bool Button(Rect position, string text)
		{
			Vector3 m = Input.mousePosition;
			return Input.GetMouseButtonUp(0) && position.Contains(new Vector2(m.x, Screen.height - m.y));
		}
		/// <summary>Runs the window's contents and gives back its rect, which nothing here moves.</summary>
		public static Rect Window(int id, Rect clientRect, WindowFunction func, string text)
		{
			func?.Invoke(id);
			return clientRect;
		}
		public static void DragWindow() { }
		/// <summary>Draws text; nothing is drawn here.</summary>
		public static void Label(Rect position, string text) { }
		public static void Label(Rect position, string text, GUIStyle style) { }
	}

	public static class Gizmos
	{
		public static Color color { get; set; } = Color.white;
		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawWireSphere(Vector3 center, float radius) { }
	}
}
