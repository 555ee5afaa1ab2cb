/*
 * Plays a video prefab as a transition between screens and calls back when it finishes. Call
 * LoadOpeningMovie first to start the download, because the coroutine reads its FileDownloadData.
 * Play loads the prefab and its VideoPlayer, then starts OnPlaying. OnPlaying fades out, waits for
 * the download, points the player at the downloaded file, and prepares it. It then applies the BGM
 * volume, plays, fades in and shows the texture. When playback stops, on its own or through Skip,
 * it fades out and calls End. End invokes the callback once and tears everything down.
 */
using FileDownloader;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

/// <summary>
/// アプリ起動時など、画面遷移前に再生する動画のコントロール.
/// </summary>
public class AppVideoPlayer : MonoBehaviour 
{
	/// <summary>フォルダ名.</summary>
	private const string MOVIE_FOLDER = "Opening";

	/// <summary>オープニングムービーファイル名.</summary>
	private const string MOVIE_NAME = "Opening.mp4";

	/// <summary>オープニングムービーURL.</summary>
	private const string MOVIE_URL = "movie/Opening.mp4";

	/// <summary>動画描画用RawImage.</summary>
	[SerializeField] private RawImage m_RenderImage;

	/// <summary>動画オブジェクト.</summary>
	private GameObject m_VideoObject;
	
	/// <summary>動画プレイヤー.</summary>
	private VideoPlayer m_VideoPlayer;
	
	/// <summary>再生終了後のコールバック.</summary>
	private System.Action<bool> m_EndCallback;
	
	/// <summary>フェードアウト終了後のコールバック.</summary>
	private System.Action m_AfterFadeOutCallback;

	/// <summary>画面上に表示されているか.</summary>
	private bool m_IsVisible;

	/// <summary> オープニングムービーダウンロードデータ. </summary>
	private FileDownloadData openingMovieData;

	/// <summary>
	/// 初期化.
	/// </summary>
	private void Awake()
	{
		// 再生演出などでチラッと見えた状態にする事もあるため.
		m_RenderImage.enabled = m_IsVisible;
	}

	/// <summary>
	/// 再生します.
	/// </summary>
	/// <param name="moviePath">動画プレハブまでのパス.</param>
	/// <param name="isLetterOn">再生中レターボックスを表示するか.</param>
	/// <param name="endCallback">再生終了後のコールバック.</param>
	/// <param name="afterFadeOutCallback">フェードアウト終了後のコールバック.</param>
	public void Play
	(
		string moviePath, 
		bool isLetterOn, 
		System.Action<bool> endCallback, 
		System.Action afterFadeOutCallback = null
	)
	{
		// Callbacks are stored before the checks, so even an immediate failure reports false
		// through End.
		m_EndCallback = endCallback;
		m_AfterFadeOutCallback = afterFadeOutCallback;
		if (string.IsNullOrEmpty(moviePath)) {
			End(false);
			return;
		}
		
		// Only these three early failures report false. Every later abort inside OnPlaying calls
		// End(true).
		m_VideoObject = ResourceManager.GetInstance().LoadPrefab(moviePath);
		if(m_VideoObject == null) {
			End(false);
			return;
		}
		
		m_VideoPlayer = m_VideoObject.GetComponent<VideoPlayer>();
		if(m_VideoPlayer == null) {
			End(false);
			return;
		}
		
		StartCoroutine(OnPlaying(isLetterOn));
	}

	/// <summary>
	/// 動画が再生中か監視・実行し.
	/// 終了後のフラグ処理&イベント等を実行する、コルーチンです.
	/// </summary>
	/// <returns></returns>
	private IEnumerator OnPlaying(bool isLetterOn)
	{
		FadeManager fadeManager = SingletonMonoBehaviour<FadeManager>.GetInstance();
		// The after-fade callback runs when the screen is covered. The loop below waits until
		// FadeManager returns to Idle before anything changes on screen.
		fadeManager.FadeOut(1f, m_AfterFadeOutCallback);
		while(SingletonMonoBehaviour<FadeManager>.GetInstance().GetStatus() != FadeManager.FadeStatus.Idle)
		{
			yield return null;
		}
		
		// The letterbox setting is applied while the screen is faded out.
		UICanvasLetterBox.IsOn = isLetterOn;
		
		// 前回の再生で使われたRenderTextureを解放する.
		ReleaseRenderTexture();
		
		// ダウンロードデータが取れていない場合、演出を終了する.
		if (openingMovieData == null) {
			// This is reached when LoadOpeningMovie was never called, since that method is the
			// only place the data is assigned.
			End(true);
			yield break;
		}

		// ダウンロード状態がまだ'未完了'の場合、ダウンロード処理の終了を待機する.
		if (!openingMovieData.IsDownloaded) {
			// The loading indicator stays visible until preparation finishes. Each abort path
			// below hides it again before calling End.
			LoadingCanvas.SetVisible(LoadingCanvas.ViewType.Loading, 
				flag: true);
			while (!openingMovieData.IsDownloaded) {
				yield return null;
			}
		}

		// ダウンロードに失敗している場合、演出を終了する
		if (!openingMovieData.IsSuccess) {
			LoadingCanvas.SetVisible(LoadingCanvas.ViewType.Loading, 
				flag: false);
			End(true);
			yield break;
		}

		// 動画のURLをセットする.
		VideoURL videoURL = m_VideoPlayer.GetComponent<VideoURL>();
		if (videoURL == null) {
			LoadingCanvas.SetVisible(LoadingCanvas.ViewType.Loading, 
				flag: false);
			End(true);
			yield break;
		}

		Debug.Log("Movie Path: " + openingMovieData.Path);
		// VideoURL.Init assigns the file path to the sibling VideoPlayer and then destroys its own
		// component.
		videoURL.Init(openingMovieData.Path);
		// Prepare runs asynchronously, so isPrepared is polled once per frame.
		m_VideoPlayer.Prepare();
		
		// 準備できるまで待つ.
		while(m_VideoPlayer.isPrepared == false)
		{
			yield return null;
		}

		// ローディングを非表示にする.
		LoadingCanvas.SetVisible(LoadingCanvas.ViewType.Loading, 
			flag: false);
		
		// 音声の設定(参考：VideoPlayerInspector.DrawAudioBlock).
		float vol = SingletonMonoBehaviour<SoundManager>.GetInstance().GetBgmVolume();
		// Only Direct and AudioSource output modes receive the BGM volume. Any other mode is left
		// untouched. In Direct mode nothing is set when canSetDirectAudioVolume is false.
		if(m_VideoPlayer.audioOutputMode == VideoAudioOutputMode.Direct)
		{
			if(m_VideoPlayer.canSetDirectAudioVolume == true)
			{
				ushort trackCount = m_VideoPlayer.audioTrackCount;
				for(ushort track = 0; track < trackCount; ++track)
				{
					m_VideoPlayer.SetDirectAudioVolume(track, vol);
				}
			}
		}
		else if(m_VideoPlayer.audioOutputMode == VideoAudioOutputMode.AudioSource)
		{
			// This counts the controlled tracks, not the tracks in the file. Tracks without a
			// target AudioSource are skipped.
			ushort trackCount = m_VideoPlayer.controlledAudioTrackCount;
			for(ushort track = 0; track < trackCount; ++track)
			{
				AudioSource source = m_VideoPlayer.GetTargetAudioSource(track);
				if(source != null)
				{
					source.volume = vol;
				}
			
			}
		}
		
		//動画を再生する.
		m_VideoPlayer.Play();
		while(m_VideoPlayer.isPlaying == false)
		{
			yield return null;
		}
		
		// 音が再生できるまで.
		yield return null;
		yield return null;
		yield return null;
		
		// 動画が再生できたのでフェードをかける.
		fadeManager.FadeIn(1f);
		
		// 動画が再生できたのでテクスチャセット.
		if(m_VideoPlayer.renderMode == VideoRenderMode.APIOnly)
		{
			// In APIOnly mode the texture can appear some frames after playback starts. The
			// texture is copied to the RawImage only after the wait.
			while(m_VideoPlayer.texture == null)
			{
				// 1フレームで終了してしまう動画の場合、
				// 再生が終わっているのにループし続けてしまうため回避.
				if(m_VideoPlayer.isPlaying == false)
				{
					break;
				}
				
				yield return null;
			}
			
			if(m_RenderImage != null)
			{
				m_RenderImage.texture = m_VideoPlayer.texture;
			}
		}
		if(m_RenderImage != null)
		{
			m_RenderImage.enabled = true;
		}
		// Skip stops the player, which ends this loop and moves on to the closing fade-out.
		while(m_VideoPlayer.isPlaying == true)
		{
			yield return null;
		}
		
		// フェードアウトが終わってから終了する.
		fadeManager.FadeOut(1f);
		while(SingletonMonoBehaviour<FadeManager>.GetInstance().GetStatus() != FadeManager.FadeStatus.Idle)
		{
			yield return null;
		}
		
		End(true);
	}
	
	/// <summary>
	/// RenderTextureが使われている場合はそれを解放します.
	/// </summary>
	private void ReleaseRenderTexture()
	{
		if(m_VideoPlayer == null)
		{
			return;
		}
		if(m_RenderImage == null)
		{
			return;
		}
		if(m_VideoPlayer.renderMode != VideoRenderMode.RenderTexture)
		{
			return;
		}
		
		// This cast expects the RawImage to hold a RenderTexture whenever the player renders in
		// RenderTexture mode.
		RenderTexture rt = (RenderTexture)m_RenderImage.texture;
		if(rt != null)
		{
			rt.Release();
		}
	}
	
	/// <summary>
	/// 再生を終了したことにします.
	/// </summary>
	/// <param name="success">動画の再生が成功したかどうか.</param>
	private void End
	(
		bool success
	)
	{
		// The callback is cleared after it is invoked, so a second End does not call it again.
		if(m_EndCallback != null)
		{
			m_EndCallback(success);
		}
		m_EndCallback = null;
		
		ReleaseRenderTexture();
		
		if(m_VideoPlayer != null)
		{
			m_VideoPlayer.Stop();
		}
		m_VideoPlayer = null;
		
		if(m_VideoObject != null)
		{
			Destroy(m_VideoObject);
		}
		m_VideoObject = null;
		
		if(m_RenderImage != null)
		{
			m_RenderImage.enabled = false;
		}
	}
	
	/// <summary>
	/// 再生を飛ばします.
	/// </summary>
	public void Skip()
	{
		// Stopping only flips isPlaying. The coroutine notices it on its next frame and finishes
		// through the normal fade-out and End.
		if(m_VideoPlayer != null && m_VideoPlayer.isPlaying == true)
		{
			m_VideoPlayer.Stop();
		}
	}

	/// <summary> オープニングムービーのロード. </summary>
	public void LoadOpeningMovie()
	{
		// 変数の初期化.
		openingMovieData = null;
		// The download handle is replaced on every call. OnPlaying polls it for IsDownloaded and
		// IsSuccess and reads its Path.
		string url = string.Empty;

		// オープニングムービー用のURLを取得.
		url = UrlHelper.BindResourceDomainByFormat(
			"{0}/{1}", 
			MOVIE_URL
		);
		Debug.Log("Download opening: " + url);

		// オープニングムービーのダウンロードを開始する.
		openingMovieData = FileDownloader.FileDownloader.Download(
			MOVIE_FOLDER,
			MOVIE_NAME,
			url
		);
	}
}
