/*
 * Singleton view that hosts objects shown while an item is used. Static helpers move renderers
 * onto its sorting canvas, or reparent renderers and transforms under the view itself or one of
 * its numbered child parents. On and Off run its fade animation. Each static helper returns
 * silently when its argument or the instance is missing. The fade image blocks raycasts while a
 * fade plays and is hidden again when a fade started by Off ends.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// アイテム使用時に表示するビュー
/// </summary>
public class ItemUsedView : SingletonMonoBehaviour<ItemUsedView>
{
    /// <summary>
    /// Cached by ThisTransform on first access.
    /// </summary>
    private Transform m_Transform;
    [SerializeField]
    private Image m_FadeImage;
    [SerializeField]
    private FadeAnimation m_FadeAnimation;

    [SerializeField]
    private Transform[] m_ViewParents;

    /// <summary>
    /// Last fade direction requested; SetFade skips a request equal to it, so repeated On or Off
    /// calls do not restart the animation.
    /// </summary>
    private bool m_IsFadeOut;

    #region static methods

    /// <summary>
    /// Canvasの種別
    /// </summary>
    public static CanvasOrderList.CanvasKind CanvasKind
    {
        get
        {
            return CanvasOrderList.CanvasKind.ItemUsedArea;
        }
    }


    public static void ChangeObjectLayer(AppRenderer renderer)
    {
        if (renderer == null)
        {
            return;
        }

        renderer.SetSortingCanvas(CanvasKind);
    }

    /// <summary>
    /// A negative index, a missing parent list or an index past its end all fall back to this
    /// view's own transform; index 1 with a single parent entry lands on the root.
    /// </summary>
    public static void ChangeObjectParent(AppRenderer renderer, int index = -1)
    {
        if (renderer == null)
        {
            return;
        }
        if (instance == null)
        {
            return;
        }
        if (index < 0)
        {
            renderer.SetParent(instance.ThisTransform);
            return;
        }
        if (instance.m_ViewParents == null || instance.m_ViewParents.Length <= index)
        {
            renderer.SetParent(instance.ThisTransform);
            return;
        }

        renderer.SetParent(instance.m_ViewParents[index]);
    }

    /// <summary>
    /// Same fallback rules as the renderer overload; SetParent with false keeps local position,
    /// rotation and scale, so the world placement can change.
    /// </summary>
    public static void ChangeObjectParent(Transform trans, int index = -1)
    {
        if (trans == null)
        {
            return;
        }
        if (instance == null)
        {
            return;
        }
        if (index < 0)
        {
            trans.SetParent(instance.ThisTransform, false);
            return;
        }
        if (instance.m_ViewParents == null || instance.m_ViewParents.Length <= index)
        {
            trans.SetParent(instance.ThisTransform, false);
            return;
        }

        trans.SetParent(instance.m_ViewParents[index], false);
    }

    /// <summary>
    /// On passes false to SetFade and Off passes true; the argument is the isFadeOut flag.
    /// </summary>
    public static void On()
    {
        if (instance == null)
        {
            return;
        }
        instance.SetFade(false);
    }

    public static void Off()
    {
        if (instance == null)
        {
            return;
        }

        instance.SetFade(true);
    }

    #endregion

    #region properties

    public Transform ThisTransform
    {
        get
        {
            if (m_Transform == null)
            {
                m_Transform = this.gameObject.transform;
            }
            return m_Transform;
        }
    }

    #endregion

    #region event

    /// <summary>
    /// 初期化
    /// </summary>
    protected override void Initialize()
    {
        if (m_FadeAnimation != null && m_FadeImage != null)
        {
            m_FadeAnimation.AddTargetImage(m_FadeImage.GetComponent<AppRenderer>());
        }
        // The flag is set false first so that SetFade(true) below passes the unchanged-state guard
        // and actually plays, which starts the view in its Off state with the image hidden at the
        // end.
        m_IsFadeOut = false;
        SetFade(true);
    }

    /// <summary>
    /// 開放
    /// </summary>
    protected override void Release()
    {
    }

    #endregion

    /// <summary>
    /// フェード設定
    /// </summary>
    /// <param name="isFadeOut"></param>
    private void SetFade(bool isFadeOut)
    {
        if (m_FadeAnimation == null)
        {
            return;
        }
        if (m_IsFadeOut == isFadeOut)
        {
            return;
        }

        m_IsFadeOut = isFadeOut;

        // The image is enabled and made to catch raycasts for the length of any fade, blocking
        // touches beneath it.
        if (m_FadeImage != null)
        {
            m_FadeImage.enabled = true;
            m_FadeImage.raycastTarget = true;
        }

        // Only the isFadeOut play gets an end callback; the other direction leaves the image
        // enabled and blocking raycasts after it stops.
        if (isFadeOut)
        {
            m_FadeAnimation.OnStopEvent = OnFadeInEnd;
        }
        else
        {
            m_FadeAnimation.OnStopEvent = null;
        }
        m_FadeAnimation.Play(isFadeOut);
    }

    /// <summary>
    /// Runs at the end of the isFadeOut play and turns off both raycast blocking and the image.
    /// </summary>
    private void OnFadeInEnd()
    {
        if (m_FadeImage != null)
        {
            m_FadeImage.raycastTarget = false;
            m_FadeImage.enabled = false;
        }
    }
}
