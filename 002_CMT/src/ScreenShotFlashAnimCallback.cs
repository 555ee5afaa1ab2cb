/*
 * Stores one callback; EndAnimationCallback hides this component's own GameObject and then runs
 * that callback.
 */
using UnityEngine;
using System;

public class ScreenShotFlashAnimCallback : MonoBehaviour
{
	private Action m_AnimationFinishCallback;

	public void SetCallbackfunction(Action callback)
	{
		m_AnimationFinishCallback = callback;
	}

	public void EndAnimationCallback()
	{
		gameObject.SetActive (false);

		if( m_AnimationFinishCallback != null)
		{
			m_AnimationFinishCallback();
		}
	}
}
