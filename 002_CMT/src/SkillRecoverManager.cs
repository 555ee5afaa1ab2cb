/*
 * Feeds real elapsed time into skill recovery every frame. Update passes
 * UserCardData.UpdateAllSkillRecover the seconds since the last frame, for example 10.25 − 10.0 =
 * 0.25. realtimeSinceStartup ignores time scale, so recovery continues while the game is paused.
 */
using UnityEngine;

public class SkillRecoverManager : SingletonMonoBehaviour<SkillRecoverManager>
{
	/// <summary>
	/// 前回更新時の起動からの経過秒数
	/// </summary>
	private float m_OldRealtimeSinceStartup;

	#region メソッド

	/// <summary>
	/// 初期化処理.
	/// </summary>
	protected override void Initialize()
	{
		// Seeding here keeps the first Update from counting all the time since startup.
		m_OldRealtimeSinceStartup = Time.realtimeSinceStartup;
	}


	/// <summary>
	/// 終了処理.
	/// </summary>
	protected override void Release()
	{
	}


	/// <summary>
	/// アップデート処理.
	/// </summary>
	private void Update()
	{
		var n = Time.realtimeSinceStartup;
		// Zero or negative deltas are skipped, but the stored time is still updated.
		if (n > m_OldRealtimeSinceStartup)
		{
			UserCardData.UpdateAllSkillRecover (n - m_OldRealtimeSinceStartup);
		}
		m_OldRealtimeSinceStartup = n;
	}

	#endregion
}
