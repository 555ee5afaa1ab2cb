/*
 * Holds the pages of a tutorial window as serialized data; a page is read by index, and
 * out-of-range or unset entries give null.
 */
using UnityEngine;

/// <summary>
/// チュートリアル画面のページの束。1ページに項目(PuzzleTutorialData)が並ぶ。
/// </summary>
public class PuzzleTutorialWindowDataPack : MonoBehaviour
{
	[System.Serializable]
	public class Page
	{
		public PuzzleTutorialData[] m_Datas;
	}

	[SerializeField]
	private Page[] m_Pages = null;

	public int GetDataLength()
	{
		// Returns 0 when no pages are set.
		return (m_Pages != null) ? m_Pages.Length : 0;
	}

	/// <summary>
	/// index ページの項目(範囲外は null)
	/// </summary>
	public PuzzleTutorialData[] GetData(int index)
	{
		if (m_Pages == null || index < 0 || index >= m_Pages.Length || m_Pages[index] == null)
		{
			return null;
		}
		return m_Pages[index].m_Datas;
	}
}
