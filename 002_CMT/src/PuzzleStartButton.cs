/*
 * Runs the start effect of a puzzle start button: an item-get animator is spawned under
 * _transEndFx and moved to _transStartFx, and then _animatorFx plays its "Play" state and the
 * completion event is raised. _stateFx carries the progress: 0 not started, 1 running, 2 finished.
 * When _isAnimationAtSuccessed is set, a click only hands OnCheckWaitTransition to MapUtils, so
 * the effect starts on the first call of that check, which returns true once the state reaches 2.
 * Otherwise a click starts the effect at once if _isAutoPlayAnimation is set; if not, other code
 * must call PlayAnimator.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
/// <summary>
/// パズルスタートボタン
/// </summary>
public class PuzzleStartButton : PopupButton
{

	[SerializeField]
	ItemGetAnimator _itemGetAnimatorPrefab;

	/// <summary>
	/// Left empty in the inspector, OnEnable fills it with the life target of
	/// PlayerInfoUIAnimation.
	/// </summary>
	[SerializeField]
	Transform _transStartFx;

	[SerializeField]
	Transform _transEndFx;

	[SerializeField]
	Animator _animatorFx;

	[SerializeField]
	Button.ButtonClickedEvent _onClickedAnimationCompleteEvent;

	/// <summary>
	/// Nothing in this class sets it back to 0, so the effect runs at most once per instance.
	/// </summary>
	int _stateFx = 0;

	[Header("パズル画面遷移待ちをするか")]
	[SerializeField]
	bool _isAnimationAtSuccessed = true;

	[Header("アニメーション再生を自動でするか")]
	[SerializeField]
	bool _isAutoPlayAnimation = true;

	/// <summary>
	/// Compared with shortNameHash in OpAnimation, so the state in layer 0 must be named exactly
	/// "Play".
	/// </summary>
	readonly int AnimStatePlay = Animator.StringToHash("Play");

	/// <summary>
	/// アニメーション完了通知
	/// </summary>
	public Button.ButtonClickedEvent onClickedAnimationCompleteEvent
	{
		get
		{
			return _onClickedAnimationCompleteEvent;
		}
	}

	/// <summary>
	/// 有効時
	/// </summary>
	protected override void OnEnable()
	{
		// 基底処理
		base.OnEnable();

		if (_transStartFx == null && PlayerInfoUIAnimation.instance != null)
		{
			_transStartFx = PlayerInfoUIAnimation.instance.LifeGetTarget;
		}
	}

	/// <summary>
	/// 無効時
	/// </summary>
	protected override void OnDisable()
	{
		// 基底処理
		base.OnDisable();
	}

	/// <summary>
	/// クリック時の処理
	/// </summary>
	protected override void OnClickEvent()
	{
		Log.i("PuzzleStartButtonOnClicked");

		// アニメーション後の遷移
		if (_isAnimationAtSuccessed)
		{
			// The effect then starts from the first wait check, not from the click.
			MapUtils.onCheckWaitTransition = this.OnCheckWaitTransition;
		}
		// アニメーション自動再生
		else if (_isAutoPlayAnimation)
		{
			this.PlayAnimator();
		}

		base.OnClickEvent();
	}

	/// <summary>
	/// 遷移待ちチェック
	/// </summary>
	bool OnCheckWaitTransition()
	{
		// Repeated checks are harmless because PlayAnimator does nothing once _stateFx has left 0.
		if (_isAutoPlayAnimation)
		{
			this.PlayAnimator();
		}

		return _stateFx == 2;
	}

	/// <summary>
	/// アニメーションを再生
	/// </summary>
	public void PlayAnimator()
	{
		if (_stateFx == 0)
		{
			_stateFx = 1;

			// With false, the spawned object keeps its local values relative to _transEndFx.
			var animatorListObj = Instantiate(_itemGetAnimatorPrefab, _transEndFx, false);
			animatorListObj.Init();

			// The Animator plays only after the move ends, so the two steps never overlap.
			animatorListObj.MoveByTime(_transStartFx.position, () =>
			{
				this.StartCoroutine(this.OpAnimation());
			});
		}
	}

	IEnumerator OpAnimation()
	{

		_animatorFx.Play(AnimStatePlay, 0, 0.0f);

		for (; ; )
		{
			// GetCurrentAnimatorStateInfo is read only while the Animator is active and enabled.
			if (!_animatorFx.isActiveAndEnabled)
			{
				yield return null;
				continue;
			}

			AnimatorStateInfo animState = _animatorFx.GetCurrentAnimatorStateInfo(0);
			// Play may take effect a frame later, so the loop waits until the current state is
			// "Play".
			if (animState.shortNameHash != AnimStatePlay)
			{
				yield return null;
				continue;
			}

			// A normalizedTime of 1.0 means one full pass; at 0.6 the loop waits another frame.
			if (animState.normalizedTime < 1.0f)
			{
				yield return null;
				continue;
			}

			break;
		}

		_stateFx = 2;

		_onClickedAnimationCompleteEvent.Invoke();
	}

	/// <summary>
	/// SE 再生
	/// </summary>
	public override void PlayClickSound()
	{
		base.PlayClickSound();
	}
}
