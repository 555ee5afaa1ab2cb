/*
 * Places this object at one of nine anchor points of a rectangle plus an offset. It writes the
 * result through the first of an AppRenderer, a RectTransform or a plain Transform that it finds
 * on the object. The rectangle is either the screen size from DisplaySetting or one passed to
 * SetAnchorArea, and each public setter stores its value and reapplies the position at once. Start
 * applies the inspector settings a single time and then disables the component.
 */
using UnityEngine;

/// <summary>
/// RectTransformで位置調整を行う
/// </summary>
public class AppLayoutAnchor : MonoBehaviour
{
  private RectTransform m_RectTransform= null;//!< キャッシュ用
  private Transform m_Transform= null;//!< キャッシュ用
  private AppRenderer m_Renderer = null;//!< キャッシュ用
  /// <summary>
  /// Each cached getter looks the component up again on every access while it is missing, so a null
  /// result is never remembered.
  /// </summary>
  protected RectTransform ThisRectTransform
  {
    get
    {
      if(m_RectTransform == null)
      {
        m_RectTransform = gameObject.GetComponent<RectTransform>();
      }
      return m_RectTransform;
    }
  }
  protected Transform ThisTransform
  {
    get
    {
      if (m_Transform == null)
      {
        m_Transform = gameObject.GetComponent<Transform>();
      }
      return m_Transform;
    }
  }
  protected AppRenderer ThisRenderer
  {
    get
    {
      if (m_Renderer == null)
      {
        m_Renderer = gameObject.GetComponent<AppRenderer>();
      }
      return m_Renderer;
    }
  }

  /// <summary>
  /// アンカー
  /// </summary>
  public enum Anchor
  {
    //↓下
    BottomLeft,//左
    BottomCenter,//中央
    BottomRight,//右
    //↓中
    Left,//左
    Center,//中央
    Right,//右
    //↑↑↑上↑↑↑
    TopLeft,//左
    TopCenter,//中央
    TopRight,//右
  }

  /// <summary>
  /// The enum values run row by row from the bottom, so value % 3 gives the column and value / 3
  /// gives the row that UpdatePosition uses.
  /// </summary>
  [SerializeField] protected Anchor m_ViewAnchor = Anchor.BottomLeft;// !< アンカー

  [SerializeField,Header("アンカー範囲をスクリーン枠にするか")] protected bool m_AnchorAreaIsScreen = false;// !< アンカー範囲をスクリーン枠にする
  [SerializeField, Header("表示位置")] protected Vector3 m_ViewPosition = Vector3.zero;// !< アンカー範囲内での表示位置(アンカー位置 = (0.0))
  [SerializeField, Header("アンカー範囲")] protected Rect m_AnchorArea = new Rect();// !< アンカー範囲
  
  void Start()
  {
    if(m_AnchorAreaIsScreen)
    {//スクリーン枠
      SetAnchorAreaIsScreen();
    }
    else
    {//特定範囲に指定
      UpdatePosition();
    }
    this.enabled = false; 
  }

  /// <summary>
  /// アンカー範囲をスクリーン枠にする
  /// </summary> 
  public void SetAnchorAreaIsScreen()
  {
    m_AnchorArea = new Rect(Vector2.zero,new Vector2(DisplaySetting.ScreenWidth, DisplaySetting.ScreenHeight));
    m_AnchorAreaIsScreen = true;
    UpdatePosition();
  }
 
  /// <summary>
  /// アンカー範囲を設定する
  /// </summary> 
  public void SetAnchorArea(Rect rect)
  {
    m_AnchorArea = rect;
    m_AnchorAreaIsScreen = false;
    UpdatePosition();
  }

  /// <summary>
  /// 位置設定(アンカー位置 = (0.0))
  /// </summary> 
  public void SetPosition(Vector3 position)
  {
    m_ViewPosition = position;
    UpdatePosition();
  }

  /// <summary>
  /// アンカー設定
  /// </summary> 
  public void SetAnchor(Anchor anc)
  {
    m_ViewAnchor = anc;
    UpdatePosition();
  }


  /// <summary>
  /// 反映する
  /// </summary> 
  protected void UpdatePosition()
  {
    UpdatePosition(m_ViewPosition);
  }

  /// <summary>
  /// 反映する
  /// </summary> 
  protected virtual void UpdatePosition(Vector3 position)
  {
    int ancNum = (int)m_ViewAnchor;

    // Column and row each map to -1, 0 or +1 half-extents around the rectangle's x/y, so that
    // point acts as the rectangle's centre. For TopRight (8) in a 1280x720 area at (0,0), 8 % 3 =
    // 2 and 8 / 3 = 2, which gives an offset of (640, 360).
    position.x += m_AnchorArea.width * .5f * ((ancNum % 3) - 1) + m_AnchorArea.x;
    position.y += m_AnchorArea.height * .5f * ((ancNum / 3) - 1) + m_AnchorArea.y;

    if (ThisRenderer != null)
    {
      ThisRenderer.SetLocalPosition(position);
    }
    else if (ThisRectTransform != null)
    {
      ThisRectTransform.localPosition = position;
    }
    else if(ThisTransform != null)
    {
      // A bare Transform gets 1/100 of the value, the same 0.01 factor AppSpriteRenderer applies
      // to its display positions.
      ThisTransform.localPosition = position * 0.01f;
    }
  }
}
