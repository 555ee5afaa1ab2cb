/*
 * Shows one scenario object, either a character sprite or a particle effect, and drives its fade,
 * move, scale and quake animators. A sprite arrives through a coroutine that loads an asset
 * bundle, applies the sprite and then unloads the bundle; LoadSprite and Delete both cancel any
 * load still running. Placement adds an anchor-derived offset to the requested position. Draw
 * order adds focus and front bonuses to a stored base order. Both are recomputed from stored state
 * whenever one input changes. The effect child is found lazily and receives the fade, order and
 * skip calls too.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class AdvObject : MonoBehaviour
{
    public enum ViewAnchor : byte
    {
        Left = 0,
        Center,
        Right
    }

    /// <summary> フォーカスがFOCUSONのときに加算するレイヤー </summary>
    public const int FOCUS_BASE_SORTING_ORDER = 5;
    /// <summary>
    /// Added while the object is front and stacks with the focus bonus, so base 25 with both set
    /// draws at 25 + 5 + 26 = 56.
    /// </summary>
    public const int FRONT_BASE_SORTING_ORDER = 26;

    /// <summary>
    /// Placement and flip go to this renderer, while fade, move and scale are bound to
    /// m_ViewRenderer in Awake.
    /// </summary>
    [SerializeField] private AppRenderer m_PositionRenderer = null;
    [SerializeField] private AppRenderer m_ViewRenderer = null;
    [SerializeField] private FadeAnimation m_FadeAnimation = null;
    [SerializeField] private MoveAnimation m_MoveAnimation = null;
    [SerializeField] private ScaleAnimation m_ScaleAnimation = null;
    [SerializeField] private AdvQuakeAnimation m_QuakeAnimation = null;

    [SerializeField] Transform m_SpriteParent = null;

    private AdvObject.ViewAnchor m_ViewAnchor = AdvObject.ViewAnchor.Center;
    private Vector2 m_ViewOffset = Vector2.zero;
    /// <summary>
    /// Stays 0 until SetViewAnchor changes the anchor, since that is the only caller passing a real
    /// width.
    /// </summary>
    private int m_ViewScreenWidth;

    /// <summary>
    /// Raw requested position, kept without offset so a later anchor or size change can re-place
    /// the object from the same input.
    /// </summary>
    private Vector2 m_ViewPosition = Vector2.zero;
    private Vector2 m_ViewSize = Vector2.one;

    /// <summary>
    /// Order without bonuses; SetOrderLayer always starts from it, so toggling focus or front never
    /// accumulates.
    /// </summary>
    private int m_BaseSortingOrder = 0;
    private bool m_IsForcus = false;
    private bool m_IsFront = false;

    /// <summary>
    /// 文字列から表示基点を取得 (失敗時はCenter)
    /// </summary>
    public static AdvObject.ViewAnchor ViewAnchorParse(string text)
    {
        // Null, empty or unknown names throw and yield Center, and matching is case-sensitive, so
        // "left" gives Center; a numeric string such as "7" parses to an undefined value that
        // CalculateViewOffset treats like Center.
        try
        {
            return (AdvObject.ViewAnchor)Enum.Parse(typeof(AdvObject.ViewAnchor), text);
        }
        catch (Exception e)
        {
            Log.i(" ViewAnchorParse Error:" + e.ToString());
        }
        return AdvObject.ViewAnchor.Center;
    }

    private AppParticleRenderer m_ParticleRenderer = null;
    private AppParticleRenderer ParticleRenderer
    {
        get
        {
            // Cached after the first hit; while no effect exists under m_SpriteParent the search
            // repeats on every access.
            if (m_ParticleRenderer != null) return m_ParticleRenderer;
            if (m_SpriteParent != null)
            {
                m_ParticleRenderer = m_SpriteParent.GetComponentInChildren<AppParticleRenderer>();
            }
            return m_ParticleRenderer;
        }
    }

    private IEnumerator m_LoadEnumerator = null;
    private AssetBundleLoader m_Loader = null;
    private bool m_IsLoadCancel = false;
    /// <summary>
    /// Lookup key for the viewer, set through SetObjectId right after instantiation.
    /// </summary>
    public int m_ObjectId { get; private set; }

    /// <summary> 表示しているか </summary>
    public bool IsShowing
    {
        get
        {
            if (m_ViewRenderer == null) return false;
            // An object faded fully out has alpha 0 and counts as not showing.
            return m_ViewRenderer.GetAlpha() > 0.0f;
        }
    }

    /// <summary> フェードアニメーション中か </summary>
    public bool IsPlayingFade
    {
        get
        {
            bool isPlayingFade = false;
            if (m_FadeAnimation == null)
            {
                isPlayingFade = false;
            }
            else
            {
                isPlayingFade = m_FadeAnimation.IsPlaying;
            }
            AppParticleRenderer effect = ParticleRenderer;
            if (effect != null)
            {
                // True while either the sprite fade or the effect's own fade runs; the viewer
                // waits on this before deleting.
                isPlayingFade = effect.IsPlayingFade || isPlayingFade;
            }
            return isPlayingFade;
        }
    }

    private void Awake()
    {
        // The quake animator is not bound here; it finds its renderer in its own Awake.
        if (m_FadeAnimation != null)
        {
            m_FadeAnimation.AddTargetImage(m_ViewRenderer);
        }

        if (m_MoveAnimation != null)
        {
            m_MoveAnimation.SetTarget(m_ViewRenderer);
        }

        if (m_ScaleAnimation != null)
        {
            m_ScaleAnimation.SetTarget(m_ViewRenderer);
        }

        m_BaseSortingOrder = 0;
        m_IsForcus = false;
        m_IsFront = false;
    }


    /// <summary>
    /// 破壊
    /// </summary>
    public void Delete()
    {
        // ロード中断
        CancelLoadSprite();

        // アニメ停止
        if (m_FadeAnimation != null)
        {
            m_FadeAnimation.Stop();
        }

        if (m_MoveAnimation != null)
        {
            m_MoveAnimation.Stop();
        }

        if (m_ScaleAnimation != null)
        {
            m_ScaleAnimation.Stop();
        }

        if (m_QuakeAnimation != null)
        {
            m_QuakeAnimation.Stop();
        }

        // The preceding cancel releases the loader's bundle and each Stop runs, the quake one
        // restoring its rest position, before the GameObject goes.
        Destroy(gameObject);
    }

    public void SetObjectId(int _id)
    {
        m_ObjectId = _id;
    }

    /// <summary>
    /// 画像を読み込み
    /// </summary>
    /// <param name="path">画像ファイルのパス</param>
    /// <param name="sprName">Sprite名</param>
    public void LoadSprite(string path, string sprName)
    {
        // Cancelling first means only the newest request can set the sprite; the enumerator is
        // kept so a later cancel can stop it.
        CancelLoadSprite();
        m_LoadEnumerator = OnLoadChara(path, sprName);
        StartCoroutine(m_LoadEnumerator);
    }

    private IEnumerator OnLoadChara(string path, string sprName)
    {
        // Stored so CancelLoadSprite can release it when a new request or Delete interrupts the
        // load.
        var loader = new AssetBundleLoader();
        m_Loader = loader;
        var wait = new WaitForEndOfFrame();
        loader.Init(Path.GetDirectoryName(path), Path.GetFileName(path));
        while (loader.IsLoading)
        {
            yield return wait;
        }
        // ロード終了、Sprite取得
        var spr = loader.LoadSprite(sprName);
        yield return wait;
        SetSprite(spr);
        yield return wait;
        loader.UnLoad();
        m_Loader = null;
        // m_Loader is already null here, so this only forgets the enumerator and no second UnLoad
        // happens.
        CancelLoadSprite();
    }
    /// <summary>
    /// ロード中断
    /// </summary>
    public void CancelLoadSprite()
    {
        if (m_LoadEnumerator != null)
        {
            StopCoroutine(m_LoadEnumerator);
        }
        m_LoadEnumerator = null;
        if (m_Loader != null)
        {
            // A load still under way holds no bundle reference yet, so only a finished one is released.
            if (m_Loader.IsInitialized) m_Loader.UnLoad();
            m_Loader = null;
        }
    }

    /// <summary>
    /// Sprite設定
    /// </summary>
    public void SetSprite(Sprite sprite)
    {
        if (m_ViewRenderer == null) return;
        m_ViewRenderer.SetSprite(sprite, false);
    }

    public void AddEffect(AppParticleRenderer effect)
    {
        if (effect == null || m_SpriteParent == null) return;
        // Overwrites the lazily found cache, so later fade, order and skip calls use this effect.
        m_ParticleRenderer = effect;
        m_ParticleRenderer.SetParent(m_SpriteParent);
    }

    public void AddObject(GameObject obj)
    {
        if (obj == null || m_SpriteParent == null) return;

        obj.transform.SetParent(m_SpriteParent, false);
    }

    public void SetDefaultSortingOrder(int order)
    {
        if (m_ViewRenderer == null) return;
        SetDefaultLayer(m_ViewRenderer.CanvasKind, order);
    }
    public void SetDefaultLayer(CanvasOrderList.CanvasKind kind, int order)
    {
        if (m_ViewRenderer == null) return;

        m_BaseSortingOrder = order;
        m_ViewRenderer.SetDefaultSortingOrder(kind, order);
        // The current focus and front bonuses are reapplied on top of the new base.
        SetOrderLayer(order);

        // The effect gets the plain base order, without focus or front bonuses.
        SetEffectOrderLayer(kind, order);
    }

    private void SetOrderLayer(int order)
    {
        if (m_ViewRenderer == null) return;
        // Example: base 27, focused and not front gives 27 + 5 = 32; FocusOff returns it to 27.
        if (m_IsForcus)
        {
            order += FOCUS_BASE_SORTING_ORDER;
        }
        if (m_IsFront)
        {
            order += FRONT_BASE_SORTING_ORDER;
        }
        m_ViewRenderer.SetSortingOrder(order);
    }

    private void SetEffectOrderLayer(CanvasOrderList.CanvasKind kind, int order)
    {
        AppParticleRenderer effect = ParticleRenderer;
        if (effect == null) return;
        effect.SetSortingOrder(kind, order);
    }

    /// <summary>
    /// フォーカス
    /// </summary>
    public void FocusOn()
    {
        if (m_ViewRenderer == null) return;
        // Focus changes tint and order together, white and raised here, gray and base in FocusOff.
        m_ViewRenderer.SetColor(Color.white);
        m_IsForcus = true;
        SetOrderLayer(m_BaseSortingOrder);
    }

    /// <summary>
    /// フォーカス解除
    /// </summary>
    public void FocusOff()
    {
        if (m_ViewRenderer == null) return;
        m_ViewRenderer.SetColor(Color.gray);
        m_IsForcus = false;
        SetOrderLayer(m_BaseSortingOrder);
    }

    public void SetFrontCanvas()
    {
        m_IsFront = true;
        SetOrderLayer(m_BaseSortingOrder);
    }

    public void ResetCanvas()
    {
        m_IsFront = false;
        SetOrderLayer(m_BaseSortingOrder);
    }

    /// <summary>
    /// 表示領域のサイズを設定
    /// </summary>
    public void SetViewSize(Vector2 size)
    {
        m_ViewSize = size;
        if (m_ViewRenderer != null)
        {
            m_ViewRenderer.SetSize(size);
        }

        // The offset depends on the size, so it is recomputed with the stored width and the object
        // is placed again.
        CalculateViewOffset(m_ViewScreenWidth);
        SetViewPosition(m_ViewPosition);
    }

    /// <summary>
    /// 表示基点を設定
    /// </summary>
    public void SetViewAnchor(AdvObject.ViewAnchor anchor, int screenWidth)
    {
        // Returns before the width is stored when the anchor is unchanged, so a new screen width
        // alone does not move the object.
        if (m_ViewAnchor == anchor) return;

        m_ViewAnchor = anchor;

        CalculateViewOffset(screenWidth);
        SetViewPosition(m_ViewPosition);
    }

    /// <summary>
    /// 表示位置を設定
    /// </summary>
    public void SetViewPosition(Vector3 position)
    {
        // Only x and y are kept; z is dropped by the Vector2 field.
        m_ViewPosition = position;
        if (m_PositionRenderer == null) return;
        var x = m_ViewPosition.x + m_ViewOffset.x;
        var y = m_ViewPosition.y + m_ViewOffset.y;
        m_PositionRenderer.SetLocalPosition(x, y, 0.0f);
    }

    /// <summary>
    /// 表示位置を計算
    /// </summary>
    private void CalculateViewOffset(int screenWidth)
    {
        m_ViewScreenWidth = screenWidth;
        var offsetX = 0.0f;
        // Y offset is (view height − screen height) / 2; for example, height 600 against a screen
        // height of 1000 gives −200.
        var offsetY = (m_ViewSize.y - DisplaySetting.ScreenHeight) * 0.5f;
        switch (m_ViewAnchor)
        {
            case ViewAnchor.Left:
                // Left gives (view width − screen width) / 2, so 400 wide in 1080 gives −340;
                // Right mirrors this at +340; Center keeps 0.
                offsetX = (m_ViewSize.x - m_ViewScreenWidth) * 0.5f;
                break;
            case ViewAnchor.Right:
                offsetX = (m_ViewScreenWidth - m_ViewSize.x) * 0.5f;
                break;
            default:
                break;
        }
        m_ViewOffset.x = offsetX;
        m_ViewOffset.y = offsetY;
    }

    /// <summary>
    /// フェード
    /// </summary>
    public void Fade(bool isFadeOut, float time)
    {
        if (m_FadeAnimation == null) return;
        m_FadeAnimation.Play(isFadeOut, time, 1.0f, 1, 0.0f);
    }

    public void FadeEffect(bool isFadeOut, float time)
    {
        AppParticleRenderer effect = ParticleRenderer;
        if (effect == null) return;
        effect.Fade(isFadeOut, time);
    }

    /// <summary>
    /// 移動
    /// </summary>
    public void Move(float addX, float addY, float time)
    {
        if (m_MoveAnimation == null) return;
        m_MoveAnimation.MoveByTime(addX, addY, time, null);
    }

    /// <summary>
    /// スケール
    /// </summary>
    public void Scale(float scaleX, float scaleY, float time)
    {
        if (m_ScaleAnimation == null) return;
        m_ScaleAnimation.ScaleByTime(new Vector3(scaleX, scaleY, 1.0f), time, null);
    }

    /// <summary>
    /// 反転
    /// </summary>
    /// <param name="isFlip">反転するか</param>
    public void Flip(bool isFlip)
    {
        if (m_PositionRenderer == null) return;
        m_PositionRenderer.SetFlip(isFlip);
    }

    /// <summary>
    /// 画面を揺らす
    /// </summary>
    /// <param name="quakeType">揺らし方</param>
    /// <param name="force">揺らす力</param>
    /// <param name="time">時間</param>
    /// <param name="count">回数</param>
    public void Quake(AdvQuakeAnimation.QuakeType quakeType, float force, float time, int count)
    {
        if (m_QuakeAnimation == null) return;
        // Stopping first puts the target back at rest, so Play records the true rest position
        // instead of a mid-shake one.
        StopQuake();
        m_QuakeAnimation.Play(quakeType, force, time, count);
    }

    /// <summary>
    /// 揺らすのを停止する
    /// </summary>
    public void StopQuake()
    {
        if (m_QuakeAnimation == null) return;
        m_QuakeAnimation.Stop();
    }

    /// <summary>
    /// アニメーション時間をスキップする
    /// </summary>
    public void SkipTime(float skipTime)
    {
        // A zero skip is ignored; otherwise the same amount goes to each animator present and to
        // the effect.
        if (skipTime == 0) return;
        if (m_FadeAnimation != null)
        {
            m_FadeAnimation.SkipTime(skipTime);
        }
        if (ParticleRenderer != null)
        {
            ParticleRenderer.SkipTime(skipTime);
        }
        if (m_MoveAnimation != null)
        {
            m_MoveAnimation.SkipTime(skipTime);
        }
        if (m_ScaleAnimation != null)
        {
            m_ScaleAnimation.SkipTime(skipTime);
        }
        if (m_QuakeAnimation != null)
        {
            m_QuakeAnimation.SkipTime(skipTime);
        }
    }
}
