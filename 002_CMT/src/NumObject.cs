/*
 * A single digit sprite. Init gets or adds a SpriteRenderer, records its color at full alpha,
 * applies the scale and starts hidden, and it must run before the other methods, since they use
 * Renderer. SetValue shows digits 0–9 from numSprite. Hiding sets alpha to zero and disables the
 * renderer; showing restores the recorded color.
 */
using UnityEngine;

public class NumObject : MonoBehaviour
{
	public Vector3 localPosition { get { return transform.localPosition; } set { transform.localPosition = value; }}
	private SpriteRenderer Renderer;
	protected Sprite[] numSprite;
	protected Color defColor;	//最初の色
	public bool enable;			//有効かどうか

	/// <summary>
	/// 初期化
	/// </summary>
	public virtual void Init(Sprite[] numSprite, float numScale)
	{
		this.numSprite = numSprite;

		Renderer = gameObject.GetComponent<SpriteRenderer>();

		if ( Renderer == null)
		{
			Renderer = gameObject.AddComponent<SpriteRenderer>();
		}

		//コンポーネントの色取得
		defColor = Renderer.color;
		//透明を戻す
		defColor.a = 1.0f;

		Renderer.transform.localScale = new Vector3(numScale, numScale , 1.0f);

		SetEnable(false);
	}

	/// <summary>
	/// 値を設定
	/// </summary>
	public virtual void SetValue(int oneNum)
	{
		// Out-of-range values leave the sprite and visibility unchanged. numSprite needs ten
		// entries to reach 9.
		if (0 <= oneNum && oneNum < 10)
		{
			Renderer.sprite = numSprite[oneNum];
			SetEnable(true);
		}
	}

	/// <summary>
	/// このオブジェクトが有効かどうかの設定
	/// </summary>
	public virtual void SetEnable(bool enable)
	{
		this.enable = enable;

		if ( this.enable )
		{
			Renderer.color = defColor;
		}
		else
		{
			Renderer.color = new Color(defColor.r, defColor.g, defColor.b, 0.0f);
		}

		Renderer.enabled = this.enable;
	}

	/// <summary>
	/// 指定のソーティングレイヤーと指定のソーティングオーダーのセット
	/// </summary>
	public virtual void SetLayer(string sortingLayerNamem, int sortingOrder)
	{
		Renderer.sortingLayerName = sortingLayerNamem;
		Renderer.sortingOrder = sortingOrder;
	}

	/// <summary>
	/// 現在の画像をセットする
	/// </summary>
	public virtual void SetSprite(Sprite s)
	{
		Renderer.sprite = s;
	}

	/// <summary>
	/// 横幅取得
	/// </summary>
	public virtual float width
	{
		get	{
			// スケールは考慮していない
			float w = Renderer.sprite.textureRect.width*0.01f;
			return w;
		}
	}

	/// <summary>
	/// 横幅の半分取得
	/// </summary>
	public float halfWidth
	{
		get {
			return width*0.5f;
		}
	}
}
