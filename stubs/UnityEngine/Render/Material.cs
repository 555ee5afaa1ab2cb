// Stand-in for the Unity engine: Material and Shader. A material keeps its shader, render queue and property
// values (colours, floats, textures) by name; nothing is drawn. Shader.Find gives one shader object per name.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Shader : Object
	{
		private static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();
		private static readonly Dictionary<string, int> s_Ids = new Dictionary<string, int>();
		internal static readonly List<string> s_IdNames = new List<string>();

		private Shader() { }
		internal int renderQueue { get { return 2000; } }

		public static Shader Find(string name)
		{
			if (string.IsNullOrEmpty(name)) return null;
			if (!s_Shaders.TryGetValue(name, out Shader s)) s_Shaders[name] = s = new Shader { name = name };
			return s;
		}

		/// <summary>A number that stands for a property name, the same for the whole run.</summary>
		public static int PropertyToID(string name)
		{
			lock (s_Ids)
			{
				if (!s_Ids.TryGetValue(name, out int id)) { id = s_IdNames.Count; s_Ids[name] = id; s_IdNames.Add(name); }
				return id;
			}
		}
		internal static string IdName(int id) { lock (s_Ids) return id >= 0 && id < s_IdNames.Count ? s_IdNames[id] : ""; }
	}

	public class Material : Object
	{
		private const string ColorName = "_Color", MainTexName = "_MainTex";
		private Dictionary<string, object> m_Props = new Dictionary<string, object>();
		private int m_RenderQueue = -1;

		private Material() : this((Shader)null) { }
		public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }
		public Material(Material source)
		{
			shader = source.shader;
			name = source.name;
			m_RenderQueue = source.m_RenderQueue;
			m_Props = new Dictionary<string, object>(source.m_Props);
		}
		internal override Object CloneAsset() { Material m = new Material(this); return m; }

		public Shader shader { get; set; }
		/// <summary>The shader's queue until one is set.</summary>
		public int renderQueue { get { return m_RenderQueue >= 0 ? m_RenderQueue : (shader != null ? shader.renderQueue : 2000); } set { m_RenderQueue = value; } }
		public Color color { get { return GetColor(ColorName); } set { SetColor(ColorName, value); } }
		public Texture mainTexture { get { return GetTexture(MainTexName); } set { SetTexture(MainTexName, value); } }

		/// <summary>A property is there when it was set, or when it is the colour or main texture every material has.</summary>
		public bool HasProperty(string name) { return name == ColorName || name == MainTexName || m_Props.ContainsKey(name); }
		public bool HasProperty(int nameID) { return HasProperty(Shader.IdName(nameID)); }
		public void SetColor(string name, Color value) { m_Props[name] = value; }
		public void SetColor(int nameID, Color value) { SetColor(Shader.IdName(nameID), value); }
		public Color GetColor(string name) { return m_Props.TryGetValue(name, out object v) && v is Color c ? c : (name == ColorName ? Color.white : new Color(0f, 0f, 0f, 0f)); }
		public Color GetColor(int nameID) { return GetColor(Shader.IdName(nameID)); }
		public void SetFloat(string name, float value) { m_Props[name] = value; }
		public void SetFloat(int nameID, float value) { SetFloat(Shader.IdName(nameID), value); }
		private void SetTexture(string name, Texture value) { m_Props[name] = value; }
		private Texture GetTexture(string name) { return m_Props.TryGetValue(name, out object v) ? v as Texture : null; }
	}
}
