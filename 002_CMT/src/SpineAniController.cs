/*
 * Wraps a Spine SkeletonAnimation found under this object. It plays animations on track 0, pauses
 * through the time scale, and passes on completion events. Init must run before any other member,
 * because every member uses animationState.
 */
using Spine.Unity;
using Spine;
using System.Collections.Generic;
using UnityEngine;
using AnimationState = Spine.AnimationState;

public class SpineAniController : MonoBehaviour {
	// 既定の動き: 待機(動作ID 1)の1つ目("動作ID_番号")
	public const string Ani_Default = "1_1";

	private AnimationState animationState;
	private string nowPlay = string.Empty;

	public void Init() {
		// The search includes inactive children, so the skeleton is found even while it is hidden.
		var sk = GetComponentInChildren<SkeletonAnimation>(true);
		animationState = sk.AnimationState;
		animationState.Update(0);
		// Setting TimeScale back to 1 undoes StopAni. Clearing nowPlay makes the next PlayAni play
		// even if it uses the last name.
		animationState.TimeScale = 1;
		nowPlay = string.Empty;
	}

	/// <summary>
	/// アニメーション再生
	/// </summary>
	/// <param name="_name"></param>
	/// <param name="force"></param>
	public void PlayAni(string _name, bool loop = false, bool force = false) {
		// A repeated name is ignored, so a running animation is not restarted, unless force is
		// set. An empty name is stored but plays nothing, which also clears the repeat check.
		if (!force && nowPlay == _name) {
			return;
		}
		nowPlay = _name;

		if (!string.IsNullOrEmpty(nowPlay)) {
			animationState.SetAnimation(0, nowPlay, loop);
		}
	}

	/// <summary>
	/// コンプリート
	/// </summary>
	/// <param name="callback"></param>
	public void AddOnCompleteEvent(AnimationState.TrackEntryDelegate callback) {
		animationState.Complete += callback;
	}

	/// <summary>
	/// OnCompleteから削除
	/// </summary>
	/// <param name="callback"></param>
	public void RemoveOnCompleteEvent(AnimationState.TrackEntryDelegate callback) {
		animationState.Complete -= callback;
	}

	/// <summary>
	/// 動きを止める
	/// </summary>
	internal void StopAni() {
		animationState.TimeScale = 0;
	}

	public List<string> GetAnimationNameList() {
		List<string> aniList = new List<string>();
		// Names come from the skeleton data in its stored order.
		for (int i = 0; i < animationState.Data.SkeletonData.animations.Items.Length; i++) {
			aniList.Add(animationState.Data.SkeletonData.animations.Items[i].Name);
		}

		return aniList;
	}
}
