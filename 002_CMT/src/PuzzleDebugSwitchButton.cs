/*
 * Toggles a debug window on each click. The first click loads the PuzzleDebugWindow prefab,
 * parents it beside this button and initialises it once. Later clicks reuse the cached window,
 * switching between Open and Close and updating the label text to match.
 */
using UnityEngine;
using UnityEngine.UI;

public class PuzzleDebugSwitchButton : MonoBehaviour
{
	[SerializeField]
	private Text m_Text = null;

	private PuzzleDebugWindow m_WindowCache = null;
	private bool m_IsOpen = false;

	public void OnButtonClick()
	{
		if (m_WindowCache == null)
		{
			var resource = SingletonBase<ResourceManager>.GetInstance().LoadPrefab("PuzzleDebugWindow");
			if (resource == null)
			{
				Debug.LogError("PuzzleDebugWindow not found!");
				return;
			}
			
			resource.transform.SetParent(transform.parent.transform);

			m_WindowCache = resource.GetComponent<PuzzleDebugWindow>();
			if (m_WindowCache == null)
			{
				Debug.LogError("PuzzleDebugWindow Component not found!");
				return;
			}
			
			m_WindowCache.Init();
		}

		// If loading or the component lookup failed above, nothing is cached and the state is not
		// flipped, so the next click retries.
		m_IsOpen = !m_IsOpen;

		if (m_IsOpen)
		{
			m_WindowCache.Open();
			if (m_Text != null)
			{
				m_Text.text = "デバッグ\nウィンドウを\n閉じる";
			}
		}
		else
		{
			m_WindowCache.Close();
			if (m_Text != null)
			{
				m_Text.text = "デバッグ\nウィンドウを\n開く";
			}
		}
	}
}
