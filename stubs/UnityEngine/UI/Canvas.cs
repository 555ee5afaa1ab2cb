// Stand-in for the Unity engine's Canvas and CanvasGroup: the sorting and scale of a UI tree, and the group
// settings (alpha, interactable, blocksRaycasts) that the UI reads from its parents. Nothing is drawn.
namespace UnityEngine
{
	public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

	[RequireComponent(typeof(RectTransform))]
	public sealed class Canvas : Behaviour
	{
		private static Material s_DefaultMaterial;

		public RenderMode renderMode { get; set; } = RenderMode.ScreenSpaceOverlay;
		public Camera worldCamera { get; set; }
		public bool overrideSorting { get; set; }
		public string sortingLayerName { get; set; } = "Default";
		public int sortingOrder { get; set; }
		public float scaleFactor { get; set; } = 1f;
		public float referencePixelsPerUnit { get; set; } = 100f;

		private Canvas ParentCanvas()
		{
			Transform p = transform.parent;
			return p != null ? p.GetComponentInParent<Canvas>() : null;
		}
		public Canvas rootCanvas { get { Canvas c = this; for (Canvas p = ParentCanvas(); p != null; p = p.ParentCanvas()) c = p; return c; } }
		/// <summary>The order this canvas sorts by: its own when it is a root or overrides sorting, else its parent's.</summary>
		internal int EffectiveSortingOrder
		{
			get
			{
				Canvas p = ParentCanvas();
				return overrideSorting || p == null ? sortingOrder : p.EffectiveSortingOrder;
			}
		}

		public static Material GetDefaultCanvasMaterial()
		{
			if (s_DefaultMaterial == null) { s_DefaultMaterial = (Material)System.Activator.CreateInstance(typeof(Material), true); s_DefaultMaterial.name = "Default UI Material"; }
			return s_DefaultMaterial;
		}
	}

	public sealed class CanvasGroup : Behaviour
	{
		private float m_Alpha = 1f;
		public float alpha { get { return m_Alpha; } set { m_Alpha = Mathf.Clamp01(value); } }
		public bool interactable { get; set; } = true;
		public bool blocksRaycasts { get; set; } = true;
		public bool ignoreParentGroups { get; set; }

		/// <summary>Walks the groups from go upwards until one ignores its parents; true if every group on the way allows.</summary>
		internal static bool AllGroups(GameObject go, System.Func<CanvasGroup, bool> allows)
		{
			for (Transform t = go.transform; t != null; t = t.parent)
			{
				bool stop = false;
				foreach (CanvasGroup g in t.GetComponents<CanvasGroup>())
				{
					if (!g.enabled) continue;
					if (!allows(g)) return false;
					if (g.ignoreParentGroups) stop = true;
				}
				if (stop) break;
			}
			return true;
		}
	}
}
