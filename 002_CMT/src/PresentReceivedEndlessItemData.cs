/*
 * Holds one received present, with GetDate parsed from update_date. RestDay is the whole days left
 * until to_date plus one, or 0 once to_date has passed; for example, 2 days 5 hours left gives 3.
 */
using System;
using UnityEngine;

public class PresentReceivedEndlessItemData : EndlessListItemData {
	public PresentInfo PresentInfo;
	public DateTime GetDate;
	public int RestDay = 1;

	public PresentReceivedEndlessItemData(PresentInfo _presentInfo) {
		this.PresentInfo = _presentInfo;
		this.GetDate = DateUtils.GetDateTimeFromString(_presentInfo.update_date);

		var endTime = DateUtils.GetDateTimeFromString(_presentInfo.to_date);
		var currentTime = DateUtils.GetCurrentTime();

		if(DateUtils.IsPastTime(endTime, currentTime)) {
			this.RestDay = 0;
		} else {
			var time = endTime - currentTime;
			this.RestDay = time.Days + 1;
		}
	}
}
