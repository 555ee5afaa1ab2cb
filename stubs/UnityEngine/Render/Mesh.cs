// Stand-in for the Unity engine: Mesh (vertex, uv and triangle lists kept as set) and Graphics.DrawMesh, which
// draws nothing.
using System;

namespace UnityEngine
{
	public sealed class Mesh : Object
	{
		private Vector3[] m_Vertices = new Vector3[0];
		private Vector2[] m_Uv = new Vector2[0];
		private int[] m_Triangles = new int[0];

		private bool m_Readable = true;
		public Vector3[] vertices { get { return Read(m_Vertices); } set { m_Vertices = (Vector3[])(value ?? new Vector3[0]).Clone(); } }
		public Vector2[] uv { get { return Read(m_Uv); } set { m_Uv = (Vector2[])(value ?? new Vector2[0]).Clone(); } }
		/// <summary>Indices into the vertex list, three to a triangle.</summary>
		public int[] triangles
		{
			get { return Read(m_Triangles); }
			set
			{
				int[] t = value ?? new int[0];
				if (t.Length % 3 != 0) { Debug.LogError("Failed setting triangles. The number of supplied triangle indices must be a multiple of 3."); return; }
				foreach (int i in t)
					if (i < 0 || i >= m_Vertices.Length) { Debug.LogError("Failed setting triangles. Some indices are referencing out of bounds vertices."); return; }
				m_Triangles = (int[])t.Clone();
			}
		}
		/// <summary>Uploads the data; with markNoLongerReadable the lists can no longer be read back.</summary>
		public void UploadMeshData(bool markNoLongerReadable) { if (markNoLongerReadable) m_Readable = false; }

		private T[] Read<T>(T[] a)
		{
			if (m_Readable) return (T[])a.Clone();
			Debug.LogError("Not allowed to access the mesh data on mesh '" + name + "' (it is not readable)");
			return new T[0];
		}
		internal override Object CloneAsset()
		{
			Mesh m = (Mesh)base.CloneAsset();
			m.m_Vertices = (Vector3[])m_Vertices.Clone(); m.m_Uv = (Vector2[])m_Uv.Clone(); m.m_Triangles = (int[])m_Triangles.Clone();
			return m;
		}
	}

	public static class Graphics
	{
		/// <summary>Draws nothing; the arguments are checked as the engine does.</summary>
		public static void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int layer)
		{
			if (mesh == null) throw new ArgumentNullException(nameof(mesh));
		}
	}
}
