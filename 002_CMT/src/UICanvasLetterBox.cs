/*
 * A singleton that shows letterbox bars on screens not fitted by height. Initialize destroys the
 * object when DisplaySetting reports a height-fitted screen; otherwise it enables every bar and
 * sets each bar's height from DisplaySetting. The static IsOn setter later toggles only their
 * visibility.
 */
using UnityEngine;
using UnityEngine.UI;

public class UICanvasLetterBox : SingletonMonoBehaviour<UICanvasLetterBox>
{
    [SerializeField]
    private RawImage[] m_BoxImages = new RawImage[2];

    /// <summary>
    /// 黒帯表示の即時ON/OFF ON/OFF時に表示する情報の高さは、自動でDisplaySettingを参照して算出する
    /// </summary>
    public static bool IsOn
    {
        set 
        {
            // When no instance exists, the setter does nothing.
            if (!SingletonMonoBehaviour<UICanvasLetterBox>.IsExist) { return; }

            SingletonMonoBehaviour<UICanvasLetterBox>.GetInstance().SetVisible(value);
        }
    }

    protected override void Initialize()
    {
        if (DisplaySetting.IsScreenAspectHeight)
        {
            Destroy(this.gameObject);
            return;
        }

        //黒帯を表示にし、黒帯の高さをDisplaySettingの値に合わせる
        if (m_BoxImages == null) { Destroy(this.gameObject); return; }

        int iMax = m_BoxImages.Length;
        for (int i = 0; i < iMax; i++)
        {
            if (m_BoxImages[i] == null) { continue; }
            m_BoxImages[i].enabled = true;
            Vector2 size = m_BoxImages[i].rectTransform.sizeDelta;
            // Only the height changes; the width set in the layout is kept.
            size.y = DisplaySetting.LetterBoxHeight;
            m_BoxImages[i].rectTransform.sizeDelta = size;
        }
    }

    protected override void Release()
    {
    }

    /// <summary>
    /// 黒帯表示の即時ON/OFF ON/OFF時に表示する情報の高さは、自動でDisplaySettingを参照して算出する
    /// </summary>
    protected void SetVisible(bool flag)
    {
        int iMax = m_BoxImages.Length;
        for (int i = 0; i < iMax; i++)
        {
            if (m_BoxImages[i] == null) { continue; }
            // Only enables or disables the bars; their heights stay as Initialize set them.
            m_BoxImages[i].enabled = flag;
        }
    }
}
