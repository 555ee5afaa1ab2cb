using UnityEngine;

/// <summary>
/// オプション情報
/// </summary>
public class OptionInfo : GameInfoBase {

    //デフォルト値
    private const bool DEFAULT_SOUND = true;
    private const bool DEFAULT_NOTIFICATION = true;    

    //ローカル保存用キー
    private const string SAVE_KEY_OPTION_DATA = "optionInfo";

	//Bool値識別子
    public enum BoolDataIndex
    {
        BgmOn,
        SeOn,
        JglOn,
        VoOn,
        NotificationOn,
    };


    //--------------------------------------------
    //初期化メソッド
    protected override void CheckInitializeData()
    {
        //存在確認、デフォルト値挿入
        CheckInitializeData((int)BoolDataIndex.BgmOn, DEFAULT_SOUND);
        // All four sound channels default to on.
        CheckInitializeData((int)BoolDataIndex.SeOn, DEFAULT_SOUND);
        CheckInitializeData((int)BoolDataIndex.JglOn, DEFAULT_SOUND);
        CheckInitializeData((int)BoolDataIndex.VoOn, DEFAULT_SOUND);
		CheckInitializeData((int)BoolDataIndex.NotificationOn, DEFAULT_NOTIFICATION);

        //各サウンド設定
        SetBgmVolume(GetBoolData((int)BoolDataIndex.BgmOn));
        // Loaded values are passed back through the setters, so each is logged and written again;
        // the notification flag is not applied here.
        SetSeVolume(GetBoolData((int)BoolDataIndex.SeOn));
        SetJingleVolume(GetBoolData((int)BoolDataIndex.JglOn));
        SetVoiceVolume(GetBoolData((int)BoolDataIndex.VoOn));
    }

    //--------------------------------------------
    //セットメソッド

    /// <summary>
    /// BGM 設定
    /// </summary>
    /// <param name="value">設定する値 false == OFF</param>
    public void SetBgmVolume(bool value)
    {
        Log.i("@@ SetBgmVolume("+value+")");
        // This only stores the flag and does not save; the caller decides when to save.
        SetBoolData((int)BoolDataIndex.BgmOn, value);
    }

    /// <summary>
    /// SE 設定
    /// </summary>
    /// <param name="value">設定する値 false == OFF</param>
    public void SetSeVolume(bool value)
    {
        Log.i("@@ SetSeVolume("+value+")");
        SetBoolData((int)BoolDataIndex.SeOn, value);
    }

    /// <summary>
    /// Jingle 設定
    /// </summary>
    /// <param name="value">設定する値 false == OFF</param>
    public void SetJingleVolume(bool value)
    {
        Log.i("@@ SetJingleVolume("+value+")");
        SetBoolData((int)BoolDataIndex.JglOn, value);
    }

    /// <summary>
    /// Voice 設定
    /// </summary>
    /// <param name="value">設定する値 false == OFF</param>
    public void SetVoiceVolume(bool value)
    {
        Log.i("@@ SetVoiceVolume("+value+")");
        SetBoolData((int)BoolDataIndex.VoOn, value);
    }

    /// <summary>
    /// ローカル保存データのキー取得
    /// </summary>
    protected override string GetSaveDataKey()
    {
        return SAVE_KEY_OPTION_DATA;
    }
}
