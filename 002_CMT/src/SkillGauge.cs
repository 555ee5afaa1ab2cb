/*
 * Keeps the skill gauge as static state shared by the whole game, with an optional on-screen
 * component held in s_Instance. s_Value is the real amount and s_ViewValue the amount shown. While
 * a component exists, its Update moves the shown value toward the real one and scales m_GaugeFill;
 * without one, the shown value follows at once. The full-gauge sound and UI effect play once when
 * the shown value reaches full, unless IsWaitFullEffect holds them back until ForcePlayFullEffect.
 * Awake resets all of this state, so placing a component starts a fresh gauge.
 */
using UnityEngine;

/// <summary>
/// スキルゲージ。値は全体で1つ(静的)で、画面のゲージがあれば表示値を実際の値へ近づけて見せる。
/// 満タンが見えた時にゲージMAXの演出を出す。値は消した駒の数で、InitGaugeValue の数で満タン。
/// </summary>
public class SkillGauge : MonoBehaviour
{
	[SerializeField]
	private Transform m_GaugeFill = null;			// 横に伸びるゲージ
	[SerializeField]
	private AppRenderer m_GaugeRenderer = null;		// ゲージの色
	[SerializeField]
	private AppRenderer m_MarkRenderer = null;		// スキルのマーク
	[SerializeField]
	private Transform m_SkillPieceStart = null;		// スキル駒が飛び出す位置
	[SerializeField]
	private float m_ViewSpeed = 2.0f;				// 表示が1秒に進む割合
	[SerializeField]
	private Color m_LimitColor = Color.gray;		// もうスキル駒を作れない時の色

	/// <summary>
	/// These statics outlive the component and persist across scenes until a new component's Awake
	/// resets them.
	/// </summary>
	private static SkillGauge s_Instance;
	private static float s_Value;
	private static float s_MaxValue = 1f;
	private static float s_ViewValue;
	private static int s_LimitNum = -1;
	/// <summary>
	/// Set once the full effect plays so it does not repeat every frame. Only ClearGaugeValue, or
	/// SetGaugeValueByRate below full, clears it.
	/// </summary>
	private static bool s_IsFullEffectPlayed;

	/// <summary>
	/// これ以上スキルを使えない(ゲージは増えない)
	/// </summary>
	public static bool IsEnd { get; set; }

	/// <summary>
	/// 開始演出中などで増やさない
	/// </summary>
	public static bool IsLock { get; set; }

	/// <summary>
	/// 満タン演出を ForcePlayFullEffect まで待たせる
	/// </summary>
	public static bool IsWaitFullEffect { get; set; }

	public static bool IsSkillFull
	{
		get { return s_Value >= s_MaxValue; }
	}

	/// <summary>
	/// 満タンが表示でも見えている(画面のゲージがなければ値のとおり)
	/// </summary>
	public static bool IsViewSkillFull
	{
		get
		{
			if (!IsSkillFull || IsWaitFullEffect)
			{
				return false;
			}
			// With no on-screen gauge, fullness counts as seen as soon as the real value is full.
			return s_Instance == null || s_ViewValue >= s_MaxValue;
		}
	}

	/// <summary>
	/// add を足すと満タンになるか
	/// </summary>
	public static bool IsSkillFullAdd(float add)
	{
		return s_Value + add >= s_MaxValue;
	}

	/// <summary>
	/// 満タンに必要な数(1以上)。今の値はその範囲に収める。
	/// </summary>
	public static void InitGaugeValue(int needNum)
	{
		// Existing values are clamped to the new max. Lowering max from 20 to 10 with a value of
		// 15 leaves 10, which is already full.
		s_MaxValue = Mathf.Max(1, needNum);
		s_Value = Mathf.Min(s_Value, s_MaxValue);
		s_ViewValue = Mathf.Min(s_ViewValue, s_MaxValue);
		UpdateView();
	}

	/// <summary>
	/// 飛んできたゲージ量を足す(ロック中・終了後・作れる数が0なら足さない)
	/// </summary>
	public static void AddGaugeValue(float add)
	{
		// s_LimitNum 0 means no more skill pieces can be made, so nothing accumulates. A negative
		// limit does not block.
		if (IsLock || IsEnd || s_LimitNum == 0 || add <= 0f)
		{
			return;
		}
		// Any overflow past max is discarded: a value of 9 of max 10, plus 3, stays at 10.
		s_Value = Mathf.Min(s_MaxValue, s_Value + add);
		// Without a component no Update runs, so the shown value and the full check are updated
		// here immediately.
		if (s_Instance == null)
		{
			s_ViewValue = s_Value;
			CheckFullEffect();
		}
	}

	public static void ClearGaugeValue()
	{
		s_Value = 0f;
		s_ViewValue = 0f;
		s_IsFullEffectPlayed = false;
		UpdateView();
	}

	/// <summary>
	/// 割合(0..1)で値を決める。isAnimation が false なら表示もすぐ合わせる。
	/// </summary>
	public static void SetGaugeValueByRate(float rate, bool isAnimation)
	{
		// The rate is clamped to 0..1, so 0.5 with max 20 gives 10.
		s_Value = Mathf.Clamp01(rate) * s_MaxValue;
		if (s_Value < s_MaxValue)
		{
			s_IsFullEffectPlayed = false;
		}
		if (!isAnimation)
		{
			s_ViewValue = s_Value;
			UpdateView();
		}
	}

	/// <summary>
	/// 満タンにする。isView なら表示もすぐ満タン。
	/// </summary>
	public static void ForceFull(bool isView)
	{
		// s_IsFullEffectPlayed is left untouched. If the effect has not played yet, it plays on a
		// later CheckFullEffect.
		s_Value = s_MaxValue;
		if (isView)
		{
			s_ViewValue = s_MaxValue;
			UpdateView();
		}
	}

	/// <summary>
	/// 待たせていた満タン演出を出す
	/// </summary>
	public static void ForcePlayFullEffect()
	{
		IsWaitFullEffect = false;
		CheckFullEffect();
	}

	/// <summary>
	/// まだ作れるスキル駒の数(負は無制限)。0 ならゲージの色を落とす。
	/// </summary>
	public static void SetSkillLimitNum(int num)
	{
		s_LimitNum = num;
		if (s_Instance != null && s_Instance.m_GaugeRenderer != null)
		{
			// Any limit other than 0, including a negative one, restores white.
			s_Instance.m_GaugeRenderer.SetColor(num == 0 ? s_Instance.m_LimitColor : Color.white);
		}
	}

	public static void SetMarkIcon(Sprite sprite)
	{
		if (s_Instance == null || s_Instance.m_MarkRenderer == null)
		{
			return;
		}
		s_Instance.m_MarkRenderer.SetSprite(sprite, false);
		s_Instance.m_MarkRenderer.IsRendererEnable = (sprite != null);
	}

	/// <summary>
	/// スキル駒が盤へ飛んでいく出発点(ワールド座標)
	/// </summary>
	public static Vector3 CreateSkillPieceWorldPosition()
	{
		if (s_Instance == null)
		{
			return Vector3.zero;
		}
		Transform start = (s_Instance.m_SkillPieceStart != null) ? s_Instance.m_SkillPieceStart : s_Instance.transform;
		return start.position;
	}

	private static void CheckFullEffect()
	{
		// Needs the view to show full. The effect then plays at most once until the flag is
		// cleared.
		if (s_IsFullEffectPlayed || !IsViewSkillFull)
		{
			return;
		}
		s_IsFullEffectPlayed = true;
		// Each receiver is checked with IsExist, so the effect still runs when the sound or UI
		// manager is absent.
		if (SingletonMonoBehaviour<SoundManager>.IsExist)
		{
			SingletonMonoBehaviour<SoundManager>.GetInstance().PlaySE(SoundFileSettingMasterData.SoundFileIds.SE_SkillGaugeMax);
		}
		if (SingletonMonoBehaviour<PuzzleUIManager>.IsExist)
		{
			SingletonMonoBehaviour<PuzzleUIManager>.GetInstance().ViewSkillReadyEffectOnUI();
		}
	}

	private static void UpdateView()
	{
		if (s_Instance == null || s_Instance.m_GaugeFill == null)
		{
			return;
		}
		Vector3 scale = s_Instance.m_GaugeFill.localScale;
		// The fill scales horizontally by shown / max, so 3 of 10 shown gives an x scale of 0.3.
		scale.x = Mathf.Clamp01(s_ViewValue / s_MaxValue);
		s_Instance.m_GaugeFill.localScale = scale;
	}

	private void Awake()
	{
		s_Instance = this;
		s_Value = 0f;
		s_ViewValue = 0f;
		s_MaxValue = 1f;
		s_LimitNum = -1;
		s_IsFullEffectPlayed = false;
		IsEnd = false;
		IsLock = false;
		IsWaitFullEffect = false;
		UpdateView();
	}

	private void OnDestroy()
	{
		if (s_Instance == this)
		{
			s_Instance = null;
		}
	}

	private void Update()
	{
		if (s_ViewValue != s_Value)
		{
			// Moves at m_ViewSpeed full gauges per second in either direction. With max 10 and
			// speed 2 the step is 20 per second, so empty to full takes 0.5 s.
			s_ViewValue = Mathf.MoveTowards(s_ViewValue, s_Value, s_MaxValue * m_ViewSpeed * Time.deltaTime);
			UpdateView();
		}
		// Checked every frame so the effect fires when the animation reaches full, or when
		// ForcePlayFullEffect releases the wait.
		CheckFullEffect();
	}
}
