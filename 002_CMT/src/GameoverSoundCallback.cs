/*
 * Plays one fixed sound effect through SoundManager when OnPlaySound is called.
 */
using UnityEngine;

public class GameoverSoundCallback : MonoBehaviour
{

	public void OnPlaySound()
	{
		SoundManager.GetInstance().PlaySE(SoundFileSettingMasterData.SoundFileIds.JGL_Fail, 0);
	}
}
