/*
 * Shows the time left in the infinity puzzle period in a Text. Start tries once. Until a date has
 * been shown, Update retries on every frame; after that it refreshes only on frames whose current
 * second is 0. The end date comes from the infinity event info, and the weekly schedule is used
 * only when that event info is missing.
 */
using UnityEngine;

public class InfinityPuzzleButton_Date : MonoBehaviour {
	[SerializeField] private UnityEngine.UI.Text ActiveDate;
	private int nFirstTime;
	// Use this for initialization
	void Start () {
		nFirstTime = 0;
		if(SetActiveDate()){
			nFirstTime++;
		}
	}
	
	// Update is called once per frame
	void Update () {

		// Once a date has been shown, only frames within second 0 of each minute refresh, which
		// can be several frames in a row.
		if(nFirstTime != 0){
			if(DateUtils.GetCurrentTime().Second != 0){
				return;
			}
		}
		
		if(SetActiveDate())
		{
			nFirstTime++;
		}
	}

	private bool SetActiveDate()
	{
		bool bFin = false;
		string strNextDate = null;
		EventInfo sEvent = SingletonBase<EventInfoManager>.GetInstance().GetEventInfo(EventInfo.Type.Infinity);
		var Apidata = SingletonMonoBehaviour<GamePlayData>.GetInstance().GetApiData(ApiDataType.puzzle_schedule_weekly) as PuzzleScheduleWeekly;
		
		if(sEvent != null)
		{ 
			if(sEvent.IsActive)
			{
				strNextDate = sEvent.to_date;
			}
			else if(sEvent.IsResult)
			{
				bFin = true;
			}
		}
		else if(Apidata != null)
		{
			if(Apidata.IsActive)
			{
				strNextDate = Apidata.current.to_date;
			}
			else if(Apidata.IsResult)
			{
				bFin = true;
			}
		}

		if(bFin)
		{
			ActiveDate.text = "終了しました";
		}
		// A finished period shows the ended text but returns false, so the counter stays unchanged
		// and Update keeps calling this every frame.
		if(null == strNextDate)
		{
			return false;
		}
		System.TimeSpan span = DateUtils.GetTimeSpanLeft(strNextDate);
		string strTime = "残り ";

		// Under one day, hours and minutes are shown with seconds dropped, e.g. 5h 30m 40s gives
		// "残り 05 : 30".
		if(span.TotalDays < 1)
		{
			int nHour = span.Hours;
			int nMin = span.Minutes;
			strTime += string.Format("{0:00} : {1:00}", nHour, nMin);
			ActiveDate.text = strTime;
		}
		else
		{
			// Days are truncated, e.g. 2.9 days gives 2.
			int nDay = (int)(span.TotalDays);
			strTime = strTime + nDay.ToString() + " 日";
			ActiveDate.text = strTime;
		}
		return true;
	}
}
