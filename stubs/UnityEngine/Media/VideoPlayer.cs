// Stand-in for the Unity engine: UnityEngine.Video.VideoPlayer. No picture or sound: Prepare reads the length,
// picture size and audio track count of a local MP4/MOV file (its moov box) and is done on a later frame; Play
// runs the time on the frame loop to the video's end, where loopPointReached fires and a non-looping player stops.
// A source it cannot read plays as a video of no length.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine.Video
{
	public enum VideoRenderMode { CameraFarPlane, CameraNearPlane, RenderTexture, MaterialOverride, APIOnly }
	public enum VideoAudioOutputMode { None, AudioSource, Direct, APIOnly }

	public sealed class VideoPlayer : Behaviour, Engine.IFrameComponent
	{
		public delegate void EventHandler(VideoPlayer source);

		private sealed class Probe { public double Length; public int Width, Height; public ushort AudioTracks; public string Handler; }

		private bool m_Preparing, m_Prepared, m_PlayRequested, m_Playing, m_Started;
		private double m_Time;
		private Probe m_Source;
		private Texture m_Texture;
		private Dictionary<ushort, float> m_Volumes = new Dictionary<ushort, float>();
		private Dictionary<ushort, AudioSource> m_AudioSources = new Dictionary<ushort, AudioSource>();

		public event EventHandler prepareCompleted;
		public event EventHandler loopPointReached;

		public string url { get; set; } = "";
		public bool playOnAwake { get; set; } = true;
		public bool isLooping { get; set; }
		public VideoRenderMode renderMode { get; set; } = VideoRenderMode.CameraFarPlane;
		public RenderTexture targetTexture { get; set; }
		public VideoAudioOutputMode audioOutputMode { get; set; } = VideoAudioOutputMode.Direct;
		public ushort controlledAudioTrackCount { get; set; } = 1;
		/// <summary>
		/// Always true in this stub, whereas Unity reports whether the platform lets the direct
		/// audio volume be set.
		/// </summary>
		public bool canSetDirectAudioVolume { get { return true; } }
		public bool isPrepared { get { return m_Prepared; } }
		public bool isPlaying { get { return m_Playing; } }
		private double length { get { return m_Source != null ? m_Source.Length : 0.0; } }
		public ushort audioTrackCount { get { return m_Source != null ? m_Source.AudioTracks : (ushort)0; } }
		public Texture texture { get { return m_Started ? m_Texture : null; } }

		internal override void OnCloned()
		{
			m_Volumes = new Dictionary<ushort, float>(m_Volumes);
			m_AudioSources = new Dictionary<ushort, AudioSource>(m_AudioSources);
		}

		public void SetDirectAudioVolume(ushort trackIndex, float volume) { m_Volumes[trackIndex] = Mathf.Clamp01(volume); }
		public void SetTargetAudioSource(ushort trackIndex, AudioSource source) { m_AudioSources[trackIndex] = source; }
		public AudioSource GetTargetAudioSource(ushort trackIndex) { return m_AudioSources.TryGetValue(trackIndex, out AudioSource s) ? s : null; }

		public void Prepare() { if (!m_Prepared) m_Preparing = true; }
		public void Play()
		{
			if (m_Prepared) m_Playing = true;
			else { m_Preparing = true; m_PlayRequested = true; }
		}
		public void Stop()
		{
			m_Playing = m_Preparing = m_Prepared = m_PlayRequested = m_Started = false;
			m_Time = 0.0;
			m_Texture = null;
		}

		void Engine.IFrameComponent.Activated(bool active)
		{
			if (!active) Stop();
			else if (playOnAwake && !string.IsNullOrEmpty(url)) Play();
		}

		void Engine.IFrameComponent.Tick()
		{
			if (!enabled) return;
			if (m_Preparing)
			{
				m_Preparing = false;
				if (string.IsNullOrEmpty(url)) { m_PlayRequested = false; Debug.LogError("VideoPlayer: no url to prepare"); return; }
				m_Source = Read(url);
				m_Prepared = true;
				prepareCompleted?.Invoke(this);
				if (m_PlayRequested) { m_PlayRequested = false; m_Playing = true; }
				return;
			}
			if (!m_Playing) return;
			if (!m_Started)
			{
				m_Started = true;
				m_Texture = renderMode == VideoRenderMode.RenderTexture && targetTexture != null ? (Texture)targetTexture
					: new RenderTexture(m_Source.Width > 0 ? m_Source.Width : Screen.width, m_Source.Height > 0 ? m_Source.Height : Screen.height, 0);
				return;
			}
			m_Time += Time.unscaledDeltaTime;
			if (m_Time < length) return;
			loopPointReached?.Invoke(this);
			if (isLooping && length > 0.0) m_Time %= length;
			else { m_Time = length; m_Playing = false; }
		}

		// ---- reading the source's moov box ---------------------------------------------------------
		private static Probe Read(string url)
		{
			Probe p = new Probe();
			string path = url.StartsWith("file:", StringComparison.OrdinalIgnoreCase) && Uri.TryCreate(url, UriKind.Absolute, out Uri u) ? u.LocalPath : url;
			try
			{
				if (File.Exists(path)) using (FileStream fs = File.OpenRead(path)) Walk(fs, fs.Length, p, null);
				else Debug.LogWarning("VideoPlayer: cannot read " + url);
			}
			catch (Exception e) { Debug.LogWarning("VideoPlayer: " + url + ": " + e.Message); }
			return p;
		}

		private static void Walk(Stream s, long end, Probe movie, Probe track)
		{
			byte[] h = new byte[16];
			while (s.Position + 8 <= end)
			{
				long start = s.Position;
				if (s.Read(h, 0, 8) < 8) return;
				long size = BE(h, 0, 4);
				string type = Encoding.ASCII.GetString(h, 4, 4);
				int header = 8;
				if (size == 1) { if (s.Read(h, 0, 8) < 8) return; size = BE(h, 0, 8); header = 16; }
				else if (size == 0) size = end - start;
				if (size < header || start + size > end) return;
				long bodyEnd = start + size;
				byte[] b;
				switch (type)
				{
					case "moov": case "mdia": Walk(s, bodyEnd, movie, track); break;
					case "trak":
						Probe t = new Probe();
						Walk(s, bodyEnd, movie, t);
						if (t.Handler == "vide" && movie.Width == 0) { movie.Width = t.Width; movie.Height = t.Height; }
						if (t.Handler == "soun") movie.AudioTracks++;
						break;
					case "mvhd":
						b = Body(s, size - header, 32);
						bool v1 = b[0] == 1;
						long scale = BE(b, v1 ? 20 : 12, 4), duration = BE(b, v1 ? 24 : 16, v1 ? 8 : 4);
						movie.Length = scale > 0 ? (double)duration / scale : 0.0;
						break;
					case "tkhd":
						if (track == null) break;
						b = Body(s, size - header, 96);
						int at = (b[0] == 1 ? 36 : 24) + 52;
						if (b.Length < at + 8) break;
						track.Width = (int)(BE(b, at, 4) >> 16); track.Height = (int)(BE(b, at + 4, 4) >> 16);
						break;
					case "hdlr":
						if (track != null) track.Handler = Encoding.ASCII.GetString(Body(s, size - header, 12), 8, 4);
						break;
				}
				s.Position = bodyEnd;
			}
		}

		private static byte[] Body(Stream s, long available, int want)
		{
			byte[] b = new byte[Math.Min(available, want)];
			if (b.Length < 12 || s.Read(b, 0, b.Length) < b.Length) throw new InvalidDataException("short box");
			return b;
		}

		private static long BE(byte[] b, int at, int n)
		{
			long v = 0;
			for (int i = 0; i < n; i++) v = (v << 8) | b[at + i];
			return v;
		}
	}
}
