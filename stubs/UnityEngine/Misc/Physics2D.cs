// Stand-in for the Unity engine: 2D colliders and Physics2D point queries, with real geometry (no simulation).
// A polygon collider holds paths in its object's local space; a point is inside by the even-odd rule.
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
}
