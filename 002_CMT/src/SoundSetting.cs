/*
 * Drives the BGM and SE volume controls in discrete steps. GetSoundStage turns a slider value into
 * a stage from 0 to m_StageNum. The value is then snapped back to stage × (maxValue / m_StageNum),
 * sent to the SoundManager singleton and shown as the stage number in a label. Awake seeds the
 * sliders and mute toggles from SoundManager's static values. After that, the slider handlers,
 * step buttons and mute toggles write back through SoundManager.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class SoundSetting : MonoBehaviour
{
    [SerializeField]
    private Slider m_BgmSlider = null;
    [SerializeField]
    private Slider m_SeSlider = null;

    [SerializeField]
    private Text m_BGMValueLabel = null;
    [SerializeField]
    private Text m_SEValueLabel = null;

    [SerializeField]
    private Toggle m_BGMMute = null;
    [SerializeField]
    private Toggle m_SEMute = null;

    /// <summary>
    /// Used as the divisor for the step width, hence the minimum of 1.
    /// </summary>
    [SerializeField, Header("音量の段階※1以上を設定すること")]
    private int m_StageNum = 1;

    // Use this for initialization
    void Awake()
    {
        if (this.m_BgmSlider != null)
        {
            this.m_BgmSlider.value = SoundManager.globalStreamVolume;
        }
        if (this.m_SeSlider != null)
        {
            this.m_SeSlider.value = SoundManager.globalEffectVolume;
        }
        if (this.m_BGMMute != null)
        {
            this.m_BGMMute.isOn = SoundManager.bgmMute;
        }
        if (this.m_SEMute != null)
        {
            this.m_SEMute.isOn = SoundManager.seMute;
        }
        if (this.m_BGMValueLabel != null)
        {
            // Labels show the stage rather than the raw volume: with maxValue 1 and 10 stages, a
            // stored volume of 0.34 shows 3.
            int bgmStage = this.GetSoundStage(this.m_BgmSlider.value, this.m_BgmSlider.maxValue);
            // Subtracting 0.0001 from an integer stage and taking the ceiling gives the same
            // integer back: 3 becomes 2.9999 and ceils to 3, and 0 stays 0.
            float showBGMStage = (float)Math.Ceiling(bgmStage - 0.0001f);
            this.m_BGMValueLabel.text = string.Format("{0}", (int)showBGMStage);
        }
        if (this.m_SEValueLabel != null)
        {
            int seStage = this.GetSoundStage(this.m_SeSlider.value, this.m_SeSlider.maxValue);
            float showSEStage = (float)Math.Ceiling(seStage - 0.0001f);
            this.m_SEValueLabel.text = string.Format("{0}", (int)showSEStage);
        }
    }

    public void OnBGMVolumeChange(float val)
    {
        if (this.m_BgmSlider != null)
        {
            // The stage is taken from the slider's current value rather than the argument, and
            // writing the snapped value back moves the handle onto that step: 0.34 becomes 0.3
            // with maxValue 1 and 10 stages.
            int bgmStage = this.GetSoundStage(this.m_BgmSlider.value, this.m_BgmSlider.maxValue);
            float bgmVol = (bgmStage) * (this.m_BgmSlider.maxValue / this.m_StageNum);

            SingletonMonoBehaviour<SoundManager>.GetInstance().SetBgmVolume(bgmVol);
            this.m_BgmSlider.value = bgmVol;
            //数値をテキストに出す
            float showValue = (float)Math.Ceiling(bgmStage - 0.0001f);
            this.m_BGMValueLabel.text = string.Format("{0}", (int)showValue);
        }
    }

    public void OnSEVolumeChange(float val)
    {
        int seStage = this.GetSoundStage(this.m_SeSlider.value, this.m_SeSlider.maxValue);
        float seVol = (seStage) * (this.m_SeSlider.maxValue / this.m_StageNum);

        SingletonMonoBehaviour<SoundManager>.GetInstance().SetSeVolume(seVol);
        this.m_SeSlider.value = seVol;
        //数値をテキストに出す
        float showValue = (float)Math.Ceiling(seStage - 0.0001f);
        this.m_SEValueLabel.text = string.Format("{0}", (int)showValue);
    }

    public void OnToogleBGM()
    {
        if (this.m_BGMMute != null)
        {
            bool isMute = this.m_BGMMute.isOn;

            SingletonMonoBehaviour<SoundManager>.GetInstance().Mute(isMute, SoundManager.SoundType.Bgm);
        }
    }

    public void OnToogleSE()
    {
        if (this.m_SEMute != null)
        {
            bool isMute = this.m_SEMute.isOn;

            SingletonMonoBehaviour<SoundManager>.GetInstance().Mute(isMute, SoundManager.SoundType.Se);
        }
    }

    //BGMの音量をステージ分だけUP/DOWNさせる
    public void OnChangeBGM(int updownStageNum)
    {
        int bgmStage = this.GetSoundStage(this.m_BgmSlider.value, this.m_BgmSlider.maxValue);
        // The delta is added to the current stage and clamped, so with 10 stages a +1 at stage 10
        // stays at 10 and a -1 at stage 0 stays at 0.
        bgmStage += updownStageNum;

        bgmStage = Mathf.Clamp(bgmStage, 0, this.m_StageNum);

        float bgmVol = (bgmStage) * (this.m_BgmSlider.maxValue / this.m_StageNum);

        SingletonMonoBehaviour<SoundManager>.GetInstance().SetBgmVolume(bgmVol);
        this.m_BgmSlider.value = bgmVol;
        //数値をテキストに出す
        float showValue = (float)Math.Ceiling(bgmStage - 0.0001f);
        this.m_BGMValueLabel.text = string.Format("{0}", (int)showValue);
    }

    //SEの音量をステージ分だけUP/DOWNさせる
    public void OnChangeSE(int updownStageNum)
    {
        int seStage = this.GetSoundStage(this.m_SeSlider.value, this.m_SeSlider.maxValue);
        seStage += updownStageNum;

        seStage = Mathf.Clamp(seStage, 0, this.m_StageNum);

        float seVol = (seStage) * (this.m_SeSlider.maxValue / this.m_StageNum);

        SingletonMonoBehaviour<SoundManager>.GetInstance().SetSeVolume(seVol);
        this.m_SeSlider.value = seVol;

        //数値をテキストに出す
        float showValue = (float)Math.Ceiling(seStage - 0.0001f);
        this.m_SEValueLabel.text = string.Format("{0}", (int)showValue);

        // Unlike OnChangeBGM, each SE step plays the back-button sound, which happens after the
        // new SE volume has been set.
        SingletonMonoBehaviour<SoundManager>.GetInstance().
     PlaySE(SoundFileSettingMasterData.SoundFileIds.SE_BtnBack, 0);
    }

    //ステージ数を計算する
    public int GetSoundStage(float value, float maxValue)
    {
        // Divides by the step width and rounds: value 0.34, maxValue 1 and 10 stages give 3.4,
        // which rounds to 3, and Mathf.RoundToInt sends exact halves to the even integer. The
        // clamp keeps a value above maxValue from going past m_StageNum.
        int ret = Mathf.RoundToInt((value) / (maxValue / this.m_StageNum));

        ret = Mathf.Clamp(ret, 0, this.m_StageNum);

        return ret;

    }
}
