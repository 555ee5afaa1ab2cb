// Stand-in for the Unity engine: textures and sprites. Pixels are kept for real; PNG and JPEG work goes
// through SixLabors.ImageSharp. Nothing is drawn.
using System;
using System.IO;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;

namespace UnityEngine
{
	public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, R16 = 9, DXT1 = 10, DXT5 = 12, RGBA4444 = 13, BGRA32 = 14, ETC_RGB4 = 34, ETC2_RGBA8 = 47 }
	public enum FilterMode { Point, Bilinear, Trilinear }
	public enum TextureWrapMode { Repeat, Clamp, Mirror, MirrorOnce }

	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
		public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
		public TextureWrapMode wrapMode { get; set; }
		public int anisoLevel { get; set; }
	}

	public class Texture2D : Texture
	{
		private Color32[] m_Pixels;
		private int m_Width, m_Height;
		public TextureFormat format { get; private set; }
		public override int width { get { return m_Width; } set { } }
		public override int height { get { return m_Height; } set { } }
		/// <summary>
		/// Always true here, even after LoadImage(data, true) or Apply(..., true), which in Unity
		/// leave the texture non-readable.
		/// </summary>
		public bool isReadable { get { return true; } }
		/// <summary>
		/// Always 1, even when mipChain is true; Unity builds a full mip chain in that case.
		/// </summary>
		public int mipmapCount { get { return 1; } }

		private Texture2D() : this(1, 1) { }
		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
		{
			format = textureFormat;
			Resize(width, height);
		}
		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear) : this(width, height, textureFormat, mipChain) { }

		public bool Resize(int w, int h)
		{
			m_Width = Math.Max(1, w); m_Height = Math.Max(1, h);
			m_Pixels = new Color32[m_Width * m_Height];
			return true;
		}

		/// <summary>Decodes a PNG or JPEG into this texture, which takes the image's size; false on data it can't read.</summary>
		public bool LoadImage(byte[] data) { return LoadImage(data, false); }
		public bool LoadImage(byte[] data, bool markNonReadable)
		{
			if (data == null || data.Length == 0) return false;
			try
			{
				using (Image<Rgba32> img = Image.Load<Rgba32>(data))
				{
					Resize(img.Width, img.Height);
					// Unity keeps row 0 at the bottom.
					for (int y = 0; y < img.Height; y++)
						for (int x = 0; x < img.Width; x++)
						{
							Rgba32 p = img[x, img.Height - 1 - y];
							m_Pixels[y * m_Width + x] = new Color32(p.R, p.G, p.B, p.A);
						}
					if (format != TextureFormat.RGB24 && format != TextureFormat.ARGB32) format = TextureFormat.RGBA32;
				}
				return true;
			}
			catch (Exception)
			{
				// Unity shows a red-question-mark 8x8 texture for data it can't decode.
				Resize(8, 8);
				// Resize leaves these 8x8 pixels all zero (transparent black), not the
				// question-mark image Unity shows.
				return false;
			}
		}

		public byte[] EncodeToPNG() { return Encode(false); }
		public byte[] EncodeToJPG() { return Encode(true); }
		/// <summary>
		/// quality is ignored here and ImageSharp's default JPEG quality is used, whereas Unity
		/// encodes at the given quality.
		/// </summary>
		public byte[] EncodeToJPG(int quality) { return Encode(true); }
		private byte[] Encode(bool jpg)
		{
			using (Image<Rgba32> img = new Image<Rgba32>(m_Width, m_Height))
			{
				for (int y = 0; y < m_Height; y++)
					for (int x = 0; x < m_Width; x++)
					{
						Color32 c = m_Pixels[y * m_Width + x];
						img[x, m_Height - 1 - y] = new Rgba32(c.r, c.g, c.b, c.a);
					}
				using (MemoryStream ms = new MemoryStream())
				{
					if (jpg) img.SaveAsJpeg(ms); else img.SaveAsPng(ms);
					return ms.ToArray();
				}
			}
		}

		/// <summary>
		/// Out-of-range coordinates are always clamped here, whatever wrapMode says; Unity clamps
		/// or repeats them by wrapMode.
		/// </summary>
		public Color GetPixel(int x, int y) { return m_Pixels[Clamp(y, m_Height) * m_Width + Clamp(x, m_Width)]; }
		public void SetPixel(int x, int y, Color color)
		{
			if (x < 0 || y < 0 || x >= m_Width || y >= m_Height) return;
			m_Pixels[y * m_Width + x] = color;
		}
		public Color[] GetPixels()
		{
			Color[] r = new Color[m_Pixels.Length];
			for (int i = 0; i < r.Length; i++) r[i] = m_Pixels[i];
			return r;
		}
		/// <summary>Only level 0 is kept (mipmapCount is 1).</summary>
		public Color[] GetPixels(int miplevel)
		{
			if (miplevel != 0) throw new ArgumentOutOfRangeException(nameof(miplevel));
			return GetPixels();
		}
		public Color32[] GetPixels32() { return (Color32[])m_Pixels.Clone(); }
		public void SetPixels(Color[] colors) { for (int i = 0; i < colors.Length && i < m_Pixels.Length; i++) m_Pixels[i] = colors[i]; }
		public void SetPixels32(Color32[] colors) { Array.Copy(colors, m_Pixels, Math.Min(colors.Length, m_Pixels.Length)); }
		/// <summary>Copies a block from the active render texture (or from the screen, where nothing is drawn: black) to (destX, destY).</summary>
		public void ReadPixels(Rect source, int destX, int destY)
		{
			RenderTexture rt = RenderTexture.active;
			int sx = (int)source.x, sy = (int)source.y;
			for (int y = 0; y < (int)source.height; y++)
				for (int x = 0; x < (int)source.width; x++)
				{
					int tx = destX + x, ty = destY + y;
					if (tx < 0 || ty < 0 || tx >= m_Width || ty >= m_Height) continue;
					m_Pixels[ty * m_Width + tx] = rt != null ? rt.Pixel(sx + x, sy + y) : new Color32(0, 0, 0, 255);
				}
		}
		/// <summary>
		/// These are no-ops: m_Pixels is already the only copy, and makeNoLongerReadable is
		/// ignored, while Unity uploads to the GPU and can drop the CPU copy.
		/// </summary>
		public void Apply() { }
		public void Apply(bool updateMipmaps) { }
		public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }
		private static int Clamp(int v, int n) { return v < 0 ? 0 : (v >= n ? n - 1 : v); }
		internal override Object CloneAsset()
		{
			Texture2D t = (Texture2D)base.CloneAsset();
			t.m_Pixels = (Color32[])m_Pixels.Clone();
			return t;
		}
	}

	public enum SpriteMeshType { FullRect, Tight }

	public class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		public Rect textureRect { get { return rect; } }
		public Vector2 pivot { get; private set; }
		public float pixelsPerUnit { get; private set; } = 100f;
		public Vector4 border { get; private set; }
		public Bounds bounds
		{
			get { return new Bounds(new Vector3((rect.width / 2f - pivot.x) / pixelsPerUnit, (rect.height / 2f - pivot.y) / pixelsPerUnit, 0f), new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0f)); }
		}
		public Vector2[] vertices
		{
			get
			{
				Bounds b = bounds;
				return new[] { new Vector2(b.min.x, b.min.y), new Vector2(b.min.x, b.max.y), new Vector2(b.max.x, b.max.y), new Vector2(b.max.x, b.min.y) };
			}
		}
		public Vector2[] uv
		{
			get
			{
				float w = texture != null ? texture.width : 1f, h = texture != null ? texture.height : 1f;
				return new[] { new Vector2(rect.xMin / w, rect.yMin / h), new Vector2(rect.xMin / w, rect.yMax / h), new Vector2(rect.xMax / w, rect.yMax / h), new Vector2(rect.xMax / w, rect.yMin / h) };
			}
		}
		/// <summary>
		/// Always two triangles over the whole rect, even for SpriteMeshType.Tight, where Unity
		/// fits the mesh to the opaque pixels; Create ignores extrude and meshType.
		/// </summary>
		public ushort[] triangles { get { return new ushort[] { 0, 1, 2, 2, 3, 0 }; } }

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return Create(texture, rect, pivot, 100f); }
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
		{
			return Create(texture, rect, pivot, pixelsPerUnit, 0, SpriteMeshType.Tight, Vector4.zero);
		}
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType, Vector4 border)
		{
			if (texture == null) return null;
			// The pivot is given as a fraction of the rect and kept in pixels.
			return new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), pixelsPerUnit = pixelsPerUnit, border = border, name = texture.name };
		}
	}
}
