/*
 * Base class for one map character action, tied to a numbered set of Spine animations named
 * "{actionId}_{pattern}". Init stores the character, controllers and finish callback, subscribes
 * to animation completion and counts the patterns that exist for this action. Play picks the
 * animation and mirrors it to the action controller. For one-shot play, the end of the matching
 * animation is reported through the callback. Subclasses override Play, OnCompleteAction and
 * OnHide to add movement or chained animations.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using Spine;

public class MapCharacterAction
{
	protected const string ACTION_NAME_FORMAT = "{0}_{1}";

	protected MapCharacter _chara;
	protected int _actionId;
	protected SpineAniController _animController;
	protected MapCharacterActionController _actionController;
	protected Action _onComplateCallback;

	protected int _currentAnimPattern;
	protected bool _isPlaying;
	protected bool _isEnableCallback;

	protected int _maxAnimPattern = 1;
	protected string _animationName = string.Empty;

	public MapCharacterAction()
	{
	}
		
	public virtual void Init(MapCharacter chara, int actionId, SpineAniController animController, MapCharacterActionController actionController, Action onComplate)
	{
		_chara = chara;
		_actionId = actionId;
		_animController = animController;
		_actionController = actionController;
		_onComplateCallback = onComplate;

		if(_animController != null)
		{
			// _isEnableCallback records whether the handler is attached, so Play adds or removes
			// it at most once.
			_animController.AddOnCompleteEvent(OnCompleteAction);
			_isEnableCallback = true;
		}

		InitAnimPattern();
	}

	private void InitAnimPattern()
	{
		if(_animController == null)
		{
			return;
		}

		// A name like "12_3" counts as pattern 3 for action 12. Names without two leading integer
		// parts are skipped. The count stays at least 1, which keeps the modulo in Play from
		// dividing by zero.
		_maxAnimPattern = 1;

		List<string> aniNameList = _animController.GetAnimationNameList();
		foreach (string aniName in aniNameList)
		{
			var array = aniName.Split('_');
			if(array.Length < 2)
			{
				continue;
			}
			int actionId = 0;
			int pattern = 0;
			if(!int.TryParse(array[0], out actionId) || !int.TryParse(array[1], out pattern))
			{
				continue;
			}
			if(actionId == _actionId && _maxAnimPattern < pattern)
			{
				_maxAnimPattern = pattern;
			}
		}	
	}

	public virtual void Play(bool loop, bool repeated)
	{
		if(_animController == null)
		{
			return;
		}

		// Looping animations never complete, so the handler is detached; switching back to
		// one-shot play reattaches it.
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

		if(repeated)
		{
			// Repeated plays cycle through the patterns, so with 3 they run 0,1,2,0. The name uses
			// pattern+1, so pattern 0 of action 12 plays "12_1".
			_currentAnimPattern = ((_currentAnimPattern + 1) % _maxAnimPattern);
		}
		else
		{
			_currentAnimPattern = 0;
		}

		_animationName = string.Format(ACTION_NAME_FORMAT, _actionId, _currentAnimPattern + 1);
		_isPlaying = true;
		_animController.PlayAni(_animationName, loop, true);

		if(_actionController != null)
		{
			_actionController.Play(_animationName, loop);
		}
	}

	protected void OnCompleteAction(TrackEntry trackEntry)
	{
		// Ignores completions of other animations on the same controller, and any that arrive
		// after this action has finished.
		if(string.Equals(_animationName, trackEntry.Animation.Name) && _isPlaying)
		{
			OnCompleteAction();
		}
	}

	protected virtual void OnCompleteAction()
	{
		_isPlaying = false;
		if(_onComplateCallback != null)
		{
			_onComplateCallback();
		}
	}

	public virtual void OnHide()
	{		
	}
}
