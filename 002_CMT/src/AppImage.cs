/*
 * Pushes the view state kept by AppRenderer (sprite, material, color, pivot, position, size, scale
 * and flip) onto a UI Image and its RectTransform. The Image is found through ThisImage the first
 * time it is needed and then cached in m_Image. The size and scale updates fall back to Trans when
 * no Image is present. ThisRenderer always returns null and Is3DRender always returns false.
 */
using UnityEngine;
using UnityEngine.UI;

public class AppImage : AppRenderer
{
	// イメージコンポーネント
	[SerializeField] Image m_Image = null;
	private Image ThisImage 
	{
		get
		{
			// The lookup runs only while the cached field is null, so an Image assigned in the
			// inspector is used as it is.
			if( m_Image == null ) m_Image = gameObject.GetComponent<Image>();
			return m_Image;
		}
	}
	
	// レンダラーを外部から取得するメソッド
	public override Renderer ThisRenderer { get{ return null; } }
	
	// 表示 非表示設定
	public override bool IsRendererEnable
	{
		set
		{
			// This reads the field directly rather than ThisImage, so nothing happens until the
			// Image has been assigned or fetched once through ThisImage.
			if( m_Image != null ) m_Image.enabled = value;
		}
	}
	
	// タッチ判定のオンオフ
	public override bool IsTouchEnable
	{
		get
		{
			if( ThisImage == null ) return false;
			return ThisImage.raycastTarget;
		}
		set
		{
			if( ThisImage != null ) ThisImage.raycastTarget = value;
		}
	}
	
	// 3D空間で表示中か
	public override bool Is3DRender { get { return false; } }

	public override void SetSprite( Sprite sprite, bool isFixedSize = false )
	{
		// Assigning only on a change avoids an Image refresh when the same sprite is set again.
		if( ThisImage != null && ThisImage.sprite != sprite )
		{
			ThisImage.sprite = sprite;
		}

		base.SetSprite( sprite, isFixedSize );
	}

	// セットされているSpriteを返す
	public override Sprite GetSprite()
	{
		if( ThisImage == null ) return null;

		return ThisImage.sprite;
	}

	// イメージタイプの設定
	public override void SetImageType( Image.Type type )
	{
		if( ThisImage == null ) return;

		ThisImage.type = type;
	}

	// FixedSizeを設定した場合はSpriteのピクセルサイズに変更
	public override void SetFixedSize()
	{
		if( ThisImage != null )
		{
			// SetNativeSize resizes the rect to the sprite's pixel size, and the resulting
			// sizeDelta is handed to SetSize.
			ThisImage.SetNativeSize();
			SetSize(ThisImage.rectTransform.sizeDelta);
		}
		else
		{
			base.SetFixedSize();
		}
	}
	
	// マテリアルの初期化
	protected override void InitMaterial()
	{
		if( ThisImage == null ) return;
		// Once a default material is held, this returns early, so the Image's material is captured
		// only on the first call.
		if( m_DefaultMaterial != null ) return;

		m_DefaultMaterial = ThisImage.material;
		m_ViewMaterial = m_DefaultMaterial;
	}

	// 複製マテリアルの取得
	public override bool SetMaterial( Material mat, bool isShare = false )
	{
		// The base decides what m_ViewMaterial becomes, and that result is copied to the Image;
		// false means either the base refused or there is no Image.
		if( base.SetMaterial( mat, isShare ) == false ) return false;
		if( ThisImage == null ) return false;

		ThisImage.material = m_ViewMaterial;
		return true;
	}

	// 手動で保持しているマテリアルの破棄
	public override void ReSetMaterial()
	{
		// The captured default is reapplied with isShare true.
		if( m_DefaultMaterial == null ) return;

		// 初期化したeマテリアルをセット
		SetMaterial( m_DefaultMaterial, true );
	}

	// 色更新
	public override void UpdateViewColor()
	{
		if( ThisImage == null ) return;
		ThisImage.color = m_ViewColor;
	}

	// ピボット位置
	public override void SetPivot( Vector2 pivot )
	{
		((RectTransform)Trans).pivot = pivot;
		// The cast throws if Trans is not a RectTransform.
		m_Pivot = pivot;
	}

	// 表示座標更新
	public override void UpdateLocalPosition()
	{
		// レイアウトに影響するのでanchoredPosition使わない
		Trans.localPosition = m_ViewPosition;
	}

	// サイズ更新
	public override void UpdateViewSize()
	{
		if( ThisImage != null )
		{
			ThisImage.rectTransform.sizeDelta = m_ViewSize;
		}
		else
		{
			((RectTransform)Trans).sizeDelta = m_ViewSize;
		}
	}
	
	// サイズ更新
	public override void UpdateViewScale()
	{
		// 反転設定
		Vector3 tmpViewScale = m_ViewScale;
		// Flipping mirrors only the x axis: a scale of (2, 1, 1) becomes (-2, 1, 1).
		if( m_IsFlip == true )
		{
			tmpViewScale.x = -tmpViewScale.x;
		}

		if( ThisImage != null )
		{
			ThisImage.rectTransform.localScale = tmpViewScale;
		}
		else
		{
			Trans.localScale = tmpViewScale;
		}
	}
}
