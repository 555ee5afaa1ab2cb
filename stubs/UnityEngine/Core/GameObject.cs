// Stand-in for the Unity engine: GameObject, the node that holds components and a Transform.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_Components = new List<Component>();
		private bool m_ActiveSelf = true;
		internal Scene m_Scene;
		internal bool m_IsAsset;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, null) { }
		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			// a prefab asset is in no scene
			m_Scene = Engine.s_BuildingAsset ? default(Scene) : SceneManager.GetActiveScene();
			Engine.Register(this);
			AddComponentInternal(typeof(Transform), false);
			if (components != null) foreach (Type t in components) AddComponent(t);
		}
		private GameObject(bool bare) { m_Scene = Engine.s_BuildingAsset ? default(Scene) : SceneManager.GetActiveScene(); Engine.Register(this); }

		public Transform transform { get { return m_Components.Count > 0 ? m_Components[0] as Transform : null; } }
		public GameObject gameObject { get { return this; } }
		/// <summary>
		/// Any int is kept as the layer here, unlike Unity, which accepts only 0 to 31 and logs an
		/// error otherwise.
		/// </summary>
		public int layer { get; set; }
		/// <summary>
		/// Any string can be set as the tag in this stub, unlike Unity, which throws for a tag not
		/// defined in the project.
		/// </summary>
		public string tag { get; set; } = "Untagged";
		public bool CompareTag(string t) { return tag == t; }
		public Scene scene { get { return transform.root.gameObject.m_Scene; } }
		public bool activeSelf { get { return m_ActiveSelf; } }
		[Obsolete] public bool active { get { return activeInHierarchy; } set { SetActive(value); } }
		public bool activeInHierarchy
		{
			get
			{
				if (m_Destroyed || !m_ActiveSelf) return false;
				Transform p = transform.parent;
				return p == null || p.gameObject.activeInHierarchy;
			}
		}
		public bool isStatic { get; set; }

		public void SetActive(bool value)
		{
			if (m_Destroyed || m_ActiveSelf == value) return;
			bool before = activeInHierarchy;
			m_ActiveSelf = value;
			bool after = activeInHierarchy;
			if (before != after) Engine.ActiveChanged(this, after);
		}

		internal void MoveToScene(Scene s)
		{
			m_Scene = s;
		}

		// ---- components --------------------------------------------------------------------
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type componentType)
		{
			if (componentType == typeof(Transform) || componentType == typeof(RectTransform))
			{
				if (componentType == typeof(RectTransform) && !(transform is RectTransform)) ReplaceTransform();
				return transform;
			}
			return AddComponentInternal(componentType, true);
		}

		private void ReplaceTransform()
		{
			Transform old = transform;
			RectTransform rt = new RectTransform();
			rt.CopyFrom(old);
			rt.m_GameObject = this;
			m_Components[0] = rt;
			Engine.Register(rt);
			old.m_Destroyed = true;
		}

		private Component AddComponentInternal(Type type, bool requirements)
		{
			if (type.IsAbstract) throw new ArgumentException("Cannot add an abstract component: " + type);
			if (requirements)
			{
				foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
				{
					// Only the attribute's first type is read here, so a RequireComponent naming
					// two or three types adds just the first, unlike Unity, which adds each of
					// them.
					if (rc.m_Type0 != null && GetComponent(rc.m_Type0) == null) AddComponent(rc.m_Type0);
				}
			}
			Component c = (Component)Activator.CreateInstance(type, true);
			// a scene's or prefab's component is read from its file: no serialized class, array or list is null
			if (Engine.s_BuildingAsset || Engine.s_BuildingScene) Serializer.CopyFields(c, c, null);
			c.m_GameObject = this;
			c.name = name;
			m_Components.Add(c);
			Engine.Register(c);
			if (requirements) Engine.ComponentAdded(c);
			return c;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(Type type)
		{
			foreach (Component c in m_Components) if (Object.IsAlive(c) && type.IsInstanceOfType(c)) return c;
			return null;
		}
		public Component GetComponent(string type)
		{
			foreach (Component c in m_Components) if (Object.IsAlive(c) && c.GetType().Name == type) return c;
			return null;
		}
		public bool TryGetComponent<T>(out T component) { component = GetComponent<T>(); return component != null; }
		public T[] GetComponents<T>() { return Collect<T>(false, false, true).ToArray(); }
		public void GetComponents<T>(List<T> results) { results.Clear(); results.AddRange(Collect<T>(false, false, true)); }
		public Component[] GetComponents(Type type)
		{
			List<Component> list = new List<Component>();
			foreach (Component c in m_Components) if (Object.IsAlive(c) && type.IsInstanceOfType(c)) list.Add(c);
			return list.ToArray();
		}
		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
		public T GetComponentInChildren<T>(bool includeInactive)
		{
			List<T> l = Collect<T>(true, false, includeInactive, true);
			return l.Count > 0 ? l[0] : default(T);
		}
		public Component GetComponentInChildren(Type type) { return GetComponentInChildren(type, false); }
		public Component GetComponentInChildren(Type type, bool includeInactive)
		{
			foreach (Component c in CollectTyped(type, true, false, includeInactive)) return c;
			return null;
		}
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return Collect<T>(true, false, includeInactive).ToArray(); }
		public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { results.Clear(); results.AddRange(Collect<T>(true, false, includeInactive)); }
		public void GetComponentsInChildren<T>(List<T> results) { GetComponentsInChildren(false, results); }
		public T GetComponentInParent<T>() { return GetComponentInParent<T>(false); }
		public T GetComponentInParent<T>(bool includeInactive)
		{
			List<T> l = Collect<T>(false, true, includeInactive, true);
			return l.Count > 0 ? l[0] : default(T);
		}
		public T[] GetComponentsInParent<T>() { return GetComponentsInParent<T>(false); }
		public T[] GetComponentsInParent<T>(bool includeInactive) { return Collect<T>(false, true, includeInactive).ToArray(); }

		internal List<T> Collect<T>(bool children, bool parents, bool includeInactive, bool firstOnly = false)
		{
			List<T> list = new List<T>();
			foreach (Component c in CollectTyped(typeof(T), children, parents, includeInactive))
			{
				list.Add((T)(object)c);
				if (firstOnly) break;
			}
			return list;
		}

		internal IEnumerable<Component> CollectTyped(Type type, bool children, bool parents, bool includeInactive)
		{
			if (includeInactive || activeInHierarchy || (!children && !parents))
			{
				foreach (Component c in m_Components.ToArray()) if (Object.IsAlive(c) && type.IsInstanceOfType(c)) yield return c;
			}
			if (children)
			{
				Transform t = transform;
				for (int i = 0; i < t.childCount; i++)
					foreach (Component c in t.GetChild(i).gameObject.CollectTyped(type, true, false, includeInactive)) yield return c;
			}
			if (parents && transform.parent != null)
			{
				foreach (Component c in transform.parent.gameObject.CollectTyped(type, false, true, includeInactive)) yield return c;
			}
		}

		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		/// <summary>
		/// options is ignored in this stub, so a message that no script handles is dropped
		/// silently, unlike Unity, which logs an error when RequireReceiver is given and no
		/// receiver exists.
		/// </summary>
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			foreach (Component c in m_Components.ToArray())
			{
				if (c is MonoBehaviour mb) Engine.CallMessage(mb, methodName, value);
			}
		}
		public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			SendMessage(methodName, value, options);
			for (int i = 0; i < transform.childCount; i++) transform.GetChild(i).gameObject.BroadcastMessage(methodName, value, options);
		}

		// ---- finding -----------------------------------------------------------------------
		/// <summary>An active object by name, or by a path "a/b/c" from a root.</summary>
		public static GameObject Find(string name)
		{
			if (string.IsNullOrEmpty(name)) return null;
			bool rooted = name.StartsWith("/");
			string[] parts = name.TrimStart('/').Split('/');
			foreach (GameObject go in Engine.AllGameObjects())
			{
				if (!go.activeInHierarchy || go.name != parts[parts.Length - 1]) continue;
				Transform t = go.transform;
				bool ok = true;
				for (int i = parts.Length - 2; i >= 0 && ok; i--)
				{
					t = t.parent;
					ok = t != null && t.name == parts[i];
				}
				if (ok && rooted && t.parent != null) ok = false;
				if (ok) return go;
			}
			return null;
		}
		public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }
		/// <summary>
		/// A tag that is not defined just finds nothing here and in FindGameObjectsWithTag, unlike
		/// Unity, which throws for an undefined tag.
		/// </summary>
		public static GameObject FindGameObjectWithTag(string tag)
		{
			foreach (GameObject go in Engine.AllGameObjects()) if (go.activeInHierarchy && go.tag == tag) return go;
			return null;
		}
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			List<GameObject> list = new List<GameObject>();
			foreach (GameObject go in Engine.AllGameObjects()) if (go.activeInHierarchy && go.tag == tag) list.Add(go);
			return list.ToArray();
		}

		/// <summary>
		/// The primitive here is a bare object with only a Transform and the type's name, unlike
		/// Unity, which also adds a mesh filter, a renderer and a collider.
		/// </summary>
		public static GameObject CreatePrimitive(PrimitiveType type) { return new GameObject(type.ToString()); }

		// ---- destruction and copies ----------------------------------------------------------
		internal override void DestroyNow()
		{
			if (m_Destroyed) return;
			Transform t = transform;
			for (int i = t.childCount - 1; i >= 0; i--) t.GetChild(i).gameObject.DestroyNow();
			bool wasActive = activeInHierarchy;
			foreach (Component c in m_Components.ToArray()) Engine.DestroyComponent(c, wasActive);
			t.SetParentRaw(null);
			m_Destroyed = true;
			Engine.Unregister(this);
		}

		internal static GameObject CloneTree(GameObject src, Transform parent, bool worldPositionStays)
		{
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject copy = CopyNodes(src, map);
			copy.name = src.name + "(Clone)";
			foreach (KeyValuePair<Object, Object> kv in map)
			{
				if (kv.Value is Component comp) RemapFields((Component)kv.Key, comp, map);
			}
			if (parent != null) copy.transform.SetParent(parent, worldPositionStays);
			else copy.m_Scene = SceneManager.GetActiveScene();
			// Awake/OnEnable for every copied behaviour, as a loaded prefab gets them.
			foreach (Component c in copy.CollectTyped(typeof(Component), true, false, true)) Engine.ComponentAdded(c);
			return copy;
		}

		private static GameObject CopyNodes(GameObject src, Dictionary<Object, Object> map)
		{
			GameObject go = new GameObject(true);
			go.name = src.name;
			go.tag = src.tag;
			go.layer = src.layer;
			go.m_ActiveSelf = src.m_ActiveSelf;
			map[src] = go;
			foreach (Component c in src.m_Components)
			{
				if (!Object.IsAlive(c)) continue;
				Component cc = (Component)c.ShallowCopy();
				cc.m_GameObject = go;
				cc.OnCloned();
				go.m_Components.Add(cc);
				Engine.Register(cc);
				map[c] = cc;
			}
			Transform st = src.transform;
			for (int i = 0; i < st.childCount; i++)
			{
				GameObject child = CopyNodes(st.GetChild(i).gameObject, map);
				child.transform.SetParentRaw(go.transform);
			}
			return go;
		}

		/// <summary>A script's fields are copied as the serializer copies them (the rest as a new object has them);
		/// the engine's own are shallow copies, pointed at the copied objects.</summary>
		private static void RemapFields(Component src, Component comp, Dictionary<Object, Object> map)
		{
			Serializer.CopyFields(comp, src, map);
			Component fresh = null;
			for (Type t = comp.GetType(); t != null && t != typeof(Object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.DeclaringType == typeof(Component) || f.DeclaringType == typeof(Transform)) continue;
					if (Serializer.IsScriptField(f))
					{
						if (!Serializer.IsSerialized(f)) f.SetValue(comp, f.GetValue(fresh ?? (fresh = (Component)Activator.CreateInstance(comp.GetType(), true))));
						continue;
					}
					object v = f.GetValue(comp);
					if (v is Events.UnityEventBase ev) f.SetValue(comp, ev.CopyFor(map));
					else if (v is Object o && map.TryGetValue(o, out Object mapped)) f.SetValue(comp, mapped);
					else if (v is Array arr && typeof(Object).IsAssignableFrom(f.FieldType.GetElementType() ?? typeof(object)))
					{
						Array na = (Array)arr.Clone();
						for (int i = 0; i < na.Length; i++)
							if (na.GetValue(i) is Object e && map.TryGetValue(e, out Object me)) na.SetValue(me, i);
						f.SetValue(comp, na);
					}
					else if (v is System.Collections.IList list && !(v is Array) && f.FieldType.IsGenericType
						&& typeof(Object).IsAssignableFrom(f.FieldType.GetGenericArguments()[0]))
					{
						System.Collections.IList nl = (System.Collections.IList)Activator.CreateInstance(v.GetType());
						foreach (object e in list) nl.Add(e is Object eo && map.TryGetValue(eo, out Object me) ? me : e);
						f.SetValue(comp, nl);
					}
				}
			}
			comp.OnCopied(map);
		}
	}

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
	public enum PrimitiveType { Sphere, Capsule, Cylinder, Cube, Plane, Quad }
}
