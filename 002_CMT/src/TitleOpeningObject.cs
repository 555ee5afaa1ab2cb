/*
 * Plays the opening movie through an AppVideoPlayer. On the title it plays only while a static
 * per-run flag is unset; from the main menu it plays every time, and the object destroys itself
 * when playback ends. The static instance points at whichever object is playing. The end callback
 * and OnDestroy clear it only if it still points at this object, so a newer player is never unset.
 */
using UnityEngine;

/// <summary>
/// オープニングムービー。タイトルでは起動して最初の一回だけ (スプラッシュ再生済みの印が消されたらもう一度)、
/// メインメニューからは複製されて再生し、終わったら消える。再生は AppVideoPlayer が行う。
/// </summary>
public class TitleOpeningObject : MonoBehaviour
{
	/// <summary>ムービーのプレハブ (VideoPlayer と VideoURL を持つ)</summary>
	public const string MOVIE_PREFAB_PATH = "Prefabs/Movie/OpeningMovie";

	/// <summary>再生中のオープニング (戻るキーで飛ばす相手)</summary>
	public static TitleOpeningObject instance = null;

	/// <summary>この起動でタイトルのオープニングを流したか</summary>
	private static bool s_IsSplashPlayed = false;

	[SerializeField] private AppVideoPlayer m_VideoPlayer = null;

	public static bool IsSplashPlayed { get { return s_IsSplashPlayed; } }

	/// <summary>次のタイトルでオープニングをもう一度流す</summary>
	public static void ResetSplashPlayedFlag()
	{
		s_IsSplashPlayed = false;
	}

	/// <summary>タイトル: まだ流していなければ流す。終わったら (流さないときはすぐ) onEnd</summary>
	public void PlaySplash(System.Action onEnd)
	{
		if (s_IsSplashPlayed)
		{
			if (onEnd != null) onEnd();
			return;
		}
		// Set before playback starts, so a second call while the movie runs finishes at once.
		s_IsSplashPlayed = true;
		Play(false, onEnd);
	}

	/// <summary>メインメニューのオープニング再生ボタンから: 流し終えたら自分を消す</summary>
	public void OnMainMenuPlayMovie()
	{
		Play(true, () => { Destroy(gameObject); });
	}

	/// <summary>再生中なら飛ばす</summary>
	public void MovieSkip()
	{
		if (m_VideoPlayer != null)
		{
			m_VideoPlayer.Skip();
		}
	}

	private void Play(bool isLetterOn, System.Action onEnd)
	{
		if (m_VideoPlayer == null)
		{
			m_VideoPlayer = GetComponent<AppVideoPlayer>();
		}
		// With no player at all, onEnd still runs, so a waiting caller does not hang.
		if (m_VideoPlayer == null)
		{
			if (onEnd != null) onEnd();
			return;
		}
		instance = this;
		m_VideoPlayer.LoadOpeningMovie();
		m_VideoPlayer.Play(MOVIE_PREFAB_PATH, isLetterOn, (bool success) =>
		{
			if (instance == this) instance = null;
			if (onEnd != null) onEnd();
		});
	}

	private void OnDestroy()
	{
		if (instance == this) instance = null;
	}
}
