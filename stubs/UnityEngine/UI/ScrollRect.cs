// Stand-in for the Unity engine's UnityEngine.UI.ScrollRect: moves its content inside the viewport by drags, with
// inertia and an elastic or clamped edge, each LateUpdate; the normalized position is read from and written to the
// content's place. Bounds are measured in the viewport's space; the content is taken to be the viewport's child.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	/// <summary>
	/// Unlike Unity's ScrollRect, this stub handles no scroll wheel, since it has no scroll
	/// handler, and it links no scrollbars.
	/// </summary>
	public class ScrollRect : UIBehaviour, IInitializePotentialDragHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
	{
		public enum MovementType { Unrestricted, Elastic, Clamped }
		[Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }

		[SerializeField] private RectTransform m_Content;
		[SerializeField] private RectTransform m_Viewport;
		[SerializeField] private bool m_Horizontal = true;
		[SerializeField] private bool m_Vertical = true;
		[SerializeField] private MovementType m_MovementType = MovementType.Elastic;
		[SerializeField] private float m_Elasticity = 0.1f;
		[SerializeField] private bool m_Inertia = true;
		[SerializeField] private float m_DecelerationRate = 0.135f;
		[SerializeField] private ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();

		private Vector2 m_Velocity;
		private bool m_Dragging;
		private Vector2 m_PointerStartLocal;
		private Vector2 m_ContentStartPosition;
		private Vector2 m_PrevPosition;

		public RectTransform content { get { return m_Content; } set { m_Content = value; } }
		public RectTransform viewport { get { return m_Viewport; } set { m_Viewport = value; } }
		public bool horizontal { get { return m_Horizontal; } set { m_Horizontal = value; } }
		public bool vertical { get { return m_Vertical; } set { m_Vertical = value; } }
		public MovementType movementType { get { return m_MovementType; } set { m_MovementType = value; } }
		public bool inertia { get { return m_Inertia; } set { m_Inertia = value; } }
		public ScrollRectEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
		public Vector2 velocity { get { return m_Velocity; } set { m_Velocity = value; } }
		protected RectTransform viewRect { get { return m_Viewport != null ? m_Viewport : (RectTransform)transform; } }

		public void StopMovement() { m_Velocity = Vector2.zero; }

		protected override void OnEnable()
		{
			base.OnEnable();
			if (m_Content != null) m_PrevPosition = m_Content.anchoredPosition;
		}
		protected override void OnDisable() { m_Dragging = false; m_Velocity = Vector2.zero; base.OnDisable(); }

		// ---- bounds, in the viewport's space --------------------------------------------------
		private Rect ViewBounds() { return viewRect.rect; }
		/// <summary>The content's bounds; on an axis where it is smaller than the view it is grown to the view's size
		/// around its pivot.</summary>
		private Rect ContentBounds()
		{
			Vector3[] c = new Vector3[4];
			m_Content.GetWorldCorners(c);
			RectTransform v = viewRect;
			Vector2 min = new Vector2(float.MaxValue, float.MaxValue), max = new Vector2(float.MinValue, float.MinValue);
			foreach (Vector3 w in c) { Vector2 p = v.InverseTransformPoint(w); min = Vector2.Min(min, p); max = Vector2.Max(max, p); }
			Vector2 viewSize = ViewBounds().size;
			for (int a = 0; a < 2; a++)
			{
				float excess = viewSize[a] - (max[a] - min[a]);
				if (excess <= 0f) continue;
				min[a] -= excess * m_Content.pivot[a];
				max[a] += excess * (1f - m_Content.pivot[a]);
			}
			return Rect.MinMaxRect(min.x, min.y, max.x, max.y);
		}

		/// <summary>How far the content, moved by delta, must come back to stay within the view on the moving axes.</summary>
		private Vector2 CalculateOffset(Vector2 delta)
		{
			Vector2 offset = Vector2.zero;
			if (m_MovementType == MovementType.Unrestricted || m_Content == null) return offset;
			Rect vb = ViewBounds(), cb = ContentBounds();
			for (int a = 0; a < 2; a++)
			{
				if (a == 0 ? !m_Horizontal : !m_Vertical) continue;
				float min = cb.min[a] + delta[a], max = cb.max[a] + delta[a];
				// Any overshoot at all counts here, while Unity ignores overshoots of up to 0.001.
				if (min > vb.min[a]) offset[a] = vb.min[a] - min;
				else if (max < vb.max[a]) offset[a] = vb.max[a] - max;
			}
			return offset;
		}

		// ---- normalized position ---------------------------------------------------------------
		public Vector2 normalizedPosition
		{
			get { return new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition); }
			set { SetNormalizedPosition(value.x, 0); SetNormalizedPosition(value.y, 1); }
		}
		public float horizontalNormalizedPosition { get { return GetNormalizedPosition(0); } set { SetNormalizedPosition(value, 0); } }
		public float verticalNormalizedPosition { get { return GetNormalizedPosition(1); } set { SetNormalizedPosition(value, 1); } }

		private float GetNormalizedPosition(int axis)
		{
			if (m_Content == null) return 0f;
			Rect vb = ViewBounds(), cb = ContentBounds();
			float hidden = cb.size[axis] - vb.size[axis];
			if (hidden <= 0.0001f) return vb.min[axis] > cb.min[axis] + 0.0001f ? 1f : 0f;
			return (vb.min[axis] - cb.min[axis]) / hidden;
		}

		protected virtual void SetNormalizedPosition(float value, int axis)
		{
			if (m_Content == null) return;
			Rect vb = ViewBounds(), cb = ContentBounds();
			float hidden = cb.size[axis] - vb.size[axis];
			float delta = (vb.min[axis] - value * hidden) - cb.min[axis];
			// Unity moves the content only when the change is more than 0.01 and then zeroes that
			// axis's velocity; here any change of 0.0001 or more moves it and the velocity is
			// kept, so inertia can carry on after a set.
			if (Mathf.Abs(delta) < 0.0001f) return;
			Vector2 pos = m_Content.anchoredPosition;
			pos[axis] += delta;
			m_Content.anchoredPosition = pos;
		}

		protected virtual void SetContentAnchoredPosition(Vector2 position)
		{
			Vector2 cur = m_Content.anchoredPosition;
			if (!m_Horizontal) position.x = cur.x;
			if (!m_Vertical) position.y = cur.y;
			if (position != cur) m_Content.anchoredPosition = position;
		}

		// ---- drags ---------------------------------------------------------------------------
		private Vector2 ToView(Vector2 screen) { RectTransformUtility.ScreenPointToLocalPointInRectangle(viewRect, screen, null, out Vector2 p); return p; }

		public virtual void OnInitializePotentialDrag(PointerEventData eventData) { m_Velocity = Vector2.zero; }

		public virtual void OnBeginDrag(PointerEventData eventData)
		{
			if (!IsActive() || m_Content == null) return;
			// Screen points are converted with no camera, which is right only for an overlay
			// canvas; Unity uses the press camera and ignores non-left buttons in its drag
			// handlers, and this stub checks neither.
			m_PointerStartLocal = ToView(eventData.position);
			m_ContentStartPosition = m_Content.anchoredPosition;
			m_Dragging = true;
		}

		public virtual void OnDrag(PointerEventData eventData)
		{
			if (!m_Dragging || !IsActive() || m_Content == null) return;
			Vector2 pos = m_ContentStartPosition + (ToView(eventData.position) - m_PointerStartLocal);
			Vector2 offset = CalculateOffset(pos - m_Content.anchoredPosition);
			if (m_MovementType == MovementType.Clamped) pos += offset;
			else if (m_MovementType == MovementType.Elastic)
			{
				Vector2 viewSize = ViewBounds().size;
				for (int a = 0; a < 2; a++)
					if (offset[a] != 0f) pos[a] = pos[a] + offset[a] - RubberDelta(offset[a], viewSize[a]);
			}
			SetContentAnchoredPosition(pos);
		}

		public virtual void OnEndDrag(PointerEventData eventData) { m_Dragging = false; }

		/// <summary>Past the edge the content follows the finger less and less: at most one view size.</summary>
		private static float RubberDelta(float overStretching, float viewSize)
		{
			if (viewSize <= 0f) return 0f;
			return (1f - 1f / (Mathf.Abs(overStretching) * 0.55f / viewSize + 1f)) * viewSize * Mathf.Sign(overStretching);
		}

		// ---- motion each frame ------------------------------------------------------------------
		protected virtual void LateUpdate()
		{
			if (m_Content == null) return;
			float dt = Time.unscaledDeltaTime;
			Vector2 offset = CalculateOffset(Vector2.zero);
			if (!m_Dragging && dt > 0f && (offset != Vector2.zero || m_Velocity != Vector2.zero))
			{
				Vector2 pos = m_Content.anchoredPosition;
				for (int a = 0; a < 2; a++)
				{
					if (m_MovementType == MovementType.Elastic && offset[a] != 0f)
					{
						float speed = m_Velocity[a];
						pos[a] = Mathf.SmoothDamp(pos[a], pos[a] + offset[a], ref speed, m_Elasticity, float.PositiveInfinity, dt);
						m_Velocity[a] = Mathf.Abs(speed) < 1f ? 0f : speed;
					}
					else if (m_Inertia)
					{
						float v = m_Velocity[a] * Mathf.Pow(m_DecelerationRate, dt);
						m_Velocity[a] = Mathf.Abs(v) < 1f ? 0f : v;
						pos[a] += m_Velocity[a] * dt;
					}
					else m_Velocity[a] = 0f;
				}
				if (m_MovementType == MovementType.Clamped) pos += CalculateOffset(pos - m_Content.anchoredPosition);
				SetContentAnchoredPosition(pos);
			}
			if (m_Dragging && m_Inertia && dt > 0f)
				m_Velocity = Vector2.Lerp(m_Velocity, (m_Content.anchoredPosition - m_PrevPosition) / dt, dt * 10f);
			// Unity also raises onValueChanged when the view or content bounds change while the
			// position stays the same; here only a moved anchored position raises it.
			if (m_Content.anchoredPosition != m_PrevPosition)
			{
				m_PrevPosition = m_Content.anchoredPosition;
				m_OnValueChanged.Invoke(normalizedPosition);
			}
		}
	}
}
