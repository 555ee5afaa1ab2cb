/*
 * Wraps one AudioSource as a playable track whose output volume is the product of a game volume, a
 * base volume and a fade-driven track volume, clamped to 0..1. Play sets up either a plain clip or
 * an intro loop. For an intro loop, Update seeks back to the intro end whenever playback passes
 * the loop end, and Update is enabled only while an intro loop is set up. A volume of exactly 0
 * from either setter mutes the track: one-shots stop outright, while loops only halt so unmuting
 * resumes them. A new fade first snaps the running one to its target, and Play resets the track
 * volume to 1.
 */
using UnityEngine;
[RequireComponent(typeof(AudioSource))]
public class AppSoundTrack : MonoBehaviour
{
	private AudioSource 		m_AudioSource = null;
	private float		m_TrackVolume 	= 1;
	private float		m_BaseVolume 	= 1;
	private float		m_GameVolume 	= 1;
	private SimpleTimer	m_FadeTimer;
	/// <summary>
	/// -1 in both fade fields means no fade is pending; OnEndFade tests the target against 0 and
	/// then resets both to -1.
	/// </summary>
	private float		m_ToTrackVolume = -1;
	private float		m_FromTrackVolume=-1;
	
	private SoundFileSettingMasterData.SoundFileIds m_PlaySoundId = SoundFileSettingMasterData.SoundFileIds.None;		//再生中のサウンドファイルID
	private int				m_Priority = 0;
	private bool				m_IsPause = false;
	private bool				m_IsMute = false;
	private bool				m_IsIntroLoop = false;		//ループ情報付イントロ付きループ
	private float			m_IntroEndTime = 0;
	private float 		m_MainEndTime = 0;


	/// <summary>
	/// The object is parented with worldPositionStays false, so the zero position and unit scale
	/// set beforehand stay as local values and it sits at the parent's origin. RequireComponent
	/// makes Unity add the AudioSource together with this component.
	/// </summary>
	public static AppSoundTrack CreateObject(Transform parent)
	{
		GameObject obj = new GameObject("SoundTrack");
		
		obj.transform.localPosition = Vector3.zero;
		obj.transform.localScale = Vector3.one;
		obj.transform.SetParent(parent, false);
		
		AppSoundTrack trackObj = obj.AddComponent<AppSoundTrack>();
		
		return trackObj;
	}
	
	public AudioSource TrackAudioSource
	{
		get
		{
			if(m_AudioSource==null)
			{
				m_AudioSource 				= gameObject.GetComponent<AudioSource>();
				if(m_AudioSource==null)
				{
					m_AudioSource 			= gameObject.AddComponent<AudioSource>();
				}
			}
			return m_AudioSource;
		}
	}
	
	public float BaseVol
	{
		get{return m_BaseVolume;}
	}
	
	public SoundFileSettingMasterData.SoundFileIds PlaySoundId
	{
		get{return m_PlaySoundId;}
	}
	
	public int Priority{	
		get{return m_Priority;}
	}
	
	/// <summary>
	/// Intro-loop tracks report true even though their AudioSource.loop is false, because Update
	/// does the looping.
	/// </summary>
	public bool IsLooping{
		get{
			if (TrackAudioSource.clip == null) return false;
			if(m_IsIntroLoop) return true;
			return TrackAudioSource.loop;
		}
	}
	
	// Use this for initialization
	private void Awake()
	{
		// Update only works for intro loops, so it starts disabled; Play and Stop switch it on and
		// off.
		enabled = false;
	}
	
	// Update is called once per frame
	void Update()
	{
		if(!m_IsIntroLoop)
		{
			enabled = false;
			return;
		}
		
		// Jumps back to the intro end once playback passes the loop end or the source has finished
		// on its own, giving a loop that skips the intro after the first pass.
		if (TrackAudioSource && (TrackAudioSource.time >= m_MainEndTime || (!TrackAudioSource.isPlaying && !m_IsPause && !m_IsMute)))
		{
			// Seeking is enough while the source still plays; Play is needed only when it had
			// ended.
			TrackAudioSource.time = m_IntroEndTime;
			if(!TrackAudioSource.isPlaying)
			{
				TrackAudioSource.Play();
			}
		}
	}
	
	
	// Set Volume
	public void SetBaseVolume(float volume)
	{
		m_BaseVolume = volume;
		UpdateVolume();
		// Exactly 0 mutes and any other value unmutes; UpdateMute ignores calls that do not change
		// the state.
		UpdateMute(0.0f == volume);
	}
	
	public void SetVolume(float volume)
	{
		m_GameVolume = volume;
		UpdateVolume();
		
		UpdateMute(0.0f == volume);
	}
	
	private void UpdateVolume()
	{
		// Example: game 0.8, track 0.5 mid-fade and base 1 give 0.4.
		float  vol = m_GameVolume*m_TrackVolume*m_BaseVolume;
		
		// check limit of volume
		if ( vol < 0f ) vol = 0f;
		if ( vol > 1f ) vol = 1f;
		
		TrackAudioSource.volume    = vol;
		
	}
	
	private void UpdateMute(bool isMute)
	{
		if(m_IsMute == isMute)
		{
			return;
		}
		
		m_IsMute = isMute;

		if(TrackAudioSource == null || TrackAudioSource.clip == null )
		{
			return;
		}
		
		if(isMute)
		{
			// A muted loop is stopped and parked at the intro end (0 for a plain loop) so unmuting
			// resumes there; a muted one-shot is cleared through Stop and has nothing to resume.
			if(IsLooping)
			{
				TrackAudioSource.Stop();
				TrackAudioSource.time = m_IntroEndTime;
			}else{
				Stop();
			}
		}
		else if(IsLooping)
		{
			TrackAudioSource.Play();
		}
	}
	
	
	/// フェードアウト再生
	public void Fade(float toVolume, float time)
	{
		// Ending the running fade first jumps the volume to that fade's target, so the new fade
		// starts from a settled value.
		OnEndFade();
		
		//n-FromVol (1.0f-reachVol)*rate;
		//n = FromVol + (reachVol)*rate - FromVol*rate;
		//n = FromVol(1-rate) + reachVol*rate;
		m_ToTrackVolume = AppUtils.CheckValueLimit(toVolume, 0, 1);
		m_FromTrackVolume = m_TrackVolume;
		m_FadeTimer = new SimpleTimer();
		m_FadeTimer.IsPlayingOnSuspend = true;
		m_FadeTimer.OnUpdateEvent = OnUpdateFade;
		m_FadeTimer.OnStopEvent		= OnEndFade;
		m_FadeTimer.Play(time);
	}
	
	private void OnUpdateFade(SimpleTimer timer)
	{
		//IDしかもらわないからheck:null処理
		if(timer == null) return;
		
		// Linear interpolation by the timer's elapsed rate: a fade from 1 to 0.2 gives 1 + (0.2 -
		// 1) * 0.5 = 0.6 halfway through.
		m_TrackVolume = m_FromTrackVolume + (m_ToTrackVolume - m_FromTrackVolume) * timer.ElapsedRate;
		UpdateVolume();
	}
	
	private void OnEndFade()
	{
		if(m_FadeTimer != null)
		{
			//ストップ処理内でイベントは呼ばれてしまうため解除しておく
			m_FadeTimer.OnStopEvent = null;
			m_FadeTimer.Stop();
		}
		m_FadeTimer = null;
		
		// Skipped when no fade was pending, so ClearFade leaves the volume to its own reset.
		if(m_ToTrackVolume >= 0)
		{
			m_TrackVolume = m_ToTrackVolume;
			UpdateVolume();
		}
		
		//初期化
		m_ToTrackVolume = -1;
		m_FromTrackVolume = -1;
	}
	
	/// <summary>
	/// フェード状態をクリアして変更前の音量に戻す
	/// </summary>
	private void ClearFade()
	{
		OnEndFade();
		m_TrackVolume = 1;
		UpdateVolume();
	}
	
	public bool IsPlaying()
	{
		if (TrackAudioSource == null) return false;
		if (TrackAudioSource.clip == null) return false;
		
		if (IsLooping) return true;
		
		return TrackAudioSource.isPlaying;
	}
	
	//重複しているもの一括
	//ループ情報付イントロ付きループ再生
	public void Play(AudioClip clip, SoundFileSettingMasterData.SoundFileIds soundId, bool loop, float m_introTime=0, float m_endLoopTime=0, int priority = 0)
	{
		
		// A looping source already holding the same clip is not restarted; Restart only resumes it
		// if it was paused. Intro-loop clips keep loop false, so they fall through and start again
		// from 0.
		if (TrackAudioSource.clip != null && TrackAudioSource.loop && TrackAudioSource.clip == clip){
			//ループ再生かつ同じ音源なら途切れないように再スタート
			Restart();
			return;
		}
		
		//止めてボリュームを初期値にする
		Stop();
		ClearFade();
		
		//ミュートは繰り返し再生のみ
		//1ショットならスルー
		if( (m_IsMute && !loop) ) return;
		
		m_IntroEndTime	= m_introTime;
		m_MainEndTime 	= m_endLoopTime;
		
		// Example: intro 5 and end 0 on a 60-second clip give a loop between 5 and 60 seconds.
		m_IsIntroLoop = m_IntroEndTime > 0;
		enabled = m_IsIntroLoop;
		
		if(m_IsIntroLoop && clip != null)
		{
			//データが不正の場合修正しておく
			if(m_MainEndTime == 0 || m_MainEndTime > clip.length)
			{
				m_MainEndTime = clip.length;
			}
		}
		
		TrackAudioSource.playOnAwake = false;
		TrackAudioSource.clip 	= clip;
		TrackAudioSource.time		= 0;
		TrackAudioSource.loop = (loop && !m_IsIntroLoop) ? true : false;		//ループ判定はenebleで
		
		//ミュート判定
		if(!m_IsMute)
		{
			// While muted, a loop is set up but left silent; UpdateMute plays it when the volume
			// returns.
			TrackAudioSource.Play();
		}
		
		m_PlaySoundId = soundId;
	}
	
	
	public void Stop()
	{
		if(TrackAudioSource != null)
		{
			TrackAudioSource.Stop();
			TrackAudioSource.clip 	= null;
			TrackAudioSource.time 	= 0;
			TrackAudioSource.loop	= false;
		}
		
		// This clears the intro-loop state and the pause flag but not the mute flag, which follows
		// the volume setters.
		m_IsIntroLoop					= false;
		m_IntroEndTime					= 0;
		m_MainEndTime 					= 0;
		
		m_PlaySoundId 					= SoundFileSettingMasterData.SoundFileIds.None;
		m_IsPause						= false;
		
		enabled = false;
		
	}
	
	public void Pause()
	{
		if (m_IsPause) return;
		// Looping tracks count as playing even when muted, so they can be paused too.
		if (!IsPlaying())return;
		
		m_IsPause = true;
		TrackAudioSource.Pause();
	}
	
	public void Restart()
	{
		// The pause flag is cleared before the clip and mute checks, so a muted track leaves the
		// paused state without making sound.
		if (!m_IsPause) return;
		m_IsPause = false;
		
		if (TrackAudioSource.clip == null) return;
		
		if(m_IsMute) return;
		
		TrackAudioSource.Play();

	}
}
