/*
 * Shows this play button only while the encounter timer has seconds left, and keeps the latest
 * awakened instance in a static reference.
 */
using UnityEngine;
using UnityEngine.UI;


public class VillainsPlayButton : EventPlayButton
{
	private static VillainsPlayButton instance = null;
	public static VillainsPlayButton Instance
	{
		get
		{
			return instance;
		}
	}

	[SerializeField]
	private Graphic[] m_Graphics;

	protected override void Awake()
	{
		base.Awake();
		instance = this;
	}

	protected override void OnDestroy()
	{
		// Clears the reference only if it still points here, so a newer instance is not dropped.
		if (instance == this)
		{
			instance = null;
		}
		base.OnDestroy();
	}

	public void CheckShow()
	{
		// Zero or negative remaining seconds hides the button.
		var showing = VillainsEncountTimer.RemainingSeconds() > 0;
		if (showing)
		{
			Show();
		}
		else
		{
			Hide();
		}
	}

	protected override void UpdateEnableRender()
	{
		base.UpdateEnableRender();
		if (m_Graphics != null)
		{
			for (int i = 0, n = m_Graphics.Length; i < n; ++i)
			{
				if (m_Graphics[i] == null)
				{
					continue;
				}
				m_Graphics[i].enabled = m_IsShow;
			}
		}
		// The whole object's active state follows the same show flag as the graphics.
		gameObject.SetActive(m_IsShow);
	}
}
