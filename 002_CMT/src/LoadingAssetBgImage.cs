/*
 * Shows a downloaded background sprite on a UI Image and an AppImage, using a flat fallback color
 * until the sprite arrives. The sprite is loaded once into a static field shared by every
 * instance. Each instance checks that field on Awake. If the sprite is not there yet, the instance
 * stays enabled so Update polls the field, applies the sprite on the first frame it exists, then
 * disables itself.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ローディングのBG画像
/// </summary>
public class LoadingAssetBgImage : MonoBehaviour
{
	private static bool m_BGLoading = false;

	/// <summary> 画像未取得時の背景色 </summary>
	[SerializeField]
	private Color m_NoImageBGColor = new Color(204f / 255f, 249f / 255f, 245f / 255f, 255f / 255f);
	/// <summary>
	/// ダウンロード中BG
	/// </summary>
	[SerializeField]
	private Image m_DownloadBGImage;

	/// <summary>
	/// ダウンロード中BG
	/// </summary>
	[SerializeField]
	private AppImage m_DownloadBGAppImage;

	/// <summary>
	/// 画像表示セット済
	/// </summary>
	private bool m_IsImageSetEnd;

	/// <summary>
	/// 画像表示データ
	/// </summary>
	private static Sprite m_BGSprite;

	/// <summary>
	/// 画像取得
	/// </summary>
	public static void LoadAssetBGImage()
	{
		// m_BGLoading blocks a second request while one is in flight, and an existing sprite skips
		// loading. A failed load only clears the flag, so a later call tries again.
		if (m_BGLoading)
		{
			return;
		}
		if(m_BGSprite != null)
		{
			return;
		}
		m_BGLoading = true;

		SingletonBase<AssetBundleLoadHelper>.GetInstance().Load<Sprite>("Images/AB/DownloadBG","DownloadBG","Images/AB",
			(data, result) => {
				m_BGLoading = false;
				// ロード完了
				if (result == true)
				{
					m_BGSprite = data;
				}

			});
	}

    void Awake()
	{
		CheckViewImage();
	}

	void Update()
	{
		if (m_BGSprite == null)
		{
			return;
		}
		SetViewImage(m_BGSprite);
		SetEnd();
	}


	/// <summary>
	/// 画像の表示チェック
	/// </summary>
	public void CheckViewImage()
	{
		// Once the image has been applied, or there is nothing to show it on, later checks do
		// nothing.
		if (m_IsImageSetEnd)
		{
            return;
		}

		enabled = true;

		if (m_DownloadBGImage == null && m_DownloadBGAppImage == null)
		{
			SetEnd();
			return;
		}

		if (m_BGSprite != null)
		{
			SetViewImage(m_BGSprite);
            SetEnd();
            return;
		}

        ClearViewImage();
	}

	/// <summary>
	/// 画像表示
	/// </summary>
	private void SetViewImage(Sprite spr)
	{
		if (m_DownloadBGImage != null)
		{
            m_DownloadBGImage.sprite = spr;
            m_DownloadBGImage.color = Color.white;
        }

		if (m_DownloadBGAppImage != null)
		{
            m_DownloadBGAppImage.SetSprite(spr);
            m_DownloadBGAppImage.SetDefaultColor(Color.white);
		}
	}
    
	/// <summary>
	/// 画像表示クリア
	/// </summary>
	private void ClearViewImage()
	{
		if (m_DownloadBGImage != null)
		{
            m_DownloadBGImage.color = m_NoImageBGColor;
		}

		if (m_DownloadBGAppImage != null)
		{
            m_DownloadBGAppImage.SetDefaultColor(m_NoImageBGColor);
		}
	}

	/// <summary>
	/// 表示セット完了
	/// </summary>
	private void SetEnd()
	{
		enabled = false;
		
		m_IsImageSetEnd = true;
	}
}
