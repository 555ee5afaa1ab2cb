/*
 * Keeps the effect animator in step with the button: the effect plays while the button is enabled
 * and touchable, and returns to its default state when it is disabled or made untouchable.
 */
using UnityEngine;

/// <summary>
/// イベントに挑戦する際に表示する専用ボタン
/// </summary>
public class EventPlayButton : ExclusionButton
{
	/// <summary>の演出アニメ</summary>
	[SerializeField]
	private Animator _animatorEffect = null;

	/// <summary>アニメ再生中を示すアニメ名</summary>
	protected readonly int AnimPlay = Animator.StringToHash("EffectEventBtn");

	/// <summary>アニメ停止中を示すアニメ名</summary>
	protected readonly int AnimStop = Animator.StringToHash("Default");

	protected override void OnEnable()
	{
		base.OnEnable();

		ChangeEffectAnimation(AnimPlay);
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		ChangeEffectAnimation(AnimStop);
	}

	public override void SetTouchActive(bool flag)
	{
		base.SetTouchActive(flag);
		// Touch state and animation change together, so a disabled button never keeps playing the
		// effect.
		ChangeEffectAnimation(flag ? AnimPlay : AnimStop);
	}

	protected void ChangeEffectAnimation(int type)
	{
		if(_animatorEffect != null)
		{
			_animatorEffect.Play(type);
		}
	}
}
