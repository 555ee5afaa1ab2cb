// Stand-in for the Unity engine: AudioSource and AudioClip. Nothing is heard: a source keeps its clip,
// volume and play state, and its time runs on the frame loop until the clip's end (or wraps when it loops).
// A clip that was never made is silent and lasts 1 second.
using System;

namespace UnityEngine
{
	public class AudioClip : Object
	{
		/// <summary>A clip that was never made: silent, 1 second long.</summary>
		private AudioClip() { }
		public float length { get; private set; } = 1f;
	}

	public class AudioSource : Behaviour, Engine.IFrameComponent
	{
		private float m_Time;
		private bool m_Playing, m_Paused;
		private float m_Volume = 1f;

		public AudioClip clip { get; set; }
		public bool loop { get; set; }
		public bool playOnAwake { get; set; } = true;
		public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }
		public bool isPlaying { get { return m_Playing && !m_Paused; } }
		public float time
		{
			get { return m_Time; }
			set { m_Time = clip != null ? Mathf.Clamp(value, 0f, clip.length) : 0f; }
		}

		/// <summary>Plays from the current time (from the start when the clip had ended).</summary>
		public void Play()
		{
			if (clip == null) return;
			if (m_Time >= clip.length) m_Time = 0f;
			m_Playing = true; m_Paused = false;
		}
		public void Stop() { m_Playing = false; m_Paused = false; m_Time = 0f; }
		public void Pause() { if (m_Playing) m_Paused = true; }

		void Engine.IFrameComponent.Activated(bool active)
		{
			if (active && playOnAwake && clip != null) Play();
			if (!active) { m_Playing = false; m_Paused = false; }
		}

		void Engine.IFrameComponent.Tick()
		{
			if (!enabled || !isPlaying) return;
			if (clip == null) { m_Playing = false; return; }
			m_Time += Time.unscaledDeltaTime;
			float len = clip.length;
			if (m_Time < len) return;
			if (loop && len > 0f) m_Time %= len;
			else { m_Playing = false; m_Time = 0f; }
		}
	}
}
