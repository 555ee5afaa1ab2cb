// Stand-in for the Unity engine: 2D colliders and Physics2D point queries, with real geometry (no simulation).
// A polygon collider holds paths in its object's local space; a point is inside by the even-odd rule.
// Each frame a press and release of the mouse (Input's host-set state) is sent as OnMouseDown and OnMouseUpAsButton to
// the scripts of the 2D collider under it, seen through Camera.main.
using System.Collections.Generic;

namespace UnityEngine
{
	public abstract class Collider2D : Behaviour
	{
		public Vector2 offset { get; set; }
		/// <summary>Whether a world point lies inside.</summary>
		internal abstract bool Contains(Vector2 worldPoint);
	}

	public class PolygonCollider2D : Collider2D
	{
		private List<Vector2[]> m_Paths = new List<Vector2[]>();
		public int pathCount { get { return m_Paths.Count; } }

		public void SetPath(int index, Vector2[] points)
		{
			while (m_Paths.Count <= index) m_Paths.Add(new Vector2[0]);
			m_Paths[index] = (Vector2[])points.Clone();
		}
		internal override void OnCloned() { m_Paths = new List<Vector2[]>(m_Paths); }

		internal override bool Contains(Vector2 worldPoint)
		{
			Vector2 p = (Vector2)transform.InverseTransformPoint(worldPoint) - offset;
			bool inside = false;
			foreach (Vector2[] path in m_Paths)
				for (int i = 0, j = path.Length - 1; i < path.Length; j = i++)
				{
					Vector2 a = path[i], b = path[j];
					if ((a.y > p.y) != (b.y > p.y) && p.x < (b.x - a.x) * (p.y - a.y) / (b.y - a.y) + a.x) inside = !inside;
				}
			return inside;
		}
	}

	public static class Physics2D
	{
		/// <summary>An enabled collider of an active object that holds the point, or null.</summary>
		public static Collider2D OverlapPoint(Vector2 point)
		{
			foreach (Object o in Engine.LiveObjects(typeof(Collider2D), false))
			{
				Collider2D c = (Collider2D)o;
				if (c.enabled && c.Contains(point)) return c;
			}
			return null;
		}
	}

	/// <summary>The mouse messages of the 2D collider under the mouse: OnMouseDown on a press, OnMouseUpAsButton on a release over the one pressed.</summary>
	internal static class MouseEvents
	{
		private static GameObject s_Pressed;

		internal static void Send()
		{
			bool down = Input.GetMouseButtonDown(0);
			if (!down && !Input.GetMouseButtonUp(0)) return;
			GameObject under = Under(Input.mousePosition);
			if (down) Send(s_Pressed = under, "OnMouseDown");
			else
			{
				if (under == s_Pressed) Send(under, "OnMouseUpAsButton");
				s_Pressed = null;
			}
		}

		/// <summary>The collider's object where the camera's ray through the screen point crosses the plane z = 0.</summary>
		private static GameObject Under(Vector3 screen)
		{
			Camera camera = Camera.main;
			if (camera == null) return null;
			Vector3 near = camera.ScreenToWorldPoint(new Vector3(screen.x, screen.y, 0f)), far = camera.ScreenToWorldPoint(new Vector3(screen.x, screen.y, 1f));
			Vector3 at = far.z != near.z ? near + (far - near) * (-near.z / (far.z - near.z)) : near;
			Collider2D hit = Physics2D.OverlapPoint(at);
			return hit != null ? hit.gameObject : null;
		}

		private static void Send(GameObject go, string message)
		{
			if (go == null) return;
			foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>()) Engine.CallMessage(mb, message, null);
		}
	}
}
