/*
 * Plays special animations set up in the inspector, each made of several Spine targets and an
 * optional particle effect. Init prepares every entry: each target is activated for its own Init
 * call and then hidden. Play stops and hides the current entry, then plays the first entry whose
 * BaseActionName matches. If no entry matches, nothing is left playing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MapCharacterActionController : MonoBehaviour
{
	[Serializable]
	private class PlayList
	{
		public SpineAniController	Target;		// 制御対象.
		public string				ActionName;	// 再生する動作の名称.

		public void Init()
		{
			if (Target != null)
			{
				if(!Target.gameObject.activeSelf)
				{
					Target.gameObject.SetActive(true);
				}
				Target.Init();
				Target.gameObject.SetActive(false);
			}
		}

		public void Play(bool loop)
		{
			// A missing Target or an empty ActionName makes this entry do nothing.
			if (Target == null || string.IsNullOrEmpty(ActionName))
			{
				return;
			}

			// Targets are hidden after Init, so they must be shown again before animating.
			if (!Target.gameObject.activeSelf)
			{
				Target.gameObject.SetActive(true);
			}
			Target.PlayAni(ActionName, loop, true);
		}

		public void StopAndHide()
		{
			if (Target == null)
			{
				return;
			}

			Target.StopAni();
			Target.gameObject.SetActive(false);
		}
	}

	[Serializable]
	private class SPControllInfo
	{
		public string								BaseActionName;		// 特殊動作の名前.

		public MapCharacterParticleController		EffectObject;		// エフェクト.
		public List<PlayList>						ActionPlayList;		// 再生命令リスト.


		public void Init()
		{
			if (ActionPlayList != null)
			{
				foreach(var play in ActionPlayList)
				{
					play.Init();
				}
			}

			if (EffectObject != null)
			{
				// The effect is stopped so it stays idle until Play.
				EffectObject.Stop();
			}
		}

		public void Play(bool loop)
		{
			if (ActionPlayList != null)
			{
				foreach (var play in ActionPlayList)
				{
					play.Play(loop);
				}
			}

			if (EffectObject != null)
			{
				EffectObject.Play();
			}
		}

		public void StopAndHide()
		{
			if (ActionPlayList != null)
			{
				foreach (var play in ActionPlayList)
				{
					play.StopAndHide();
				}
			}

			if (EffectObject != null)
			{
				EffectObject.Stop();
			}
		}
	}

	[SerializeField]
	private List<SPControllInfo>		_spControllList;		// 特殊演出制御.

	private SPControllInfo				_currentControll;		// 現在の特殊演出.

	/// <summary>
	/// 初期化.
	/// </summary>
	public void Init()
	{
		// Inspecter上で設定済みなので、各初期化を行う.
		if (_spControllList != null)
		{
			foreach(var controll in _spControllList)
			{
				controll.Init();
			}
		}
	}

	/// <summary>
	/// アニメーション再生.
	/// </summary>
	/// <param name="actionName">Action name.</param>
	/// <param name="loop">If set to <c>true</c> loop.</param>
	public void Play(string actionName, bool loop)
	{
		if (_spControllList == null)
		{
			return;
		}

		if (_currentControll != null)
		{
			// The previous entry is stopped before the lookup, so playing the same name again
			// restarts it from a hidden state.
			_currentControll.StopAndHide();
			_currentControll = null;
		}

		// Find returns the first entry with this name, so later entries with a duplicate name
		// never play.
		var controll = _spControllList.Find((t) => { return t.BaseActionName == actionName; } );
		if (controll != null)
		{
			_currentControll = controll;
			_currentControll.Play(loop);
		}
	}
}
