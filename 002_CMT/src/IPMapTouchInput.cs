/*
 * Turns horizontal mouse drags in the editor, or single-finger touches elsewhere, into a signed
 * scroll value. While dragging, the value is the x movement since the last frame as a fraction of
 * screen width times ScrollSensitivity. After release it decays by lerp each frame, giving
 * inertia. InputValue clamps the raw value to plus or minus InputValueCut. TouchUpdate is meant to
 * run once per frame, and touching the UI zeroes the state.
 */
using UnityEngine;

public class IPMapTouchInput : MonoBehaviour
{
	[Tooltip("the power of player  slide")]
	public float ScrollSensitivity = 2f;		// プレイヤーのスライドの強さ
	[Tooltip("deceleration lerp value")]
	public float DecelerationLerp = 0.2f;		// 減速させるときの補完値
	[Tooltip(" min input value")]
	public float MinInputValue = 0.0001f;		// inputValueの最小値(それ以下の場合、0になる)
	[Tooltip(" max input value")]
	public float MaxInputValue = 1.0f;			// inputValueの最大値
	[Tooltip("actual max input  value")]
	public float InputValueCut = 0.3f;			// inputValue実際の最大値(inputValueをこの値でクランプする)
	[Tooltip("addition value when player release finger very slowly")]
	public float TouchUpAddition = 0.000001f;	// 指をゆっくり離した時の補正値

	private float inputValue;

	/// <summary>
	/// -1 means no drag in progress. The backup keeps the press position for the whole gesture so
	/// it can be used at release.
	/// </summary>
	private float lastDownPosX = -1;
	private float lastDownPosX_backup = -1;
	/// <summary>
	/// The sign of the last nonzero drag value, reused at release so a slow release still pushes in
	/// the last direction.
	/// </summary>
	private float lastPosSign = 1;

	private bool isTouchOn;

	public float InputValue
	{
		get
		{
			return Mathf.Clamp(inputValue, -InputValueCut, InputValueCut);
		}
	}

	public bool IsTouchOn
	{
		get
		{
			return isTouchOn;
		}
	}

    public void Init()
	{
	}

    public void TouchUpdate()
    {
		//UIをタッチ中はスクロールさせない
		if (Helper.IsTouchUI())
		{
			inputValue = 0;
			lastDownPosX_backup = 0;
			isTouchOn = false;
			return;
		}

		if(Application.isEditor)
		{
			InputUpdate_PC();
		}
		else
		{
			InputUpdate_Mobile();
		}
    }

	private void InputUpdate_PC()
	{
		isTouchOn = true;

		if (Input.GetMouseButtonDown(0))	// プレイヤーが入力を開始
		{
			lastDownPosX = Input.mousePosition.x;
			lastDownPosX_backup = lastDownPosX;
		}
		else if (Input.GetMouseButton(0) &&			// プレイヤーが入力中
			!IsOutScreen(Input.mousePosition.x))	// ドラッグ中にゲーム画面を超えていないか
		{
			{
				// Example: on a 1080-wide screen, a 54 px move gives 0.05, times 2 is 0.1. Moves
				// over 162 px per frame reach the 0.3 cut.
				float inputSpeed = (Input.mousePosition.x - lastDownPosX) / Screen.width;
				lastDownPosX = Input.mousePosition.x;

				inputSpeed *= ScrollSensitivity;

				inputValue = Mathf.Clamp(inputSpeed, -MaxInputValue, MaxInputValue);

				// Only a nonzero value updates the sign, so a still frame keeps the previous
				// direction.
				if (InputValue != 0)
				{
					lastPosSign = Helper.GetSign(InputValue);
				}
			}
		}
		else if (Input.GetMouseButtonUp(0))		// 入力終了
		{
			{
				// If the finger stopped before release, the value becomes the whole gesture
				// distance times TouchUpAddition in the last direction. For example, 200 px gives
				// 0.0002, which decays over a few frames.
				if (Mathf.Abs(InputValue) < 0.0001f)
				{
					inputValue = lastPosSign * Mathf.Abs(lastDownPosX_backup - Input.mousePosition.x) * TouchUpAddition;
				}

				lastDownPosX_backup = 0;
				isTouchOn = false;
			}
		}
		else
		{
			NotTouchUpdate();
		}
	}

	private void InputUpdate_Mobile()
	{
		isTouchOn = true;

		// Zero or several touches count as no touch, so a pinch does not scroll and the inertia
		// keeps decaying.
		if (Input.touchCount == 0 || Input.touchCount > 1)
		{
			NotTouchUpdate();
			return;
		}

		Touch firstFinger = Input.GetTouch(0);

		if (firstFinger.phase == TouchPhase.Began)	// プレイヤーが入力を開始
		{
			lastDownPosX = firstFinger.position.x;
			lastDownPosX_backup = lastDownPosX;
		}
		else if (firstFinger.phase == TouchPhase.Moved ||			// プレイヤーが入力中
			firstFinger.phase == TouchPhase.Stationary)
		{
			float inputSpeed = (firstFinger.position.x - lastDownPosX) / Screen.width;
			lastDownPosX = firstFinger.position.x;

			inputSpeed *= ScrollSensitivity;

			inputValue = Mathf.Clamp(inputSpeed, -MaxInputValue, MaxInputValue);

			if (InputValue != 0)
			{
				lastPosSign = Helper.GetSign(InputValue);
			}
		}
		else if (firstFinger.phase == TouchPhase.Ended)		// 入力終了
		{
			if (Mathf.Abs(InputValue) < 0.0001f)
			{
				inputValue = lastPosSign * Mathf.Abs(lastDownPosX_backup - firstFinger.position.x) * TouchUpAddition;
			}

			lastDownPosX_backup = 0;
			isTouchOn = false;
		}
		else
		{
			NotTouchUpdate();
		}
	}

	private void NotTouchUpdate()
	{
        // プレイヤーが指を外している場合
		lastDownPosX = -1;
		isTouchOn = false;

		if (inputValue == 0)
			return;


		// Example: 0.3 with a lerp of 0.2 becomes 0.24, then 0.192, and snaps to zero once it is
		// below MinInputValue.
		inputValue = Mathf.Lerp(inputValue, 0, DecelerationLerp);
		if (Mathf.Abs(inputValue) < MinInputValue)
		{
			inputValue = 0;
		}
	}

	private bool IsOutScreen(float posX)
	{
		// While the mouse is dragged outside these bounds, InputUpdate_PC takes the no-touch path,
		// so the value decays.
		if (posX > Screen.width || posX < 0)
		{
			return true;
		}

		return false;
	}
}
