/*
 * Sets a video URL on the VideoPlayer attached to the same GameObject, then removes itself. It is
 * used by AppVideoPlayer before preparing playback.
 */
using UnityEngine;

public class VideoURL : MonoBehaviour 
{
	[SerializeField]
	private bool m_IsStreamingAsset = false;            //StreamingAssetフォルダから再生するか

	[SerializeField]
	private string m_URL = string.Empty;               //再生するURL

	[SerializeField]
	private string m_Clip = string.Empty;               //再生するムービーの名前 拡張子はいりません

	public void Init(string url) 
	{
		UnityEngine.Video.VideoPlayer player = this.gameObject.GetComponent<UnityEngine.Video.VideoPlayer> ();
		if (player != null) {
			player.url = url;
			Log.i (" @@ VideoURL:" + url, "purple");
		}

		// The component destroys itself after one call, so Init can run only once per instance.
		Destroy (this);
	}
}
