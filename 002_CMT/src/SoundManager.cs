/*
 * Plays background music on one AppSoundTrack and sound effects on a pool of 16, with volumes and
 * mute flags stored in PlayerPrefs. Clips are cached in an array indexed by sound id and loaded
 * from the "Sounds" asset bundle by coroutines. When a play request finds no cached clip, load
 * starts the download and returns null, and the load callback repeats the request once the clip
 * exists. The effect track list is kept in order of last use, and a per-frame list blocks the same
 * non-looping effect from starting twice in one frame.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// SE＆音楽再生ハンドラー
/// </summary>
public class SoundManager : SingletonMonoBehaviour<SoundManager>
{
	//--------------------------------------------------------------------------
	// define
	//--------------------------------------------------------------------------
	/// <summary>
	/// SE最大数
	/// </summary>
	private const int SE_MAX = 16;
	/// <summary>
	/// BGM音量保存キー
	/// </summary>
	private const string STREAM = "BGM";
	/// <summary>
	/// SE音量保存キー
	/// </summary>
	private const string SFX = "SFX";
	/// <summary>
	/// BGMミュート保存キー
	/// </summary>
	private const string STREAM_MUTE = "BGM_M";
	/// <summary>
	/// SEミュート保存キー
	/// </summary>
	private const string SFX_MUTE = "SFX_M";

	//--------------------------------------------------------------------------
	// public
	//--------------------------------------------------------------------------
	/// <summary>
	/// 音区分
	/// </summary>
	public enum SoundType
	{
		Bgm=0,				/// <音楽
		Se,					/// <SE
		Jingle,				/// <長SE 未使用
		Voice,				/// <ボイス 未使用
		/// <summary>
		/// Count sentinel; Mute treats every type other than Bgm, this one included, as sound
		/// effects.
		/// </summary>
		Max,
	};
	
	//--------------------------------------------------------------------------
	// private
	//--------------------------------------------------------------------------
	/// <summary>
	/// BGM再生用のAppSoundTrack
	/// </summary>
	private AppSoundTrack m_BgmTrack;
	/// <summary>
	/// SE再生用のAppSoundTrack
	/// </summary>
	private List<AppSoundTrack> m_PlaySeTrack = new List<AppSoundTrack>(); 
	/// <summary>
	/// bgm音量
	/// </summary>
	private float m_BgmVolume = -1f;
	/// <summary>
	/// se音量
	/// </summary>
	private float m_SeVolume = -1f;
	/// <summary>
	/// 同一フレームに同じSEを複数再生しないように，再生したSEを格納するリスト
	/// </summary>
	private List<SoundFileSettingMasterData.SoundFileIds> m_PlaySeIdInFrame = new List<SoundFileSettingMasterData.SoundFileIds>();
	/// <summary>
	/// サウンド再読み込み中フラグ
	/// </summary>
	private bool m_SoundReloadFlag;
	/// <summary>
	/// AudioClip一括読み込みコルーチン
	/// </summary>
	private IEnumerator m_LoadingAudioClipEnumerator;

	/// <summary>
	/// Bgm音量取得プロパティ
	/// </summary>
	public static float globalStreamVolume
	{
		get 
		{
			if(PlayerPrefs.HasKey(STREAM))
			{
				return PlayerPrefs.GetFloat(STREAM);
			}
			// Default BGM volume until a value has been saved; the effect default below is 0.8.
			return 0.6f;
		}
		set
		{
			PlayerPrefs.SetFloat(STREAM, value);
			PlayerPrefs.Save();
		}
	}

	/// <summary>
	/// Se音量取得プロパティ
	/// </summary>
	public static float globalEffectVolume
	{
		get 
		{
			if(PlayerPrefs.HasKey(SFX))
			{
				return PlayerPrefs.GetFloat(SFX);
			}
			return 0.8f;
		}
		set
		{
			PlayerPrefs.SetFloat(SFX, value);
			PlayerPrefs.Save();
		}
	}

	/// <summary>
	/// Bgmミュートプロパティ
	/// </summary>
	public static bool bgmMute
	{
		get 
		{
			// A missing key reads as 0, so both mutes are off until set.
			return PlayerPrefs.GetInt(STREAM_MUTE,0) == 1;
		}
		set
		{
			PlayerPrefs.SetInt(STREAM_MUTE,(value) ? 1 : 0);
			PlayerPrefs.Save();
		}
	}

	/// <summary>
	/// Seミュートプロパティ
	/// </summary>
	public static bool seMute
	{
		get 
		{
			return PlayerPrefs.GetInt(SFX_MUTE, 0) == 1;
		}
		set
		{
			PlayerPrefs.SetInt(SFX_MUTE,(value) ? 1 : 0);
			PlayerPrefs.Save();
		}
	}

	/// <summary>
	/// 初期化
	/// </summary>
	protected override void Initialize()
	{
		// サウンドトラック初期化．
		// 現在，BGM 1, SE 16を同時に再生できる
		m_BgmTrack = AppSoundTrack.CreateObject(gameObject.transform);

		// All SE_MAX tracks are created here, and the effect search loops that index up to SE_MAX
		// rely on the list always holding that many.
		for (int i = 0; i < SE_MAX; i++)
		{
			m_PlaySeTrack.Add(AppSoundTrack.CreateObject(gameObject.transform));
		}

		// The setters also write the values back to PlayerPrefs and apply mute through
		// GetBgmVolume and GetSeVolume.
		SetBgmVolume(globalStreamVolume);
		SetSeVolume(globalEffectVolume);
	}
	
	/// <summary>
	/// 解放
	/// </summary>
	protected override void Release()
	{
		// Only the cache references are cleared; the tracks stay, and UnloadUnusedAssets can then
		// free clips that nothing else still references.
		for(int i = 0,max = m_loadedClips.Length; i < max; ++i)
		{
			m_loadedClips[i] = null;
			m_isLoadingClips[i] = false;
		}
		UnityEngine.Resources.UnloadUnusedAssets();
		m_PlaySeIdInFrame.Clear();
	}

	/// <summary>
	/// 更新
	/// </summary>
	private void Update()
	{
		// フレーム毎に再生済みSEリストをクリア
		if (m_PlaySeIdInFrame.Count > 0)
		{
			// Cleared every frame, so the duplicate check in PlaySE only blocks repeats between
			// two Update calls.
			m_PlaySeIdInFrame.Clear();
		}
    }

	public IEnumerator ReloadSound(string sceneKey)
	{
		m_SoundReloadFlag = true;

		PrepareCommonAudioClip();
		SoundManager.GetInstance().PrepareSceneAudioClip(sceneKey);

		var wait = new WaitForEndOfFrame();
		// IsAudioClipLoading tracks only the batch coroutine. That coroutine ends one frame after
		// starting a load for each queued id, so single-clip loads may still be running when this
		// wait ends.
		while (SoundManager.GetInstance().IsAudioClipLoading)
		{
			yield return wait;
		}

		SoundManager.GetInstance().UnLoadSceneAudioClip(sceneKey);
		m_SoundReloadFlag = false;
	}

	// bgm音量取得
	public float GetBgmVolume()
	{
		// Mute returns 0 without touching the stored volume, so unmuting restores the previous
		// level, and SetBgmVolume saves the raw value even while muted.
		if(bgmMute)
		{
			return 0f;
		}

		return m_BgmVolume;
	}
	// bgm音量設定
	public void SetBgmVolume(float volume)
	{
		m_BgmVolume = volume;

		globalStreamVolume = volume;
		
		if(m_BgmTrack != null)
		{
			m_BgmTrack.SetBaseVolume(GetBgmVolume());
		}
	}

	// se音量取得
	public float GetSeVolume()
	{
		if(seMute)
		{
			return 0f;
		}

		return m_SeVolume;
	}

	// se音量設定
	public void SetSeVolume(float volume)
	{
		m_SeVolume = volume;

		globalEffectVolume = volume;

		float setVolume = GetSeVolume();
		
		for (int i=0, max=m_PlaySeTrack.Count; i < max; i++)
		{
			m_PlaySeTrack[i].SetBaseVolume(setVolume);
		}
	}

	/// <summary>
	/// 再生音量ミュート設定
	/// </summary>
	/// <param name="set">ON/OFF</param>
	/// <param name="type">区分</param>
	public void Mute(bool set, SoundType type)
	{
		if(type == SoundType.Bgm)
		{
			bgmMute = set;
			// Reapplies the saved volume so the new mute state reaches the tracks at once.
			SetBgmVolume(globalStreamVolume);
		}
		else
		{
			seMute = set;
			SetSeVolume(globalEffectVolume);
		}
	}

	// BGM再生
	public void PlayBgm(SoundFileSettingMasterData.SoundFileIds soundId)
	{
		if (m_BgmTrack == null)
		{
			return;
		}

		// 同じBGMを再生しようとしているのであれば何もしない
		if ( m_BgmTrack.IsPlaying() && m_BgmTrack.PlaySoundId == soundId )
		{
			return;
		}

		// On a cache hit, load calls the callback with false before returning the clip, so StopBGM
		// runs before the new clip plays. On a miss, the callback later replays this method on
		// success, or stops the BGM on failure, which includes an id with no file name.
		AudioClip audioClip = load(soundId, 
			isSuccess =>
			{
				if(isSuccess)
				{
					PlayBgm(soundId);
				}
				else
				{
					StopBGM();
				}
			});
		if (audioClip == null)
		{
			return;
		}

		float loopStart;
		float loopEnd;
		// The BGM always loops, with loop points taken from master data, at priority 0.
		SoundFileSettingMasterData.GetLoopTimeInfo(soundId,out loopStart,out loopEnd);

		if (audioClip != null)
		{
			m_BgmTrack.SetVolume(SoundFileSettingMasterData.GetSoundVolume(soundId));
			m_BgmTrack.Play(audioClip, soundId, true, loopStart, loopEnd, 0);
		}
	}

	// BGM フェード設定
	public void FadeBgm(float toVolume, float time)
	{
		if (m_BgmTrack == null)
		{
			return;
		}

		if ( !m_BgmTrack.IsPlaying() )
		{
			return;
		}

		m_BgmTrack.Fade(toVolume, time);
	}

	// BGM 停止
	public void StopBGM()
	{
		if (m_BgmTrack == null)
		{
			return;
		}

		m_BgmTrack.Stop();
	}

	// BGM Pause
	public void PauseBGM()
	{
		if (m_BgmTrack == null)
		{
			return;
		}

		m_BgmTrack.Pause();
	}

	// BGM Restart
	public void RestartBGM()
	{
		if (m_BgmTrack == null)
		{
			return;
		}

		m_BgmTrack.Restart();
	}

	// 現在再生中のBGMのIDを取得
	public SoundFileSettingMasterData.SoundFileIds GetCurrentBgmId()
	{
		if (m_BgmTrack == null)
		{
			return SoundFileSettingMasterData.SoundFileIds.None;
		}

		return m_BgmTrack.PlaySoundId;
	}

	// SE再生（ループ無し）
	// prio : 再生中のSEを上書きするかどうか
	public void PlaySE(SoundFileSettingMasterData.SoundFileIds soundId, int prio = 0)
	{
		PlaySE(soundId, false, 0f, 0f, SoundFileSettingMasterData.GetSoundVolume(soundId), prio);
	}
	
	// SE再生（ループ無し）
	// prio : 再生中のSEを上書きするかどうか
	public void PlaySE(SoundFileSettingMasterData.SoundFileIds soundId, float volume, int prio = 0)
	{
		PlaySE(soundId, false, 0f, 0f, volume, prio);
	}
	
	// SE再生（ループ有り）
	// prio : 再生中のSEを上書きするかどうか
	public void PlaySE(SoundFileSettingMasterData.SoundFileIds soundId, bool loop, float volume, int prio = 0)
	{
		PlaySE(soundId, loop, 0f, 0f, volume, prio);
	}
	
	// SE再生（ループ有り：再生時間指定）
	// introTime : イントロが終わる時間（ここまで経過したら、mainEndTimeで指定した時間に戻ってくる）
	// mainEndTime : メイン部分が終わる時間（ここまで経過したら、introTimeで指定した時間に戻ってくる）
	// prio : 再生中のSEを上書きするかどうか
	public void PlayLoopSE(SoundFileSettingMasterData.SoundFileIds soundId, float introTime = 0f, float mainEndTime = 0f, float volume = -1f, int prio = 0)
	{
		// A negative volume means the master-data volume. Looping is on only when introTime is
		// above zero, so the defaults give a single non-looping play.
		if (volume < 0)
		{
			volume = SoundFileSettingMasterData.GetSoundVolume(soundId);
		}
		PlaySE(soundId, (introTime > 0f), introTime, mainEndTime, volume, prio);
	}
	
	// SE再生（共通処理）
	// ※対象SEの情報のリクエスト完了、AudioClip のロードは別途行われている前提
	// loop : ループ設定 true=ループする false=しない
	// prio : 再生中のSEを上書きするかどうか
	// ※ループ有りでないといけない制御が必要ならば調整
	private void PlaySE(SoundFileSettingMasterData.SoundFileIds soundId, bool loop, float introTime, float mainEndTime, float v_volume, int prio = 0)
	{
		// audioClip の存在を確認
		AudioClip audioClip = load(soundId, 
			isSuccess =>
			{
				if(isSuccess)
				{
					PlaySE(soundId, loop, introTime, mainEndTime, v_volume, prio);
				}
			});
		if (audioClip == null)
		{
			return;
		}
		
	
		// 再生可能トラック検索
		AppSoundTrack track = null;

		// A looping request reuses the track that last held this id, even a stopped one, so a
		// running loop is restarted there rather than doubled. Looping requests also skip the
		// per-frame duplicate check.
		if (loop)
		{
			for (int i = 0; i < SE_MAX; i++)
			{
				if ( m_PlaySeTrack[i].PlaySoundId == soundId )
				{
					track = m_PlaySeTrack[i];
					// 同じSEを再生しようとしているので、鳴らしていたトラックを末尾へ移動する
					m_PlaySeTrack.RemoveAt(i);
					break;
				}
			}
		}
		else
		{
			// 今フレームで既にSEを鳴らしていたら、何もしない
			for (int i=0, max=m_PlaySeIdInFrame.Count; i < max; i++)
			{
				// A non-looping id already started this frame is dropped rather than layered.
				if (m_PlaySeIdInFrame[i] == soundId)
				{
					return;
				}
			}
		}
		
		// 同じSEがなかった場合、再生していないトラックを検索
		if (track == null)
		{
			// Idle tracks are taken from the front, which holds the least recently used ones.
			for (int i=0, max=m_PlaySeTrack.Count; i < max; i++)
			{
				if (m_PlaySeTrack[i].IsPlaying() == false)
				{
					track = m_PlaySeTrack[i];
					// 再生してないトラックを見つけたので、末尾へ移動する
					m_PlaySeTrack.RemoveAt(i);
					break;
				}
			}
		}

		// 再生トラック検索
		if (track == null)
		{
			for (int i = 0; i < SE_MAX; i++)
			{
				// ループ再生する音は、止まらないので、強制で再生する場合は停止処理が必要
				// 現在、ループは同時に2つ以下前提で作られている想定なので、
				// 同時3つ以上の処理が必要であれば、途中で消さないように別処理を用意する
				if (m_PlaySeTrack[i].IsLooping)
				{
					continue;
				}
				
				// This takes the least recently used non-looping track whose priority is at most
				// prio; with the default prio of 0, only priority-0 effects can be cut off.
				if (m_PlaySeTrack[i].Priority <= prio)
				{
					m_PlaySeTrack[i].Stop();
					track = m_PlaySeTrack[i];
					// 強制サウンド再生を行ったトラックを末尾へ移動する
					m_PlaySeTrack.RemoveAt(i);
					break;
				}
			}
		}
		
		// 完全に見つからなかった場合、SEは再生しない
		if (track == null)
		{
			return;
		}

		// リストに詰める
		m_PlaySeTrack.Add(track);
		m_PlaySeIdInFrame.Add(soundId);

		// 再生前にsetVolume
		track.SetVolume(v_volume);

		// 再生実行
		track.Play(audioClip, soundId, loop, introTime, mainEndTime, prio);
	}

	// 何かSE再生中か
	public bool IsPlayingAnySe()
	{
		for (int i = 0, max = m_PlaySeTrack.Count; i < max; i++)
		{
			if (null == m_PlaySeTrack[i].TrackAudioSource.clip)
			{
				continue;
			}
			if (m_PlaySeTrack[i].IsPlaying())
			{
				return true;
			}
		}

		return false;
	}

	// 対象SE再生中か
	public bool IsPlayingSe(SoundFileSettingMasterData.SoundFileIds soundId)
	{
		// Ids of 102 and above lie outside the clip cache, so they are reported as not playing.
		if( (int)soundId >= 102 )
		{
			return false;
		}

		for (int i = 0, max = m_PlaySeTrack.Count; i < max; i++)
		{
			if (null == m_PlaySeTrack[i].TrackAudioSource.clip)
			{
				continue;
			}

			// Only the first track holding this id decides the answer, even if a later track still
			// plays the same effect.
			if (m_PlaySeTrack[i].PlaySoundId == soundId)
			{
				return m_PlaySeTrack[i].IsPlaying();
			}
		}
		
		return false;
	}

	// SE停止
	public void StopSE()
	{
		for (int i = 0, max = m_PlaySeTrack.Count; i < max; i++)
		{
			m_PlaySeTrack[i].Stop();
		}
	}

	// SE停止
	public void StopSE(SoundFileSettingMasterData.SoundFileIds soundId)
	{
		for (int i = 0, max = m_PlaySeTrack.Count; i < max; i++)
		{
			if (m_PlaySeTrack[i].IsPlaying() == false)
			{
				continue;
			}

			// Every playing track with this id is stopped, not just the first.
			if (m_PlaySeTrack[i].PlaySoundId == soundId)
			{
				m_PlaySeTrack[i].Stop();
			}
		}
	}


	/// <summary>
	/// ロードした音源
	/// </summary>
	private AudioClip[] m_loadedClips = new AudioClip[102];
	/// <summary>
	/// 音源読み込みフラグ
	/// </summary>
	private bool[] m_isLoadingClips = new bool[102];

	/// <summary>
	/// サウンドの読み込みを行う
	/// </summary>
	/// <param name="soundId">ID</param>
	/// <param name="onLoadCallback">失敗した場合の処理</param>
	/// <returns>AudioClip</returns>
	private AudioClip load(
		SoundFileSettingMasterData.SoundFileIds soundId, 
		BoolParameterDel onLoadCallback)
	{
		// Ids must be below 102, the size of both cache arrays. The callback's bool is not a plain
		// success flag: an empty file name and a cache hit both report false, and only a started
		// load reports whether a clip was produced.
		string name = SoundFileSettingMasterData.GetSoundFileName(soundId);
		if (string.IsNullOrEmpty(name))
		{
			if (onLoadCallback != null)
			{
				onLoadCallback(false);
			}
			return null;
		}

		int soundIndex = (int)soundId;
		if (m_loadedClips[soundIndex] != null)
		{
			if (onLoadCallback != null)
			{
				onLoadCallback(false);
			}
			return m_loadedClips[soundIndex];
		}

		StartCoroutine(OnLoadAudioClip(soundId, name, onLoadCallback));
		// Null tells the caller the clip is not ready yet; the request has to be replayed from the
		// callback.
		return null;
	}
	
	/// <summary>
	/// AudioClipの非同期ロード
	/// </summary>
	/// <param name="soundId">ID</param>
	/// <param name="name">ファイル名</param>
	/// <param name="onLoadCallback">ロード完了コールバック</param>
	/// <returns></returns>
	private IEnumerator OnLoadAudioClip(
		SoundFileSettingMasterData.SoundFileIds soundId, 
		string name, 
		BoolParameterDel onLoadCallback)
	{
		
		int soundIndex = (int)soundId;

		// Only the first coroutine for an id does the load; others for the same id wait on the
		// flag below, then read the same cache slot.
		if(m_isLoadingClips[soundIndex] == false)
		{
			m_isLoadingClips[soundIndex] = true;

			// AssetBundleから直接読み込み
			AssetBundleLoader loader = new AssetBundleLoader();

			loader.Init("Sounds", name);
			while (loader.IsLoading)
			{
				yield return null;
			}
		
			// A null clip leaves the slot empty, so callers receive false and a later request
			// tries again.
			m_loadedClips[soundIndex] = loader.LoadAudioClip(name);
				
			yield return new WaitForEndOfFrame();

			// 全てのアセットが不要になったので開放
			loader.UnLoad();

			m_isLoadingClips[soundIndex] = false;
		}

		while (m_isLoadingClips[soundIndex])
		{
			yield return null;
		}

		// コールバック取得
		if (onLoadCallback != null)
		{
			onLoadCallback((null != m_loadedClips[soundIndex]));
		}
	}

	/// <summary>
	/// 常駐していい前提のSEリスト
	/// </summary>
	public void PrepareCommonAudioClip()
	{
		SoundFileSettingMasterData.SoundFileIds[] commonSoundIds = SoundFileSettingMasterData.GetSoundFileIds("Common");
		if (commonSoundIds == null || commonSoundIds.Length <= 0)
		{
			return;
		}

		// Ids are appended to the shared queue, and a batch coroutine is started only if none is
		// running; an id that is already cached is skipped by load.
		m_LoadingAudioClipIds.AddRange(commonSoundIds);

		// リストの順番に読み込み
		if (null == m_LoadingAudioClipEnumerator)
		{
			m_LoadingAudioClipEnumerator = OnLoadAudioClips();
			StartCoroutine(m_LoadingAudioClipEnumerator);
		}
	}

	/// <summary>
	/// 初期化え読み込みを考慮
	/// </summary>
	/// <param name="sceneKey">読みこみ中のシーンキー</param>
	public void PrepareSceneAudioClip(string sceneKey)
	{
		SoundFileSettingMasterData.SoundFileIds[] scenseSoundIds = SoundFileSettingMasterData.GetSoundFileIds(sceneKey);
		if (scenseSoundIds == null || scenseSoundIds.Length <= 0)
		{
			return;
		}

		m_LoadingAudioClipIds.AddRange(scenseSoundIds);

		// リストの順番に読み込み
		if (null == m_LoadingAudioClipEnumerator)
		{
			m_LoadingAudioClipEnumerator = OnLoadAudioClips();
			StartCoroutine(m_LoadingAudioClipEnumerator);
		}
	}
	
	/// <summary>
	/// 読み込み中のIds
	/// </summary>
	private List<SoundFileSettingMasterData.SoundFileIds> m_LoadingAudioClipIds = new List<SoundFileSettingMasterData.SoundFileIds>();
	/// <summary>
	/// AudioClipの非同期ロード
	/// コルーチン
	/// </summary>
	private IEnumerator OnLoadAudioClips()
	{
		var wait = new WaitForEndOfFrame();
		
		// AudioClip のロード中1つだと待ち発生するので同時にロードするように
		bool isLoading = false;
		BoolParameterDel callback = isSuccess =>
		{
			isLoading = false;
		};
		// Loads are not awaited one by one: each load call starts its own coroutine and the loop
		// moves on at once.
		while (m_LoadingAudioClipIds.Count > 0)
		{
			SoundFileSettingMasterData.SoundFileIds id = m_LoadingAudioClipIds[0];
			m_LoadingAudioClipIds.RemoveAt(0);
			load(id, callback);
		}
		
		// StartCoroutine runs this up to here at once, so the queue is drained during the Prepare
		// call that started it. After one frame the queue is cleared and the handle dropped, which
		// turns IsAudioClipLoading false.
		yield return wait;
		
		m_LoadingAudioClipIds.Clear();
		if (m_LoadingAudioClipEnumerator != null)
		{
			StopCoroutine(m_LoadingAudioClipEnumerator);
			m_LoadingAudioClipEnumerator = null;
		}
	}
	
	/// <summary>
	/// AudioClip読み込み中プロパティ
	/// </summary>
	public bool IsAudioClipLoading
	{
		get
		{
			return (m_LoadingAudioClipEnumerator != null);
		}
	}
	
	public void UnLoadSceneAudioClip(string sceneKey)
	{
		SoundFileSettingMasterData.SoundFileIds[] unneedSoundIds = SoundFileSettingMasterData.GetUnNeedSoundFileIds(sceneKey);
		if ( unneedSoundIds == null || unneedSoundIds.Length <= 0 )
		{
			return;
		}

		for ( int i = 0, max = unneedSoundIds.Length; i < max; ++i )
		{
			// Clips that are not cached, or whose id the BGM track holds, are left alone.
			if ( m_loadedClips[(int)unneedSoundIds[i]] == null )
			{
				continue;
			}

			if( GetCurrentBgmId() == unneedSoundIds[i] )
			{
				continue;
			}

			// A playing effect is stopped before its clip reference is dropped.
			if ( IsPlayingSe(unneedSoundIds[i]) )
			{
				StopSE(unneedSoundIds[i]);
			}

			m_loadedClips[(int)unneedSoundIds[i]] = null;
		}
	}
}
