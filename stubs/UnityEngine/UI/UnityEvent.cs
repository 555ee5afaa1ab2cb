// Stand-in for the Unity engine's UnityEngine.Events: UnityAction delegates and UnityEvent listener lists.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
	public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

	/// <summary>A list of listeners called in the order they were added. A listener added while a prefab is
	/// built stands for one set in the editor: Instantiate copies it (pointed at the copied object); others stay behind.</summary>
	[Serializable]
	public abstract class UnityEventBase
	{
		private List<KeyValuePair<Delegate, bool>> m_Listeners = new List<KeyValuePair<Delegate, bool>>();

		protected void AddDelegate(Delegate d) { if (d != null) m_Listeners.Add(new KeyValuePair<Delegate, bool>(d, Engine.s_BuildingAsset)); }
		/// <summary>
		/// This stub removes only the last listener that matches the delegate, unlike Unity, whose
		/// RemoveListener removes every matching listener that was added at run time.
		/// </summary>
		protected void RemoveDelegate(Delegate d)
		{
			int i = m_Listeners.FindLastIndex(l => Equals(l.Key, d));
			if (i >= 0) m_Listeners.RemoveAt(i);
		}
		public void RemoveAllListeners() { m_Listeners.Clear(); }
		protected Delegate[] Snapshot() { return m_Listeners.ConvertAll(l => l.Key).ToArray(); }

		internal UnityEventBase CopyFor(Dictionary<Object, Object> map)
		{
			UnityEventBase e = (UnityEventBase)MemberwiseClone();
			e.m_Listeners = new List<KeyValuePair<Delegate, bool>>();
			foreach (KeyValuePair<Delegate, bool> l in m_Listeners)
			{
				if (!l.Value) continue;
				Delegate d = l.Key;
				if (map != null && d.Target is Object o && map.TryGetValue(o, out Object mapped)) d = Delegate.CreateDelegate(d.GetType(), mapped, d.Method);
				e.m_Listeners.Add(new KeyValuePair<Delegate, bool>(d, true));
			}
			return e;
		}
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) { AddDelegate(call); }
		public void RemoveListener(UnityAction call) { RemoveDelegate(call); }
		public void Invoke() { foreach (Delegate d in Snapshot()) ((UnityAction)d)(); }
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) { AddDelegate(call); }
		public void RemoveListener(UnityAction<T0> call) { RemoveDelegate(call); }
		public void Invoke(T0 arg0) { foreach (Delegate d in Snapshot()) ((UnityAction<T0>)d)(arg0); }
	}

	[Serializable]
	public class UnityEvent<T0, T1> : UnityEventBase
	{
		public void AddListener(UnityAction<T0, T1> call) { AddDelegate(call); }
		public void RemoveListener(UnityAction<T0, T1> call) { RemoveDelegate(call); }
		public void Invoke(T0 arg0, T1 arg1) { foreach (Delegate d in Snapshot()) ((UnityAction<T0, T1>)d)(arg0, arg1); }
	}
}
