/*
 * One row in the purchase test list. Init shows a product's title and price and stores a click
 * callback, and OnClickButton passes that product's id to the callback. Init must run before a
 * click, because the click reads m_Info.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class PurchaseTestNode : MonoBehaviour
{
    [SerializeField]
    private Text m_Title;
    [SerializeField]
    private ExclusionButton m_Button;

    ProductInfo m_Info;

    Action<string> m_OnClickCallback;

    public void Init( ProductInfo info, Action<string> callback)
    {
        m_Info = info;
        m_OnClickCallback = callback;

        m_Title.text = m_Info.getTitle();
        m_Button.SetText(m_Info.getPrice ());
    }

    public void OnClickButton()
    {
        // Without a callback, a click does nothing.
        if (m_OnClickCallback != null) {
            m_OnClickCallback.Invoke(m_Info.getProductId());
        }
    }
}
