// Stand-in for the Unity engine's UI layout: LayoutElement (a child's preferred size) and HorizontalLayoutGroup,
// which lines its active children up from left to right each LateUpdate (the layout pass before drawing),
// placed in its rect by childAlignment.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public class LayoutElement : UIBehaviour
	{
		[SerializeField] private float m_PreferredWidth = -1f;
		[SerializeField] private float m_PreferredHeight = -1f;
		public virtual float preferredWidth { get { return m_PreferredWidth; } set { m_PreferredWidth = value; } }
		public virtual float preferredHeight { get { return m_PreferredHeight; } set { m_PreferredHeight = value; } }
	}

	[RequireComponent(typeof(RectTransform))]
	public abstract class LayoutGroup : UIBehaviour
	{
		[SerializeField] protected TextAnchor m_ChildAlignment = TextAnchor.UpperLeft;
		public TextAnchor childAlignment { get { return m_ChildAlignment; } set { m_ChildAlignment = value; } }

		protected RectTransform rectTransform { get { return transform as RectTransform; } }
		/// <summary>Where along an axis the children sit: 0 at the left or bottom, 1 at the right or top.</summary>
		protected float AlignmentOnAxis(int axis)
		{
			int a = (int)m_ChildAlignment;
			return axis == 0 ? (a % 3) * 0.5f : 1f - (a / 3) * 0.5f;
		}
		protected static Vector2 SizeOf(RectTransform child)
		{
			Vector2 size = child.rect.size;
			LayoutElement le = child.GetComponent<LayoutElement>();
			if (le != null && le.enabled)
			{
				if (le.preferredWidth >= 0f) size.x = le.preferredWidth;
				if (le.preferredHeight >= 0f) size.y = le.preferredHeight;
			}
			return size;
		}
		protected virtual void LateUpdate() { SetLayout(); }
		protected abstract void SetLayout();
	}

	public class HorizontalLayoutGroup : LayoutGroup
	{
		[SerializeField] private float m_Spacing;
		public float spacing { get { return m_Spacing; } set { m_Spacing = value; } }

		protected override void SetLayout()
		{
			RectTransform rt = rectTransform;
			Rect r = rt.rect;
			float total = 0f;
			int n = 0;
			foreach (Transform t in rt)
			{
				if (!(t is RectTransform c) || !c.gameObject.activeSelf) continue;
				total += SizeOf(c).x + (n++ > 0 ? m_Spacing : 0f);
			}
			float x = r.xMin + (r.width - total) * AlignmentOnAxis(0), ay = AlignmentOnAxis(1);
			foreach (Transform t in rt)
			{
				if (!(t is RectTransform c) || !c.gameObject.activeSelf) continue;
				Vector2 size = SizeOf(c);
				float y = r.yMin + (r.height - size.y) * ay;
				c.localPosition = new Vector3(x + c.pivot.x * size.x, y + c.pivot.y * size.y, c.localPosition.z);
				x += size.x + m_Spacing;
			}
		}
	}
}
