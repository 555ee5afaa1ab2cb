// Stand-in for the Unity engine: Animator, its state info, controllers, clips, animation events and state machine
// behaviours. Nothing moves on screen: an animator keeps its current state and parameters and advances the state's
// time on the frame loop, so code that waits for an animation's end goes on. A state's length is its clip's length
// (a state with no clip lasts 1 second). The host describes a controller in code (states are its clips, the first
// is the default state; transitions and behaviours by state name).
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
	public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

	public struct AnimatorStateInfo
	{
		private readonly int m_Short, m_Full;
		private readonly float m_Time, m_Length;
		internal AnimatorStateInfo(int shortHash, int fullHash, float normalizedTime, float length) { m_Short = shortHash; m_Full = fullHash; m_Time = normalizedTime; m_Length = length; }
		public int shortNameHash { get { return m_Short; } }
		public int fullPathHash { get { return m_Full; } }
		/// <summary>Times the state has played: its whole part counts the loops.</summary>
		public float normalizedTime { get { return m_Time; } }
		/// <summary>Seconds of one play of the state (its clip's length).</summary>
		public float length { get { return m_Length; } }
		public bool IsName(string name) { int h = Animator.StringToHash(name); return h == m_Short || h == m_Full; }
	}

	public sealed class AnimationEvent
	{
		public string functionName = "";
		public string stringParameter = "";
		public float floatParameter;
		public int intParameter;
		public Object objectReferenceParameter;
		public float time;
	}

	public class AnimationClip : Object
	{
		private readonly List<AnimationEvent> m_Events = new List<AnimationEvent>();
		/// <summary>Seconds (host setting when a clip is described in code; a placeholder clip lasts 1 second).</summary>
		public float length { get; set; } = 1f;
		public WrapMode wrapMode { get; set; }
		internal bool isLooping { get { return wrapMode == WrapMode.Loop || wrapMode == WrapMode.PingPong; } }
		public AnimationEvent[] events { get { return m_Events.ToArray(); } set { m_Events.Clear(); if (value != null) m_Events.AddRange(value); } }
		public void AddEvent(AnimationEvent evt) { if (evt != null) m_Events.Add(evt); }
		internal override Object CloneAsset()
		{
			AnimationClip c = (AnimationClip)base.CloneAsset();
			typeof(AnimationClip).GetField("m_Events", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(c, new List<AnimationEvent>(m_Events));
			return c;
		}
	}

	public class RuntimeAnimatorController : Object
	{
		internal sealed class Transition { public string From, To, Parameter; public float Value; }
		private readonly List<AnimationClip> m_Clips = new List<AnimationClip>();
		internal readonly List<Transition> m_Transitions = new List<Transition>();
		internal readonly List<KeyValuePair<string, StateMachineBehaviour>> m_Behaviours = new List<KeyValuePair<string, StateMachineBehaviour>>();

		/// <summary>Host setting: a controller whose states are the given clips, by name; the first is the default state.</summary>
		public RuntimeAnimatorController(params AnimationClip[] clips) { if (clips != null) m_Clips.AddRange(clips); }
		public AnimationClip[] animationClips { get { return m_Clips.ToArray(); } }

		/// <summary>Host setting: go from state <paramref name="from"/> (null: any state) to <paramref name="to"/> when the
		/// parameter equals the value (a bool or trigger: 1), or with no parameter when the state has played once.</summary>
		public void AddTransition(string from, string to, string parameter = null, float value = 1f)
		{
			m_Transitions.Add(new Transition { From = from, To = to, Parameter = parameter, Value = value });
		}
		/// <summary>Host setting: a behaviour on a state (each animator gets its own copy).</summary>
		public void AddBehaviour(string state, StateMachineBehaviour behaviour) { m_Behaviours.Add(new KeyValuePair<string, StateMachineBehaviour>(state, behaviour)); }

		internal AnimationClip Clip(string state)
		{
			foreach (AnimationClip c in m_Clips) if (c != null && c.name == state) return c;
			return null;
		}
		internal string DefaultState { get { return m_Clips.Count > 0 && m_Clips[0] != null ? m_Clips[0].name : null; } }
	}

	public abstract class StateMachineBehaviour : ScriptableObject
	{
		public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
	}

	public class Animator : Behaviour, Engine.IFrameComponent
	{
		private const string LayerPrefix = "Base Layer.";
		private static readonly Dictionary<int, string> s_Names = new Dictionary<int, string>();
		private static readonly uint[] s_Crc = MakeCrcTable();

		private RuntimeAnimatorController m_Controller;
		private Dictionary<int, float> m_Params = new Dictionary<int, float>();
		private HashSet<int> m_Triggers = new HashSet<int>();
		private List<KeyValuePair<string, StateMachineBehaviour>> m_Behaviours;
		private bool m_Started, m_Entered;
		private int m_State;
		private string m_StateName;
		private float m_Time;

		public float speed { get; set; } = 1f;
		public RuntimeAnimatorController runtimeAnimatorController { get { return m_Controller; } set { m_Controller = value; m_Behaviours = null; m_Started = false; } }

		/// <summary>The CRC-32 of the name, as a state or parameter id.</summary>
		public static int StringToHash(string name)
		{
			uint c = 0xFFFFFFFFu;
			foreach (byte b in Encoding.UTF8.GetBytes(name ?? "")) c = s_Crc[(c ^ b) & 0xFF] ^ (c >> 8);
			int h = (int)~c;
			lock (s_Names) s_Names[h] = name;
			return h;
		}
		private static uint[] MakeCrcTable()
		{
			uint[] t = new uint[256];
			for (uint n = 0; n < 256; n++)
			{
				uint c = n;
				for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
				t[n] = c;
			}
			return t;
		}

		internal override void OnCloned()
		{
			m_Params = new Dictionary<int, float>(m_Params);
			m_Triggers = new HashSet<int>(m_Triggers);
			m_Behaviours = null;
		}

		// ---- parameters ----------------------------------------------------------------------
		public void SetTrigger(string name) { SetTrigger(StringToHash(name)); }
		public void SetTrigger(int id) { m_Params[id] = 1f; m_Triggers.Add(id); }
		public void SetBool(string name, bool value) { SetBool(StringToHash(name), value); }
		public void SetBool(int id, bool value) { m_Params[id] = value ? 1f : 0f; }
		public void SetInteger(string name, int value) { SetInteger(StringToHash(name), value); }
		public void SetInteger(int id, int value) { m_Params[id] = value; }
		public int GetInteger(string name) { return GetInteger(StringToHash(name)); }
		public int GetInteger(int id) { return (int)Param(id); }
		private float Param(int id) { return m_Params.TryGetValue(id, out float v) ? v : 0f; }

		// ---- states ----------------------------------------------------------------------------
		private AnimationClip CurrentClip { get { return m_Controller != null && m_StateName != null ? m_Controller.Clip(m_StateName) : null; } }
		private float Length { get { AnimationClip c = CurrentClip; return c != null && c.length > 0f ? c.length : 1f; } }
		private int FullHash { get { return m_StateName != null ? StringToHash(LayerPrefix + m_StateName) : m_State; } }

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			EnsureState();
			// The layer index is ignored: this stub keeps a single layer, named Base Layer, while
			// Unity reads the state of the layer it is given.
			return new AnimatorStateInfo(m_State, FullHash, m_Time / Length, Length);
		}

		public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) { Play(StringToHash(stateName), layer, normalizedTime); }
		/// <summary>
		/// The layer argument is ignored here, while Unity plays the state on the given layer, with
		/// -1 meaning the first layer that has a state of that name or hash.
		/// </summary>
		public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
		{
			EnsureState();
			if (stateNameHash == 0) { Enter(m_StateName, m_State, float.IsInfinity(normalizedTime) ? 0f : normalizedTime); return; }
			string name;
			lock (s_Names) s_Names.TryGetValue(stateNameHash, out name);
			if (name != null && name.StartsWith(LayerPrefix)) name = name.Substring(LayerPrefix.Length);
			int hash = name != null ? StringToHash(name) : stateNameHash;
			if (hash == m_State && float.IsNegativeInfinity(normalizedTime)) return;
			Enter(name, hash, float.IsInfinity(normalizedTime) ? 0f : normalizedTime);
		}

		/// <summary>Back to the default state with the parameters cleared.</summary>
		public void Rebind() { m_Params.Clear(); m_Triggers.Clear(); m_Started = false; }

		private void EnsureState()
		{
			if (m_Started) return;
			m_Started = true;
			string def = m_Controller != null ? m_Controller.DefaultState : null;
			m_StateName = null; m_State = 0;
			Enter(def, def != null ? StringToHash(def) : 0, 0f);
		}

		private void Enter(string name, int hash, float normalizedTime)
		{
			CallBehaviours(2);
			m_StateName = name; m_State = hash;
			m_Time = normalizedTime * Length;
			m_Entered = true;
			CallBehaviours(0);
		}

		// ---- the frame loop ------------------------------------------------------------------------
		void Engine.IFrameComponent.Activated(bool active)
		{
			if (active) { m_Params.Clear(); m_Triggers.Clear(); m_Started = false; }
		}

		void Engine.IFrameComponent.Tick()
		{
			if (!enabled) return;
			EnsureState();
			float dt = Time.deltaTime * speed;
			float before = m_Time;
			bool entered = m_Entered;
			m_Entered = false;
			m_Time += dt;
			FireEvents(before, m_Time, entered);
			CallBehaviours(1);
			FollowTransitions();
		}

		private void FollowTransitions()
		{
			if (m_Controller == null) return;
			foreach (RuntimeAnimatorController.Transition t in m_Controller.m_Transitions)
			{
				if (t.From != null && t.From != m_StateName) continue;
				if (t.From == null && t.To == m_StateName) continue;
				if (t.Parameter == null) { if (t.From == null || m_Time < Length) continue; }
				else
				{
					int id = StringToHash(t.Parameter);
					if (Param(id) != t.Value) continue;
					if (m_Triggers.Remove(id)) m_Params[id] = 0f;
				}
				Enter(t.To, StringToHash(t.To), 0f);
				return;
			}
		}

		private void FireEvents(float from, float to, bool inclusive)
		{
			AnimationClip clip = CurrentClip;
			if (clip == null || to < from) return;
			float len = Length;
			foreach (AnimationEvent e in clip.events)
			{
				float et = Mathf.Clamp(e.time, 0f, len);
				int first = clip.isLooping ? (int)Math.Floor(from / len) : 0, last = clip.isLooping ? (int)Math.Floor(to / len) : 0;
				for (int k = first; k <= last; k++)
				{
					float at = k * len + et;
					if ((at > from || (inclusive && at == from)) && at <= to) SendEvent(e);
				}
			}
		}

		private void SendEvent(AnimationEvent e)
		{
			bool received = false;
			foreach (MonoBehaviour mb in GetComponents<MonoBehaviour>())
			{
				for (Type t = mb.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				{
					MethodInfo m = null;
					foreach (MethodInfo c in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (c.Name == e.functionName && c.GetParameters().Length <= 1) { m = c; break; }
					if (m == null) continue;
					ParameterInfo[] ps = m.GetParameters();
					object arg = null;
					if (ps.Length == 1)
					{
						Type pt = ps[0].ParameterType;
						arg = pt == typeof(string) ? e.stringParameter : pt == typeof(float) ? e.floatParameter : pt == typeof(int) ? e.intParameter
							: pt == typeof(AnimationEvent) ? e : pt.IsEnum ? Enum.ToObject(pt, e.intParameter) : (object)e.objectReferenceParameter;
					}
					received = true;
					try { m.Invoke(mb, ps.Length == 0 ? null : new[] { arg }); }
					catch (TargetInvocationException x) { Debug.LogException(x.InnerException ?? x); }
					break;
				}
			}
			if (!received) Debug.LogWarning("AnimationEvent '" + e.functionName + "' on '" + name + "' has no receiver");
		}

		/// <summary>0: enter, 1: update, 2: exit, for the behaviours on the current state.</summary>
		private void CallBehaviours(int what)
		{
			if (m_Controller == null || m_StateName == null || m_Controller.m_Behaviours.Count == 0) return;
			if (m_Behaviours == null)
			{
				m_Behaviours = new List<KeyValuePair<string, StateMachineBehaviour>>();
				foreach (var kv in m_Controller.m_Behaviours)
					m_Behaviours.Add(new KeyValuePair<string, StateMachineBehaviour>(kv.Key, Instantiate(kv.Value)));
			}
			AnimatorStateInfo info = GetCurrentAnimatorStateInfo(0);
			foreach (var kv in m_Behaviours.ToArray())
			{
				if (kv.Key != m_StateName) continue;
				try
				{
					if (what == 0) kv.Value.OnStateEnter(this, info, 0);
					else if (what == 1) kv.Value.OnStateUpdate(this, info, 0);
					else kv.Value.OnStateExit(this, info, 0);
				}
				catch (Exception x) { Debug.LogException(x); }
			}
		}
	}
}
