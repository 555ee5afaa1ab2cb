/*
 * Holds one callback and calls it with true when OnDone is invoked; OnDone does nothing if no
 * callback was set.
 */
using UnityEngine;

public class OnAnimationDone : MonoBehaviour
{
	#region メンバ変数

	private System.Action<bool> m_OnDoneCallback = null;

	#endregion

	public void SetCallback(System.Action<bool> onDone)
	{
		m_OnDoneCallback = onDone;
	}

	/// <summary>
	/// 終了時
	/// </summary>
	public void OnDone()
	{
		if(m_OnDoneCallback != null)
		{
			m_OnDoneCallback(true);
		}
	}
}
