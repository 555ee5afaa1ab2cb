/*
 * Plays one of two fixed sound effects through SoundManager, with each public method serving as a
 * target for animation events.
 */
using UnityEngine;

/// <summary>
/// スコアゲージ演出サウンド再生用クラス.
/// アニメーションイベントから呼び出す.
/// </summary>
public class ScoreGaugeSoundCallback : MonoBehaviour
{
	public void OnGetStar()
	{
		SoundManager.GetInstance().PlaySE(SoundFileSettingMasterData.SoundFileIds.SE_GetStar, 0);
	}

	public void OnFlyStar()
	{
		SoundManager.GetInstance().PlaySE(SoundFileSettingMasterData.SoundFileIds.SE_FlyStar, 0);
	}
}
