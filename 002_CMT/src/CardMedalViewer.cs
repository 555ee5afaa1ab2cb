/*
 * Shows the player's exchange-medal count on a NumberViewer and/or a Text, reading it from the
 * shared user item data each frame and redrawing only when the value changes.
 */
using UnityEngine;
using UnityEngine.UI;

public class CardMedalViewer : MonoBehaviour
{
    [SerializeField]
	private NumberViewer m_NumberViewer;
	[SerializeField]
	private Text m_NumberText;

    private int m_ViewValue = 0;

	private void Start()
	{
        m_ViewValue = -1;
        UpdateViewer(GetCurrentValue());
	}

	private void Update()
	{
        int value = GetCurrentValue();
        if (value == m_ViewValue)
        {
            return;
        }

        UpdateViewer(value);
	}

    private int GetCurrentValue()
    {
        // If the user item entry is not a UserItemData, the "as" cast yields null and the count is
        // shown as 0.
        var userItemData = SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData[ApiDataType.user_item_data] as UserItemData;
        if (userItemData == null)
        {
            return 0;
        }

        return userItemData.MedalCount(MedalItem.Exchange);
    }

    protected virtual void UpdateViewer(int value)
	{
		m_ViewValue = value;

		if (m_NumberViewer != null)
		{
			m_NumberViewer.SetValue(value, false, true);
		}

		if (m_NumberText != null)
		{
			// N0 adds group separators with no decimals, so 12345 becomes 12,345 under an English
			// culture.
			m_NumberText.text = string.Format("{0:N0}", value);
		}
	}
}
