/*
 * Wraps a Toggle as a labelled filter checkbox with an id. Setting IsOn swaps in an empty
 * ToggleEvent for the change so no listener runs, then restores the listeners; clicks report the
 * box and its state to the Init callback.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class CustomPartsFilterCheckBox : MonoBehaviour
{
	[SerializeField]
	private Toggle _toggle;
	[SerializeField]
	private Text _text;

	private int id;
	public int Id { get { return id; } }
	private Action<CustomPartsFilterCheckBox, bool> _callback;

	public bool IsOn
	{
		get { return _toggle.isOn; }
		set
		{
			var old = _toggle.onValueChanged;
			_toggle.onValueChanged = new Toggle.ToggleEvent();
			_toggle.isOn = value;
			_toggle.onValueChanged = old;
		}
	}

	public void Init(int id, string text, Action<CustomPartsFilterCheckBox, bool> callback)
	{
		this.id = id;
		if (_text != null)
		{
			_text.text = text;
		}
		_callback = callback;
	}

	public void OnClickEvent()
	{
		if (_callback != null)
		{
			_callback(this, IsOn);
		}
	}
}
