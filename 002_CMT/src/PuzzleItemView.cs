/*
 * Singleton that manages the three item buttons indexed by ItemType. It sets touch enable or
 * active state for one button or for all of them. It can also focus one button by lifting it onto
 * the item-use layer with an arrow. It stores each button's requested active state, so the forced
 * activation of a focused button can be undone by restoring the stored states on the other buttons
 * or in ResetItemButtonFocus.
 */
using UnityEngine;

/// <summary>
/// パズルアイテムビュー
/// </summary>
public class PuzzleItemView : SingletonMonoBehaviour<PuzzleItemView>
{
    /// <summary>
    /// アイテム種別
    /// </summary>
    public enum ItemType
    {
        /// <summary>
        /// None is -1, so it fails every index check; Max is 3 and sizes the arrays.
        /// </summary>
        None = -1,
        MagicalRod, //!< 魔法の杖
        MagicalShovel, //!< 魔法のスコップ
        SkillMax, //!< スキルMAX短縮
        Max,
    }

    // ボタン最大数
    private const int ITEM_BUTTON_MAX = 3;

    /// <summary>
    /// Currently focused button; SetTouchActive keeps it active whatever flag is passed.
    /// </summary>
    private PuzzleItemButton m_FocusTarget;

    // アイテムボタン
    [SerializeField]
    protected PuzzleItemButton[] m_ItemButtons = new PuzzleItemButton[(int)ItemType.Max];
    /// <summary>
    /// Active state each button should have outside focus; filled in Initialize and changed
    /// afterwards only by SetTouchActive.
    /// </summary>
    private bool[] m_ItemButtonActiveState = new bool[(int)ItemType.Max];

    protected override void Initialize()
    {
        UpdateButtonActiveState();
    }

    protected override void Release()
    {
    }

    private void UpdateButtonActiveState()
    {
        // Indices run from 0 to 2, one for each ItemType from MagicalRod to SkillMax.
        for (int i = 0; i < ITEM_BUTTON_MAX; i++)
        {
            if (m_ItemButtons[i] != null)
            {
                m_ItemButtonActiveState[i] = m_ItemButtons[i].IsTouchActive;
            }
            else
            {
                m_ItemButtonActiveState[i] = false;
            }
        }
    }

    #region public method

    /// <summary>
    /// 全てのアイテムボタンのタッチ許可を設定する
    /// </summary>
    /// <param name="flag"></param>
    public void SetTouchEnable(bool flag)
    {
        // Changes touch enable only, leaving both the active state and the stored state untouched.
        for (int i = 0; i < ITEM_BUTTON_MAX; i++)
        {
            if (m_ItemButtons[i] != null)
            {
                m_ItemButtons[i].SetTouchEnable(flag);
            }
        }
    }

    /// <summary>
    /// 指定したアイテムボタンにタッチ許可を設定する
    /// </summary>
    /// <param name="type"></param>
    /// <param name="flag"></param>
    public void SetTouchEnable(ItemType type, bool flag)
    {
        int index = (int)type;
        // Out-of-range types such as None are ignored.
        if (index >= 0 && index < m_ItemButtons.Length)
        {
            if (m_ItemButtons[index] != null)
            {
                m_ItemButtons[index].SetTouchEnable(flag);
            }
        }
    }

    /// <summary>
    /// 指定したアイテムボタンのアクティブ状態を設定する
    /// </summary>
    /// <param name="type"></param>
    /// <param name="flag"></param>
    public void SetTouchActive(ItemType type, bool flag)
    {
        int index = (int)type;
        if (index >= 0 && index < m_ItemButtons.Length)
        {
            if (m_ItemButtons[index] != null)
            {
                // The focused button stays active, but the requested flag is still stored so that
                // it applies once focus moves or is reset.
                if (m_ItemButtons[index] != m_FocusTarget)
                {
                    m_ItemButtons[index].SetTouchActive(flag);
                }
                else
                {
                    m_ItemButtons[index].SetTouchActive(true);
                }
                m_ItemButtonActiveState[index] = flag;
            }
        }
    }

    /// <summary>
    /// 指定したアイテムボタンをパーティーより前面にして矢印表示する
    /// </summary>
    /// <param name="type"></param>
    public void FocusItemButton(ItemType type)
    {
        int index = (int)type;
        if (index < 0 || index >= m_ItemButtons.Length)
        {
            return;
        }

        for (int i = 0; i < ITEM_BUTTON_MAX; i++)
        {
            if (m_ItemButtons[i] == null)
            {
                continue;
            }
            if (i == index)
            {
                // Forcing the focused button active does not change its stored state, so moving
                // focus away later brings the earlier state back.
                m_ItemButtons[i].SetItemViewLayer();
                m_ItemButtons[i].ShowFocusArrow();
                m_FocusTarget = m_ItemButtons[i];
                if (!m_ItemButtons[i].IsTouchActive)
                {
                    m_ItemButtons[i].SetTouchActive(true);
                    m_ItemButtons[i].SetTouchEnable(true);
                }
            }
            else
            {
                // Every other button returns to its default parent, loses its arrow, and gets its
                // stored active state back if that differs.
                m_ItemButtons[i].UnFocusChara();
                m_ItemButtons[i].HideFocusArrow();
                //キャラ選択フェーズだったのはタッチ不能にしているだけなので
                //実際の状態通りにもとの設定を書き戻す
                if (m_ItemButtons[i].IsTouchActive != m_ItemButtonActiveState[i])
                {
                    m_ItemButtons[i].SetTouchActive(m_ItemButtonActiveState[i]);
                }
            }
        }
    }

    /// <summary>
    /// パーティーへのフォーカスをリセットする
    /// </summary>
    public void ResetItemButtonFocus()
    {
        // Cleared first so that later SetTouchActive calls apply to the former focus button again.
        m_FocusTarget = null;
        for (int i = 0; i < ITEM_BUTTON_MAX; i++)
        {
            if (m_ItemButtons[i] == null)
            {
                continue;
            }
            m_ItemButtons[i].UnFocusChara();
            m_ItemButtons[i].HideFocusArrow();
            //キャラ選択フェーズだったのはタッチ不能にしているだけなので
            //実際の状態通りにもとの設定を書き戻す
            if (m_ItemButtons[i].IsTouchActive != m_ItemButtonActiveState[i])
            {
                m_ItemButtons[i].SetTouchActive(m_ItemButtonActiveState[i]);
            }
        }
    }

    #endregion
}
