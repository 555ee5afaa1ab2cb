// Stand-in for the Unity engine: Camera and RenderTexture. Nothing is drawn: a camera keeps its settings and maps
// between screen and world points with real projection arithmetic (orthographic or perspective); Render clears
// its target texture to the background colour, which ReadPixels then reads.
using System;

namespace UnityEngine
{
	public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }

	public class RenderTexture : Texture
	{
		private Color32[] m_Pixels;
		public static RenderTexture active { get; set; }

		public RenderTexture(int width, int height, int depth)
		{
			this.width = Math.Max(1, width); this.height = Math.Max(1, height);
		}
		public void Release() { m_Pixels = null; }

		internal void Clear(Color c)
		{
			if (m_Pixels == null) m_Pixels = new Color32[width * height];
			Color32 v = c;
			for (int i = 0; i < m_Pixels.Length; i++) m_Pixels[i] = v;
		}
		/// <summary>A pixel (row 0 at the bottom); outside the texture, or before anything was drawn, clear black.</summary>
		internal Color32 Pixel(int x, int y)
		{
			if (m_Pixels == null || x < 0 || y < 0 || x >= width || y >= height) return new Color32(0, 0, 0, 0);
			return m_Pixels[y * width + x];
		}
		internal override Object CloneAsset()
		{
			RenderTexture t = (RenderTexture)base.CloneAsset();
			t.m_Pixels = m_Pixels == null ? null : (Color32[])m_Pixels.Clone();
			return t;
		}
	}

	public class Camera : Behaviour
	{
		private Rect m_Rect = new Rect(0f, 0f, 1f, 1f);

		/// <summary>The first enabled camera tagged "MainCamera".</summary>
		public static Camera main
		{
			get
			{
				foreach (Object o in Engine.LiveObjects(typeof(Camera), false))
				{
					Camera c = (Camera)o;
					if (c.enabled && c.CompareTag("MainCamera")) return c;
				}
				return null;
			}
		}
		/// <summary>The camera that is rendering now (only inside Render).</summary>
		public static Camera current { get; private set; }

		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5f;
		public float fieldOfView { get; set; } = 60f;
		public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
		public Color backgroundColor { get; set; } = Color.black;
		public RenderTexture targetTexture { get; set; }
		/// <summary>The part of the screen (0..1) the camera draws to.</summary>
		public Rect rect
		{
			get { return m_Rect; }
			set { m_Rect = Rect.MinMaxRect(Mathf.Clamp01(value.xMin), Mathf.Clamp01(value.yMin), Mathf.Clamp01(value.xMax), Mathf.Clamp01(value.yMax)); }
		}
		public Rect pixelRect
		{
			get
			{
				float w = targetTexture != null ? targetTexture.width : Screen.width, h = targetTexture != null ? targetTexture.height : Screen.height;
				return new Rect(m_Rect.x * w, m_Rect.y * h, m_Rect.width * w, m_Rect.height * h);
			}
		}
		public float aspect { get { Rect p = pixelRect; return p.height > 0f ? p.width / p.height : 1f; } }

		/// <summary>A screen point (pixels; z is the distance in front of the camera) as a world point.</summary>
		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			Rect p = pixelRect;
			float vx = p.width > 0f ? (position.x - p.x) / p.width : 0f, vy = p.height > 0f ? (position.y - p.y) / p.height : 0f;
			float halfH = orthographic ? orthographicSize : position.z * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			Vector3 local = new Vector3((vx - 0.5f) * 2f * halfH * aspect, (vy - 0.5f) * 2f * halfH, position.z);
			return transform.position + transform.rotation * local;
		}

		/// <summary>A world point as a screen point (pixels; z is its distance in front of the camera).</summary>
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float halfH = orthographic ? orthographicSize : local.z * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			Rect p = pixelRect;
			float vx = halfH != 0f ? local.x / (2f * halfH * aspect) + 0.5f : 0.5f, vy = halfH != 0f ? local.y / (2f * halfH) + 0.5f : 0.5f;
			return new Vector3(p.x + vx * p.width, p.y + vy * p.height, local.z);
		}

		/// <summary>Renders the camera once: its target is cleared to the background colour; nothing else is drawn.</summary>
		public void Render()
		{
			Camera before = current;
			current = this;
			try
			{
				if (targetTexture != null && (clearFlags == CameraClearFlags.SolidColor || clearFlags == CameraClearFlags.Skybox)) targetTexture.Clear(backgroundColor);
			}
			finally { current = before; }
		}
	}
}
