/*
 * Plays, in order, the event's point-unlocked story advs that have not been played yet. The
 * constructor keeps the entries whose required point is at or below the given total. Play checks
 * the saved play state and then registers a coroutine that plays each adv with touch disabled and
 * marks it as played. The returned request has playing set until the sequence ends and finish set
 * when it is done.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PointAdvPlayer
{
	IEnumerable<EventPointAdvMasterData> _PlayingCheckData;
    EventPointAdvMasterData[] _PlayingData;
    int _EventId;
	public PointAdvPlayer(int currentTotalPoint, int eventId )
	{
		List < EventPointAdvMasterData > list = EventPointAdvMasterData.GetAdvList(eventId);
		if(list == null)
		{
			return;
		}
		// Where is lazy, so this filter runs again each time IsPlayNeed enumerates it. A total of
		// 500 keeps entries needing 0 or 500 points but not 600.
		_PlayingCheckData = list.Where(x => currentTotalPoint >= x.event_point);
        _EventId = eventId;
    }

    public PointAdvPlayRequest Play()
	{
		PointAdvPlayRequest req = new PointAdvPlayRequest();
		if(IsPlayNeed() == false)
		{
			req.playing = false;
			req.finish = true;
			return req;
		}
		SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().RegisterCoroutine(PlayAdv(req));
        req.playing = true;
		return req;
	}

	/// <summary>
	/// Also fills _PlayingData, which PlayAdv reads, so Play runs this before starting the
	/// coroutine.
	/// </summary>
	bool IsPlayNeed()
	{
		if(_PlayingCheckData == null)
		{
			return false;
		}
		if (_PlayingCheckData.Count() <= 0)
		{
			return false;
		}
		List<EventPointAdvMasterData> buff = new List<EventPointAdvMasterData>();
		foreach (var v in _PlayingCheckData)
		{
			if(EventPointAdvPlayData.IsPlayed(v.SaveId()))
			{
				continue;
			}
			Debug.LogError("Added:" + v.SaveId());
			buff.Add(v);
		}
		_PlayingData = buff.ToArray();

        return _PlayingData.Length > 0;		
	}

	IEnumerator PlayAdv(PointAdvPlayRequest request)
	{
        ExclusionButton.SetAllTouchEnable(false);
        for (int i = 0; i < _PlayingData.Length; i++)
        {
            bool advPlayWait = false;
			advPlayWait = true;
            AdvManager.PlayIPEventAdvAsync( _EventId , _PlayingData[i].adv_id , (start) => { }, () =>
            {
                advPlayWait = false;
                EventPointAdvPlayData.Played(_PlayingData[i].SaveId());
            }, null);
            while (advPlayWait)
            {
                yield return null;
            }
            // Touch is disabled again after each adv and stays off until ReSetAllTouchEnable runs
            // after the last one.
            ExclusionButton.SetAllTouchEnable(false);
            yield return new WaitForSeconds(0.1F);
        }
		ExclusionButton.ReSetAllTouchEnable();
        request.playing = false;
		request.finish = true;
	}
}
