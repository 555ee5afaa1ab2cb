/*
 * A tutorial clear popup. Init requests the "tutorial_image" sprite from an asset bundle, and an
 * effect animation plays once the open animation ends.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TutorialClearWindow : PopupWithOnCloseCallback
{
	[SerializeField] private Image m_ClearImage;

	public override void Init(Dictionary<int, object> initData)
	{
		if (m_ClearImage != null)
		{
			SingletonBase<AssetBundleLoadHelper>.GetInstance().Load<Sprite>("tutorial_image", "tutorial_image", (sprite, success) =>
			{
				// The sprite is replaced only when the load reports success. Otherwise the image
				// keeps its current sprite.
				if (success)
				{
					m_ClearImage.sprite = sprite;
				}
			});
		}

		base.Init(initData);
	}

	protected override void OnOpenAnimationEnd()
	{
		base.OnOpenAnimationEnd();
		PlayEffectAnimation();
	}
}
