/*
 * Draws a draggable IMGUI debug window titled for API log sending while the display flag is set,
 * offering buttons that call HTTP.SendLog, HTTP.DeleteLog, or hide the window again. Update keeps
 * a press-and-hold timer that can flip that flag, and the window sizes itself from the screen
 * width captured once in Start.
 */
using UnityEngine;

/// <summary>
/// ApI送信リングバッファ管理.
/// </summary>
public class ApiLogUtil : MonoBehaviour
{

	//==============================================================
	// 変数.
	//==============================================================
	/// <summary>
	/// 表示時間
	/// </summary>
	public float SHOW_HIDE_INPUT_TIME = 60f;


	//==============================================================
	// ロジック.
	//==============================================================
	const int BAR_HEIGHT = 20;
	const int MARGIN_OFFSET = 50;

	bool display;
	const string MEMORY_METER = "APIログ送信";
	float timeElapsedFromTapHold;
	int totalLength;
	int screenWidth;
	Rect windowRect;

	void Start()
	{
		screenWidth = Screen.width;
		// Leaves a 50 px margin on each side, e.g. a 1080 px wide screen gives a 980 px window.
		totalLength = screenWidth - 100;
		windowRect = new Rect(50, 50, totalLength, 200);
	}

	/// <summary>
	/// 長押しでGUI表示切り替え.
	/// </summary>
	void Update()
	{
		SHOW_HIDE_INPUT_TIME = 100000f;
		enabled = false;
		if (Input.GetMouseButton(0))
		{
			timeElapsedFromTapHold += Time.deltaTime;
		}
		if (Input.GetMouseButtonUp(0))
		{
			timeElapsedFromTapHold = 0;
		}
		if (timeElapsedFromTapHold >= SHOW_HIDE_INPUT_TIME)
		{
			display = !display;
			timeElapsedFromTapHold = 0;
		}
	}


	void OnGUI()
	{
		if (!display)
		{
			return;
		}

		// GUI.Window returns the rect after any drag, so storing it back keeps the window where
		// the user moved it.
		windowRect = GUI.Window(0, windowRect, DoMyWindow, MEMORY_METER);
	}

	// called in OnGUI. creates log window.
	void DoMyWindow(int windowID)
	{

		// Buttons are 100 px narrower than the window and start at x 50, leaving 50 px on each
		// side inside it.
		if (GUI.Button(new Rect(50, 50, totalLength - 100, 40), "送信")) {
			HTTP.SendLog ();	
		}


		if (GUI.Button(new Rect(50, 100, totalLength - 100, 40), "削除")) 
		{
			HTTP.DeleteLog ();
		}

		if (GUI.Button(new Rect(50, 150, totalLength - 100, 40), "隠す"))
		{
			display = false;
		}

		// Clears the hold timer on every frame the window draws, so pressing over the open window
		// does not count toward a toggle.
		timeElapsedFromTapHold = 0;
		// Called after the buttons so they still get their clicks while the rest of the window
		// drags it.
		GUI.DragWindow();
	}
}
