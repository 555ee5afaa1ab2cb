/*
 * A popup for picking a number of drops with up and down buttons. Init sets the count and its
 * upper bound to zero, shows "0" and sets the buttons to match. OnSelect adds a step to the count
 * and redraws. OnDecide reads the flower pot info at the index stored in FlowerPotGlobalData,
 * writes it back there and closes the popup. OnCancel only closes it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DropUsedWindow : PopupWindowBase
{
    //──────────────────────────────────
    // Serialize Field
    //──────────────────────────────────

    [SerializeField]
    private PopupButton m_UpButton;

    [SerializeField]
    private PopupButton m_DownButton;

    [SerializeField]
    private Text m_UseDropNumText;

    //──────────────────────────────────
    // Private Data
    //──────────────────────────────────
    private int m_UseDropNum;
    /// <summary>
    /// Upper bound for the count: OnSelect passes it to CheckValueLimit, and the up button is
    /// touchable only while the count is below it.
    /// </summary>
    private int m_UseDropMax;

    //──────────────────────────────────
    // Function
    //──────────────────────────────────

    /// <summary>
    /// 初期化
    /// </summary>
    public override void Init(Dictionary<int, object> initData)
    {
        m_UseDropNum = 0;
        m_UseDropMax = 0;

        if (m_UseDropNumText != null)
        {
            m_UseDropNumText.text = "0";
        }
        // Called before base.Init so the buttons already match the zero count. With both values at
        // zero, both buttons end up untouchable.
        UpdateSelectButton();

        base.Init(initData);
    }

    private void UpdateSelectButton()
    {
        if (m_UpButton != null)
        {
            m_UpButton.SetTouchActive(m_UseDropNum < m_UseDropMax);
        }

        if (m_DownButton != null)
        {
            // The down button is touchable only while the count is above zero.
            m_DownButton.SetTouchActive(m_UseDropNum > 0);
        }
    }

    public void OnSelect(int value)
    {
        // value is the step from a button, such as +1 or -1. The new sum goes to CheckValueLimit
        // with 0 and m_UseDropMax as its bounds.
        m_UseDropNum = AppUtils.CheckValueLimit(m_UseDropNum + value, 0, m_UseDropMax);

        // 文字更新
        if (m_UseDropNumText != null)
        {
            m_UseDropNumText.text = m_UseDropNum.ToString();
        }

        // ボタンの更新
        UpdateSelectButton();
    }

    public void OnDecide()
    {
        // Uses the index that FlowerPotWindow.OnSelectedFlowerPot stored. After CancelFlowerPot
        // the index is -1, so GetFlowerPotInfo returns a default info with m_Id 0, and
        // SetFlowerPotInfo then writes nothing.
        var info = FlowerPotGlobalData.GetFlowerPotInfo(FlowerPotGlobalData.SelectFlowerIndex);
        FlowerPotGlobalData.SetFlowerPotInfo(info);

        SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PopWindow();
    }

    public void OnCancel()
    {
        SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PopWindow();
    }
}
