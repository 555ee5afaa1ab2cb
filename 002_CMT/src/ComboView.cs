/*
 * Holds the current combo count as a singleton: Add raises it, and PlayComboSE plays a combo sound
 * that escalates with each call. Reset reports the count to the play log before zeroing both
 * counters. The static Combo reads 0 when no instance exists.
 */
using UnityEngine;

public class ComboView : SingletonMonoBehaviour<ComboView> {

    public const int COMBO_VIEW_MAX = 999;

    protected int m_Combo;

    private const int COMBO_SE_MAX = 5;
    protected int m_SEComboCounter = 0;

    public static int Combo
    {
        get
        {
            if (SingletonMonoBehaviour<ComboView>.instance == null)
            {
                return 0;
            }
            return SingletonMonoBehaviour<ComboView>.instance.m_Combo;
        }
    }

    protected override void Initialize()
    {

    }

    protected override void Release()
    {

    }

    public void Add(int add = 1)
    {
        m_Combo += add;
        UpdateView();
    }

    public void PlayComboSE()
    {
        m_SEComboCounter++;
        // Capped at 5: calls 1-4 play SE_Combo1-4, and the fifth and every later call play
        // SE_Combo1 + 4.
        int se_index = m_SEComboCounter >= COMBO_SE_MAX ? COMBO_SE_MAX : m_SEComboCounter;

        Log.i("@@ PlayComboSE(" + (SoundFileSettingMasterData.SoundFileIds)(SoundFileSettingMasterData.SoundFileIds.SE_Combo1 + (se_index-1))  + "):" + m_SEComboCounter);
        SoundManager.GetInstance().PlaySE(SoundFileSettingMasterData.SoundFileIds.SE_Combo1 + (se_index - 1), 0);
    }

    public void Reset()
    {
        var p = SingletonBase<PuzzlePlayLogInfo>.GetInstance();
        p.UpdateComboCount(m_Combo);
        m_Combo = 0;

        m_SEComboCounter = 0;

        UpdateView();
    }

    private void UpdateView()
    {
    }
}
