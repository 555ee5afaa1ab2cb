/*
 * Animates a skill level-up gauge on a 0 to 100 scale. SetInitView sets the starting level and
 * rate. PlayGrowing sets a target level and rate and starts filling. Each time the animated value
 * reaches its goal, UpdateViewValue calls UpdateGrowing. Landing on 100 counts as a level-up,
 * which plays a sound, updates the label, runs the callback and restarts from 0, until the target
 * level is reached; then the gauge fills to the target rate. CancelGrowing jumps straight to the
 * target, and the max level caps the level with a full gauge.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// レベルアップイメージ
/// </summary>
public class GrowSkillSliceGauge : SliceImageGauge
{
	private const int MAX_VALUE = 100;
	[SerializeField]
	private Text m_CurrentLevel;
	[SerializeField]
	private Text m_NewLevel;
	private int m_NowViewLevel = 1;
	private int m_EndLevel = 1;
	private int m_MaxLevel = 1;
	private Action<int> m_LevelUpCall;
	private float m_StartRate;
	private float m_EndRate;
	private bool m_IsGrowing;
	
	public bool IsGrowing
	{
		get
		{
			return this.m_IsGrowing;
		}
	}
	
	protected override void Awake()
	{
		base.Awake();
		
		this.SetInit(0, 100);
	}
	
	/// <summary>
	/// ビュー初期化
	/// </summary>
	public void SetInitView(int currentLevel, float currentRate, int maxLevel, Action<int> levelUpCall = null)
	{
		this.m_StartRate = currentRate;
		this.m_EndLevel = currentLevel;
		this.m_EndRate = currentRate;

		this.m_MaxLevel = maxLevel;
		
		if (this.m_CurrentLevel != null)
		{
			this.m_CurrentLevel.text = currentLevel.ToString();
		}

		// -1 makes SetNowSkillLevel write the label even when the level equals the last one shown.
		m_NowViewLevel = -1;
		this.SetNowSkillLevel(currentLevel);
		this.SetValue(this.m_StartRate * 100.0f, true);
		
		this.m_LevelUpCall = levelUpCall;
		
		this.m_IsGrowing = false;
	}
	
	/// <summary>
	/// スキルレベルセット
	/// </summary>
	private void SetNowSkillLevel(int level)
	{
		//最大レベルを上限にする
		if (level >= this.m_MaxLevel)
		{
			level = this.m_MaxLevel;
		}
		
		if (m_NowViewLevel == level) return;
		
		m_NowViewLevel = level;
		
		if (this.m_NewLevel == null) return;

		this.m_NewLevel.text = level.ToString();
	}

	/// <summary>
	/// 成長再生
	/// </summary>
	public void PlayGrowing(int endLevel, float endRate)
	{
		// A target that is not beyond both the shown level and the stored end rate is ignored.
		if (endLevel <= this.m_NowViewLevel && endRate <= this.m_EndRate) return;
		
		this.m_EndLevel = endLevel;
		this.m_EndRate = endRate;

		this.UpdateGrowing(false);

		//ここで反映する
		this.UpdateViewValue();
	}
	
	/// <summary>
	/// 成長更新
	/// </summary>
	private void UpdateGrowing(bool isLevelUp)
	{
		//成長フラグオフ
		this.m_IsGrowing = false;

		if (isLevelUp)
		{
			SingletonMonoBehaviour<SoundManager>.GetInstance().PlaySE(SoundFileSettingMasterData.SoundFileIds.JGL_LevelUp);
			
			this.SetNowSkillLevel(this.m_NowViewLevel + 1);
			
			if (this.m_LevelUpCall != null) this.m_LevelUpCall(this.m_NowViewLevel);

			//レベル上限になった場合はここで終了
			if (this.m_NowViewLevel >= this.m_MaxLevel)
			{
				//ゲージは最大にする。
				this.SetValue(100.0f, true);
				return;
			}

			this.SetValue(0.0f, true);
		}
		
		
		int level = this.m_NowViewLevel;
		float rate = this.GetCurrentRate();
		
		//まだ成長途中だったら再生
		if (this.m_EndLevel <= level && this.m_EndRate <= rate) return;
		
		//成長中フラグオン
		this.m_IsGrowing = true;
		
		// On the target level the gauge fills to the end rate. Below it, the gauge fills to 100,
		// which causes a level-up when that fill ends. For example, level 2 at 0.5 with target
		// level 3 at 0.2 fills to 100, moves to level 3 from 0, then fills to 20.
		if (this.m_EndLevel <= level)
		{
			this.SetValue(this.m_EndRate * 100.0f, false);
		}
		else
		{
			this.SetValue(100.0f, false);
		}
	}

	/// <summary>
	/// 成長キャンセル
	/// </summary>
	public void CancelGrowing()
	{
		this.m_IsGrowing = false;
		
		this.SetNowSkillLevel(this.m_EndLevel);

		this.SetValue(this.m_EndRate * 100.0f, true);
	}

	/// <summary>
	/// ビュー反映更新
	/// </summary>
	protected override void UpdateViewValue()
	{
		if (this.m_CurrentValue != this.m_ViewValue)
		{
			this.m_ViewValue += this.m_AnimationAddValue * Time.deltaTime;

			// The clamp only handles overshoot upward, so the view value is expected to rise
			// toward m_CurrentValue.
			if (this.m_ViewValue > this.m_CurrentValue)
			{
				this.m_ViewValue = this.m_CurrentValue;
			}
		}
		
		this.UpdateViewGauge(this.GetRate(this.m_ViewValue));
		
		this.m_IsUpdate = !(this.m_CurrentValue == this.m_ViewValue);

		if (this.m_IsGrowing && !this.m_IsUpdate)
		{
			// A level-up is counted only when the fill ends exactly on 100.
			bool isLevelUp = this.m_ViewValue == 100.0f;
			
			this.UpdateGrowing(isLevelUp);
		}
	}
}
