/*
 * Highlights one target object during the puzzle-start tutorial. Once the window is fully open,
 * the target is reparented under this window, a background and an arrow at the target's position
 * are shown, and a click handler is added to its ExclusionButton. Clicking the target moves it
 * back to its saved parent, hides both effects, and asks the map scene manager, if present, to
 * open the stage detail.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Events;

/// <summary>
/// 各ステージチュートリアルモーダル
/// パズルスタート時に表示し、対象オブジェクトをこのクラスに持ってきて光らせるので、
/// ObjectActionsByLayerクラスと同レイヤーに配置しないと順番が勝手に変わります。
/// </summary>
public class PuzzleStartTutorialWindow : PopupWindowBase
{
	// data
	public class InitParameter : PopupWindowBase.BaseParameter
	{
		public const int TargetObject = 2;
	}
	
	// member
	[SerializeField]
	private GameObject		_background			= null;
	
	[SerializeField]
	private Transform		_targetParent		= null;
	
	[SerializeField]
	private	GameObject		_arrowAnimation		= null;
	
	private Transform		_defaultParent		= null;
	private GameObject		_targetObject		= null;

	/// <summary>
	/// 初期化
	/// </summary>
	public override void Init(Dictionary<int,object> initData)
	{
		base.Init(initData);
		
		if (initData == null)
		{
			return;
		}

		if (initData.ContainsKey(InitParameter.TargetObject))
		{
			// A value that is not a GameObject leaves the target null, and the open step then does
			// nothing.
			_targetObject = initData[InitParameter.TargetObject] as GameObject;
		}
	}

	/// <summary>
	/// 完全に開いた時
	/// </summary>
	protected override void OnOpenAnimationEnd()
	{
		base.OnOpenAnimationEnd();
		
		if(_targetObject != null)
		{
			// The original parent is saved only here, after the open animation, so that the click
			// handler has a parent to return the target to.
			_defaultParent = _targetObject.transform.parent;
			
			_targetObject.transform.SetParent(_targetParent);
			
			if(_background != null)
			{
				_background.SetActive(true);
			}
			
			if(_arrowAnimation != null)
			{
				_arrowAnimation.transform.position = _targetObject.transform.position;
				_arrowAnimation.SetActive(true);
			}
			
			var exb = _targetObject.GetComponent<ExclusionButton>();
			if(exb != null)
			{
				exb.AddClickEvent(OnClickedTarget);
			}
		}
	}
	
	/// <summary>
	/// 対象を触った時
	/// </summary>
	private void OnClickedTarget()
	{
		//対象を元に戻す
		if(_targetObject != null)
		{
			_targetObject.transform.SetParent(_defaultParent);	
		}

		if(_arrowAnimation != null)
		{
			_arrowAnimation.SetActive(false);
		}
		
		if(_background != null)
		{
			_background.SetActive(false);
		}

		//ステージ詳細を開く
		if(StartupMapSceneManager.IsExist)
		{
			StartupMapSceneManager.GetInstance().OnOpenStageDetail();
		}
	}
}
