/*
 * Graphic used as a touch target that reports no rendering material and needs a
 * PointerEventBridge.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(PointerEventBridge))]
public class TouchArea : Graphic
{
	public override Material materialForRendering
	{
		get
		{
			return null;
		}
	}
}
