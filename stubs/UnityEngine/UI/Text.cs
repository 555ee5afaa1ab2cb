// Stand-in for the Unity engine's UnityEngine.UI.Text: the string, its size and colour. No font is rasterised:
// the preferred sizes measure with plain metrics (a wide CJK glyph is fontSize across, others half of it; a line
// is fontSize * lineSpacing high), wrapping at the rect's width.
using System.Text.RegularExpressions;

namespace UnityEngine.UI
{
	public class Text : MaskableGraphic
	{
		private static readonly Regex s_Tags = new Regex(@"</?(b|i|size|color|material|quad)(=[^>]*)?>", RegexOptions.IgnoreCase);

		[SerializeField] private string m_Text = "";
		[SerializeField] private int m_FontSize = 14;
		[SerializeField] private float m_LineSpacing = 1f;
		[SerializeField] private bool m_RichText = true;

		public string text { get { return m_Text; } set { m_Text = value ?? ""; } }
		public int fontSize { get { return m_FontSize; } set { m_FontSize = value; } }

		private string Plain { get { return m_RichText ? s_Tags.Replace(m_Text, "") : m_Text; } }
		private float GlyphWidth(char ch) { return ch >= '\u2E80' && !(ch >= '\uFF61' && ch <= '\uFF9F') ? m_FontSize : m_FontSize * 0.5f; }

		public virtual float preferredWidth
		{
			get
			{
				float best = 0f;
				foreach (string line in Plain.Split('\n'))
				{
					float w = 0f;
					foreach (char ch in line) w += GlyphWidth(ch);
					best = Mathf.Max(best, w);
				}
				return best;
			}
		}

		public virtual float preferredHeight
		{
			get
			{
				float width = rectTransform != null ? rectTransform.rect.width : 0f;
				int lines = 0;
				foreach (string line in Plain.Split('\n'))
				{
					lines++;
					float w = 0f;
					foreach (char ch in line)
					{
						float g = GlyphWidth(ch);
						if (width > 0f && w > 0f && w + g > width) { lines++; w = 0f; }
						w += g;
					}
				}
				return lines * m_FontSize * m_LineSpacing;
			}
		}
	}
}
