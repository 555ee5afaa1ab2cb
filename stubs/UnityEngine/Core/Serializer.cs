// Stand-in for the Unity engine's serializer, as it shapes a script's fields: a copy (Instantiate) takes only the
// serialized fields (public or [SerializeField]; not static, readonly, const or [NonSerialized]; of a type the
// serializer knows) and the others keep what the new object's own initializers give; a scene or prefab object is read back
// from its file, so its serialized plain [Serializable] classes, arrays and lists are never null (a null string is "").
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Serializer
	{
		private const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		private const int MaxDepth = 10;

		/// <summary>A field of a script's own class, not of the engine's (whose state a copy takes as it is).</summary>
		internal static bool IsScriptField(FieldInfo f) { return f.DeclaringType.Assembly != typeof(Object).Assembly; }

		internal static bool IsSerialized(FieldInfo f)
		{
			return !f.IsStatic && !f.IsInitOnly && !f.IsLiteral && !f.IsNotSerialized
				&& (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && Knows(f.FieldType, true);
		}

		private static bool Knows(Type t, bool container)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray) return container && t.GetArrayRank() == 1 && Knows(t.GetElementType(), false);
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return container && Knows(t.GetGenericArguments()[0], false);
			if (typeof(Delegate).IsAssignableFrom(t)) return false;
			return t.Assembly == typeof(Object).Assembly || t.IsSerializable && !t.IsAbstract && !t.IsGenericType && t.Assembly != typeof(object).Assembly;
		}

		/// <summary>Sets each serialized script field of target to a copy of source's (null: of target's own, as its initializers
		/// left them); map points the copied objects at their copies.</summary>
		internal static void CopyFields(object target, object source, Dictionary<Object, Object> map, int depth = 0)
		{
			for (Type t = target.GetType(); t != null && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(Fields))
					if (IsScriptField(f) && IsSerialized(f)) f.SetValue(target, Copy(f.GetValue(source ?? target), f.FieldType, map, depth));
		}

		private static object Copy(object v, Type t, Dictionary<Object, Object> map, int depth)
		{
			if (typeof(Object).IsAssignableFrom(t)) return v is Object o && map != null && map.TryGetValue(o, out Object copy) ? copy : v;
			if (t == typeof(string)) return v ?? "";
			if (v is Events.UnityEventBase ev) return ev.CopyFor(map);
			if (t.IsPrimitive || t.IsEnum) return v;
			// the engine's own values (vectors, colours, curves) as they are; an event is never null
			if (t.Assembly == typeof(Object).Assembly && !t.IsArray) return v == null && typeof(Events.UnityEventBase).IsAssignableFrom(t) && !t.IsAbstract ? Activator.CreateInstance(t, true) : v;
			if (depth > MaxDepth) return null;
			if (t.IsArray)
			{
				Array from = (Array)v ?? Array.CreateInstance(t.GetElementType(), 0);
				Array to = Array.CreateInstance(t.GetElementType(), from.Length);
				for (int i = 0; i < from.Length; i++) to.SetValue(Copy(from.GetValue(i), t.GetElementType(), map, depth + 1), i);
				return to;
			}
			object made = t.IsValueType || t.GetConstructor(Fields, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(t, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
			if (made is IList list)
			{
				if (v != null) foreach (object e in (IList)v) list.Add(Copy(e, t.GetGenericArguments()[0], map, depth + 1));
			}
			else CopyFields(made, v, map, depth + 1);
			return made;
		}
	}
}
