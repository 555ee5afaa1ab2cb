/*
 * Tracks the player's life count, which is kept in the cached user_info API data, and refills it
 * over time up to five with a recovery countdown. A separate timer covers a period of unlimited
 * life. SetCurrentLife takes server values, credits the whole recovery intervals already passed
 * since the last recovery date, and starts a countdown for the rest. Each expiry adds one life,
 * stamps the server time and checks again. m_IsCancelTimer marks a deliberate stop so the expiry
 * handler ignores it.
 */
using System;
using UnityEngine;


/// <summary>
/// 体力管理クラス
/// </summary>
public class LifeManager : SingletonMonoBehaviour<LifeManager> {

	public const int LIFE_DEF_NUM = 5;
	public const int LIFE_VIP_NUM = LIFE_DEF_NUM - 2;
	public const int NEED_PLAY_LIFE = 1;

	public const int LIFE_MAX = LIFE_DEF_NUM;

	public static int LIFE_RECOVER_SECONDS
	{
		get
		{
			// The interval is read from config on every access. A zero or negative config value
			// falls back to 1800 seconds.
			int RECOVER_INTERVAL = ConfigMasterData.GetConfigValue(ConfigMasterData.ConfigDefine.USER_HEART_RECOVERY_INTERVAL);

			// デフォルト値はサーバー強制値
			if (RECOVER_INTERVAL <= 0) RECOVER_INTERVAL = 1800;

			return RECOVER_INTERVAL;
		}
	}

	/// <summary>
	/// 残り体力
	/// </summary>
	/// <value>The current total life.</value>
	public int CurrentTotalLife
	{
		get
		{
			// Without user_info, life reads as 0 and the setter below silently drops writes.
			if (!SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData.ContainsKey(ApiDataType.user_info)) return 0;

			UserInfo user_info = (UserInfo)SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData[ApiDataType.user_info];

			return user_info.life;
		}
		protected set
		{
			if (!SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData.ContainsKey(ApiDataType.user_info)) return;

			UserInfo user_info = (UserInfo)SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData[ApiDataType.user_info];
			user_info.life = value;
		}
	}

	/// <summary>
	/// 自動回復体力
	/// </summary>
	public int AutoRecoverLife
	{
		// This is a fixed cap for automatic recovery; countdowns stop once life reaches it.
		get { return LIFE_DEF_NUM; }
	}

	/// <summary>
	/// 残り時間
	/// </summary>
	public float TimerSeconds
	{
		get
		{
			// Reports 0 whenever no recovery countdown is running.
			if (m_RecoverTimer == null || !m_RecoverTimer.IsPlaying) return 0;

			return m_RecoverTimer.RemainingSeconds;
		}
	}

	/// <summary>
	/// 最後に体力が回復したサーバー日時
	/// </summary>
	private DateTime LastRecoverServerDate
	{
		get
		{
			if (!SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData.ContainsKey(ApiDataType.user_info)) return DateUtils.UNIX_EPOCH;

			UserInfo user_info = (UserInfo)SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData[ApiDataType.user_info];

			return DateUtils.GetDateTimeFromString(user_info.last_life_recover_date);
		}
		set
		{
			if (!SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData.ContainsKey(ApiDataType.user_info)) return;

			UserInfo user_info = (UserInfo)SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData[ApiDataType.user_info];

			// The date is stored as text with whole seconds, so any fraction of a second is lost
			// on the round trip through the getter.
			user_info.last_life_recover_date = value.ToString("yyyy-MM-dd HH:mm:ss");
        }
	}

	/// <summary>
	/// 現在体力回復処理中
	/// </summary>
	public bool IsRecover
	{
		get
		{
			if (m_RecoverTimer == null) return false;
			return m_RecoverTimer.IsPlaying;
        }
    }

    /// <summary>
    /// 回復までの残り時間
    /// </summary>
    private SimpleTimer m_RecoverTimer;

    /// <summary>
    /// 回復タイマーキャンセル中
    /// </summary>
    private bool m_IsCancelTimer;

    private int m_CurrentTotalLife = LIFE_DEF_NUM;



	/// <summary>
	/// 残りの無制限体力時間
	/// </summary>
	public float InfinityTimerSeconds
	{
		get
		{
			if (m_InfinityLifeTimer == null) return 0;

			return m_InfinityLifeTimer.RemainingSeconds;
		}
	}

	/// <summary>
	/// 無制限体力時間有無
	/// </summary>
	public bool IsInfinityLife
	{
		get
		{
			if (m_InfinityLifeTimer == null) return false;
			return m_InfinityLifeTimer.IsPlaying;
		}
	}

	/// <summary>
	/// 無制限体力回復までの残り時間
	/// </summary>
	private SimpleTimer m_InfinityLifeTimer;


    //***************************************************
	// unity

    protected override void Initialize()
    {
        m_RecoverTimer = new SimpleTimer();
        m_RecoverTimer.IsPlayingOnSuspend = true;
        // When the recovery countdown expires, OnRecoverLife adds a life.
        m_RecoverTimer.OnStopEvent = this.OnRecoverLife;
        m_IsCancelTimer = false;

		m_InfinityLifeTimer = new SimpleTimer();
		m_InfinityLifeTimer.IsPlayingOnSuspend = true;
		m_InfinityLifeTimer.OnStopEvent = this.OnEndInfinityLife;
	}

    protected override void Release()
    {
		CancelRecoverTimer();
		// Once the timer is null, CheckRecoverTimer and CancelRecoverTimer return early, IsRecover
		// reports false and TimerSeconds reports 0.
		m_RecoverTimer = null;

		CancelInfinityLifeTimer();
		m_InfinityLifeTimer = null;
	}

    //***************************************************
    // public

	/// <summary>
	/// 現在の体力をセット
	/// </summary>
	/// <param name="lifeNum">Life number.</param>
	/// <param name="dateText">Date text.</param>
	public void SetCurrentLife(int lifeNum, string dateText)
    {
        Log.i("@@@ SetCurrentLife : " + lifeNum + ", " + dateText);
             

        // The running countdown is cancelled first because CheckRecoverTimer skips a playing timer
        // and must recompute from the new values.
        CancelRecoverTimer();

		DateTime tempDate;

		if (string.IsNullOrEmpty(dateText))
		{
			// A missing date becomes the Unix epoch. The elapsed time then spans many intervals,
			// so the check below fills life straight up to five.
			tempDate = DateUtils.UNIX_EPOCH;
		}
		else
		{
			tempDate = DateUtils.GetDateTimeFromString(dateText);
        }


		CurrentTotalLife = lifeNum;
		LastRecoverServerDate = tempDate;

		CheckRecoverTimer(false);
	}

	/// <summary>
	/// 体力無制限時間を設定
	/// </summary>
	/// <param name="dateText">Date text.</param>
	public void SetInfinityLifeEndDate(string dateText)
	{
		DateTime tempDate;

		if (string.IsNullOrEmpty(dateText))
		{
			tempDate = DateUtils.UNIX_EPOCH;
		}
		else
		{
			tempDate = DateUtils.GetDateTimeFromString(dateText);
		}

		SingletonMonoBehaviour<GamePlayData>.GetInstance().Player.SetStringData((int)PlayerInfo.StrDataIndex.InfinityLifeEndDate, tempDate.ToString("yyyy-MM-dd HH:mm:ss"));

		CancelInfinityLifeTimer();

		// Seconds from server now until the end date. An end date already passed, or the epoch
		// from an empty string, gives a non-positive value and starts no timer.
		long rid = DateUtils.GetElapsedSeconds(AppServerTimer.Instance.GetServerDate(), tempDate);

		if (rid <= 0) return;

		m_InfinityLifeTimer.Play(rid);
	}

	/// <summary>
	/// 体力使用可能か
	/// </summary>
	/// <returns><c>true</c>, if enable use life was ised, <c>false</c> otherwise.</returns>
	/// <param name="num">Number.</param>
	public bool IsEnableUseLife(int num = LifeManager.NEED_PLAY_LIFE)
	{
		if (IsInfinityLife)
		{
			return true;
		}
		else
		{
			// With the default cost of 1 and no unlimited time, a life of 0 returns false.
			if (CurrentTotalLife < num)
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// 体力追加可能か
	/// </summary>
	/// <returns><c>true</c>, if enable add life was ised, <c>false</c> otherwise.</returns>
	/// <param name="num">Number.</param>
	public bool IsEnableAddLife(int num)
    {
		int tmp = CurrentTotalLife + num;
		// Adding beyond LIFE_MAX is refused: 4 + 2 = 6 > 5 returns false, while 4 + 1 = 5 is
		// allowed.
		if (tmp > LIFE_MAX)
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// 体力追加
	/// </summary>
	/// <param name="num">Number.</param>
	public bool AddLife(int num)
    {
        if (!IsEnableAddLife(num)) return false;
        CurrentTotalLife += num;
        
        // Reaching the auto-recovery cap stops the countdown. Below the cap, a running countdown
        // keeps its remaining time.
        if (AutoRecoverLife <= CurrentTotalLife)
        {
            // 自動回復最大数より大きい場合は回復ストップ
            CancelRecoverTimer();
        }

        return true;
    }

    /// <summary>
    /// 自動回復のタイマーを確認
    /// </summary>
    private void CheckRecoverTimer(bool isUpdateLastDate)
    {
        // Returns while a countdown runs, so a second call cannot restart or shorten it.
        if (m_RecoverTimer == null || m_RecoverTimer.IsPlaying) return;

        int dif = AutoRecoverLife - CurrentTotalLife;
        if (dif <= 0) return;

        // 最後に回復したサーバー日時を更新
        if (isUpdateLastDate) LastRecoverServerDate = AppServerTimer.Instance.GetServerDate();

		// サーバー日時から最後に回復した日時を減算し秒に変換
		long elapsedSeconds = DateUtils.GetElapsedSeconds(LastRecoverServerDate, AppServerTimer.Instance.GetServerDate());

		// A stored date later than the server clock gives negative elapsed time. The date is moved
		// to now and a full interval counts from there.
		if (elapsedSeconds < 0)
		{
			LastRecoverServerDate = AppServerTimer.Instance.GetServerDate();
			elapsedSeconds = 0;
        }

        // 体力回復数
        int recoverNum = (int)(elapsedSeconds / LIFE_RECOVER_SECONDS);

        // Example with interval 1800, life 2 and 4000 s elapsed: recoverNum is 2 and life becomes
        // 4. The date is set to now, elapsed to 0 and dif to 1, so the countdown starts at a full
        // 1800 s and the leftover 400 s are not counted.
        Log.i("@@ CheckRecoverTimer 02 : " + elapsedSeconds + "/" + recoverNum);

        if (recoverNum > 0)
        {
            // 不足数で制限
            if (recoverNum > dif) recoverNum = dif;

            // 回復体力を追加
            CurrentTotalLife = CurrentTotalLife + recoverNum;

            // 追加後、最後に回復したサーバー日時を更新
            LastRecoverServerDate = AppServerTimer.Instance.GetServerDate();
            elapsedSeconds = 0;

            dif = AutoRecoverLife - CurrentTotalLife;

			// Life has reached five, so no countdown is started.
			if (dif <= 0) return;
        }

		// 残り秒数でタイマーを開始
		m_IsCancelTimer = false;
		// Elapsed is below one interval here, so the countdown is positive: 600 s elapsed gives
		// 1800 - 600 = 1200 s.
		m_RecoverTimer.Play(LIFE_RECOVER_SECONDS - (int)elapsedSeconds);
    }

    /// <summary>
    /// 自動で体力が回復
    /// </summary>
    private void OnRecoverLife()
    {
        // A stop caused by CancelRecoverTimer is consumed here and adds nothing. A real expiry
        // adds one life, stamps the server time and reruns the check, which starts the next
        // countdown while life is still below five.
        if (m_IsCancelTimer)
        {
            m_IsCancelTimer = false;
            return;
        }

        // 体力1を追加
        CurrentTotalLife = CurrentTotalLife + 1;

        // 最後に回復したサーバー日時を更新
        LastRecoverServerDate = AppServerTimer.Instance.GetServerDate();

        // 残り自動回復体力を確認
        CheckRecoverTimer(false);
    }

	/// <summary>
	/// 自動で体力回復している場合、タイマーをキャンセルする
	/// </summary>
	private void CancelRecoverTimer()
	{
		if (m_RecoverTimer == null) return;

		// The flag is raised before Stop, so a stop event from the timer is treated as a cancel
		// rather than a recovery.
		m_IsCancelTimer = true;
		m_RecoverTimer.Stop();
	}

	/// <summary>
	/// 無制限体力時間終了
	/// </summary>
	private void OnEndInfinityLife()
	{
	}

	/// <summary>
	/// 無制限体力回復用タイマーをキャンセルする
	/// </summary>
	private void CancelInfinityLifeTimer()
	{
		if (m_InfinityLifeTimer != null)
		{
			// Detaching the stop handler first keeps this cancel from being reported to
			// OnEndInfinityLife.
			m_InfinityLifeTimer.OnStopEvent = null;
			m_InfinityLifeTimer.Stop();
		}
	}
}
