/*
 * A digit object that draws through a UI Image instead of a sprite renderer, getting or adding the
 * Image in Init and hiding it until a digit is set.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// スプライトを変更する
/// </summary>
public class UINumObject : NumObject
{
	public RectTransform rectTransform;

	private Image ImageRenderer;

	public override float width
	{
		// Width is the unscaled rect width; SpriteNumber applies the scale itself through
		// NumScale.
		get { return rectTransform.sizeDelta.x; }
	}

	/// <summary>
	/// 該当Rendererなどを取得
	/// </summary>
	public override void Init(Sprite[] numSprite, float numScale)
	{
		this.numSprite = numSprite;

		ImageRenderer = gameObject.GetComponent<Image>();
		if (ImageRenderer == null)
		{
			ImageRenderer = gameObject.AddComponent<Image>();
		}

		defColor = ImageRenderer.color;
		// The default colour is kept fully opaque, so showing a digit always restores full alpha.
		defColor.a = 1.0f;

		rectTransform = ImageRenderer.GetComponent<RectTransform>();
		ImageRenderer.transform.localScale = new Vector3(numScale, numScale, 1.0f);
		SetEnable(false);
	}

	/// <summary>
	/// 使用するスプライトを変更
	/// </summary>
	/// <param name="oneNum"></param>
	public override void SetValue(int oneNum)
	{
		// Values outside 0 to 9 are ignored, leaving the previous sprite and visibility unchanged.
		if (oneNum >= 0 && oneNum < 10)		// 0~9
		{
			// 適用
			ImageRenderer.sprite = numSprite[oneNum];
			SetEnable(true);
		}
	}

	/// <summary>
	/// 表示/非表示.
	/// </summary>
	/// <param name="enable"></param>
	public override void SetEnable(bool enable)
	{
		this.enable = enable;
		if (this.enable)
		{
			ImageRenderer.color = defColor;
		}
		else
		{
			ImageRenderer.color = new Color(defColor.r, defColor.g, defColor.b, 0.0f);
		}
		ImageRenderer.enabled = this.enable;
	}

	/// <summary>
	/// レイヤーを指定.
	/// </summary>
	/// <param name="sortingLayerNamem"></param>
	/// <param name="sortingOrder"></param>
	public override void SetLayer(string sortingLayerNamem, int sortingOrder)
	{
		// The sorting arguments are not used by the UI variant; only the Image is resized to its
		// sprite.
		ImageRenderer.SetNativeSize();
	}


	public override void SetSprite(Sprite s)
	{
		ImageRenderer.sprite = s ;
		ImageRenderer.SetNativeSize();
	}
}
