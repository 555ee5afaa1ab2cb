/*
 * An exclusion button that shows an extra image while it is not touch-active and hides it when
 * active, before the base class recolors.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

[RequireComponent(typeof(EventTrigger))]
public class ExclusionInactiveImageSwitchButton : ExclusionButton
{
    [SerializeField]
    private Image _inactiveImage = null;

    public override void SetTouchActive(bool flag)
    {
        if (_inactiveImage != null)
        {
            _inactiveImage.gameObject.SetActive( !flag ? true : false );
        }
        base.SetTouchActive(flag);
    }
}
