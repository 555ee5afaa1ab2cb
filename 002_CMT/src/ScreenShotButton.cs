/*
 * Screenshot button that, on click, turns on a flash object and hands its stored callback to
 * ScreenShotFlashAnimCallback, which runs it when the flash ends; the most recently awakened
 * button is exposed through the static Instance.
 */
using UnityEngine;
using System;

public class ScreenShotButton : ExclusionButton
{
	[SerializeField]
	private GameObject m_ScreenShotFlash;
	[SerializeField]
	private ScreenShotFlashAnimCallback m_SSFAnimCallback;

	private Action _onClickedCallback = null;

	// Use this for initialization
	protected override void Awake ()
	{
		base.Awake();
		instance = this;
		
		if ( m_ScreenShotFlash != null )
		{
			m_ScreenShotFlash.SetActive (false);
		}
	}
	//保持していたインスタンスがならないように
	protected override void OnDestroy()
	{
		// Cleared only while it still points at this button, so destroying an older button does
		// not drop a newer one.
		if( instance == this )
			instance = null;

		base.OnDestroy();
	}
	public static ScreenShotButton Instance
	{
		get	{ return instance; }
	}

    public void SetOnClickedCallback(Action callback)
    {
        _onClickedCallback = callback;
    }
	
	public void OnClicked()
	{
		if ( m_ScreenShotFlash != null )
		{
			m_ScreenShotFlash.SetActive (true);
		}

		// Without a stored callback, the flash component keeps whatever callback it already had.
		if( m_SSFAnimCallback != null && _onClickedCallback != null )
		{
			m_SSFAnimCallback.SetCallbackfunction (_onClickedCallback);
		}
	}

	private static ScreenShotButton instance = null;
}
