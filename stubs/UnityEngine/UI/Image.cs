// Stand-in for the Unity engine's UnityEngine.UI.Image: a sprite with its draw type and fill amount.
namespace UnityEngine.UI
{
	public class Image : MaskableGraphic
	{
		public enum Type { Simple, Sliced, Tiled, Filled }
		public enum FillMethod { Horizontal, Vertical, Radial90, Radial180, Radial360 }

		[SerializeField] private Sprite m_Sprite;
		[SerializeField] private Type m_Type = Type.Simple;
		[SerializeField] private FillMethod m_FillMethod = FillMethod.Radial360;
		[SerializeField] private float m_FillAmount = 1f;

		public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
		public Type type { get { return m_Type; } set { m_Type = value; } }
		public FillMethod fillMethod { get { return m_FillMethod; } set { m_FillMethod = value; } }
		public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }
		public override Texture mainTexture { get { return m_Sprite != null ? m_Sprite.texture : null; } }

		/// <summary>The sprite's pixel size, scaled from its pixels per unit to the canvas' (100).</summary>
		public override void SetNativeSize()
		{
			if (m_Sprite == null) return;
			Canvas c = canvas;
			float ppu = (c != null ? c.referencePixelsPerUnit : 100f) / (m_Sprite.pixelsPerUnit > 0f ? m_Sprite.pixelsPerUnit : 100f);
			SetSize(m_Sprite.rect.size * ppu);
		}
	}
}
