/*
 * Animates a skill-level gauge from a start level and rate to an end level and rate. It fills to
 * full and rolls over once for each level gained, on a 0 to 100 scale. SetInitView sets the
 * starting state and PlayGrowing sets the target and starts. UpdateViewValue advances the fill
 * each frame and calls UpdateGrowing whenever a step finishes, which either levels up or stops.
 * CancelGrowing jumps straight to the end.
 */
using UnityEngine;


public class GrowSkillGauge : FillImageGauge
{
    private const int MAX_VALUE = 100;

    private int m_NowViewLevel = 1;
    private int m_EndLevel = 1;
    private int m_MaxLevel = 1;

    [SerializeField]
    private NumberViewer m_CurrentLevel;
    [SerializeField]
    private NumberViewer m_NewLevel;
    [SerializeField]
    private NumberViewer m_ParamNum;

    private System.Action<int> m_LevelUpCall;

    private float m_StartRate;
    private float m_EndRate;
    private int m_EndNextLevelNum;



    private bool m_IsGrowing;
    public bool IsGrowing { get { return m_IsGrowing; } }

    protected override void Awake()
    {
        base.Awake();

        // レベル1が起点  0 ~100 % UIゲージの見た目　
        SetInit(0, MAX_VALUE);
    }

    /// <summary>
    /// The target is set equal to the start, so nothing plays until PlayGrowing. nextLevelNum is
    /// shown now; afterNextLevelNum is held and shown once a growth step finishes.
    /// </summary>
    public void SetInitView(int currentLevel, float currentRate, int maxLevel, int nextLevelNum , int afterNextLevelNum, System.Action<int> levelUpCall = null)
    {
        m_StartRate = currentRate;
        m_EndLevel  = currentLevel;
        m_EndRate   = currentRate;
        m_MaxLevel  = maxLevel;

        m_CurrentLevel.SetValue(currentLevel, false, false);//現在のスキルレベルは更新終了後の状態
        // -1 forces SetNowSkillLevel to write the level text even when it matches the previous
        // view.
        m_NowViewLevel = -1;

        m_ParamNum.SetValue(nextLevelNum, false);
        m_EndNextLevelNum = afterNextLevelNum;
        SetNowSkillLevel(currentLevel);

        SetValue(m_StartRate * 100, true);

        m_LevelUpCall = levelUpCall; // レベルアップ時のコールバック

        m_IsGrowing = false;
    }

    void SetNowSkillLevel(int level)
    {
        // Clamps to m_MaxLevel and skips redundant updates.
        if(level >= m_MaxLevel) { level = m_MaxLevel; }

        if(m_NowViewLevel== level)            { return; }
        m_NowViewLevel = level;

        if(m_NewLevel == null) { return; }
        m_NewLevel.SetValue(level, false);
    }

    public void PlayGrowing(int endLevel, float endRate)
    {
        // Nothing plays if neither the target level nor the target rate is ahead of what is shown.
        if(endLevel <= m_NowViewLevel && endRate <= m_EndRate){ return; }

        m_EndLevel = endLevel;
        m_EndRate = endRate;
        UpdateGrowing(false);

        UpdateViewValue();
    }

    // 次に進むべき処理、レベルアップ、ストップ
    void UpdateGrowing(bool isLevelUp)
    {
        m_IsGrowing = false; // とりあえずアニメーション停止

        if(isLevelUp)
        {
            SingletonMonoBehaviour<SoundManager>.GetInstance().PlaySE(SoundFileSettingMasterData.SoundFileIds.JGL_LevelUp);
            SetNowSkillLevel(m_NowViewLevel + 1);
            if(m_LevelUpCall != null)
            {
                m_LevelUpCall(m_NowViewLevel);
            }

            // MAXレベル到達
            if(m_NowViewLevel >= m_MaxLevel)
            {
                SetValue(MAX_VALUE, true);
                return;
            }
            SetValue(0, true);
        }

        // 次のレベルまで増加
        int currentLevel = m_NowViewLevel;
        float currentRate = GetCurrentRate();
        if(m_EndLevel <= currentLevel && m_EndRate <= currentRate){ return; }

        m_IsGrowing = true;

        // 終点がこのレベルなら今回で終了
        if(m_EndLevel <= currentLevel)
        {
            SetValue(m_EndRate * MAX_VALUE, false);
            return;
        }

        // レベルコンプリートは次回で
        SetValue(MAX_VALUE, false);
    }

    public void CancelGrowing()
    {
        m_IsGrowing = false;

        // 終了状態に移行
        SetNowSkillLevel(m_EndLevel);
        SetValue(m_EndRate * 100, true);
    }


    /// <summary>
    /// The view value only moves upward toward m_CurrentValue, at m_AnimationAddValue per second,
    /// and is clamped on overshoot. When a growth segment finishes, landing exactly on MAX_VALUE
    /// counts as a level up.
    /// </summary>
    protected override void UpdateViewValue()
    {
        if(m_CurrentValue != m_ViewValue)
        {
            m_ViewValue += m_AnimationAddValue * Time.deltaTime;
            if(m_ViewValue > m_CurrentValue)
            {
                m_ViewValue = m_CurrentValue;
            }
        }

        UpdateViewGauge(GetRate(m_ViewValue));

        m_IsUpdate = (m_CurrentValue != m_ViewValue);

        // 成長時の次へ
        if(m_IsGrowing && !m_IsUpdate)
        {
            bool is_levelup = (m_ViewValue == MAX_VALUE);

            UpdateGrowing(is_levelup);
            m_ParamNum.SetValue(m_EndNextLevelNum, false, false);
        }
    }
}
