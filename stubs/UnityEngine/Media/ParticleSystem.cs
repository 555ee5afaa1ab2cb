// Stand-in for the Unity engine: ParticleSystem. No particle is drawn: a system keeps its play state and time;
// it plays from activation when playOnAwake is set and stops by itself after its duration unless it loops.
namespace UnityEngine
{
	public class ParticleSystem : Component, Engine.IFrameComponent
	{
		/// <summary>The main settings (host setting when a prefab is built in code), changed through the copy: var m = ps.main; m.loop = false;</summary>
		public struct MainModule
		{
			private readonly ParticleSystem m_System;
			internal MainModule(ParticleSystem s) { m_System = s; }
			public float duration { get { return m_System.m_Duration; } set { m_System.m_Duration = value; } }
			public bool loop { get { return m_System.m_Loop; } set { m_System.m_Loop = value; } }
			public bool playOnAwake { get { return m_System.m_PlayOnAwake; } set { m_System.m_PlayOnAwake = value; } }
		}

		private float m_Duration = 5f;
		private bool m_Loop = true, m_PlayOnAwake = true;
		private bool m_Playing;
		private float m_Time;

		public MainModule main { get { return new MainModule(this); } }
		public bool isPlaying { get { return m_Playing; } }

		public void Play() { Play(true); }
		public void Play(bool withChildren)
		{
			foreach (ParticleSystem ps in Systems(withChildren))
			{
				if (!ps.m_Playing) ps.m_Time = 0f;
				ps.m_Playing = true;
			}
		}
		public void Stop() { Stop(true); }
		public void Stop(bool withChildren) { foreach (ParticleSystem ps in Systems(withChildren)) ps.m_Playing = false; }

		private ParticleSystem[] Systems(bool withChildren)
		{
			return withChildren ? gameObject.GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
		}

		void Engine.IFrameComponent.Activated(bool active)
		{
			if (active && m_PlayOnAwake) { m_Playing = true; m_Time = 0f; }
			else if (!active) m_Playing = false;
		}

		void Engine.IFrameComponent.Tick()
		{
			if (!isPlaying) return;
			m_Time += Time.deltaTime;
			if (m_Time < m_Duration) return;
			if (m_Loop) m_Time %= m_Duration > 0f ? m_Duration : 1f;
			else { m_Time = m_Duration; m_Playing = false; }
		}
	}
}
