/*
 * An exclusion button that shows only the sub image at a given index and hides the rest; an
 * out-of-range index hides them all.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

[RequireComponent(typeof(EventTrigger))]
public class ExclusionImageSwitchButton : ExclusionButton
{
    [SerializeField]
    private Image[] _subImages = null;
    public void SetSubImage(int index)
    {
        for (int i = 0; i < _subImages.Length; ++i)
        {
            Image image = _subImages[i];
            image.gameObject.SetActive( index == i ? true : false );
        }
    }
}
