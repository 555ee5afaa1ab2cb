/*
 * Builds a debug panel. Init hides the template button, then clones it under this window's
 * RectTransform once per debug entry, each with its label and handler. Open and Close show or hide
 * the panel by setting the image's scale to 1 or 0.
 */
using UnityEngine;

using VALMEBEX;

public class PuzzleDebugWindow : MonoBehaviour
{
    [SerializeField]
    private AppImage m_Image = null;

    private RectTransform trans;
    [SerializeField]
    private PuzzleDebug.PuzzleDebugButton m_DebugButton = null;

    public void Init()
    {
        trans = GetComponent<RectTransform>();

        // The template stays inactive, so only the clones, which Create activates, appear.
        m_DebugButton.gameObject.SetActive(false);

        Create("自由交換", (e) =>
        {
        });

        Create("手数1", (e) =>
        {
        });

        Create("手数+10", (e) =>
        {
        });

        Create("手数99", (e) =>
        {
        });

        Create("強制Clear(☆1)", (e) =>
        {
        });

        Create("強制Clear(☆2)", (e) =>
        {
        });

        Create("強制Clear(☆3)", (e) =>
        {
        });

        Create("コマ状態確認", (e) =>
        {
        });

        Create("スキル発動待機", (e) =>
        {
        });

        Create("シャッフル", (e) =>
        {
        });

        Create("Score+10000", (e) =>
        {
        });
    }

    /// <summary>
    /// Needs trans, which is set in Init; each call to Init adds another full set of buttons.
    /// </summary>
    void Create(string debugName, PuzzleDebug.PuzzleDebugDel del)
    {
        var d = Instantiate(m_DebugButton, trans);
        d.gameObject.SetActive(true);
        d.Init(debugName, del);
    }

	public void Open()
	{
		if (m_Image != null)
		{
			m_Image.SetScale(1f);
		}
	}

	public void Close()
	{
		if (m_Image != null)
		{
			m_Image.SetScale(0f);
		}
	}
}
