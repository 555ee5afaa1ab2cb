// Stand-in for the Unity engine: Component, Behaviour and MonoBehaviour (scripts with coroutines and Invoke).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject m_GameObject;

		public GameObject gameObject { get { return m_GameObject; } }
		public Transform transform { get { return m_GameObject != null ? m_GameObject.transform : null; } }
		public override string name { get { return m_GameObject != null ? m_GameObject.name : base.name; } set { if (m_GameObject != null) m_GameObject.name = value; else base.name = value; } }
		public string tag { get { return m_GameObject.tag; } set { m_GameObject.tag = value; } }
		/// <summary>
		/// Any string is compared as it stands in this stub, so a tag that is not defined just
		/// gives false, unlike Unity, which reports an error for an undefined tag.
		/// </summary>
		public bool CompareTag(string t) { return m_GameObject.tag == t; }

		internal virtual void OnCloned() { }
		/// <summary>Called on a copy once every copied object is known (map: original to copy).</summary>
		internal virtual void OnCopied(Dictionary<Object, Object> map) { }

		public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }
		public Component GetComponent(Type type) { return m_GameObject.GetComponent(type); }
		public Component GetComponent(string type) { return m_GameObject.GetComponent(type); }
		public bool TryGetComponent<T>(out T component) { return m_GameObject.TryGetComponent(out component); }
		public T[] GetComponents<T>() { return m_GameObject.GetComponents<T>(); }
		public void GetComponents<T>(List<T> results) { m_GameObject.GetComponents(results); }
		public Component[] GetComponents(Type type) { return m_GameObject.GetComponents(type); }
		public T GetComponentInChildren<T>() { return m_GameObject.GetComponentInChildren<T>(); }
		public T GetComponentInChildren<T>(bool includeInactive) { return m_GameObject.GetComponentInChildren<T>(includeInactive); }
		public Component GetComponentInChildren(Type type) { return m_GameObject.GetComponentInChildren(type); }
		public T[] GetComponentsInChildren<T>() { return m_GameObject.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_GameObject.GetComponentsInChildren<T>(includeInactive); }
		public void GetComponentsInChildren<T>(List<T> results) { m_GameObject.GetComponentsInChildren(results); }
		public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { m_GameObject.GetComponentsInChildren(includeInactive, results); }
		public T GetComponentInParent<T>() { return m_GameObject.GetComponentInParent<T>(); }
		public T[] GetComponentsInParent<T>() { return m_GameObject.GetComponentsInParent<T>(); }
		public T[] GetComponentsInParent<T>(bool includeInactive) { return m_GameObject.GetComponentsInParent<T>(includeInactive); }
		public void SendMessage(string methodName) { m_GameObject.SendMessage(methodName); }
		public void SendMessage(string methodName, object value) { m_GameObject.SendMessage(methodName, value); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { m_GameObject.SendMessage(methodName, value, options); }
		public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { m_GameObject.BroadcastMessage(methodName, value, options); }
	}

	public class Behaviour : Component
	{
		private bool m_Enabled = true;
		public bool enabled
		{
			get { return m_Enabled; }
			set
			{
				if (m_Enabled == value) return;
				m_Enabled = value;
				if (this is MonoBehaviour mb && m_GameObject != null && m_GameObject.activeInHierarchy && Engine.WasAwoken(mb))
					Engine.CallMessage(mb, value ? "OnEnable" : "OnDisable", null);
			}
		}
		public bool isActiveAndEnabled { get { return m_Enabled && m_GameObject != null && m_GameObject.activeInHierarchy; } }
	}

	public class MonoBehaviour : Behaviour
	{
		internal readonly List<Coroutine> m_Coroutines = new List<Coroutine>();
		internal readonly List<Engine.InvokeEntry> m_Invokes = new List<Engine.InvokeEntry>();
		public bool useGUILayout { get; set; } = true;

		internal override void OnCloned()
		{
			typeof(MonoBehaviour).GetField("m_Coroutines", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(this, new List<Coroutine>());
			typeof(MonoBehaviour).GetField("m_Invokes", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(this, new List<Engine.InvokeEntry>());
		}

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (routine == null) throw new NullReferenceException("routine is null");
			if (m_GameObject == null || !m_GameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine(this, routine, null);
			m_Coroutines.Add(c);
			c.Step(Engine.Phase.Immediate);
			return c;
		}
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
		public Coroutine StartCoroutine(string methodName, object value)
		{
			IEnumerator e = Engine.InvokeMethod(this, methodName, value) as IEnumerator;
			if (e == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
			Coroutine c = StartCoroutine(e);
			if (c != null) c.m_MethodName = methodName;
			return c;
		}
		public void StopCoroutine(IEnumerator routine)
		{
			foreach (Coroutine c in m_Coroutines.ToArray()) if (c.m_Root == routine) c.Stop();
		}
		public void StopCoroutine(Coroutine routine) { if (routine != null) routine.Stop(); }
		public void StopCoroutine(string methodName)
		{
			foreach (Coroutine c in m_Coroutines.ToArray()) if (c.m_MethodName == methodName) c.Stop();
		}
		public void StopAllCoroutines() { foreach (Coroutine c in m_Coroutines.ToArray()) c.Stop(); }

		public void Invoke(string methodName, float time) { m_Invokes.Add(new Engine.InvokeEntry(methodName, Time.time + time, -1f)); }
		public void InvokeRepeating(string methodName, float time, float repeatRate) { m_Invokes.Add(new Engine.InvokeEntry(methodName, Time.time + time, repeatRate)); }
		public void CancelInvoke() { m_Invokes.Clear(); }
		public void CancelInvoke(string methodName) { m_Invokes.RemoveAll(i => i.Method == methodName); }
		public bool IsInvoking() { return m_Invokes.Count > 0; }
		public bool IsInvoking(string methodName) { return m_Invokes.Exists(i => i.Method == methodName); }

		public static void print(object message) { Debug.Log(message); }
	}
}
