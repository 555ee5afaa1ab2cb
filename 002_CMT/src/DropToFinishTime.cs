/*
 * Each frame this looks up the active drop event and turns the seconds left until its end date
 * into a countdown, shown in one of two layouts. At one day or more, only the day count and its
 * label are shown; below one day, hours, minutes and seconds with two colons are shown instead.
 * CheckShowChange switches the layout by toggling objects and moving the belt and the "remaining"
 * text. Its two flags make it redo the layout only on the first check or when the time crosses the
 * one-day boundary. UpdateViewer then writes values only into the viewers of the current layout.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ドロップ到達までの残り時間計算表示クラス
/// </summary>
public class DropToFinishTime : MonoBehaviour
{
	[SerializeField] private Image m_BeltImage;		// [UI] ベルト
	[SerializeField] private Text m_LastTxtImage;	// [UI] 残り (←1日以上)
	[SerializeField] private NumberViewer m_HoursNumber;	// [UI] 時
	[SerializeField] private NumberViewer m_MinutesNumber;	// [UI] 分
	[SerializeField] private NumberViewer m_SecondsNumber;	// [UI] 秒
	[SerializeField] private Image m_Comma1;		// [UI] コロン1
	[SerializeField] private Image m_Comma2;		// [UI] コロン2
	[SerializeField] private NumberViewer m_ToFinishDay;// [UI] 日数
	[SerializeField] private Image m_DayTxtImage;		// [UI] 日(←1日以上)

	/* ↑の部品郡を1日以上と1日未満で配置を変える */
	[SerializeField, Header("1日以上でのベルト画像の位置")] private Vector2 m_MoreOneDayBeltImagePos = new Vector2(0.0f, -42);
	[SerializeField, Header("1日以上でのベルト画像のサイズ")] private Vector2 m_MoreOneDayBeltImageSize = new Vector2(112.0f, 34);

	[SerializeField, Header("1日未満でのベルト画像の位置")] private Vector2 m_LessOneDayBeltImagePos = new Vector2(0.0f, -46);
	[SerializeField, Header("1日未満でのベルト画像のサイズ")] private Vector2 m_LessOneDayBeltImageSize = new Vector2(112.0f, 42);


	[SerializeField, Header("1日以上での『残り』文字画像の位置")] private Vector2 m_MoreOneDayLastTxtPos = new Vector2(-28.0f, 0);
	[SerializeField, Header("1日未満での『残り』文字画像の位置")] private Vector2 m_LessOneDayLastTxtPos = new Vector2(0, 4.0f);

	/// <summary>
	/// Records which layout is applied now. isFirstCheck forces the first call to apply a layout,
	/// because isMoreOneDay starts false and that alone would skip the hour layout on a first value
	/// under a day.
	/// </summary>
	private bool isMoreOneDay; 
	private bool isFirstCheck = true;


	/// <summary>
	/// 現在のイベント取得
	/// </summary>
	void Update()
	{
		// With no active drop event, nothing is updated and the last shown values stay on screen.
		EventInfo eventInfo = SingletonBase<EventInfoManager>.GetInstance().GetActiveEventInfo(EventInfo.Type.Drop);
		if (eventInfo != null)
		{
			// ドロップイベントの終了時間から残り時間を表示
			UpdateViewer(DateUtils.GetElapsedSeconds(AppServerTimer.Instance.GetServerDate(), DateUtils.GetDateTimeFromString(eventInfo.to_date), false));
		}
	}


	/// <summary>
	/// ドロップ到達までの残り時間1秒毎の更新処理
	/// </summary>
	/// <param name="totalSeconds">時間を秒に変換したもの</param>
	protected void UpdateViewer(long totalSeconds)
	{
		// Once the end date has passed, the layout and numbers are left as they were.
		if (totalSeconds < 0)
		{
			return;
		}

		// The layout must be settled first so that isMoreOneDay selects the right set of viewers
		// below.
		CheckShowChange(totalSeconds);

		if (isMoreOneDay == true)
		{
			// ドロップ到達『日』数表示の更新
			if (m_ToFinishDay != null)
			{
				// Whole days only, e.g. 200000 / 86400 = 2; the leftover hours are not shown in
				// this layout.
				m_ToFinishDay.SetValue((int)(totalSeconds / 86400), false, true);
			}
		}
		else
		{
			// ドロップ到達『時間』の更新
			if (m_HoursNumber != null)
			{
				// In this branch totalSeconds is below 86400, so hours run from 0 to 23; e.g. 3725
				// gives 1.
				m_HoursNumber.SetValue((int)(totalSeconds / (60 * 60)), false, true);
			}

			// ドロップ到達『分』表示の更新
			if (m_MinutesNumber != null)
			{
				// e.g. 3725 % 3600 = 125, and 125 / 60 = 2 minutes.
				m_MinutesNumber.SetValue((int)((totalSeconds % (60 * 60)) / 60), false, true);
			}

			// ドロップ到達『秒』表示の更新
			if (m_SecondsNumber != null)
			{
				// e.g. 125 % 60 = 5 seconds.
				m_SecondsNumber.SetValue((int)(((totalSeconds % (60 * 60)) % 60)), false, true);
			}
		}
	}

	/// <summary>
	/// イベントの日付チェック
	/// 1日以上なら配置位置等を変える
	/// </summary>
	/// <param name="totalSeconds"></param>
	protected void CheckShowChange(long totalSeconds)
	{
		// Integer division, so exactly 86400 seconds already counts as one day and 86399 falls
		// into the hour layout.
		if (totalSeconds / 86400 > 0)
		{
			// Skips the layout work on every later frame while the day layout is already applied.
			if (isFirstCheck == true || isMoreOneDay == false)
			{
				// コロン、『時』『分』『秒』は非表示
				if (m_ToFinishDay != null)
				{
					m_ToFinishDay.gameObject.SetActive(true);
				}

				if (m_DayTxtImage != null)
				{
					m_DayTxtImage.gameObject.SetActive(true);
				}

				if (m_HoursNumber != null)
				{
					m_HoursNumber.gameObject.SetActive(false);
				}

				if (m_MinutesNumber != null)
				{
					m_MinutesNumber.gameObject.SetActive(false);
				}

				if (m_SecondsNumber != null)
				{
					m_SecondsNumber.gameObject.SetActive(false);
				}

				if (m_Comma1 != null)
				{
					m_Comma1.gameObject.SetActive(false);
				}

				if (m_Comma2 != null)
				{
					m_Comma2.gameObject.SetActive(false);
				}

				// 画像位置とサイズを変更
				if (m_BeltImage != null)
				{
					// The serialized Vector2 gives x and y; z is forced to 0.
					m_BeltImage.rectTransform.localPosition = new Vector3(m_MoreOneDayBeltImagePos.x, m_MoreOneDayBeltImagePos.y, 0);
					m_BeltImage.rectTransform.sizeDelta = new Vector2(m_MoreOneDayBeltImageSize.x, m_MoreOneDayBeltImageSize.y);
				}

				if (m_LastTxtImage != null)
				{
					m_LastTxtImage.rectTransform.localPosition = new Vector3(m_MoreOneDayLastTxtPos.x, m_MoreOneDayLastTxtPos.y, 0);
				}

				isMoreOneDay = true;
				isFirstCheck = false;
			}
		}
		else
		{
			// Same guard for the hour layout: it runs only on the first check or when coming down
			// from the day layout.
			if (isFirstCheck == true || isMoreOneDay == true)
			{
				// コロン、『時』『分』『秒』は表示
				if (m_ToFinishDay != null)
				{
					m_ToFinishDay.gameObject.SetActive(false);
				}

				if (m_DayTxtImage != null)
				{
					m_DayTxtImage.gameObject.SetActive(false);
				}

				if (m_HoursNumber != null)
				{
					m_HoursNumber.gameObject.SetActive(true);
				}

				if (m_MinutesNumber != null)
				{
					m_MinutesNumber.gameObject.SetActive(true);
				}

				if (m_SecondsNumber != null)
				{
					m_SecondsNumber.gameObject.SetActive(true);
				}

				if (m_Comma1 != null)
				{
					m_Comma1.gameObject.SetActive(true);
				}

				if (m_Comma2 != null)
				{
					m_Comma2.gameObject.SetActive(true);
				}

				// 画像位置とサイズを変更
				if (m_BeltImage != null)
				{
					m_BeltImage.rectTransform.localPosition = new Vector3(m_LessOneDayBeltImagePos.x, m_LessOneDayBeltImagePos.y, 0);
					m_BeltImage.rectTransform.sizeDelta = new Vector2(m_LessOneDayBeltImageSize.x, m_LessOneDayBeltImageSize.y);
				}

				if (m_LastTxtImage != null)
				{
					m_LastTxtImage.rectTransform.localPosition = new Vector3(m_LessOneDayLastTxtPos.x, m_LessOneDayLastTxtPos.y, 0);
				}

				isMoreOneDay = false;
				isFirstCheck = false;
			}
		}
	}
}
