/*
 * Always starts from the first pattern, then plays the second pattern once before reporting
 * completion.
 */
using UnityEngine;

public class MapCharacterActionDonaldSing : MapCharacterAction
{
	private const int ANIMATION_PATTERN_SING	= 0;
	private const int ANIMATION_PATTERN_WAIT	= 1;

	public MapCharacterActionDonaldSing()
	{
	}

	public override void Play(bool loop, bool repeated)
	{
		if(_animController == null)
		{
			return;
		}

		if(loop && _isEnableCallback)
		{
			_animController.RemoveOnCompleteEvent(OnCompleteAction);
			_isEnableCallback = false;
		}
		else if(!loop && !_isEnableCallback)
		{
			_animController.AddOnCompleteEvent(OnCompleteAction);
			_isEnableCallback = true;
		}

		_currentAnimPattern = 0;

		_animationName = string.Format(ACTION_NAME_FORMAT, _actionId, _currentAnimPattern + 1);
		_isPlaying = true;
		_animController.PlayAni(_animationName, loop, true);

		if(_actionController != null)
		{
			_actionController.Play(_animationName, loop);
		}
	}

	protected override void OnCompleteAction()
	{
		// The first completion switches to "{id}_2" as a one-shot and leaves _isPlaying true. The
		// next completion finds pattern 1, reaches the base and fires the callback.
		if(_currentAnimPattern == ANIMATION_PATTERN_SING)
		{
			_currentAnimPattern = ANIMATION_PATTERN_WAIT;

			_animationName = string.Format(ACTION_NAME_FORMAT, _actionId, _currentAnimPattern + 1);
			_animController.PlayAni(_animationName, false, true);

			if(_actionController != null)
			{
				_actionController.Play(_animationName, false);
			}
		}
		else
		{
			base.OnCompleteAction();
		}
	}
}
