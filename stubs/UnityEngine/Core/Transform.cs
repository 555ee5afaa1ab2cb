// Stand-in for the Unity engine: Transform (the object tree and positions) and RectTransform (UI layout values).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum Space { World, Self }

	public class Transform : Component, IEnumerable
	{
		internal Transform m_Parent;
		internal List<Transform> m_Children = new List<Transform>();
		private Vector3 m_LocalPosition = Vector3.zero;
		private Quaternion m_LocalRotation = Quaternion.identity;
		private Vector3 m_LocalScale = Vector3.one;

		internal override void OnCloned() { m_Children = new List<Transform>(); m_Parent = null; }
		internal void CopyFrom(Transform o)
		{
			m_Parent = o.m_Parent; m_Children = o.m_Children;
			m_LocalPosition = o.m_LocalPosition; m_LocalRotation = o.m_LocalRotation; m_LocalScale = o.m_LocalScale;
			if (m_Parent != null) m_Parent.m_Children[m_Parent.m_Children.IndexOf(o)] = this;
			foreach (Transform c in m_Children) c.m_Parent = this;
		}

		public Transform parent { get { return m_Parent; } set { SetParent(value, true); } }
		public Transform root { get { Transform t = this; while (t.m_Parent != null) t = t.m_Parent; return t; } }
		public int childCount { get { return m_Children.Count; } }
		public Transform GetChild(int index) { return m_Children[index]; }
		public IEnumerator GetEnumerator() { return m_Children.ToArray().GetEnumerator(); }
		/// <summary>
		/// This stub never sets it; Unity sets it to true whenever the position, rotation or scale
		/// changes.
		/// </summary>
		public bool hasChanged { get; set; }

		public void SetParent(Transform p) { SetParent(p, true); }
		public void SetParent(Transform p, bool worldPositionStays)
		{
			Vector3 wp = position; Quaternion wr = rotation; Vector3 ws = lossyScale;
			bool before = gameObject.activeInHierarchy;
			SetParentRaw(p);
			if (worldPositionStays)
			{
				position = wp; rotation = wr;
				Vector3 ps = p != null ? p.lossyScale : Vector3.one;
				m_LocalScale = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z));
			}
			bool after = gameObject.activeInHierarchy;
			if (before != after) Engine.ActiveChanged(gameObject, after);
		}
		private static float Div(float a, float b) { return b == 0f ? a : a / b; }
		internal void SetParentRaw(Transform p)
		{
			if (m_Parent != null) m_Parent.m_Children.Remove(this);
			m_Parent = p;
			if (p != null) { p.m_Children.Add(this); gameObject.m_Scene = p.gameObject.scene; }
		}

		public Transform Find(string n)
		{
			Transform t = this;
			foreach (string part in n.Split('/'))
			{
				Transform found = null;
				foreach (Transform c in t.m_Children) if (c.name == part) { found = c; break; }
				if (found == null) return null;
				t = found;
			}
			return t;
		}
		public Transform FindChild(string n) { return Find(n); }
		public bool IsChildOf(Transform p) { for (Transform t = this; t != null; t = t.m_Parent) if (t == p) return true; return false; }
		public int GetSiblingIndex() { return m_Parent == null ? 0 : m_Parent.m_Children.IndexOf(this); }
		public void SetSiblingIndex(int index)
		{
			if (m_Parent == null) return;
			List<Transform> l = m_Parent.m_Children;
			l.Remove(this);
			l.Insert(Math.Max(0, Math.Min(index, l.Count)), this);
		}
		public void SetAsFirstSibling() { SetSiblingIndex(0); }
		public void SetAsLastSibling() { if (m_Parent != null) SetSiblingIndex(m_Parent.m_Children.Count); }
		public void DetachChildren() { foreach (Transform c in m_Children.ToArray()) c.SetParent(null, true); }

		/// <summary>
		/// Setting these leaves hasChanged as it is, unlike Unity.
		/// </summary>
		public Vector3 localPosition { get { return m_LocalPosition; } set { m_LocalPosition = value; } }
		public Quaternion localRotation { get { return m_LocalRotation; } set { m_LocalRotation = value; } }
		public Vector3 localScale { get { return m_LocalScale; } set { m_LocalScale = value; } }
		public Vector3 localEulerAngles { get { return m_LocalRotation.eulerAngles; } set { m_LocalRotation = Quaternion.Euler(value); } }
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Quaternion rotation
		{
			get { return m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation; }
			set { m_LocalRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
		}
		public Vector3 lossyScale { get { return m_Parent == null ? m_LocalScale : Vector3.Scale(m_Parent.lossyScale, m_LocalScale); } }
		public Vector3 position
		{
			get { return m_Parent == null ? m_LocalPosition : m_Parent.TransformPoint(m_LocalPosition); }
			set { m_LocalPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value); }
		}
		public Matrix4x4 localToWorldMatrix { get { Matrix4x4 l = Matrix4x4.TRS(m_LocalPosition, m_LocalRotation, m_LocalScale); return m_Parent == null ? l : m_Parent.localToWorldMatrix * l; } }
		public Vector3 right { get { return rotation * Vector3.right; } }
		public Vector3 up { get { return rotation * Vector3.up; } }
		public Vector3 forward { get { return rotation * Vector3.forward; } }

		public Vector3 TransformPoint(Vector3 p) { Vector3 w = m_LocalRotation * Vector3.Scale(m_LocalScale, p) + m_LocalPosition; return m_Parent == null ? w : m_Parent.TransformPoint(w); }
		public Vector3 TransformPoint(float x, float y, float z) { return TransformPoint(new Vector3(x, y, z)); }
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 l = m_Parent == null ? p : m_Parent.InverseTransformPoint(p);
			l = Quaternion.Inverse(m_LocalRotation) * (l - m_LocalPosition);
			return new Vector3(Div(l.x, m_LocalScale.x), Div(l.y, m_LocalScale.y), Div(l.z, m_LocalScale.z));
		}
		public Vector3 TransformDirection(Vector3 d) { return rotation * d; }
		public Vector3 InverseTransformDirection(Vector3 d) { return Quaternion.Inverse(rotation) * d; }
		public Vector3 TransformVector(Vector3 v) { return TransformPoint(v) - TransformPoint(Vector3.zero); }
		public void Translate(Vector3 t) { Translate(t, Space.Self); }
		public void Translate(Vector3 t, Space s) { position += s == Space.World ? t : TransformDirection(t); }
		public void Translate(float x, float y, float z) { Translate(new Vector3(x, y, z)); }
		public void Rotate(Vector3 euler) { Rotate(euler, Space.Self); }
		public void Rotate(Vector3 euler, Space s)
		{
			Quaternion q = Quaternion.Euler(euler);
			if (s == Space.Self) m_LocalRotation = m_LocalRotation * q; else rotation = q * rotation;
		}
		public void Rotate(float x, float y, float z) { Rotate(new Vector3(x, y, z)); }
		public void Rotate(Vector3 axis, float angle) { m_LocalRotation = m_LocalRotation * Quaternion.AngleAxis(angle, axis); }
		public void LookAt(Transform target) { LookAt(target.position); }
		public void LookAt(Vector3 worldPosition) { Vector3 d = worldPosition - position; if (d.sqrMagnitude > 0f) rotation = Quaternion.LookRotation(d); }
	}

	public class RectTransform : Transform
	{
		public enum Axis { Horizontal, Vertical }
		public enum Edge { Left, Right, Top, Bottom }

		public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
		public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
		public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
		public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);
		/// <summary>
		/// This is the plain local position. Unity measures anchoredPosition from the anchor
		/// reference point, so the two values match only for centred anchors under a parent with a
		/// centred pivot.
		/// </summary>
		public Vector2 anchoredPosition { get { return new Vector2(localPosition.x, localPosition.y); } set { localPosition = new Vector3(value.x, value.y, localPosition.z); } }
		public Vector3 anchoredPosition3D { get { return localPosition; } set { localPosition = value; } }
		public Vector2 offsetMin
		{
			get { return anchoredPosition - Vector2.Scale(sizeDelta, pivot); }
			set { Vector2 d = value - offsetMin; sizeDelta -= d; anchoredPosition += Vector2.Scale(d, Vector2.one - pivot); }
		}
		public Vector2 offsetMax
		{
			get { return anchoredPosition + Vector2.Scale(sizeDelta, Vector2.one - pivot); }
			set { Vector2 d = value - offsetMax; sizeDelta += d; anchoredPosition += Vector2.Scale(d, pivot); }
		}
		/// <summary>The size: sizeDelta plus the part the anchors take of the parent's rect.</summary>
		public Rect rect
		{
			get
			{
				Vector2 size = sizeDelta;
				RectTransform p = parent as RectTransform;
				if (p != null) { Rect pr = p.rect; size += Vector2.Scale(anchorMax - anchorMin, pr.size); }
				return new Rect(-pivot.x * size.x, -pivot.y * size.y, size.x, size.y);
			}
		}
		public void SetSizeWithCurrentAnchors(Axis axis, float size)
		{
			Vector2 s = sizeDelta;
			RectTransform p = parent as RectTransform;
			float anchorPart = 0f;
			if (p != null) anchorPart = axis == Axis.Horizontal ? (anchorMax.x - anchorMin.x) * p.rect.width : (anchorMax.y - anchorMin.y) * p.rect.height;
			if (axis == Axis.Horizontal) s.x = size - anchorPart; else s.y = size - anchorPart;
			sizeDelta = s;
		}
		/// <summary>
		/// The anchors are left unchanged in this stub. Unity also moves this axis's anchors to the
		/// chosen edge: 0 for left or bottom, 1 for right or top.
		/// </summary>
		public void SetInsetAndSizeFromParentEdge(Edge edge, float inset, float size)
		{
			bool h = edge == Edge.Left || edge == Edge.Right;
			SetSizeWithCurrentAnchors(h ? Axis.Horizontal : Axis.Vertical, size);
			Vector2 ap = anchoredPosition;
			if (h) ap.x = edge == Edge.Left ? inset + size * pivot.x : -inset - size * (1f - pivot.x);
			else ap.y = edge == Edge.Bottom ? inset + size * pivot.y : -inset - size * (1f - pivot.y);
			anchoredPosition = ap;
		}
		/// <summary>
		/// The array must hold at least four entries, or the indexing throws; Unity logs an error
		/// instead.
		/// </summary>
		public void GetWorldCorners(Vector3[] corners)
		{
			Rect r = rect;
			corners[0] = TransformPoint(new Vector3(r.xMin, r.yMin, 0f));
			corners[1] = TransformPoint(new Vector3(r.xMin, r.yMax, 0f));
			corners[2] = TransformPoint(new Vector3(r.xMax, r.yMax, 0f));
			corners[3] = TransformPoint(new Vector3(r.xMax, r.yMin, 0f));
		}
		public void GetLocalCorners(Vector3[] corners)
		{
			Rect r = rect;
			corners[0] = new Vector3(r.xMin, r.yMin, 0f); corners[1] = new Vector3(r.xMin, r.yMax, 0f);
			corners[2] = new Vector3(r.xMax, r.yMax, 0f); corners[3] = new Vector3(r.xMax, r.yMin, 0f);
		}
	}
}
