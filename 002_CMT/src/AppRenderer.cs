/*
 * Base for drawable objects that buffer position, size, scale and colour changes and apply them
 * later in one pass. Each setter only stores a value and raises a pending flag. Every instance is
 * registered in a shared static AppExecuteList in Awake and removed in OnDestroy. The static
 * UpdateRenderer runs that list, so each node's Execute calls ViewUpdate, which hands the flagged
 * values to the subclass's abstract Update* methods. Sizes and positions are held in display
 * units, 100 times the Transform's local units, as SetFixedSize and SetWorldPosition show.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// レンダラー基底クラス
/// </summary>
public abstract class AppRenderer : MonoBehaviour, IAppExecuteListNode
{
  [SerializeField,Header("初期化時にスクリーンサイズ(ゲーム用)に表示をあわせる")]
  protected bool m_FixedScreenSizeOnAwake;
  [SerializeField, Header("初期化時にスクリーンサイズ(全画面)に表示をあわせる")]
  protected bool m_FixedTotalScreenSizeOnAwake;
  [SerializeField] protected CanvasOrderList.CanvasKind m_DefaultCanvasOrderKind;// !< 初期化時に設定するキャンバスの種類
  [SerializeField] protected int m_DefaultSortingOrder = 0;// !< 初期化時に設定するレンダラーのソートID番号
  protected CanvasOrderList.CanvasKind m_CanvasOrderKind;// !< キャンバスの種類
  protected int m_SortingOrder = 0;// !< レンダラーのソートID番号

  protected Vector2 m_TextureSize = Vector2.zero;// !< テクスチャのサイズ(編集専用)
  [SerializeField] protected Vector3 m_DefaultPosition = Vector3.zero;// !< 初期化時に設定する表示座標
  protected Vector3 m_ViewPosition = Vector3.zero;// !< 表示座標(編集専用)
  protected bool m_IsUpdatePosition = false;/// !< 表示座標の更新待ち

  [SerializeField] protected Vector2 m_DefaultSize = Vector2.one;// !< 初期化時に設定する表示サイズ
  protected Vector2 m_ViewSize = Vector2.one;// !< 表示サイズ(編集専用)
  protected bool m_IsUpdateSize = false;/// !< 表示サイズの更新待ち

  [SerializeField] protected Vector3 m_DefaultScale = Vector3.one;// !< 初期化時に設定する表示倍率
  protected Vector3 m_ViewScale = Vector3.one;// !< 表示倍率(編集専用)
  protected bool m_IsUpdateScale = false;/// !< 表示倍率の更新待ち
  protected bool m_IsFlip = false;

  [SerializeField] protected Color m_DefaultColor = Color.white;// !< 初期化時に設定するカラー
  /// <summary>
  /// Only its alpha takes part in the displayed colour, as the multiplier used in SetAlpha.
  /// </summary>
  protected Color m_BaseColor = Color.white;// !< ベースカラー	
  protected Color m_ViewColor = Color.white;// !< 表示カラー
  protected float m_ViewAlpha = 1.0f;// !< 表示アルファ値
  protected bool m_IsUpdateColor = false;/// !< カラーの更新待ち

  protected Material m_DefaultMaterial = null;// !< レンダラーのマテリアル
  protected Material m_ViewMaterial = null;// !< レンダラーのマテリアル

  protected Vector2 m_Pivot = new Vector2(0.5f, 0.5f);// !< ピボット

  private Transform m_Transform = null;// !< キャッシュ用のTransform
  /// <summary>
  /// Starts at -1 and is only read and written through GetListIndex and SetListIndex.
  /// </summary>
  private int m_ListIndex = -1;// !< リスト管理用インデックス

  public abstract Renderer ThisRenderer { get; }// !< レンダラーを取得する
  public abstract bool IsRendererEnable { set; }// !< レンダラーの有効設定
  public abstract bool IsTouchEnable { get; set; }// !< タッチの有効設定
  public abstract bool Is3DRender { get; }// !< 3D描画オブジェクトかどうか

  protected abstract void InitMaterial();// !< マテリアルの初期化
  public abstract void ReSetMaterial();// !< マテリアルの再設定
  public abstract void SetPivot(Vector2 pivot);// !< ピボットを設定する
  public abstract Sprite GetSprite();// !< スプライトを取得する
  public abstract void UpdateViewColor();// !< カラーの反映を行う
  public abstract void UpdateLocalPosition();// !< 座標の反映を行う
  public abstract void UpdateViewSize();// !< サイズの反映を行う
  public abstract void UpdateViewScale();// !< 倍率の反映を行う

  /// <summary>
  /// アプリレンダラーの更新
  /// </summary>
  public static void UpdateRenderer()
  {
    // Passes 0 as the time step; Execute in this class does not use it.
    m_RendererList.Execute(0);
  }

  /// <summary>
  /// リストに追加する
  /// </summary>
  private static void AddList(AppRenderer renderer)
  {
    m_RendererList.Add(renderer);
  }
  /// <summary>
  /// リストから削除する
  /// </summary>
  private static void RemoveList(AppRenderer renderer)
  {
    m_RendererList.Remove(renderer);
  }
  /// <summary>
  /// Shared by all AppRenderer instances and constructed with 512; Awake adds each instance and
  /// OnDestroy removes it.
  /// </summary>
  static AppExecuteList m_RendererList = new AppExecuteList(512);// !< 表示の更新リスト

  public CanvasOrderList.CanvasKind CanvasKind { get { return m_CanvasOrderKind; } }
  public int SortingOrder { get { return m_SortingOrder; } }

  /// <summary>
  /// 自身のトランスフォーム
  /// </summary>
  public Transform Trans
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

  /// <summary>
  /// Awakeしたタイミング
  /// </summary>
  public virtual void Awake()
  {
    AddList(this);//更新リストに登録

    SetDefault();

    // The full-screen option wins when both flags are set, and either one replaces the default
    // size that SetDefault has just queued.
    if (m_FixedTotalScreenSizeOnAwake)
    {//全画面に合わせる場合
      SetSize(DisplaySetting.TotalScreenWidth, DisplaySetting.TotalScreenHeight);
    }
    else if (m_FixedScreenSizeOnAwake)
    {//スクリーンに合わせる場合
      SetSize(DisplaySetting.ScreenWidth, DisplaySetting.ScreenHeight);
    }

    // After this the component stays disabled, and pending changes are applied only through
    // UpdateRenderer or ForcedUpdate.
    this.enabled = false;
  }

  protected virtual void OnDestroy()
  {
    RemoveList(this);//更新リストから削除
  }


  /// <summary>
  /// IAppExecuteListNode.Execute
  /// </summary>
  public virtual void Execute(float deltaTime)
  {
    ViewUpdate();
  }

  /// <summary>
  /// 強制的にViewの反映を行う
  /// </summary>
  public void ForcedUpdate()
  {
    ViewUpdate();
  }

  /// <summary>
  /// 表示の更新を反映する
  /// </summary>
  private void ViewUpdate()
  {
    // Changes are applied in the order scale, size, position, colour. A subclass may compute scale
    // from size and offset position by size, so position comes after size. Each flag is cleared
    // only after its apply call.
    if (m_IsUpdateScale)
    {
      UpdateViewScale();
      m_IsUpdateScale = false;
    }

    if (m_IsUpdateSize)
    {
      UpdateViewSize();
      m_IsUpdateSize = false;
    }

    if (m_IsUpdatePosition)
    {
      UpdateLocalPosition();
      m_IsUpdatePosition = false;
    }

    if (m_IsUpdateColor)
    {
      UpdateViewColor();
      m_IsUpdateColor = false;
    }
  }


  /// <summary>
  /// ペアレントを設定する
  /// </summary>
  public virtual void SetParent(Transform parent)
  {
    Trans.SetParent(parent, false);
  }

  /// <summary>
  /// 初期化時に設定するソートIDを設定する
  /// </summary>
  public void SetDefaultSortingOrder(CanvasOrderList.CanvasKind canvasOrderKind, int sortingOrder)
  {
    m_DefaultCanvasOrderKind = canvasOrderKind;
    m_DefaultSortingOrder = sortingOrder;
    SetSortingOrder(m_DefaultCanvasOrderKind, m_DefaultSortingOrder);
  }

  /// <summary>
  /// Changes only the canvas kind and keeps the current sort order; SetSortingOrder(int) does the
  /// opposite.
  /// </summary>
  public void SetSortingCanvas(CanvasOrderList.CanvasKind canvasOrderKind)
  {
    SetSortingOrder(canvasOrderKind, m_SortingOrder);
  }


  /// <summary>
  /// レンダラーのソートIDを設定する
  /// </summary>
  public void SetSortingOrder(int sortingOrder)
  {
    SetSortingOrder(m_CanvasOrderKind, sortingOrder);
  }

  /// <summary>
  /// デフォルトのソートIDで再設定する
  /// </summary>
  public void ReSetSortingOrder()
  {
    SetSortingOrder(m_DefaultCanvasOrderKind, m_DefaultSortingOrder);
  }

  /// <summary>
  /// レンダラーのソートIDとレイヤーを設定する
  /// </summary>
  public virtual void SetSortingOrder(CanvasOrderList.CanvasKind canvasOrderKind, int sortingOrder)
  {
    m_CanvasOrderKind = canvasOrderKind;
    m_SortingOrder = sortingOrder;

    // Both values are stored before the layer call, so CanvasKind and SortingOrder report the
    // requested pair.
    CanvasOrderList.SetObjectSortingLayer(canvasOrderKind, ThisRenderer, sortingOrder);             
  }

  /// <summary>
  /// デフォルトに戻す
  /// </summary>
  public virtual void SetDefault()
  {
    // InitMaterial must run first so that ReSetMaterial has a default material to restore.
    InitMaterial();

    ReSetMaterial();

    //ソートID
    SetSortingOrder(m_DefaultCanvasOrderKind, m_DefaultSortingOrder);
    //位置
    SetLocalPosition(m_DefaultPosition);
    //画像
    SetSprite(GetSprite());
    //サイズ
    SetSize(m_DefaultSize);
    //スケール
    SetScale(m_DefaultScale);

    //カラー
    SetColor(m_DefaultColor);
    // SetColor above still used the old base alpha. Setting the base colour and then calling
    // SetBaseAlpha recomputes the displayed alpha from the default one, e.g. a default alpha of
    // 0.5 with a view alpha of 1 gives 0.5.
    m_BaseColor = m_DefaultColor;
    SetBaseAlpha(m_DefaultColor.a);
  }

  /// <summary>
  /// マテリアルを設定する
  /// mat == null の場合はデフォルトのマテリアルに戻す
  /// </summary>
  /// <param name="mat"> 設定するマテリアル </param>
  /// /// <param name="isShare"> マテリアルの複製を行わない </param>
  public virtual bool SetMaterial(Material mat, bool isShare = false)
  {
    // The default material is initialised lazily here; without one no material can be set, so the
    // call returns false.
    if (m_DefaultMaterial == null)
    {
      InitMaterial();
    }
    if (m_DefaultMaterial == null)
      return false;

    // Returns false when the material is unchanged. A true result tells an override that it must
    // push m_ViewMaterial to its renderer, which this base class does not do.
    if (m_ViewMaterial == mat)
    {
      return false;
    }

    m_ViewMaterial = mat;
    return true;
  }

  /// <summary>
  /// 初期化時に使用するRGBカラーを設定する
  /// </summary>
  public void SetDefaultColor(Color col)
  {
    // Only RGB is copied; the default alpha changes only through SetDefaultAlpha.
    m_DefaultColor.r = col.r;
    m_DefaultColor.g = col.g;
    m_DefaultColor.b = col.b;

    SetColor(m_DefaultColor);
  }

  /// <summary>
  /// 初期化時に使用するアルファ値を設定する
  /// </summary>
  /// <param name="alpha"> アルファ値(0〜） </param>
  public void SetDefaultAlpha(float alpha)
  {
    m_DefaultColor.a = alpha;

    // SetColor applies the new RGB, and SetBaseAlpha then makes the default alpha the multiplier
    // for the displayed alpha.
    SetColor(m_DefaultColor);
    SetBaseAlpha(m_DefaultColor.a);
  }

  /// <summary>
  /// 色設定(RGBのみ)
  /// </summary>
  public void SetColor255(float r, float g, float b)
  {
    // Takes channels in the 0–255 range, e.g. (255, 128, 0) becomes (1, 0.502, 0), and keeps the
    // current view alpha.
    SetColor(new Color(r / 255f, g / 255f, b / 255f, m_ViewAlpha));
  }
  /// <summary>
  /// 色設定
  /// </summary>
  public void SetColor(Color col)
  {
    m_ViewColor = col;
    // The alpha of col is discarded: SetAlpha rebuilds it as base alpha times view alpha and
    // raises the colour flag.
    SetAlpha(m_ViewAlpha);
  }

  /// <summary>
  /// 色とアルファ値をリセットする
  /// </summary>
  public void ReSetColor()
  {
    SetColor(m_DefaultColor);
  }

  /// <summary>
  /// 色を取得する
  /// </summary>
  public Color GetColor()
  {
    return m_ViewColor;
  }

  /// <summary>
  /// ベースアルファ設定
  /// </summary>
  public void SetBaseAlpha(float alpha)
  {
    m_BaseColor.a = alpha;
    SetAlpha(m_ViewAlpha);
  }

  /// <summary>
  /// アルファ値設定
  /// </summary>
  public void SetAlpha(float alpha)
  {
    m_ViewAlpha = alpha;

    // A base alpha of 0.5 and an alpha of 0.8 give a displayed alpha of 0.4; nothing here clamps
    // the value.
    m_ViewColor.a = m_BaseColor.a * m_ViewAlpha;

    m_IsUpdateColor = true;
  }

  /// <summary>
  /// アルファ値取得
  /// </summary>
  public float GetAlpha()
  {
    return m_ViewAlpha;
  }

  /// <summary>
  /// スプライトを設定する
  /// </summary>
  public virtual void SetSprite(Sprite sprite, bool isFixedSize = false)
  {
    //テクスチャのサイズを算出
    if (sprite == null)
    {
      m_TextureSize = Vector2.zero;
    }
    else
    {
      // Bounds are in world units, so a 256x128-pixel sprite at 100 pixels per unit gives
      // 2.56x1.28.
      Vector3 size = sprite.bounds.size;
      m_TextureSize = new Vector2(size.x, size.y);
    }

    if (isFixedSize)
    {
      // SetFixedSize turns the texture size into display units, e.g. 2.56x1.28 becomes 256x128.
      SetFixedSize();
    }
    else
    {
      // Re-sets the current size so that the size flag is raised and scale is recomputed against
      // the new texture. The int casts drop fractions, e.g. 100.7 becomes 100.
      SetSize((int)m_ViewSize.x, (int)m_ViewSize.y);
    }
  }

  /// <summary>
  /// イメージタイプを設定する
  /// </summary>
  public virtual void SetImageType(Image.Type type)
  {
  }

  /// <summary>
  /// 初期化時に設定するローカル座標を設定する
  /// </summary>
  /// <param name="position"> ローカル座標 </param>
  public void SetDefaultPosition(Vector3 position)
  {
    m_DefaultPosition = position;

    SetLocalPosition(m_DefaultPosition);
  }

  /// <summary>
  /// ローカル座標を設定する
  /// </summary>
  public void SetLocalPosition(float x, float y, float z)
  {
    SetLocalPosition(new Vector3(x, y, z));
  }

  /// <summary>
  /// ローカル座標を設定する
  /// </summary>
  public void SetLocalPosition(Vector3 pos)
  {
    m_ViewPosition = pos;
    m_IsUpdatePosition = true;
  }

  /// <summary>
  /// ローカル座標を取得する
  /// </summary>
  public Vector3 GetLocalPosition()
  {
    return m_ViewPosition;
  }

  /// <summary>
  /// ワールド座標を設定する
  /// </summary>
  public void SetWorldPosition(Vector3 position)
  {
    // Unity converts the world position through the parent. The resulting local position times 100
    // is stored, which keeps the view position in display units for later position updates.
    Trans.position = position;
    SetLocalPosition(Trans.localPosition * 100);
  }

  /// <summary>
  /// 初期化時に設定する表示サイズを設定する
  /// </summary>
  /// <param name="size"> 表示サイズ </param>
  public void SetDefaultSize(Vector2 size)
  {
    m_DefaultSize = size;

    SetSize(size);
  }

  /// <summary>
  /// テクスチャのサイズに固定する
  /// </summary>
  public virtual void SetFixedSize()
  {
    SetSize((int)(m_TextureSize.x * 100f), (int)(m_TextureSize.y * 100f));
  }

  /// <summary>
  /// 表示サイズを設定する
  /// </summary>
  public void SetSize(int width, int height)
  {
    SetSize(new Vector2(width, height));
  }

  /// <summary>
  /// 表示サイズを設定する
  /// </summary>
  public void SetSize(Vector2 size)
  {
    m_ViewSize = size;
    m_IsUpdateSize = true;
  }

  /// <summary>
  /// 表示サイズを取得する
  /// </summary>
  public Vector2 GetSize()
  {
    return m_ViewSize;
  }

  /// <summary>
  /// 初期化時に設定する表示倍率を設定する
  /// </summary>
  public void SetDefaultScale(float scale)
  {
    SetDefaultScale(new Vector3(scale, scale, scale));
  }

  /// <summary>
  /// 初期化時に設定する表示倍率を設定する
  /// </summary>
  public void SetDefaultScale(Vector3 scale)
  {
    m_DefaultScale = scale;

    SetScale(scale);
  }

  /// <summary>
  /// 表示倍率を設定する
  /// </summary>
  public void SetScale(float scale)
  {
    SetScale(new Vector3(scale, scale, scale));
  }

  /// <summary>
  /// 表示倍率を設定する
  /// </summary>
  public void SetScale(Vector3 scale)
  {
    m_ViewScale = scale;
    m_IsUpdateScale = true;
  }

  /// <summary>
  /// 表示倍率を取得する
  /// </summary>
  public Vector3 GetScale()
  {
    return m_ViewScale;
  }

  /// <summary>
  /// Mirroring is done in the scale update, so only the scale flag is raised.
  /// </summary>
  public void SetFlip(bool isFlip)
  {
    m_IsFlip = isFlip;
    m_IsUpdateScale = true;
  }


  /// <summary>
  /// リスト管理用インデックスを取得する
  /// </summary>
  public int GetListIndex()
  {
    return m_ListIndex;
  }

  /// <summary>
  /// リスト管理用インデックスを設定する
  /// </summary>
  public void SetListIndex(int index)
  {
    m_ListIndex = index;
  }

}
