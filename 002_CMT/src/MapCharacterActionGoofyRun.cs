/*
 * Moves the character from its current route point to a random adjacent one, running first and
 * then stumbling the rest of the way. Play starts the first pattern and calls Run, which picks the
 * target, faces the sprite and registers RunCoroutine. The coroutine moves the character over real
 * time and switches to the second pattern partway. It then lands on the target, updates the
 * character's route and invokes the finish callback. The finish callback comes from this movement,
 * not from the animation ending.
 */
using System.Collections;

using UnityEngine;

public class MapCharacterActionGoofyRun : MapCharacterAction
{
	private const int ANIMATION_PATTERN_RUN			= 0;
	private const int ANIMATION_PATTERN_STUMBLE		= 1;

	private const float RUN_SPEED					= 2f;
	private const float STUMBLE_TIMING				= 0.7f;

	private MapRoute _currentRoute;
	private MapRoute _nextRoute;

	private IEnumerator _runCoroutine = null;

	public MapCharacterActionGoofyRun()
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

		Run();
	}

	protected override void OnCompleteAction()
	{
		// Replays the current animation as a one-shot, so the character keeps animating until the
		// movement ends.
		_animController.PlayAni(_animationName, false, true);

		if(_actionController != null)
		{
			_actionController.Play(_animationName, false);
		}
	}

	private void Run()
	{
		if(_chara == null)
		{
			return;
		}

		// 現在位置
		_currentRoute = _chara.CurrentRoute;
		_nextRoute = null;

		if(_currentRoute == null || _currentRoute.AdjacentRoute == null || _currentRoute.AdjacentRoute.Length <= 0 || _animController == null)
		{
			return;
		}

		// With 3 neighbours, Random.value 0.5 gives index 1.
		int routeIndex = (int)(Random.value * _currentRoute.AdjacentRoute.Length);
		_nextRoute = _currentRoute.AdjacentRoute[routeIndex];

		// 左右判定
		var localScale = _animController.transform.localScale;
		// Only the sign of the x scale changes, and an equal x keeps the current facing.
		if(_nextRoute.transform.position.x < _currentRoute.transform.position.x)
		{
			localScale.x = Mathf.Abs(localScale.x) * -1f;
		}
		else if(_nextRoute.transform.position.x > _currentRoute.transform.position.x)
		{
			localScale.x = Mathf.Abs(localScale.x);
		}
		_animController.transform.localScale = localScale;

		_runCoroutine = RunCoroutine();
		AppSystemManager.GetInstance().RegisterCoroutine(_runCoroutine);
	}

	private IEnumerator RunCoroutine()
	{
		if(_currentRoute == null || _nextRoute == null)
		{
			yield break;
		}

		var wait = new WaitForEndOfFrame();

		// マスターデータから取得試行
		float runSpeed = RUN_SPEED;
		float stumbleTiming = STUMBLE_TIMING;
		// Master-data values replace both constants when they are available.
		MapConfigMasterData mapConfig = MapConfigMasterData.GetMasterData();
		if(mapConfig != null)
		{
			runSpeed = mapConfig.RunSpeed;
			stumbleTiming = mapConfig.StumbleTiming;
		}

		float elapsedTime = 0f;
		// ロードのブレを防ぐためにゲーム開始からの経過時間を取得
		float runningTime = Vector2.Distance(_currentRoute.transform.position, _nextRoute.transform.position) / runSpeed;

		var loopEnd = false;
		var begin = Time.realtimeSinceStartup;
		// 走り
		while(elapsedTime < runningTime * stumbleTiming && !loopEnd)
		{
			yield return wait;

			// If either route reference has been cleared, for example by OnHide, the move is
			// abandoned without the callback.
			if(_nextRoute == null || _currentRoute == null)
			{
				yield break;
			}

			// 経過時間を更新タイミングで測る
			elapsedTime = Time.realtimeSinceStartup - begin;
			// Elapsed time is capped, so the last run frame lands exactly on the stumble point.
			if(elapsedTime > runningTime * stumbleTiming)
			{
				elapsedTime = runningTime * stumbleTiming;
				loopEnd = true;
			}

			Vector3 myPos = _currentRoute.transform.position + (_nextRoute.transform.position - _currentRoute.transform.position) * (elapsedTime / runningTime);
			_chara.transform.position = myPos;
		}
		var stumbledPos = _chara.transform.position;
			
		float stumbleSpeed = 1f;
		// The stumble covers the remaining distance at 1 unit per second, so the last 1.2 of 4
		// units takes 1.2 seconds.
		float stumbleTime = Vector2.Distance(stumbledPos, _nextRoute.transform.position) / stumbleSpeed;

		// The second pattern, "{id}_2", plays once for the stumble.
		_currentAnimPattern = 1;
		_animationName = string.Format(ACTION_NAME_FORMAT, _actionId, _currentAnimPattern + 1);
		_animController.PlayAni(_animationName, false, true);

		if(_actionController != null)
		{
			_actionController.Play(_animationName, false);
		}

		elapsedTime = 0;
		begin = Time.realtimeSinceStartup;
		loopEnd = false;
		// 転倒
		while(elapsedTime < stumbleTime && !loopEnd)
		{
			yield return wait;

			if(_nextRoute == null || _currentRoute == null)
			{
				yield break;
			}
				
			// 経過時間を更新タイミングで測る
			elapsedTime = Time.realtimeSinceStartup - begin;
			if(elapsedTime > stumbleTime)
			{
				elapsedTime = stumbleTime;
				loopEnd = true;
			}

			Vector3 myPos = stumbledPos + (_nextRoute.transform.position - stumbledPos) * (elapsedTime / stumbleTime);
			_chara.transform.position = myPos;
		}
		// The character is placed exactly on the target before the route changes, removing any
		// drift from frame timing.
		_chara.transform.position = _nextRoute.transform.position;

		_chara.SetRoute(_nextRoute);
		_nextRoute = null;

		_isPlaying = false;
		_runCoroutine = null;

		if(_onComplateCallback != null)
		{
			_onComplateCallback();
		}
	}

	public override void OnHide()
	{
		base.OnHide();

		if(_runCoroutine != null)
		{
			// Finishes the move instantly instead of leaving it halfway. _isPlaying is cleared,
			// but the finish callback is not invoked.
			AppSystemManager.GetInstance().UnRegisterCoroutine(_runCoroutine);

			if(_nextRoute != null)
			{
				_chara.transform.position = _nextRoute.transform.position;
				_chara.SetRoute(_nextRoute);
				_nextRoute = null;
				_isPlaying = false;
			}
		}
	}
}
