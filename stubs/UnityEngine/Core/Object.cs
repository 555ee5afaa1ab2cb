// Stand-in for the Unity engine: UnityEngine.Object, the base of every engine object.
// Written from the game's callers; a destroyed object compares equal to null, as in Unity.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8, DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61 }

	public class Object
	{
		private static int s_NextId = 1;
		private readonly int m_InstanceId = s_NextId++;
		internal bool m_Destroyed;
		private string m_Name = "";

		public virtual string name { get { return m_Name; } set { m_Name = value ?? ""; } }
		public HideFlags hideFlags { get; set; }
		public int GetInstanceID() { return m_InstanceId; }
		public override int GetHashCode() { return m_InstanceId; }
		public override bool Equals(object other) { return other is Object o ? this == o : (other == null && !IsAlive(this)); }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		internal static bool IsAlive(Object o) { return !ReferenceEquals(o, null) && !o.m_Destroyed; }

		public static bool operator ==(Object a, Object b)
		{
			bool aa = IsAlive(a), ba = IsAlive(b);
			if (!aa || !ba) return aa == ba;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return IsAlive(o); }

		// ---- destruction -------------------------------------------------------------------
		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		/// <summary>
		/// A delay here is measured on Time.time, the scaled clock, like Unity's own delayed
		/// destroy.
		/// </summary>
		public static void Destroy(Object obj, float t)
		{
			if (!IsAlive(obj)) return;
			if (t > 0f) { Engine.DestroyLater(obj, Time.time + t); return; }
			Engine.QueueDestroy(obj);
		}
		[Obsolete("use Destroy")] public static void DestroyObject(Object obj) { Destroy(obj, 0f); }
		public static void DestroyImmediate(Object obj) { DestroyImmediate(obj, false); }
		/// <summary>
		/// allowDestroyingAssets is ignored in this stub, so assets are destroyed like scene
		/// objects; Unity refuses to destroy an asset unless it is true.
		/// </summary>
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
		{
			if (!IsAlive(obj)) return;
			obj.DestroyNow();
		}
		internal virtual void DestroyNow() { m_Destroyed = true; }

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go == null) return;
			go.transform.root.gameObject.MoveToScene(SceneManagement.SceneManager.DontDestroyScene);
		}

		// ---- finding -----------------------------------------------------------------------
		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static Object FindObjectOfType(Type type)
		{
			foreach (Object o in Engine.LiveObjects(type, false)) return o;
			return null;
		}
		public static T[] FindObjectsOfType<T>() where T : Object
		{
			List<T> list = new List<T>();
			foreach (Object o in Engine.LiveObjects(typeof(T), false)) list.Add((T)o);
			return list.ToArray();
		}
		public static Object[] FindObjectsOfType(Type type)
		{
			return new List<Object>(Engine.LiveObjects(type, false)).ToArray();
		}

		// ---- instantiation: copies the whole object tree ---------------------------------
		public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }
		public static T Instantiate<T>(T original, Transform parent) where T : Object { return Instantiate(original, parent, false); }
		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
		{
			return (T)Instantiate((Object)original, parent, worldPositionStays);
		}
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			return (T)Instantiate((Object)original, position, rotation);
		}
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
		{
			return (T)Instantiate((Object)original, position, rotation, parent);
		}
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Instantiate(original, position, rotation, null);
		}
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent)
		{
			Object copy = Instantiate(original, parent, false);
			Transform t = (copy as GameObject)?.transform ?? (copy as Component)?.transform;
			if (t != null) { t.position = position; t.rotation = rotation; }
			return copy;
		}
		public static Object Instantiate(Object original) { return Instantiate(original, null, false); }
		public static Object Instantiate(Object original, Transform parent) { return Instantiate(original, parent, false); }
		public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace)
		{
			if (!IsAlive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject srcGo = original as GameObject ?? (original as Component)?.gameObject;
			if (srcGo == null)
			{
				Object plain = original.CloneAsset();
				plain.name = original.name + "(Clone)";
				return plain;
			}
			GameObject copy = GameObject.CloneTree(srcGo, parent, instantiateInWorldSpace);
			if (original is GameObject) return copy;
			Component srcComp = (Component)original;
			int index = srcGo.m_Components.IndexOf(srcComp);
			return copy.m_Components[index];
		}

		/// <summary>Copy of an object that is no GameObject (a ScriptableObject, material, texture...).</summary>
		internal virtual Object CloneAsset()
		{
			Object o = (Object)MemberwiseClone();
			o.ResetId();
			return o;
		}
		internal Object ShallowCopy() { Object o = (Object)MemberwiseClone(); o.ResetId(); return o; }
		private void ResetId() { typeof(Object).GetField("m_InstanceId", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(this, s_NextId++); }
	}

	[AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)] public class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class RequireComponent : Attribute
	{
		public Type m_Type0;
		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
		/// <summary>
		/// The second type is dropped in this stub; Unity keeps it in m_Type1.
		/// </summary>
		public RequireComponent(Type requiredComponent, Type requiredComponent2) { m_Type0 = requiredComponent; }
	}
	[AttributeUsage(AttributeTargets.Class)] public class DisallowMultipleComponent : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public class ExecuteInEditMode : Attribute { }
	[AttributeUsage(AttributeTargets.Class)]
	public class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } public AddComponentMenu(string menuName, int order) { } }
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public class HeaderAttribute : PropertyAttribute { public readonly string header; public HeaderAttribute(string header) { this.header = header; } }
	[AttributeUsage(AttributeTargets.Field)]
	public class RangeAttribute : PropertyAttribute { public readonly float min, max; public RangeAttribute(float min, float max) { this.min = min; this.max = max; } }
	[AttributeUsage(AttributeTargets.Field)]
	public class TooltipAttribute : PropertyAttribute { public readonly string tooltip; public TooltipAttribute(string tooltip) { this.tooltip = tooltip; } }
	[AttributeUsage(AttributeTargets.Field)]
	public class SpaceAttribute : PropertyAttribute { public SpaceAttribute() { } public SpaceAttribute(float height) { } }
	[AttributeUsage(AttributeTargets.Field)]
	public class MultilineAttribute : PropertyAttribute { public MultilineAttribute() { } public MultilineAttribute(int lines) { } }
	[AttributeUsage(AttributeTargets.Field)]
	public class TextAreaAttribute : PropertyAttribute { public TextAreaAttribute() { } public TextAreaAttribute(int minLines, int maxLines) { } }
	[AttributeUsage(AttributeTargets.Method)]
	public class ContextMenu : Attribute { public ContextMenu(string itemName) { } }
	[AttributeUsage(AttributeTargets.Field)] public abstract class PropertyAttribute : Attribute { public int order { get; set; } }
	[AttributeUsage(AttributeTargets.Method)]
	public class RuntimeInitializeOnLoadMethodAttribute : Attribute { public RuntimeInitializeOnLoadMethodAttribute() { } public RuntimeInitializeOnLoadMethodAttribute(RuntimeInitializeLoadType t) { } }
	public enum RuntimeInitializeLoadType { AfterSceneLoad, BeforeSceneLoad }
}
