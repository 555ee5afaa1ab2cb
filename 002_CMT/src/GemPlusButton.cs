/*
 * A button that opens the gem purchase window and hides itself when the active scene is a puzzle
 * scene.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

public class GemPlusButton : ExclusionButton
{
	[SerializeField, HeaderAttribute("このボタンがウィンドウ上にある場合、購入ウィンドウを閉じたときに戻ってくるか") ]
	private bool m_IsCashWindow = false;

    protected override void Awake()
    {
        base.Awake();

        var scene = SceneManager.GetActiveScene();
        if (SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().IsPuzzleSceneBuildIndex(scene.buildIndex))
        {
            Hide();
        }
    }

    public void OnGemPlus()
	{
		// m_IsCashWindow tells the purchase window whether to come back to this window when it
		// closes.
		GemPurchaseWindow.ConnectAndOpen(m_IsCashWindow, false);
	}
}
