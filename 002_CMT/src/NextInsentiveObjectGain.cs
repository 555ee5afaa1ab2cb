/*
 * A reward row that also marks received rewards and alternates its background by row parity.
 */
using UnityEngine;
using UnityEngine.UI;

public class NextInsentiveObjectGain : NextInsentiveObject
{
	[SerializeField] private GameObject _Received;
	[SerializeField] private GameObject _BackgroundEven;
	[SerializeField] private GameObject _BackgroundOdd;
	private int _RowIndex;

	public void SetRow(int idx)
	{
		_RowIndex = idx;
		// Even rows show one background and odd rows the other, e.g. row 1 shows only the odd one.
		_BackgroundEven.SetActive(_RowIndex % 2 == 0);
		_BackgroundOdd.SetActive(_RowIndex % 2 != 0);
	}

	/// <summary>
	/// Declared with new, so a call through a NextInsentiveObject reference runs only the base
	/// Setup. A null rewardInfo leaves the received marker as it was.
	/// </summary>
	public new void Setup(int eventId, int rewardId, EventRewardReceiveInfo rewardInfo)
	{
		if(rewardInfo != null)
		{
			_Received.SetActive(rewardInfo.is_received);
		}
		base.Setup(eventId, rewardId, rewardInfo);
	}

    public new void Reset()
	{
		_Received.SetActive(false);	
		_BackgroundEven.SetActive(false);
		_BackgroundOdd.SetActive(false);
        base.Reset();
    }
}
