/*
 * Implements AppRenderer on a SpriteRenderer. Buffered size and scale become the Transform's
 * localScale, and position becomes localPosition at 1/100 with a pivot offset. Colour, sprite and
 * material go to the SpriteRenderer. Members that touch the renderer go through ThisRenderer
 * first, which fetches the component when the field is empty, and they return quietly when there
 * is none.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// SpriteRendererを使用したレンダラー
/// </summary>
public class AppSpriteRenderer : AppRenderer
{
  [SerializeField] protected SpriteRenderer m_Renderer; //!< スプライトレンダラー

  [SerializeField]
  private bool m_TouchEnable = false;

  public override Renderer ThisRenderer
  {
    get
    {
      if (m_Renderer == null)
      {
        m_Renderer = gameObject.GetComponent<SpriteRenderer>();
      }

      return m_Renderer;
    }
  }

  public override bool IsRendererEnable
  {
    set
    {
      // Uses the field directly, so it has no effect until the field is assigned in the inspector
      // or by an earlier ThisRenderer access.
      if(m_Renderer != null)
      {
        m_Renderer.enabled = value;
      }
    }
  }

  public override bool IsTouchEnable
  {
    get
    {
      return m_TouchEnable;
    }
    set
    {
      m_TouchEnable = value;
    }
  }

  public override bool Is3DRender
  {
    get { return true; }
  }

  /// <summary>
  /// 画像設定
  /// </summary>
  public override void SetSprite(Sprite sprite, bool isFixedSize = false)
  {
    base.SetSprite(sprite, isFixedSize);

    if (ThisRenderer == null)
    {
      return;
    }

    if (m_Renderer.sprite == sprite)
    {
      return;
    }

    m_Renderer.sprite = sprite;
  }

  /// <summary>
  /// 画像を取得する
  /// </summary>
  public override Sprite GetSprite()
  {
    if (ThisRenderer == null)
    {
      return null;
    }

    return m_Renderer.sprite;
  }

  /// <summary>
  /// マテリアルを初期化する
  /// </summary>
  protected override void InitMaterial()
  {
    if (ThisRenderer == null)
    {
      return;
    }

    if (m_DefaultMaterial != null)
    {
      return;
    }

    // Runs only once: the first shared material found becomes both the default material and the
    // view material.
    m_DefaultMaterial = ThisRenderer.sharedMaterial;
    m_ViewMaterial = m_DefaultMaterial;
  }
  /// <summary>
  /// マテリアルを設定する
  /// mat == null の場合はデフォルトのマテリアルに戻す
  /// </summary>
  /// <param name="mat"> 設定するマテリアル </param>
  /// /// <param name="isShare"> マテリアルの複製を行わない </param>
  public override bool SetMaterial(Material mat, bool isShare = false)
  {
    if (!base.SetMaterial(mat, isShare))
    {
      return false;
    }

    if (ThisRenderer == null)
    {//処理用のマテリアル設定
      return false;
    }

    // With isShare the material goes to sharedMaterial; otherwise it is assigned through
    // Renderer.material.
    if (isShare)
    {
      ThisRenderer.sharedMaterial = m_ViewMaterial;
    }
    else
    {
      ThisRenderer.material = m_ViewMaterial;
    }

    return true;
  }

  /// <summary>
  /// デフォルトマテリアルに戻す
  /// </summary>
  public override void ReSetMaterial()
  {
    if (m_DefaultMaterial == null)
    {
      return;
    }

    // Passes isShare so the default goes back onto sharedMaterial; SetMaterial returns early when
    // it is already the view material.
    SetMaterial(m_DefaultMaterial, true);
  }

  /// <summary>
  /// カラーの反映を行う
  /// </summary>
  public override void UpdateViewColor()
  {
    if (ThisRenderer == null)
    {
      return;
    }

    m_Renderer.color = m_ViewColor;
  }

  /// <summary>
  /// ピボットを設定する
  /// </summary>
  public override void SetPivot(Vector2 pivot)
  {
    m_Pivot = pivot;
    m_IsUpdatePosition = true;
  }

  /// <summary>
  /// 座標の反映を行う
  /// </summary>
  public override void UpdateLocalPosition()
  {
    Vector3 position = m_ViewPosition;

    // The sprite is placed as if centred, so the pivot shifts it by part of the size. Pivot (0, 0)
    // with size 200x100 adds (100, 50), which becomes (1.0, 0.5) local units after the 0.01
    // factor.
    position.x += (0.5f - m_Pivot.x) * m_ViewSize.x;
    position.y += (0.5f - m_Pivot.y) * m_ViewSize.y;

    Trans.localPosition = position * 0.01f;
  }

  /// <summary>
  /// サイズの反映を行う
  /// </summary>
  public override void UpdateViewSize()
  {
    UpdateViewScale();
    // Size is realised through localScale, so after applying it here the scale flag is cleared to
    // avoid a second identical write.
    m_IsUpdateScale = false;
  }

  /// <summary>
  /// 倍率の反映を行う
  /// </summary>
  public override void UpdateViewScale()
  {
    float scaleX = m_ViewScale.x;
    if (m_TextureSize.x > 0)
    {
      // Scale stretches the sprite to the display size: a texture 2.56 units wide shown 512 wide
      // at scale 1 gives 512 / 2.56 * 0.01 = 2.0. With no texture, the raw scale is used.
      scaleX *= m_ViewSize.x / m_TextureSize.x * 0.01f;
    }

    float scaleY = m_ViewScale.y;
    if (m_TextureSize.y > 0)
    {
      scaleY *= m_ViewSize.y / m_TextureSize.y * 0.01f;
    }

    if (m_IsFlip)
    {
      // Flipping mirrors only the X axis.
      scaleX = -scaleX;
    }

    Trans.localScale = new Vector3(scaleX, scaleY, m_ViewScale.z);
  }
}
