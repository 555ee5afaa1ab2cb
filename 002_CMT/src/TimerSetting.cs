/// <summary>
/// Singleton that drives registered SimpleTimers: Execute passes the time since startup to the
/// shared list, and suspend and resume are forwarded to each timer in it.
/// </summary>
public class TimerSetting : SingletonMonoBehaviour<TimerSetting>
{
	protected override void Initialize()
	{
		enabled = false;
	}

	protected override void Release()
	{
		m_TimerList.Clear();
	}

	public void AppSuspend()
	{
		foreach ( var timer in m_TimerList.ExecuteListData )
		{
			( (SimpleTimer)timer ).AppSuspend();
		}
	}

	public void AppResume()
	{
		foreach ( var timer in m_TimerList.ExecuteListData )
		{
			( (SimpleTimer)timer ).AppResume();
		}
	}

	public void Execute( float totalTimeSinceStartUp )
	{
		m_TimerList.Execute( totalTimeSinceStartUp );
	}

	public static void AddTimer( SimpleTimer timer ) { m_TimerList.Add( timer ); }
	public static void RemoveTimer( SimpleTimer timer ) { m_TimerList.Remove( timer ); }

	/// <summary>
	/// Static, so AddTimer and RemoveTimer work without the singleton instance.
	/// </summary>
	static AppExecuteList m_TimerList = new AppExecuteList( 64 );
}
