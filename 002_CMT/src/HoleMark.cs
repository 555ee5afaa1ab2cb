/*
 * Hole mark that bobs up and down through one coroutine shared by all live instances. Initialize
 * adds the mark to a static list, and the first addition creates the list and registers the
 * coroutine with the app system manager. OnDestroy removes the mark. Removing the last one drops
 * the list and unregisters the coroutine, which also ends its loop.
 */
using System.Collections;
using UnityEngine;

public class HoleMark : GeneralMark,IAppListNode {

	private const float DROP_MARK_ANIME_TIME = 1.0f;
	private const float MOVE_VALUE = 0.04f;
	private static AppList ExecuteList = null;
	private static IEnumerator HoleMarkAnimation;

	[SerializeField]private Transform m_PositionTransform;
	private int m_listIndex = -1;

	private static void AddList(HoleMark mark) {
		if (mark == null) {
			return;
		}
		if (ExecuteList == null) {
			ExecuteList = new AppList(9);
			// add Coroutine Function
			if (HoleMarkAnimation == null) {
				HoleMarkAnimation = OnHoleMarkAnimation();
				SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().RegisterCoroutine(HoleMarkAnimation);
			}
		}
		ExecuteList.Add(mark);
	}

	private static void RemoveList(HoleMark mark) {
		if (mark == null) {
			return;
		}
		if (ExecuteList != null) {
			ExecuteList.Remove(mark);
			if (ExecuteList.Count <= 0) {
				ExecuteList = null;
				// remove Coroutine Function
				if (SingletonDontDestroyMonoBehaviour<AppSystemManager>.IsExist) {
					SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().UnRegisterCoroutine(HoleMarkAnimation);
				}
				HoleMarkAnimation = null;
			}
		}
	}

	private static IEnumerator OnHoleMarkAnimation() {
		float playTime = 0.0f;
		Vector3 pos = Vector3.zero;
		AnimationCurve animCurve = new AnimationCurve();
		animCurve.AddKey(0.0f,0.0f);
		animCurve.AddKey(0.5f,-MOVE_VALUE);
		animCurve.AddKey(1.0f,0.0f);
		// The loop runs while the list exists and gives every mark the same local offset. The
		// offset follows a one-second cycle from 0 down to -MOVE_VALUE at 0.5 s and back to 0.
		// Subtracting the period keeps the phase, so 1.02 s becomes 0.02 s.
		while (ExecuteList != null) {
			playTime += Time.deltaTime;
			if (playTime >= DROP_MARK_ANIME_TIME) {
				playTime -= DROP_MARK_ANIME_TIME;
				if (playTime < 0.0f) {
					playTime = 0.0f;
				}
			}
			pos.y = animCurve.Evaluate(playTime);
			for (int i = 0,length = ExecuteList.Count;i < length;i++) {
				HoleMark mark = (HoleMark)ExecuteList.GetNode(i);
				if (mark == null) continue;
				mark.SetPosition(pos);
			}

			yield return null;
		}
	}

	public override void Initialize(int index,PuzzleSetting.BoardBitType bit,Vector3 position) {
		AddList(this);

		base.Initialize(index,bit,position);
	}

	private void OnDestroy() {
		RemoveList(this);
	}

	private void SetPosition(Vector3 pos) {
		if (m_PositionTransform != null) {
			m_PositionTransform.localPosition = pos;
		}
	}

	public int GetListIndex() {
		return m_listIndex;
	}

	public void SetListIndex(int index) {
		m_listIndex = index;
	}
}
