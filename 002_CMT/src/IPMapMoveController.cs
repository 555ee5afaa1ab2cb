/*
 * Scrolls the map along x, either by following drag input each frame or by gliding to a requested
 * point. Both paths write a shared targetPos that is clamped to the move range, and the transform
 * eases toward it with a fixed lerp factor. While an AutoTimer glide is running, its positive ID
 * makes MoveUpdate ignore input. Init must run first so that targetPos starts at the current
 * position.
 */
using UnityEngine;

public class IPMapMoveController : MonoBehaviour
{
	[SerializeField]
	private float MapObjsMoveSpeed = 100.0f; // マップオブジェクト群の移動速度

	[SerializeField]
	private float MoveSpeedLerp = 0.36f;

	[SerializeField]
	private float MoveRangeMinX = -15.22f; // カメラから見たマップオブジェクト群の移動範囲(最小値)

	[SerializeField]
	private float MoveRangeMaxX;// カメラから見たマップオブジェクト群の移動範囲(最大値)

	private Vector3 targetPos;

	[SerializeField]
	private float MoveToLerp = 0.2f;

	[SerializeField]
	private float MoveToTime = 1.5f;
	private int moveToActionID = -1;
	private NoParameterDel onMoveToActionEnd;

	public void Init()
	{
		targetPos = transform.position;
	}

	/// <summary>
	/// マップの移動
	/// </summary>
    public void MoveUpdate(float inputValue)
	{
		if (moveToActionID > 0)
		{
			// マップの自動移動中は入力を無視する
			return;
		}

		Vector3 pos = targetPos;
		// Example: an input of 0.3, a speed of 100 and a 1/60 s frame move the target 0.5 units.
		pos.x += inputValue * MapObjsMoveSpeed * Time.deltaTime;
		pos.x = Mathf.Clamp(pos.x, MoveRangeMinX, MoveRangeMaxX);
		targetPos = pos;

		// 追いつくように移動させる
		transform.position = Vector3.Lerp(transform.position, targetPos, MoveSpeedLerp);
	}

	/// <summary>
	/// 指定pos位置までスクロールする
	/// </summary>
	public void MoveTo(Vector3 pos, NoParameterDel onActionEnd)
	{
		// 逆向きに移動させるため反転させる
		pos.x = -pos.x;
		targetPos.x = Mathf.Clamp(pos.x, MoveRangeMinX, MoveRangeMaxX);

		onMoveToActionEnd = onActionEnd;

		if (moveToActionID > 0)
		{
			StaticMonoBehaviour<AutoTimer>.Instance.DeleteMethod(moveToActionID);
		}

		// moveToActionを開始
		moveToActionID = StaticMonoBehaviour<AutoTimer>.Instance.AddUpdate(
			MoveToTime,
			OnMoveToUpdate,
			OnMoveToEnd
		);
	}

	/// <summary>
	/// Runs on each AutoTimer tick for MoveToTime seconds and ignores timePerc, so how close the
	/// map gets depends on MoveToLerp and the frame count.
	/// </summary>
	private void OnMoveToUpdate(float timePerc)
	{
		// targetposに移動する
		transform.position = Vector3.Lerp(transform.position, targetPos, MoveToLerp);
	}

	private void OnMoveToEnd()
	{
		// Cleared before the callback so that drag input resumes and the callback can start
		// another MoveTo.
		moveToActionID = -1;

		// コールバック呼び出し
		if (onMoveToActionEnd != null)
		{
			onMoveToActionEnd();
		}
	}
}
