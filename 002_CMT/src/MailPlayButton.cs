/*
 * Mail button that shows or hides its graphics from the base class's m_IsShow flag. It plays an
 * attention animation while the badge count is above zero. The badge handler is subscribed in
 * OnEnable and removed in OnDisable, so it only reacts while the button is enabled. A static
 * Instance is kept the same way as in the other play buttons.
 */
using UnityEngine;
using UnityEngine.UI;

public class MailPlayButton : ExclusionButton
{
    #region SerializeField
    [SerializeField]
    private Graphic[] m_Graphics;   // 表示非表示にするオブジェクト群
    [SerializeField]
    private NoticeNumBadge _numBadge = null;
    [SerializeField]
    private Animator _animator = null;
    #endregion

    #region Private
    /// <summary>
    /// Hashed once so they can be compared directly with the Animator's shortNameHash.
    /// </summary>
    private readonly int AnimStateActive = Animator.StringToHash("AnimationMailBtn");
    private readonly int AnimStateInactive = Animator.StringToHash("Default");
    #endregion

    /// <summary>
    /// SIngleton
    /// </summary>
    static private MailPlayButton instance = null;
    static public MailPlayButton Instance
    {
        get
        {
            return instance;
        }
    }


    //----------------------------------------------------------------------------------------
    /*!
     * @brief		アウェイク.
     * @param	void
     * @retval	void
     */
    //----------------------------------------------------------------------------------------
    protected override void Awake()
    {
        base.Awake();

        instance = this;
        return;
    }


    //----------------------------------------------------------------------------------------
    /*!
     * @brief		終了通知コールバック.
     * @param	void
     * @retval	void
     */
    //----------------------------------------------------------------------------------------
    protected override void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }

        base.OnDestroy();
        return;
    }
    #region MonoBehaviour
    /// <summary>
    /// _numBadge must be assigned in the inspector. Adding here and removing in OnDisable keeps
    /// exactly one subscription across enable and disable cycles.
    /// </summary>
    protected override void OnEnable()
    {
        base.OnEnable();
        _numBadge.onUpdateValue += OnUpdateValue;
    }
    protected override void OnDisable()
    {
        base.OnDisable();
        _numBadge.onUpdateValue -= OnUpdateValue;
    }
    #endregion

    #region EventMethod
    /// <summary>
    /// 内部数が増減した時のイベント.
    /// </summary>
    /// <param name="value"></param>
    private void OnUpdateValue(int value)
    {
        var state = _animator.GetCurrentAnimatorStateInfo(0);
        var nextState = value > 0 ? AnimStateActive : AnimStateInactive;
        // Skips replay when the target state is already current. Counts 3 then 5 keep the mail
        // animation running without restarting, and 0 switches to Default from time 0.
        if (nextState != state.shortNameHash)
        {
            _animator.Play(nextState, 0, 0f);
        }
    }
    #endregion

    //------------------------------------------------------------------------------------------
    /*!
     * @brief		表示に関する更新処理.
     * @param	void
     * @retval	void
     */
    //------------------------------------------------------------------------------------------
    protected override void UpdateEnableRender()
    {
        base.UpdateEnableRender();

        if (m_Graphics != null)
        {
            for (int i = 0, count = m_Graphics.Length; i < count; ++i)
            {
                // Null entries in the inspector array are skipped.
                if (m_Graphics[i] == null)
                    continue;

                m_Graphics[i].enabled = m_IsShow;
            }
        }

        // Deactivating the object also triggers OnDisable, which removes the badge subscription
        // until the button is shown again.
        gameObject.SetActive(m_IsShow);
        return;
    }
}
