// Stand-in for the Unity engine's UnityEngine.UI.RawImage: a texture and the part of it shown.
namespace UnityEngine.UI
{
	public class RawImage : MaskableGraphic
	{
		[SerializeField] private Texture m_Texture;
		[SerializeField] private Rect m_UVRect = new Rect(0f, 0f, 1f, 1f);

		public Texture texture { get { return m_Texture; } set { m_Texture = value; } }
		public Rect uvRect { get { return m_UVRect; } set { m_UVRect = value; } }
		public override Texture mainTexture { get { return m_Texture; } }

		public override void SetNativeSize()
		{
			if (m_Texture == null) return;
			SetSize(new Vector2(m_Texture.width * m_UVRect.width, m_Texture.height * m_UVRect.height));
		}
	}
}
