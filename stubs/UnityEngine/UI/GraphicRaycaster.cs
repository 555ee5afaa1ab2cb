// Stand-in for the Unity engine's UnityEngine.UI.GraphicRaycaster: finds the Graphics of its Canvas under a screen
// point (placed on the canvas as RectTransformUtility places it), the last drawn first.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(Canvas))]
	public class GraphicRaycaster : BaseRaycaster
	{
		private Canvas canvas { get { return GetComponent<Canvas>(); } }
		public override Camera eventCamera
		{
			get { Canvas c = canvas; return c == null || c.renderMode == RenderMode.ScreenSpaceOverlay ? null : c.worldCamera; }
		}
		public override int sortOrderPriority { get { Canvas c = canvas; return c != null ? c.EffectiveSortingOrder : base.sortOrderPriority; } }

		public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
		{
			Canvas c = canvas;
			// World-space canvases give no hits here, while Unity raycasts them through the event
			// camera.
			if (c == null || c.renderMode == RenderMode.WorldSpace) return;
			RectTransform root = (RectTransform)c.transform;
			Vector2 local = root.InverseTransformPoint(RectTransformUtility.ScreenToWorld(root, eventData.position));
			Graphic[] graphics = c.GetComponentsInChildren<Graphic>();
			Vector3[] corners = new Vector3[4];
			for (int i = 0; i < graphics.Length; i++)
			{
				Graphic g = graphics[i];
				if (!g.raycastTarget || !g.isActiveAndEnabled || g.canvas != c) continue;
				g.rectTransform.GetWorldCorners(corners);
				Vector2 min = new Vector2(float.MaxValue, float.MaxValue), max = new Vector2(float.MinValue, float.MinValue);
				foreach (Vector3 w in corners)
				{
					Vector3 p = root.InverseTransformPoint(w);
					min = Vector2.Min(min, p); max = Vector2.Max(max, p);
				}
				if (local.x < min.x || local.x > max.x || local.y < min.y || local.y > max.y) continue;
				if (!CanvasGroup.AllGroups(g.gameObject, grp => grp.blocksRaycasts)) continue;
				// Depth here is the graphic's place in GetComponentsInChildren order, and the
				// results are left unsorted, unlike Unity's sort by drawn depth.
				resultAppendList.Add(new RaycastResult
				{
					gameObject = g.gameObject, module = this, depth = i, index = resultAppendList.Count,
					sortingOrder = c.EffectiveSortingOrder, screenPosition = eventData.position,
				});
			}
		}
	}
}
