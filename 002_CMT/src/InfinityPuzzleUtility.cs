/*
 * Static helpers for infinity puzzle screens: preparing template objects, clearing a container's
 * children, and opening the help page that fits the infinity event's state.
 */
using System;
using UnityEngine;

public class InfinityPuzzleUtility
{
	public static void InitPrefabs<T>(T prefab, RectTransform parent) where T : Component
	{
		// A non-empty scene name means the template is an object in a scene rather than a prefab
		// asset. Only such an object is moved under the parent, keeping its local layout; either
		// way it is deactivated.
		if (!string.IsNullOrEmpty(prefab.gameObject.scene.name))
		{
			prefab.transform.SetParent(parent, false);
		}
		prefab.gameObject.SetActive(false);
	}

	public static void DestroyChildren(RectTransform transform)
	{
		for (int i = transform.childCount-1 ; i >= 0 ; i --)
		{
			UnityEngine.Object.Destroy(transform.GetChild(i).gameObject);
		}
		// Destroy takes effect only at the end of the frame, so the children are also detached now
		// to bring childCount to zero at once.
		transform.DetachChildren();
	}

	public static void OpenHelp()
	{
		EventInfo eventInfo = SingletonBase<EventInfoManager>.GetInstance().GetEventInfo(EventInfo.Type.Infinity);

		if(eventInfo != null)
		{
			// A running event, or one showing results, opens its own help; in every other case,
			// including no event, category 7 of the puzzle help opens.
			if (eventInfo.IsActive || eventInfo.IsResult)
			{
				SingletonBase<EventInfoManager>.GetInstance().OpenHelp(eventInfo.id, false, true);
			}
			else
			{
				SingletonBase<EventInfoManager>.GetInstance().OpenHelpWithCategory(UrlMasterData.Data.puzzle_detail, 7, false, true);
			}
			return;
		}

		SingletonBase<EventInfoManager>.GetInstance().OpenHelpWithCategory(UrlMasterData.Data.puzzle_detail, 7, false, true);
    }
}
