/**
 *  @file   CharaAreaFlash.cs
 *  @brief  キャラ周囲の点滅演出
 *  @date   2015/01/13 初版
 */

using UnityEngine;

public class CharaAreaFlash : SingletonMonoBehaviour<CharaAreaFlash> {
    #region Private Properties.
    /** フェード用クラス */
    [SerializeField]
    private FadeAnimation m_FadeAnimation;
    /** 画像表示クラス */
    [SerializeField]
    private AppRenderer m_Image;
    /** 実行中フラグ */
    private bool m_IsPlaying;
    #endregion
    #region Public Property.
    public bool IsPlaying { get { return m_IsPlaying; } }
    #endregion
    #region Monobehaviour methods.
    /**
     *  @brief : 初期化
     */
    protected override void Initialize() {
        // Registers the image with the fade before anything plays, then reuses the off-completion
        // handler so the flash starts hidden at zero alpha.
        if (m_FadeAnimation != null) {
            m_FadeAnimation.AddTargetImage(m_Image);
        }
        OnEndFlashOff();
    }

    /**
     *  @brief : 破棄
     */
    protected override void Release() {}
    #endregion
    #region Public methods.
    /**
     *  @brief エフェクトの長さを取得する
     */
    public float GetAnimationTime() {
        // Without a fade component the flash takes no time.
        if (m_FadeAnimation == null) return 0f;
        return m_FadeAnimation.AnimationTime;
    }

    /**
     *  @brief フラッシュを点灯させる
     */
    public void FlashOn() {
        if (m_Image != null) {
            // Shown before the fade starts; without a fade component it simply stays shown and
            // IsPlaying stays false.
            m_Image.IsRendererEnable = true;
        }
        if (m_FadeAnimation != null) {
            m_IsPlaying = true;
            // The stop handler is assigned rather than added, so each FlashOn or FlashOff replaces
            // the other's pending completion.
            m_FadeAnimation.OnStopEvent = OnEndFlashOn;
            m_FadeAnimation.Play(false, -1f, 1f, 1, 0f);
        }
    }

    /**
     *  @brief フラッシュの点灯が完了
     */
    private void OnEndFlashOn() {
        m_IsPlaying = false;
    }

    /**
     *  @brief フラッシュを消灯させる
     */
    public void FlashOff() {
        if (m_FadeAnimation != null) {
            m_IsPlaying = true;
            m_FadeAnimation.OnStopEvent = OnEndFlashOff;
            // The renderer is hidden only in OnEndFlashOff once the fade finishes; without a fade
            // component this call changes nothing.
            m_FadeAnimation.Play(true, -1f, 1f, 1, 0f);
        }
    }

    /**
     *  @brief フラッシュの消灯が完了
     */
    private void OnEndFlashOff() {
        m_IsPlaying = false;
        if (m_Image != null) {
            m_Image.IsRendererEnable = false;
            m_Image.SetAlpha(0.0f);
        }
    }
    #endregion
}
