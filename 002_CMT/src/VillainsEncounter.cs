/*
 * Holds one hidden stage encounter, with id, level and limit_date, in GamePlayData's apiData under
 * villains_encounter and mirrors it to four PlayerPrefs keys through LocalSave. UpdateData is the
 * central entry: it stores the encounter, resets the static lose counter, raises the popup flag
 * and starts VillainsEncountTimer. That timer counts down to limit_date and on expiry calls
 * UpdateData(null) to drop the encounter. Lose lowers the level after repeated defeats, and
 * LocalLoad rebuilds an unexpired encounter without raising the popup flag.
 */
using UnityEngine;

/// <summary>
/// 隠しステージ登場管理追加
/// </summary>
public class VillainsEncounter
{
	/// <summary>
	/// Every 2 losses lower the level by 1; level 3 becomes 2 on the second loss, and level 1 never
	/// drops further.
	/// </summary>
	const int LOSE_DOWN_COUNT = 2;
	const int LOSE_DOWN_LEVEL = 1;

	static int VillainsLoseCounter = 0;

	/// <summary>
	/// Set by UpdateData with an encounter and cleared by CheckVillainsEncountPopup, DeleteData and
	/// LocalLoad, so the popup is shown once.
	/// </summary>
	public static bool IsVillainsEncounting = false;	// アプリ起動ごと

	/// <summary>
	///隠しステージID
	/// </summary>
	public int id { get; set; }

	/// <summary>
	/// 敵レベル
	/// </summary>
	public int level { get; set; }

	/// <summary>
	/// 有効期限
	/// </summary>
	public string limit_date { get; set; }


	/// <summary>
	/// 有効期限までの残り秒数を取得
	/// </summary>
	public long GetRemainingTime()
	{
		// Seconds from the current server date to limit_date; LocalLoad and the timer treat 0 or
		// less as expired.
		return DateUtils.GetElapsedSeconds(AppServerTimer.Instance.GetServerDate(), DateUtils.GetDateTimeFromString(limit_date), false);
	}


	/// <summary>
	/// 更新
	/// </summary>
	/// <param name="encounter"></param>
	public static void UpdateData(VillainsEncounter encounter)
	{
		GamePlayData.GetInstance().UpdateApiData(ApiDataType.villains_encounter, encounter);
		IsVillainsEncounting = (encounter != null) ? true : false;
		// Any update, including clearing, restarts the lose count.
		VillainsLoseCounter = 0;
		if (IsVillainsEncounting)
		{
			VillainsEncountTimer.Play(encounter);
		}
		LocalSave();
	}

	/// <summary>
	/// 敗北
	/// </summary>
	public static void Lose()
	{
		VillainsEncounter litVillain = GetEncountVillains();
		if (litVillain == null)
		{
			return;
		}
		VillainsLoseCounter++;
		if (LOSE_DOWN_COUNT <= VillainsLoseCounter)
		{
			// The object stored in apiData is changed in place, then written back and saved.
			litVillain.level -= LOSE_DOWN_LEVEL;
			if (litVillain.level < 1)
			{
				litVillain.level = 1;
			}
			VillainsLoseCounter = 0;
			GamePlayData.GetInstance().UpdateApiData(ApiDataType.villains_encounter, litVillain);
			LocalSave();
		}
	}


	/// <summary>
	/// 削除
	/// </summary>
	public static void DeleteData()
	{
		// Nothing happens when no entry exists, so the timer and prefs are left as they are.
		if (!GamePlayData.GetInstance().apiData.ContainsKey(ApiDataType.villains_encounter))
		{
			return;
		}
		GamePlayData.GetInstance().UpdateApiData(ApiDataType.villains_encounter, null);
		IsVillainsEncounting = false;
		VillainsEncountTimer.Stop();
		LocalSave();
	}

	/// <summary>
	/// ローカルキャッシュ保存
	/// </summary>
	public static void LocalSave()
	{
		VillainsEncounter encounter = null;
		if (GamePlayData.GetInstance().apiData.ContainsKey(ApiDataType.villains_encounter))
		{
			encounter = (VillainsEncounter)GamePlayData.GetInstance().apiData[ApiDataType.villains_encounter];
		}
		if (encounter != null)
		{
			PlayerPrefs.SetInt("encounte_villains_id", encounter.id);
			PlayerPrefs.SetInt("encounte_villains_level", encounter.level);
			PlayerPrefs.SetString("encounte_villains_limit_date", encounter.limit_date);
			PlayerPrefs.SetInt("encounte_villains_lose", VillainsLoseCounter);
		}
		else
		{
			// Without an encounter all four keys are overwritten with zero or empty, which
			// LocalLoad reads as no encounter because the id is not above 0.
			PlayerPrefs.SetInt("encounte_villains_id", 0);
			PlayerPrefs.SetInt("encounte_villains_level", 0);
			PlayerPrefs.SetString("encounte_villains_limit_date", string.Empty);
			PlayerPrefs.SetInt("encounte_villains_lose", 0);
		}
		PlayerPrefs.Save();
	}

	/// <summary>
	/// ローカルキャッシュ読込
	/// </summary>
	public static void LocalLoad()
	{
		VillainsEncounter encounter = null;
		int villainsId = PlayerPrefs.GetInt("encounte_villains_id", 0);
		if (0 < villainsId)
		{
			encounter = new VillainsEncounter();
			encounter.id = villainsId;
			encounter.level = PlayerPrefs.GetInt("encounte_villains_level", 0);
			encounter.limit_date = PlayerPrefs.GetString("encounte_villains_limit_date", string.Empty);
			VillainsLoseCounter = PlayerPrefs.GetInt("encounte_villains_lose", 0);
			// An expired encounter is discarded; UpdateData then stores null and saves the cleared
			// keys.
			if (encounter.GetRemainingTime() <= 0)
			{
				encounter = null;
			}
		}
		UpdateData(encounter);
		// UpdateData raised the popup flag for a restored encounter; clearing it here keeps
		// loading from showing the popup.
		IsVillainsEncounting = false;
	}

	#region 各シーン中の隠しステージ登場チェック
	/// <summary>
	/// 起動ポップアップをアッブさせる
	/// </summary>
	/// <returns></returns>
	public static bool CheckVillainsEncountPopup()
	{
		if (!IsVillainsEncounting)
		{
			return false;
		}
		PopupWindowManager.GetInstance().PushWindow(PopupWindowManager.PopupKind.VillainsEncount, null, PopupWindowManager.WindowBackType.Default);
		VillainsEncounter.IsVillainsEncounting = false;
		return true;
	}

	/// <summary>
	/// API情報から隠しステージ情報を返す
	/// </summary>
	public static VillainsEncounter GetEncountVillains()
	{
		if (GamePlayData.GetInstance().apiData.ContainsKey(ApiDataType.villains_encounter))
		{
			return (VillainsEncounter)GamePlayData.GetInstance().apiData[ApiDataType.villains_encounter];
		}
		return null;
	}
	#endregion
}


/// <summary>
/// 隠しステージ登場時間
/// </summary>
public class VillainsEncountTimer
{
	/// <summary>
	/// 寿命
	/// </summary>
	public static float RemainingSeconds()
	{
		if (m_Timer == null)
		{
			return 0f;
		}
		return m_Timer.RemainingSeconds;
	}

	/// <summary>
	/// 始動
	/// </summary>
	public static void Play(VillainsEncounter encounter)
	{
		// The timer is created once and kept running while suspended; a later Play detaches both
		// handlers before stopping it, so if Stop raises events they cannot reach OnStopEvent and
		// drop the encounter being set.
		if (m_Timer == null)
		{
			// tips:初回生成
			m_Timer = new SimpleTimer();
			m_Timer.IsPlayingOnSuspend = true;
		}
		else
		{
			m_Timer.OnUpdateEvent = null;
			m_Timer.OnStopEvent = null;
			m_Timer.Stop();
		}

		if (encounter != null)
		{
			float sec = encounter.GetRemainingTime();
			// A non-positive remaining time leaves the timer stopped with no handlers attached.
			if (sec > 0)
			{
				m_Timer.OnUpdateEvent = OnUpdateEvent;
				m_Timer.OnStopEvent = OnStopEvent;
				m_Timer.Play(sec);
			}
		}
	}

	/// <summary>
	/// 終了
	/// </summary>
	public static void Stop()
	{
		if (m_Timer == null)
		{
			return;
		}
		m_Timer.OnUpdateEvent = null;
		m_Timer.OnStopEvent = null;
		m_Timer.Stop();
		// Dropping the timer makes RemainingSeconds return 0 and the next Play build a new one.
		m_Timer = null;
	}

	private static void OnUpdateEvent(SimpleTimer timer)
	{
		// Pushes the remaining seconds, or 0 for a null timer, to every VillainsAppearTime
		// display.
		if (timer == null)
		{
			VillainsAppearTime.UpdateAll(0);
		}
		else
		{
			VillainsAppearTime.UpdateAll(timer.RemainingSeconds);
		}
	}

	private static void OnStopEvent()
	{
		// The timer is released before UpdateData(null), which then clears the stored encounter
		// and saves without restarting a timer, since a null encounter starts none.
		if (m_Timer != null)
		{
			m_Timer.OnStopEvent = null;
			m_Timer.Stop();
			m_Timer = null;
		}
		VillainsEncounter.UpdateData(null);
		if (VillainsPlayButton.Instance != null)
		{
			VillainsPlayButton.Instance.Hide();
		}
	}

	/// <summary>
	/// Single timer shared by all static members; null before the first Play and after Stop or
	/// expiry.
	/// </summary>
	static SimpleTimer m_Timer = null;
}
