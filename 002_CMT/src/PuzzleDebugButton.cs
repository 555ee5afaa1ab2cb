/*
 * Toggles a debug window open and closed and relabels the button, but Awake destroys both the
 * window and the button as soon as the object wakes.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// パズルデバッグボタン
/// </summary>
public class PuzzleDebugButton : MonoBehaviour
{
	[SerializeField]
	private Text m_Text;	/// テキスト

	[SerializeField]
	private PuzzleDebugWindow m_DebugWindow;	/// デバッグウィンドウ

	private bool m_IsOpen;	/// 開いているかのフラグ

	/// <summary>
	/// 起動時の処理
	/// </summary>
	private void Awake()
	{
		// The reference is cleared at once while Destroy takes effect later, so a click in between
		// exits at the null check in OnButtonClick.
		if (this.m_DebugWindow != null)
		{
			Destroy(this.m_DebugWindow.gameObject);
		}
		this.m_DebugWindow = null;
		Destroy(this.gameObject);
	}

	/// <summary>
	/// ボタンクリック処理
	/// </summary>
	public void OnButtonClick()
	{
		if(this.m_DebugWindow == null)
		{
			return;
		}
		// The label shows the action the next click will perform.
		this.m_IsOpen = !this.m_IsOpen;
		if(this.m_IsOpen)
		{
			this.m_DebugWindow.Open();
			if(this.m_Text != null)
			{
				this.m_Text.text = "デバッグ\nウィンドウを\n閉じる";
			}
		}
		else
		{
			this.m_DebugWindow.Close();
			if(this.m_Text != null)
			{
				this.m_Text.text = "デバッグ\nウィンドウを\n開く";
			}
		}
	}
}
