/*
 * Holds a score multiplier as an integer percentage and shows it through a spawned effect object.
 * Set stores the rate, formats the text and updates visibility; Get returns the rate as a factor,
 * which ScoreView applies to scores. The effect object is instantiated once, on the first positive
 * rate, and afterwards is only toggled active, so its number keeps the value from that first rate.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScoreUpView : SingletonMonoBehaviour<ScoreUpView>
{
	[SerializeField]
	private Image m_BackImage = null;
	[SerializeField]
	private Text m_CaptionText = null;

	[SerializeField]
	private Text m_ScoreUpValue = null;

	/// <summary>
	/// スコアアップレート.
	/// </summary>
	protected int RateValue = 0;

	[SerializeField]
	private GameObject m_ScoreUpPrefab = null;
	private GameObject m_ScoreUpObject = null;
	private SpecialEffectScoreNumber m_SpecialEffectScoreNumber = null;

	protected override void Initialize()
	{
		base.enabled = false;
	}

	protected override void Release()
	{
	}

	/// <summary>
	/// スコアアップ率設定.
	/// </summary>
	/// <param name="rate">Rate.</param>
	public void Set(int rate)
	{
		// A rate of 150 is shown as "x 1.50" and is later read back by Get as 1.5.
		this.RateValue = rate;
		if (m_ScoreUpValue != null)
		{
			// 演出後に2桁目に入らない可能性が生じるため、演出中は常に表示を2桁にしておく.
			m_ScoreUpValue.text = string.Format("x {0:F2}", (rate * 0.01f));
		}
		this.SetVisible();
	}

	/// <summary>
	/// スコアアップ率を取得.
	/// </summary>
	public float Get()
	{
		// Zero or negative rates count as no bonus, so Get returns 1.0 instead of zero or a
		// negative factor.
		if (this.RateValue <= 0)
		{
			return 1.0f;
		}
		return this.Percentage(this.RateValue);
	}

	/// <summary>
	/// パーセント計算.
	/// </summary>
	/// <returns>変換値.</returns>
	/// <param name="val">値.</param>
	public float Percentage(int val)
	{
		return (val * 0.01f);
	}

	private void SetVisible()
	{
		bool isView = (this.RateValue > 0);

		if (isView)
		{
			if (m_ScoreUpObject == null)
			{
				m_ScoreUpObject = Instantiate(m_ScoreUpPrefab) as GameObject;
				CanvasOrderList.SetObjectParent(CanvasOrderList.CanvasKind.EffectFrontArea, m_ScoreUpObject.transform, false);
				if (m_ScoreUpObject != null)
				{
					m_SpecialEffectScoreNumber = m_ScoreUpObject.GetComponent<SpecialEffectScoreNumber>();
				}
				if (m_SpecialEffectScoreNumber != null)
				{
					// Splits the percentage into its whole part and hundredths; for example, 150
					// becomes 1 and 50.
					m_SpecialEffectScoreNumber.SetNum(this.RateValue / 100, this.RateValue % 100);
				}
			}
		}
		if (m_ScoreUpObject != null && m_ScoreUpObject.active != isView)
		{
			m_ScoreUpObject.SetActive(isView);
		}

		// The static back image, caption and value text are disabled whatever the rate, leaving
		// the spawned object as the only visible part.
		isView = false;
		if (m_BackImage != null)
		{
			m_BackImage.enabled = isView;
		}
		if (m_CaptionText != null)
		{
			m_CaptionText.enabled = isView;
		}
		if (m_ScoreUpValue != null)
		{
			m_ScoreUpValue.enabled = isView;
		}
	}
}
