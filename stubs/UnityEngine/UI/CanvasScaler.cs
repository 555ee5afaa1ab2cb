// Stand-in for the Unity engine's UnityEngine.UI.CanvasScaler: the scaling settings of a Canvas (kept, not applied:
// nothing is drawn).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(Canvas))]
	public class CanvasScaler : UIBehaviour
	{
		[SerializeField] private float m_MatchWidthOrHeight;
		public float matchWidthOrHeight { get { return m_MatchWidthOrHeight; } set { m_MatchWidthOrHeight = Mathf.Clamp01(value); } }
	}
}
