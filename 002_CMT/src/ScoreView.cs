/*
 * Keeps the running score, shows it through a number viewer and feeds the displayed value to the
 * score gauge every frame. AddScore adds to a raw total, applies the tutorial cap and the
 * ScoreUpView multiplier, and sends the result to the number viewer. A small state machine in
 * Update plays a start animation, waits for the number to stop counting and then plays an end
 * animation. While paused, additions are only buffered, and Restart applies them in one step.
 */
using UnityEngine;

/// <summary>
/// スコア表示View.
/// </summary>
public class ScoreView : SingletonMonoBehaviour<ScoreView>
{
	[SerializeField]
	private Animator _animator = null;

	private int _animProcess = 0;
	private int _animDestValue = 0;

	private readonly int animStateStart = Animator.StringToHash("ScoreNumTxtUpAnim");
	private readonly int animStateEnd = Animator.StringToHash("ScoreNumTxtUpAnimEnd");

	[SerializeField]
	protected NumberViewerBase m_Number = null;

	[SerializeField]
	protected ScoreGauge m_Gauge = null;

	public ScoreGauge GetGauge
	{
		get { return m_Gauge; }
	}

	protected bool m_IsPause = false;
	protected int m_PauseScore = 0;
	/// <summary>
	/// Raw score before the multiplier; the shown score is this value times ScoreUpView's factor,
	/// rounded up.
	/// </summary>
	protected int m_SrcScoreValue = 0;

	protected override void Initialize()
	{
	}

	protected override void Release()
	{

	}

	private void Update()
	{
		if (this.m_Number == null)
		{
			return;
		}

		UpdateAnimator();

		// ゲージ更新（常にアニメーションしている想定）
		if (this.m_Gauge == null)
		{
			return;
		}
		this.m_Gauge.SetValue(m_Number.ViewNum, true);
	}

	public void InitView(int[] scores)
	{
		// ターゲットスコア設定
		if (this.m_Gauge != null)
		{
			this.m_Gauge.SetTargetScores(scores);
		}

		// スコアの初期化
		if (this.m_Number != null)
		{
			this.m_Number.SetValue(0, false, true);
		}
	}

	/// <summary>
	/// スコアを指定量プラスする.
	/// </summary>
	/// <param name="value">プラスするスコア値.</param>
	public void AddScore(int value)
	{
		if (this.m_Number == null)
		{
			return;
		}

		if (m_IsPause)
		{
			m_PauseScore += value;
			return;
		}

		m_SrcScoreValue += value;

        // In a tutorial with a non-negative maximum, the raw total is clamped so that it never
        // exceeds that maximum.
        if (PuzzleTutorialController.IsTutorialPlaying && PuzzleTutorialController.GetInstance().CurrentMaxScore >= 0)
		{
			m_SrcScoreValue = Mathf.Min(m_SrcScoreValue, PuzzleTutorialController.GetInstance().CurrentMaxScore);
		}

		// Example: a raw total of 101 at rate 150 gives 101 × 1.5 = 151.5, which is rounded up to
		// 152.
		int dstValue = Mathf.CeilToInt(m_SrcScoreValue * ScoreUpView.GetInstance().Get());
		this.m_Number.SetValue(dstValue, true, false);

		_animDestValue = dstValue;

		// Restarting only when the start animation is not the current state keeps repeated gains
		// from resetting it each time.
		if (_animator.GetCurrentAnimatorStateInfo(0).shortNameHash != animStateStart) {
			_animProcess = 1;
		}
	}

	private void UpdateAnimator() {
		// States: 0 is idle, 1 starts the rise animation, 2 waits for it to finish, 3 waits for
		// the number to stop counting, 4 plays the end animation and waits for it, and 5 returns
		// to idle; states 2 and 4 skip any frame where the animator has not yet switched to the
		// requested state.
		switch (_animProcess) {
		case 0:
			break;

		case 1:
			_animator.Play(animStateStart, 0, 0.0f);
			_animProcess++;
			break;

		case 2: {
				AnimatorStateInfo info = _animator.GetCurrentAnimatorStateInfo(0);
				if (info.shortNameHash != animStateStart) {
					break;
				}
				if (info.normalizedTime >= 1.0f) {
					_animProcess++;
				}
				break;
			}

		case 3:
			if (m_Number.IsPlaying) {
				break;
			}
			_animator.Play(animStateEnd, 0, 0.0f);
			_animProcess++;
			break;

		case 4: {
				AnimatorStateInfo info = _animator.GetCurrentAnimatorStateInfo(0);
				if (info.shortNameHash != animStateEnd) {
					break;
				}
				if (info.normalizedTime >= 1.0f) {
					_animProcess++;
				}
				break;
			}

		case 5:
			_animProcess = 0;
			break;
		}
	}

	/// <summary>
	/// 獲得した「★」数を返す.
	/// ゲージに表示されている分で算出
	/// 演出を再生している最中は通常のとは違う場合がある
	/// </summary>
	/// <returns>★数.</returns>
	public int GetNumOfViewTargetOn()
	{
		if (this.m_Gauge == null)
		{
			// Without a gauge, both star queries report the full three stars.
			return 3;
		}
		return this.m_Gauge.GetNumOfTargetOn();
	}

	/// <summary>
	/// 獲得した「★」数を返す.
	/// スコアから算出
	/// </summary>
	/// <returns>★数.</returns>
	public int GetNumOfTargetOn()
	{
		if (this.m_Gauge == null)
		{
			return 3;
		}
		return this.m_Gauge.GetNumOfTargetOn(GetCurrentScore());
	}

	/// <summary>
	/// 現時点のスコアを返す.
	/// </summary>
	/// <returns>スコア.</returns>
	public int GetCurrentScore()
	{
		if (this.m_Number == null)
		{
			return 0;
		}
		return this.m_Number.CurrentNum;
	}

	public int GetScoreUpValue()
	{
		if (this.m_Number == null)
		{
			return 0;
		}
		// Difference between the shown score and the raw total, which is the part added by the
		// multiplier.
		return this.m_Number.CurrentNum - this.m_SrcScoreValue;
	}

	/// <summary>
	/// 更新を一時停止する.
	/// </summary>
	public void Pause()
	{
		if (m_IsPause)
		{
			return;
		}

		m_IsPause = true;
		m_PauseScore = 0;
	}

	/// <summary>
	/// 一時停止解除.
	/// </summary>
	public void Restart()
	{
		if (!m_IsPause)
		{
			return;
		}

		m_IsPause = false;

		// 加算
		if (0 < m_PauseScore)
		{
			AddScore(m_PauseScore);
		}
		m_PauseScore = 0;
	}

	/// <summary>
	/// クリア演出時の強制☆取得用.
	/// </summary>
    /// <param name="starNum">Star number.</param>
    public void ForcedSetClearScore(int starNum)
    {
        if (m_Number == null)
        {
            return;
        }

        if (m_Gauge == null)
        {
            return;
        }

        // 指定個数取得した判定にする.
        int nScore = m_Gauge.GetTargetScore(starNum);

        m_SrcScoreValue = nScore;
        m_Number.SetValue(nScore, false, true);
    }

	public Vector3 GetScoreTrans()
	{
		if (this.m_Number == null)
		{
			return Vector3.zero;
		}
		return this.m_Number.GetComponent<Transform>().position;
	}
}
