/*
 * Sets the scaler's width/height match once at Start: full height match with no letterbox, and
 * full width match when a letterbox applies.
 */
using UnityEngine;
using UnityEngine.UI;

public class UICanvasScaler : CanvasScaler
{
	// DisplaySetting継承
	private bool m_IsScreenAspectHeight = true;

	protected override void Start()
	{
		base.Start();

		// Reading this property triggers DisplaySetting's one-time screen calculation if it has
		// not run yet.
		m_IsScreenAspectHeight = DisplaySetting.IsScreenAspectHeight;

		if(m_IsScreenAspectHeight)
		{
			matchWidthOrHeight = 1.0f;
		}
		else
		{
			matchWidthOrHeight = 0.0f;
		}
	}
}
