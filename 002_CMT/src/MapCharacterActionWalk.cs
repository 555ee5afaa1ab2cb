/*
 * Walks the character at constant speed from its current route point to a random adjacent one.
 * Play runs the base animation setup and then Walk, which picks the target, faces the sprite and
 * registers WalkCoroutine. The coroutine moves the character over real time, lands on the target,
 * updates its route and fires the finish callback.
 */
using System.Collections;

using UnityEngine;

public class MapCharacterActionWalk : MapCharacterAction
{
	private const float WALK_SPEED = 1f;

	private MapRoute _currentRoute;
	private MapRoute _nextRoute;

	private IEnumerator _walkCoroutine = null;

	public MapCharacterActionWalk()
	{
	}

	public override void Play(bool loop, bool repeated)
	{
		base.Play(loop, repeated);

		Walk();
	}

	protected override void OnCompleteAction()
	{
		// Animation completion only replays the walk animation once more; the movement coroutine
		// decides when the action ends.
		_animController.PlayAni(_animationName, false, true);

		if(_actionController != null)
		{
			_actionController.Play(_animationName, false);
		}
	}

	private void Walk()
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

		// With 4 neighbours, Random.value 0.6 gives index 2.
		int routeIndex = (int)(Random.value * _currentRoute.AdjacentRoute.Length);
		_nextRoute = _currentRoute.AdjacentRoute[routeIndex];

		// 左右判定
		var localScale = _animController.transform.localScale;
		if(_nextRoute.transform.position.x < _currentRoute.transform.position.x)
		{
			localScale.x = Mathf.Abs(localScale.x) * -1f;
		}
		else if(_nextRoute.transform.position.x > _currentRoute.transform.position.x)
		{
			localScale.x = Mathf.Abs(localScale.x);
		}
		_animController.transform.localScale = localScale;

		_walkCoroutine = WalkCoroutine();
		AppSystemManager.GetInstance().RegisterCoroutine(_walkCoroutine);
	}

	private IEnumerator WalkCoroutine()
	{
		if(_currentRoute == null || _nextRoute == null)
		{
			yield break;
		}

		var wait = new WaitForEndOfFrame();

		// マスターデータから取得試行
		float walkSpeed = WALK_SPEED;
		MapConfigMasterData mapConfig = MapConfigMasterData.GetMasterData();
		if(mapConfig != null)
		{
			walkSpeed = mapConfig.WalkSpeed;
		}

		float elapsedTime = 0f;
		// ロードのブレを防ぐためにゲーム開始からの経過時間を取得
		float calcedTime = Vector2.Distance(_currentRoute.transform.position, _nextRoute.transform.position) / walkSpeed;

		var begin = Time.realtimeSinceStartup;
		// 歩き
		while(elapsedTime < calcedTime)
		{
			yield return wait;

			if(_nextRoute == null || _currentRoute == null)
			{
				yield break;
			}

			// 経過時間を更新タイミングで測る
			elapsedTime = Time.realtimeSinceStartup - begin;
			// Capped so the final frame lands exactly on the target.
			if(elapsedTime > calcedTime)
			{
				elapsedTime = calcedTime;
			}

			Vector3 myPos = _currentRoute.transform.position + (_nextRoute.transform.position - _currentRoute.transform.position) * (elapsedTime / calcedTime);
			_chara.transform.position = myPos;
		}
		_chara.transform.position = _nextRoute.transform.position;

		_chara.SetRoute(_nextRoute);
		_nextRoute = null;

		_isPlaying = false;
		_walkCoroutine = null;

		if(_onComplateCallback != null)
		{
			_onComplateCallback();
		}
	}

	public override void OnHide()
	{
		base.OnHide();

		if(_walkCoroutine != null)
		{
			AppSystemManager.GetInstance().UnRegisterCoroutine(_walkCoroutine);
			// Finishes the walk instantly on hide and clears _isPlaying, without invoking the
			// finish callback.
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
