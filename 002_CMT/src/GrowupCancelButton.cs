/*
 * A Graphic used as a click area. Any pointer click on it invokes the serialized event, so it
 * takes taps without a Button component.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// 成長キャンセルボタン
/// </summary>
public class GrowupCancelButton : Graphic, IPointerClickHandler
{
	[SerializeField]
	protected Button.ButtonClickedEvent m_OnClickEvent = null;
	
	//クリックされた場合の処理
    public void OnPointerClick(PointerEventData eventData)
	{
		if (this.m_OnClickEvent != null)
		{
			this.m_OnClickEvent.Invoke();
		}
	}
}
