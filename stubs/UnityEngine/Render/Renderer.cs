// Stand-in for the Unity engine: renderers (sprite, mesh, sprite mask), MeshFilter and SortingGroup. Nothing is
// drawn: they keep what the code sets (sprite, colour, material, sorting) and give it back. Reading
// Renderer.material makes the renderer its own copy of the shared material, as in Unity.
using UnityEngine.Rendering;

namespace UnityEngine
{
	public enum SpriteMaskInteraction { None, VisibleInsideMask, VisibleOutsideMask }

	public class Renderer : Component
	{
		private Material m_Shared, m_Own;
		private int m_OwnFor;

		public bool enabled { get; set; } = true;
		public string sortingLayerName { get; set; } = "Default";
		public int sortingOrder { get; set; }
		public Material sharedMaterial { get { return m_Shared; } set { m_Shared = value; } }
		public Material material
		{
			get
			{
				if (m_Own == null || m_Own != m_Shared || m_OwnFor != GetInstanceID())
				{
					m_Own = m_Shared != null ? new Material(m_Shared) : new Material(Shader.Find("Sprites/Default"));
					m_Own.name = (m_Shared != null ? m_Shared.name : "Default") + " (Instance)";
					m_Shared = m_Own;
					m_OwnFor = GetInstanceID();
				}
				return m_Own;
			}
			set { m_Shared = m_Own = value; m_OwnFor = GetInstanceID(); }
		}
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;
		public SpriteMaskInteraction maskInteraction { get; set; }
	}

	public class MeshRenderer : Renderer { }

	public class SpriteMask : Renderer
	{
		public Sprite sprite { get; set; }
	}

	public class MeshFilter : Component
	{
		private Mesh m_Mesh;
		public Mesh sharedMesh { get { return m_Mesh; } set { m_Mesh = value; } }
		/// <summary>The filter's mesh (an empty one is made when there is none).</summary>
		public Mesh mesh { get { if (m_Mesh == null) m_Mesh = new Mesh(); return m_Mesh; } set { m_Mesh = value; } }
	}
}

namespace UnityEngine.Rendering
{
	public class SortingGroup : Behaviour
	{
		public string sortingLayerName { get; set; } = "Default";
		public int sortingOrder { get; set; }
	}
}
