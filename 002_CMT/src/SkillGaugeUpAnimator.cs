/*
 * Flies a gauge amount from a cleared piece to the skill gauge and adds it there on arrival.
 * CreateAndPlay adds the amount to the static in-flight total, takes an effect object from
 * PuzzleEffectUtils and moves it from the piece to the gauge's start point. OnFinish adds the
 * amount through Arrive and returns the object to the pool. ConfirmValue zeroes m_Value before it
 * arrives, so finishing and destruction together still add each amount only once.
 */
using UnityEngine;

/// <summary>
/// 消えた駒からスキルゲージへ飛ぶ光。着いた時にゲージへ足す。
/// 飛んでいる途中の量の合計は GetSkillGaugeUpTotalValue で分かる。
/// </summary>
public class SkillGaugeUpAnimator : AppAnimationBase, IPuzzleObjectCasheGroup
{
	[SerializeField]
	private float m_MoveTime = 0.5f;		// 飛ぶ時間
	[SerializeField]
	private AppRenderer m_Renderer = null;

	/// <summary>
	/// Sum of the amounts launched but not yet added. Arrive subtracts each one as it lands, with a
	/// floor of zero.
	/// </summary>
	private static float s_TotalValue;

	private float m_Value;
	private Vector3 m_StartPosition;
	private Vector3 m_EndPosition;

	/// <summary>
	/// 飛んでいる途中のゲージ量の合計
	/// </summary>
	public static float GetSkillGaugeUpTotalValue()
	{
		return s_TotalValue;
	}

	/// <summary>
	/// 盤の位置(boardPosition)から飛ばす。スキルで消えた駒はゲージを増やさない。
	/// hit(チームとステージの色に合う駒)はステージの倍率で増える。
	/// </summary>
	public static SkillGaugeUpAnimator CreateAndPlay(Vector3 boardPosition, float scale, bool bySkill, bool hit)
	{
		if (bySkill || SkillGauge.IsLock || SkillGauge.IsEnd)
		{
			return null;
		}
		// A non-hit piece gives exactly 1. A hit piece gives whatever StageColorMasterData
		// computes from 1.
		float value = hit ? StageColorMasterData.CalculateSkillGaugeUp(1f) : 1f;
		s_TotalValue += value;

		SkillGaugeUpAnimator anime = PuzzleEffectUtils.Create<SkillGaugeUpAnimator>(PieceEffectPrefabList.Ids.SkillGaugeUp, CanvasOrderList.CanvasKind.EffectFrontArea);
		// If no effect object can be made, the amount is added right away so it is never lost.
		if (anime == null)
		{
			Arrive(value);
			return null;
		}
		GameObject obj = anime.gameObject;
		// The board position is scaled by 0.01 into local units. The world start position is read
		// back only after placing.
		obj.transform.localPosition = boardPosition * 0.01f;
		obj.transform.localScale = Vector3.one * scale;
		anime.m_Value = value;
		anime.m_StartPosition = obj.transform.position;
		anime.m_EndPosition = SkillGauge.CreateSkillPieceWorldPosition();
		anime.Play(anime.m_MoveTime, 1f, 1, 0f);
		return anime;
	}

	private static void Arrive(float value)
	{
		s_TotalValue = Mathf.Max(0f, s_TotalValue - value);
		SkillGauge.AddGaugeValue(value);
	}

	/// <summary>
	/// Squaring playRate eases in: at half time the light has covered a quarter of the path.
	/// </summary>
	protected override void UpdateAnimation(float deltaTime, float playRate)
	{
		// 終わりに向けて速くなる
		transform.position = Vector3.Lerp(m_StartPosition, m_EndPosition, playRate * playRate);
	}

	protected override void OnFinish()
	{
		base.OnFinish();
		ConfirmValue();
		// The object is pooled rather than destroyed. ConfirmValue has already zeroed its amount,
		// so a reused object starts clean.
		PuzzleEffectUtils.Cashe(PieceEffectPrefabList.Ids.SkillGaugeUp, gameObject);
	}

	private void ConfirmValue()
	{
		if (m_Value <= 0f)
		{
			return;
		}
		float value = m_Value;
		m_Value = 0f;
		Arrive(value);
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		// 途中で消えても量は失わない
		ConfirmValue();
	}

	/// <summary>
	/// Hides the renderer and then deactivates the object. Pop reverses these steps in the opposite
	/// order.
	/// </summary>
	public void Push()
	{
		if (m_Renderer != null)
		{
			m_Renderer.IsRendererEnable = false;
		}
		gameObject.SetActive(false);
	}

	public void Pop()
	{
		gameObject.SetActive(true);
		if (m_Renderer != null)
		{
			m_Renderer.IsRendererEnable = true;
		}
	}
}
