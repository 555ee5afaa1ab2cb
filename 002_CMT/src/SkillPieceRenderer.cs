/*
 * Draws a skill piece as a frame sprite with an icon sprite on top. What the base applies to the
 * frame is mirrored onto the icon: enable state, material, colour, and a sort order one above the
 * frame. Awake makes every child SpriteRenderer visible only outside masks, and scale updates are
 * turned off.
 */
using UnityEngine;

/// <summary>
/// スキルピース描画クラス
/// </summary>
public class SkillPieceRenderer : AppSpriteRenderer
{
	/// <summary>
	/// フレームレンダラ
	/// </summary>
	[SerializeField]
	SpriteRenderer m_FrameRenderer;

	/// <summary>
	/// アイコンレンダラ
	/// </summary>
	[SerializeField]
	SpriteRenderer m_IconRenderer;
	
	/// <summary>
	/// 共通レンダラ取得
	/// </summary>
	public override UnityEngine.Renderer ThisRenderer 
	{
		get 
		{
			// Fills the base's m_Renderer with the frame renderer when it is empty; the frame is
			// returned in any case.
			if( m_Renderer == null ) {
				m_Renderer = m_FrameRenderer;
			}
			return m_FrameRenderer;
		}
	}

	/// <summary>
	/// 描画ON/OFF
	/// </summary>
	public override bool IsRendererEnable 
	{
		set 
		{
			if( m_FrameRenderer != null ) {
				m_FrameRenderer.enabled = value;
			}
			if( m_IconRenderer != null ) {
				m_IconRenderer.enabled = value;
			}
		}
	}

	public override void Awake() 
	{
		base.Awake();

		// マスクテクスチャ設定
		SpriteRenderer[] renderList = base.gameObject.GetComponentsInChildren< SpriteRenderer>();
		if( renderList != null ) {
			for( int i = 0, max = renderList.Length ; i < max ; ++ i ) {
				// Applies to the frame, the icon and any other child sprites.
				renderList[ i ].maskInteraction = SpriteMaskInteraction.VisibleOutsideMask;	// マスク外にだけ表示
			}
		}
	}

	/// <summary>
	/// ソートオーダーをセット
	/// </summary>
	public override void SetSortingOrder( CanvasOrderList.CanvasKind canvasOrderKind, int sortingOrder ) 
	{
		base.SetSortingOrder( canvasOrderKind, sortingOrder );

		// アイコンもソート
		if( m_IconRenderer != null ) {
			// The +1 draws the icon just above the frame.
			CanvasOrderList.SetObjectSortingLayer( canvasOrderKind, m_IconRenderer, sortingOrder + 1 );
		}
	}

	/// <summary>
	/// 使用マテリアル設定
	/// </summary>
	public override bool	SetMaterial( Material mat, bool isShare = false ) 
	{
		// The icon copies m_ViewMaterial only when the base accepted the material; a false result
		// leaves the icon unchanged.
		if( base.SetMaterial( mat, isShare ) ) {
			if( m_IconRenderer != null ) {
				if( isShare ) {
					m_IconRenderer.sharedMaterial = m_ViewMaterial;
				} else {
					// Unity's material property gives the icon its own instance, while
					// sharedMaterial uses the asset itself.
					m_IconRenderer.material = m_ViewMaterial;
				}
			}
			return true;
		}
		return false;
	}

	/// <summary>
	/// 色を更新
	/// </summary>
	public override void UpdateViewColor() 
	{
		base.UpdateViewColor();

		// アイコン
		if( m_IconRenderer != null ) {
			// Keeps the icon tinted with the same colour as the frame, such as the gray of a hint.
			m_IconRenderer.color = m_ViewColor;
		}
	}

	/// <summary>
	/// スケール更新
	/// </summary>
	public override void UpdateViewScale ()
	{
		// 処理無し
	}

	/// <summary>
	/// アイコン用イメージを設定する
	/// </summary>
	public void SetIconImage( Sprite sprite ) 
	{
		if( m_IconRenderer == null ) {
			return;
		}
		// Skips the assignment when the sprite is unchanged.
		if( m_IconRenderer.sprite == sprite ) {
			return;
		}

		m_IconRenderer.sprite = sprite;
	}
}
