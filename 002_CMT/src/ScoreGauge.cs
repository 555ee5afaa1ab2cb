/*
 * Drives a score gauge with three target scores and maps a score onto the bar piecewise, so that
 * each target lands at a configured fraction of the bar. SetTargetScores must run first: it stores
 * the targets, the gap to each target from the previous one and the gauge range, and until it runs
 * UpdateViewValue does nothing. Each view update compares the displayed value with the targets. It
 * turns an icon off when the value drops below its target. When the value reaches a target, it
 * plays an instantiated effect with a staggered delay, or shows the icon at once if the effect
 * cannot play.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

/// <summary>
/// スコアゲージクラス.
/// </summary>
public class ScoreGauge : SliceImageGauge
{
	protected const int TARGET_SCORE_LEN = 3;

	bool m_IsInit = false;

	/// <summary>
	/// 達成目標画像.
	/// </summary>
	[SerializeField]
	private Image[] m_Targets = null;

	/// <summary>
	/// 達成目標状況.
	/// </summary>
	private int[] m_TargetScores = new int[TARGET_SCORE_LEN];
	private bool[] m_TargetOn = new bool[TARGET_SCORE_LEN] { false, false, false };
	private int m_TargetOnCnt = 0;

	[SerializeField]
	private GameObject m_TargetOnEffectSrcPrefab = null;

	[SerializeField, Header("スコア達成位置%")]
	private float[] m_TargetRateOnGauge = new float[TARGET_SCORE_LEN];

	/// <summary>
	/// Score needed for each target, counted from the previous target; for example, targets 100,
	/// 300 and 600 give 100, 200 and 300.
	/// </summary>
	private int[] m_NextTargetNeedValues = new int[TARGET_SCORE_LEN];

	[SerializeField, Header("スコア達成アイコン:0=OFF/1=ON")]
	private Image[] m_IconImages = new Image[TARGET_SCORE_LEN];

	public int GetNumOfTargetOn()
	{
		return m_TargetOnCnt;
	}

	/// <summary>
	/// Counts reached targets by scanning from the highest target down and returning the first
	/// match plus one, which assumes the targets ascend.
	/// </summary>
	public int GetNumOfTargetOn(int value)
	{
		for (var i = TARGET_SCORE_LEN - 1; i >= 0; i--)
		{
			if (m_TargetScores[i] <= value)
			{
				return i + 1;
			}
		}
		return 0;
	}

	/// <summary>
	/// スコアゲージ初期化.
	/// </summary>
	/// <param name="scores">目標スコア[0]=★　[1]=★★　[2]=★★★　に設定する値を渡す.</param>
	public void SetTargetScores(int[] scores)
	{
		if (scores == null)
		{
			return;
		}
		// Arrays shorter than three leave the previous targets untouched.
		if (scores.Length < TARGET_SCORE_LEN)
		{
			return;
		}

		for (var i = 0; i < TARGET_SCORE_LEN; i++)
		{
			m_TargetScores[i] = scores[i];
			m_TargetOn[i] = false;
		}
		m_TargetOnCnt = 0;

		// The gauge range runs from zero to the highest target.
		SetInit(0, scores[TARGET_SCORE_LEN - 1]);

		m_NextTargetNeedValues[0] = m_TargetScores[0];
		m_IconImages[0].enabled = false;

		for (var i = 1; i < TARGET_SCORE_LEN; i++)
		{
			m_NextTargetNeedValues[i] = m_TargetScores[i] - m_TargetScores[i - 1];
			m_IconImages[i].enabled = false;
		}

		m_IsInit = true;
	}

	/// <summary>
	/// 星幾つ獲得に必要なスコアを返す.
	/// </summary>
	/// <returns>スコア.</returns>
	/// <param name="starNum">星の数.</param>
	public int GetTargetScore(int starNum)
	{
		if (starNum <= 0)
		{
			starNum = 1;
		}
		if (starNum > TARGET_SCORE_LEN)
		{
			starNum = TARGET_SCORE_LEN;
		}
		return m_TargetScores[starNum - 1];
	}

	protected override float GetRate(float value)
	{
		if (m_MaxValue <= 0)
		{
			return 1.0f;
		}
		if (m_MaxValue <= value)
		{
			return 1.0f;
		}

		// 現在の表示用スコアアップ算出
		int onCnt = GetNumOfTargetOn((int)value);

		float prevRate = 0f;
		float rate = 1f;
		if (onCnt > 0)
		{
			prevRate = m_TargetRateOnGauge[onCnt - 1];

			// A zero gap between two equal targets leaves rate at 1, so the gauge jumps straight
			// to the next position instead of dividing by zero.
			if (m_NextTargetNeedValues[onCnt] > 0)
			{
				rate = ((value - m_TargetScores[onCnt - 1]) / m_NextTargetNeedValues[onCnt]);
			}
		}
		else
		{
			if (m_NextTargetNeedValues[onCnt] > 0)
			{
				rate = value / m_NextTargetNeedValues[onCnt];
			}
		}

		return prevRate + rate * (m_TargetRateOnGauge[onCnt] - prevRate);
	}

	protected override void UpdateViewValue()
	{
		if (!m_IsInit)
		{
			return;
		}

		base.UpdateViewValue();

		// Use Gaurge animation count.
		const float OnIconAnimationTime = 0.5f;

		// Each target newly reached in the same update waits another half second, so three targets
		// crossed at once play at 0, 0.5 and 1 seconds.
		int effectCount = 0;
		m_TargetOnCnt = 0;
		for (var i = 0; i < TARGET_SCORE_LEN; i++)
		{
			bool isTargetOn = m_TargetScores[i] <= (int)m_ViewValue;

			if (isTargetOn != m_TargetOn[i])
			{
				if (!isTargetOn)
				{
					TargetImageView(i, false);
				}
				else
				{
					// When the effect plays, the icon is left off here; only a failed effect turns
					// it on directly.
					if (!PlayTargetOnEffect(i + 1, effectCount * OnIconAnimationTime))
					{
						TargetImageView(i, true);
					}
					effectCount++;
				}
				m_TargetOn[i] = isTargetOn;
			}

			if (isTargetOn)
			{
				m_TargetOnCnt++;
			}
		}
	}

	/// <summary>
	/// Returns true as soon as a delayed play is scheduled, before any object exists, so a later
	/// failure inside the coroutine does not fall back to showing the icon.
	/// </summary>
	private bool PlayTargetOnEffect(int starNum, float delay)
	{
		if (m_TargetOnEffectSrcPrefab == null)
		{
			return false;
		}
		if (delay > 0f)
		{
			StartCoroutine(OnPlayDelayTargetOnEffect(starNum, delay));
		}
		else
		{
			var obj = Instantiate(m_TargetOnEffectSrcPrefab) as GameObject;
			if (obj == null)
			{
				return false;
			}
			CanvasOrderList.SetObjectParent(CanvasOrderList.CanvasKind.EffectFrontArea, obj.transform, false);

			Animator anim = obj.GetComponentInChildren<Animator>();
			if (anim == null)
			{
				// An effect without an Animator cannot receive the star count, so it is discarded
				// and the caller shows the icon itself.
				Destroy(obj);
				return false;
			}
			anim.SetInteger("star_num", starNum);
		}
		return true;
	}

	private IEnumerator OnPlayDelayTargetOnEffect(int starNum, float delay)
	{
		yield return new WaitForSeconds(delay);

		this.PlayTargetOnEffect(starNum, 0);

		yield break;
	}

	/// <summary>
	/// 目標達成時画像の表示.
	/// アニメーションイベントから呼ばれる.
	/// </summary>
	/// <param name="starNum">Star number.</param>
	public void OnTargetImageView(int starNum)
	{
		TargetImageView(starNum - 1, true);
	}

	/// <summary>
	/// 目標達成時画像の表示を切り替える.
	/// ゲージ値に応じて呼ばれる.
	/// </summary>
	/// <param name="index">0,1,2.</param>
	/// <param name="isOn">ONの場合true.</param>
	private void TargetImageView(int index, bool isOn)
	{
		if (index < 0 || index >= TARGET_SCORE_LEN)
		{
			return;
		}
		m_IconImages[index].enabled = isOn;
	}
}
