/*
 * Shows a timed speech balloon inside a sorting group. Callers set the text, an optional emotion
 * object, a display time and a sort order, then call Open. Open plays In, activates the object and
 * starts CloseTimer on the AppSystemManager runner. When the time runs out, Close plays Out and
 * hides the emotion but leaves the GameObject active. Hide stops the timer at once, deactivates
 * the object and collapses its scale.
 */
using System.Collections;

using UnityEngine;

public class BalloonController : MonoBehaviour
{
	private const string ANIM_NAME_IN			= "In";
	private const string ANIM_NAME_OUT			= "Out";

	// マップアイコンチャットのソート順
	private const int DEFAULT_SORTING_ORDER		= 6000;

	[SerializeField] private BalloonType _type;
	[SerializeField] private Animator _animator;
	[SerializeField] private TextMesh _text;
	[SerializeField] private Transform _emotionRoot;
	[SerializeField] private UnityEngine.Rendering.SortingGroup _sortingGroup;

	private float _activeTime;			// 表示時間
	private GameObject _currentEmotion;

	private Coroutine _currentCoroutine;

	public BalloonType BalloonType
	{
		get
		{
			return _type;
		}
	}

	public void SetActiveTime(float time)
	{
		// Keeps the balloon up for at least 0.1 seconds, so 0 or a negative time becomes 0.1.
		_activeTime = Mathf.Max(0.1f, time);
	}

	public void SetSortingLayer(string sortingLayerName)
	{
		if(_sortingGroup != null)
		{
			_sortingGroup.sortingLayerName = sortingLayerName;
		}
	}

	public void SetSortingOrder(int sortingOrder)
	{
		if(_sortingGroup != null)
		{
			// The caller's value is an offset on top of 6000, so 5 gives sortingOrder 6005.
			_sortingGroup.sortingOrder = sortingOrder + DEFAULT_SORTING_ORDER;
		}
	}

	public void SetText(string text)
	{
		if(_text != null)
		{
			_text.text = text;
		}
	}

	public void SetEmotion(GameObject emotion)
	{
		if(emotion == null || _emotionRoot == null)
		{
			return;
		}

		// Only the newest emotion is referenced, and nothing is done with an earlier one. The
		// object keeps its local transform under _emotionRoot.
		_currentEmotion = emotion;

		_currentEmotion.transform.SetParent(_emotionRoot, false);
		_currentEmotion.SetActive(true);
	}

	public void Open()
	{
		// Without an animator, Open does nothing at all, including activation and starting the
		// timer.
		if(_animator != null)
		{
			_animator.Play(ANIM_NAME_IN, 0, 0f);

			if(!gameObject.activeSelf)
			{
				gameObject.SetActive(true);
			}

			if(_currentEmotion != null)
			{
				_currentEmotion.SetActive(true);
			}

			// Stopping the earlier countdown means a repeated Open restarts the timer rather than
			// running two.
			if(_currentCoroutine != null)
			{
				AppSystemManager.GetInstance().StopCoroutine(_currentCoroutine);
			}
			_currentCoroutine = AppSystemManager.GetInstance().RegisterCoroutine(CloseTimer());
		}
	}

	public void Close()
	{
		// CloseTimer ends by calling Close, so clearing the handle here keeps Open and Hide from
		// stopping a coroutine that has already finished.
		_currentCoroutine = null;

		if(_animator != null)
		{
			_animator.Play(ANIM_NAME_OUT, 0, 0f);
		}
		if(_currentEmotion != null)
		{
			_currentEmotion.SetActive(false);
		}
	}

	public void Hide()
	{
		if(_currentCoroutine != null)
		{
			AppSystemManager.GetInstance().StopCoroutine(_currentCoroutine);
		}
		_currentCoroutine = null;

		if(_currentEmotion != null)
		{
			_currentEmotion.SetActive(false);
		}

		gameObject.SetActive(false);
		transform.localScale = new Vector3(0f, 0f, 1f);
	}

	private IEnumerator CloseTimer()
	{
		var wait = new WaitForEndOfFrame();
		// Uses unscaled real time, so Time.timeScale has no effect. At realtime 10.0 with
		// _activeTime 3, Close runs on the first end of frame at or after 13.0.
		var closeTime = Time.realtimeSinceStartup + _activeTime;
		while(Time.realtimeSinceStartup < closeTime)
		{
			yield return wait;
		}
		Close();
	}
}
