/*
 * Forwards the first leftward drag on its object to OnScrollCallback and then clears the callback.
 * It destroys its own object once the tutorial reaches MAX.
 */
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine;

namespace CMT
{
	public class DragDispatcher : MonoBehaviour, IDragHandler
	{
		public System.Action OnScrollCallback;
		Image _RaycastBlocker;
		void Awake()
		{
			_RaycastBlocker = GetComponent<Image>();
		}
		public void OnDrag(PointerEventData eventData)
		{
			// Only rightward drags are ignored; a drag with zero horizontal movement still counts.
			if (eventData.delta.x > 0)
			{
				//プラス方向はスルー
				return;
			}
			if (OnScrollCallback != null)
			{
				OnScrollCallback();
			}
			OnScrollCallback = null;
		}
		public void Block()
		{
			_RaycastBlocker.raycastTarget = true;
		}

		void Update()
		{
			if(CustomMapTutorial.IsDone)
			{
				Destroy(this.gameObject);
			}

		}
	}
}
