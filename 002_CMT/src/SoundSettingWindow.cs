using UnityEngine;

/// <summary>
/// サウンド設定
/// </summary>
public class SoundSettingWindow : PopupWindowBase
{
    /// <summary>
    /// サウンド
    /// </summary>
    [SerializeField]
    private GameObject m_Sound = null;
    /// <summary>
    /// サウンド設定
    /// </summary>
    [SerializeField]
    private GameObject m_SoundSetting = null;

    /// <summary>
    /// 開く時
    /// </summary>
    public override void Open(bool isFast = false)
    {
        // A new copy of the settings object is made under m_Sound on every open.
        if (m_Sound != null && m_SoundSetting != null)
        {
            // 表示用のオブジェ
            var soundObj = GameObject.Instantiate(m_SoundSetting);
            // Passing false keeps the prefab's local layout.
            soundObj.transform.SetParent(m_Sound.transform, false);
        }
        base.Open(isFast);
    }

    /// <summary>
    /// 閉じるボタン
    /// </summary>
    public void OnClose()
    {
        SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PopWindow(1);
    }
}
