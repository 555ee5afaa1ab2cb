/*
 * Toggle button for one boolean option. The value is kept in GamePlayData option slot 4; it is
 * read on Awake to tint the on and off images, and flipped and saved on each OnChange. The image
 * for the current state is full white, the other half transparent.
 */
using UnityEngine;
using UnityEngine.UI;

public class NotificationChangeButton : ExclusionButton { 

	static readonly Color SELECT_COLOR = Color.white;
	static readonly Color NO_SELECT_COLOR = new Color(1f, 1f, 1f, 0.5f);

	[SerializeField]
	private Image m_OnImage = null;
	[SerializeField]
	private Image m_OffImage = null;

	/// <summary>
	/// Reads the stored value on every call rather than caching it in the button.
	/// </summary>
	static private bool IsOn()
	{
		return SingletonMonoBehaviour<GamePlayData>.GetInstance().Option.GetBoolData(4);
	}
	static private void SetOn(bool isOn)
	{
		SingletonMonoBehaviour<GamePlayData>.GetInstance().Option.SetBoolData(4, isOn);
	}

	/// <summary>
	/// Awake this instance.
	/// </summary>
	protected override void Awake()
	{
		base.Awake ();
		ChangeSelectColor (IsOn());
	}

	private void ChangeSelectColor(bool isOn)
	{
		if (m_OnImage != null)
		{
			m_OnImage.color = isOn == true ? SELECT_COLOR : NO_SELECT_COLOR;
		}
		if (m_OffImage != null)
		{
			m_OffImage.color = isOn == false ? SELECT_COLOR : NO_SELECT_COLOR;
		}
	}

	public void OnChange()
	{
		// Saves before recoloring, so the images always match the stored value.
		bool isOn = !IsOn();
		SetOn(isOn);
		ChangeSelectColor(isOn);
	}
}
