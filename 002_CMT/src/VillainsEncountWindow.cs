/*
 * Shows the stage detail popup for a villain encounter. Before the base Init runs, it stores the
 * encountered villain's id and level in the stage select info, or 1 and 1 when none is found, and
 * sets a fixed villain name. The stage shown comes from the active villain event. The open sound
 * fades the BGM out while an appear SE plays and fades it back in afterwards. Accepting either
 * opens the villain prepare view on the map or returns to the map scene in villain support mode.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine.UI;

/// <summary>
/// 街神家遭遇モーダル
/// パネルから大砲の番人3番の会話開始と、クリアしていないレンドーファンダンが攻略中の時、
/// レンドーファンダンが表示されて流れる。
/// </summary>
public class VillainsEncountWindow : StageDetailWindow
{
	// member
	[SerializeField]
	private Image		m_VillainsImage			= null;
	[SerializeField]
	private Text		m_VillainsName			= null;
	[SerializeField]
	private	Text		m_CaptionText			= null;

	/// <summary>
	/// 初期化
	/// </summary>
	public override void Init(Dictionary<int,object> initData)
	{
		//ステージ情報
		InitializeStageInfo();

		// The villain data is already in place when the base Init runs.
		base.Init(initData);
	}

	/// <summary>
	/// ステージ情報の初期化
	/// </summary>
	private void InitializeStageInfo()
	{
		VillainsEncounter encount = VillainsEncounter.GetEncountVillains();

		if(encount != null)
		{
			PuzzleStageSelectInfo.GetInstance().SetVillains(encount.id, encount.level);
		}
		else
		{
			PuzzleStageSelectInfo.GetInstance().SetVillains(1, 1);
		}

		PuzzleStageSelectInfo.GetInstance().SetVillainsStageFileName(false);

		if(m_VillainsName != null)
		{
			m_VillainsName.text = "フック船長";
		}
	}

	/// <summary>
	/// 表示するステージデータ
	/// </summary>
	protected override StageData GetStageData()
	{
		// Falls back to event id 1 when no villain event is active.
		int eventId = 1;

		//アクティブなイベント情報
		EventInfo info = EventInfoManager.GetInstance().GetActiveEventInfo(EventInfo.Type.Villains);
		if(info != null)
		{
			 eventId = info.id;
		}

		return PuzzleStageSelectInfo.GetInstance().GetCurrentVillainsStageData(eventId);
	}

	/// <summary>
	/// 音の再生
	/// </summary>
	protected override void PlayOpenSE()
	{
		if(SoundManager.IsExist)
		{
			SoundManager.GetInstance().FadeBgm(0f, 0.1f);
			SoundManager.GetInstance().PlaySE(SoundFileSettingMasterData.SoundFileIds.JGL_VillainsAppear, 0);

			// The fade back in waits in a coroutine until the appear SE stops playing.
			AppSystemManager.GetInstance().RegisterCoroutine(OnFadeInBgm());
		}
	}

	/// <summary>
	/// 音のフェードイン
	/// </summary>
	private IEnumerator OnFadeInBgm()
	{
		while(SoundManager.GetInstance().IsPlayingSe(SoundFileSettingMasterData.SoundFileIds.JGL_VillainsAppear))
		{
			yield return null;
		}

		SoundManager.GetInstance().FadeBgm(1f, 0.1f);
	}
	
	/// <summary>
	/// 挑戦
	/// </summary>
	public void OnPositive()
	{
		if(MapManager.instance != null)
		{
			MapManager.instance.OnOpenVillainsPrepare();
		}
		else
		{
			PopupWindowManager.GetInstance().CloseWindow();
			AppSystemManager.GetInstance().SetSceneChangeParam((int)AppSystemManager.SceneChangeParam.Scene_SubId, MapManager.ViewMode.VillainsSupport);

			MapUtils.BackMapScene();
		}
	}
	
	/// <summary>
	/// 挑戦しない
	/// </summary>
	public void OnNegative()
	{
		CloseAndDestroy();
	}
}
