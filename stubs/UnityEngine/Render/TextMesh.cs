// Stand-in for the Unity engine: TextMesh, text in the world. Nothing is drawn: it keeps its text and size.
namespace UnityEngine
{
	public class TextMesh : Component
	{
		public string text { get; set; } = "";
		public float characterSize { get; set; } = 1f;
	}
}
