/*
 * Fills a container with one cloned reward row per EventRewardReceiveInfo. Each row is set up for
 * the event and given a row band of four items, which sets its alternating background.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class InsentiveList : MonoBehaviour
{
    [SerializeField] protected GameObject _ClonePrefab;
    [SerializeField] protected Transform _Parent;
	private const int ITEM_IN_ROW = 4;

	public void Prepare(int eventId, IList data)
	{
		if (data == null)
		{
			return;
		}

		int count = data.Count;
		if (count <= 0)
		{
			return;
		}

		gameObject.SetActive(true);
		
		// The data must be a List<EventRewardReceiveInfo>; any other IList type throws here.
		List<EventRewardReceiveInfo> dataList = (List<EventRewardReceiveInfo>)data;

		for (int i = 0; i < count; i++)
		{
			GameObject obj = UnityEngine.Object.Instantiate(_ClonePrefab) as GameObject;
			obj.transform.SetParent(_Parent);
			obj.transform.localScale = Vector3.one;
			obj.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
			obj.SetActive(true);
			NextInsentiveObjectGain item = obj.GetComponent<NextInsentiveObjectGain>();
			item.Setup(eventId, dataList[i].reward_id, dataList[i]);
			// The row index is i / 4: items 0 to 3 get row 0, and item 5 gets row 1 and so the odd
			// background.
			item.SetRow(i / ITEM_IN_ROW);
		}
    }
}
