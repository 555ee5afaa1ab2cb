/*
 * Shows one map banner and acts on a tap. SetBanner reads a News entry: to_date sets the end time,
 * jump_url is parsed as a JUMP_CATEGORY number, and article is either the external URL or an
 * integer sub-category. It then starts a coroutine that downloads the banner image, caches the
 * sprite per article_url in a static dictionary shared by every node, sizes it against the node's
 * rect and shows the node. OnJump does nothing after the end time, otherwise it changes scene,
 * opens a window or opens a URL by category. A new SetBanner or destruction stops the node's
 * pending download.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class MapBannerNode : ScrollButton
{
	/// <summary>
	/// Values count up from None = 0, so Gasha is 1 and DecoMode is 11; the numeric jump_url text
	/// is cast to this, e.g. "7" selects ExternalLink.
	/// </summary>
	public enum JUMP_CATEGORY : byte
	{
		None = 0,
		Gasha,
		IP,
		Drop,
		Shop,
		News,
		Mission,
		ExternalLink,
		Point,
		HowToPlay,
		ScoreAttack,
		DecoMode,
	}

	/// <summary>
	/// Static, so it lives across nodes and SetBanner calls until ClearBannerCache sets it back to
	/// null; keys are article_url strings.
	/// </summary>
	private static Dictionary<string, Sprite> BannerSpriteDictionary = null;

	private System.DateTime m_EndDate;
	private int m_JumpCategory;
	private int m_JumpSubCategory;
	private string m_JumpURL = string.Empty;
	/// <summary>
	/// The node's running download coroutine, or null; the coroutine clears it itself when it ends.
	/// </summary>
	private IEnumerator m_DownloadEnumerator;

	public static void ClearBannerCache()
	{
		if (BannerSpriteDictionary != null) 
		{
			BannerSpriteDictionary.Clear();
		}
		BannerSpriteDictionary = null;
	}

	public bool IsEnd
	{
		get 
		{ 
			return DateUtils.IsCurrentPastTime(m_EndDate);
		}
	}

	protected override void Awake()
	{
		base.Awake();
	
		// Kept hidden from creation until a banner image has loaded.
		this.Hide();
	}

	protected override void OnDestroy()
	{
		if (m_DownloadEnumerator != null)
		{
			StopCoroutine(m_DownloadEnumerator);
		}
		m_DownloadEnumerator = null;

		base.OnDestroy();
	}
	
	public bool SetBanner(News bannerNews)
	{
		if (m_DownloadEnumerator != null)
		{
			StopCoroutine(m_DownloadEnumerator);
		}
		m_DownloadEnumerator = null;

		if (bannerNews == null)
		{
			Hide();
			return false;
		}

		// An already ended banner returns false here without calling Hide or starting a download.
		m_EndDate = DateUtils.GetDateTimeFromString(bannerNews.to_date);

		if (IsEnd)
		{
			return false;	
		}

		// Non-numeric jump_url falls back to None, and OnJump then hits the default case and does
		// nothing.
		if (!int.TryParse(bannerNews.jump_url, out m_JumpCategory))
		{
			m_JumpCategory = 0;
		}
		// For ExternalLink, article is the URL; for any other category it is parsed as the
		// sub-category, e.g. a News id or the Shop view.
		if (m_JumpCategory == (int)JUMP_CATEGORY.ExternalLink)
		{
			m_JumpURL = bannerNews.article;
			m_JumpSubCategory = 0;
		}
		else
		{
			m_JumpURL = string.Empty;
			if (!int.TryParse(bannerNews.article, out m_JumpSubCategory))
			{
				m_JumpSubCategory = 0;
			}
		}

		// バナー画像
		m_DownloadEnumerator = OnDownloadBanner(bannerNews);
		if (m_DownloadEnumerator != null)
		{
			StartCoroutine(m_DownloadEnumerator);
		}

		return true;
	}

	private IEnumerator OnDownloadBanner(News bannerNews)
	{
		string local_url = bannerNews.article_url;
		WaitForEndOfFrame wait = new WaitForEndOfFrame();

		// With no article_url or no button image, nothing is shown or changed and the coroutine
		// just waits a frame and ends.
		if (!string.IsNullOrEmpty(local_url) && m_ButtonImage != null)
		{
			if (BannerSpriteDictionary == null || !BannerSpriteDictionary.ContainsKey(local_url))
			{
				string fname = System.IO.Path.GetFileName(local_url);
				string dname = System.IO.Path.GetDirectoryName(local_url);

				var handler = ImageDownloader.Manager.Download(fname, dname, bannerNews.banner_url);
				// Polls the handler at each end of frame until it finishes, then waits one extra
				// frame before reading the result.
				while (!handler.IsFinish)
				{
					yield return wait;
				}
				yield return wait;

				// On failure the node's visibility is left as it was, and the coroutine clears its
				// own handle before stopping.
				if (!handler.IsSucceed)
				{
					m_DownloadEnumerator = null;
					yield break;
				}

				if (BannerSpriteDictionary == null) {
					BannerSpriteDictionary = new Dictionary<string, Sprite>();
				}

				// Checked again because another node may have cached the same URL while this one
				// was waiting.
				if (!BannerSpriteDictionary.ContainsKey(local_url))
				{
					BannerSpriteDictionary.Add(local_url, handler.SpriteData);
				}
			}

			m_ButtonImage.sprite = BannerSpriteDictionary[local_url];

			var size = GraphicsUtils.GetSizeInAreaKeepAspect(BannerSpriteDictionary[local_url], ((RectTransform)gameObject.transform).sizeDelta);
			m_ButtonImage.rectTransform.sizeDelta = size;

			Show();
		}

		yield return wait;
		m_DownloadEnumerator = null;
	}

	public void OnJump()
	{
		Log.i("@@ OnJump(" + m_JumpCategory + " - " + m_JumpSubCategory + ")");
		if (IsEnd)
		{
			return;
		}

		switch ((JUMP_CATEGORY)m_JumpCategory)
		{
			case JUMP_CATEGORY.Gasha :
				if (AppSystemManager.GetInstance().CurrentScene != AppSystemManager.SceneId.Gacha)
				{
					// gachaメンテナンスチェック
					GachaUtils.CheckMentenanceAndChangeScene(null);
				}
				break;

			case JUMP_CATEGORY.IP :
				if (AppSystemManager.GetInstance().CurrentScene != AppSystemManager.SceneId.IPMap)
				{
					// 開催中の期間限定イベントを調べる
					var eventInfo= SingletonBase<EventInfoManager>.GetInstance().GetActiveEventInfo(EventInfo.Type.IP);
					if (eventInfo == null)
					{
						break;
					}

					// 遷移先のページを設定
					SingletonBase<PuzzleStageSelectInfo>.GetInstance().SetSelectNewIPStage();

					// シーン遷移
					AppSystemManager.GetInstance().ChangeScene(AppSystemManager.SceneId.IPMap);
				}
				break;

			case JUMP_CATEGORY.Drop :
				// A forced click on the existing button is used when present; otherwise the
				// NormalMap scene is entered with the DropInfo view.
				if (DropPlayButton.Instance != null)
				{
					DropPlayButton.Instance.OnForcedClickEvent();
				}
				else
				{
					AppSystemManager.GetInstance().SetSceneChangeParam((int)MapManager.Scene.NormalMap, MapManager.ViewMode.DropInfo);
					AppSystemManager.GetInstance().ChangeScene(AppSystemManager.SceneId.NormalMap);
				}
				break;

			case JUMP_CATEGORY.Shop :
				PopupWindowManager.TempInitParam.Clear();
				// The sub-category is one-based here: 1 selects DefaultView 0.
				PopupWindowManager.TempInitParam.Add(ShopMainWindow.InitParameter.DefaultView, m_JumpSubCategory -1 );
				PopupWindowManager.GetInstance().OpenWindow(PopupWindowManager.PopupKind.ShopMain, PopupWindowManager.TempInitParam);
				break;

			case JUMP_CATEGORY.News :
				// 他のウインドウがあり得る時は開けないようにする
				if (PopupWindowManager.GetInstance().IsExistAnyWindow())
				{
					break;
				}

				List<News> news_apidata = SingletonMonoBehaviour<GamePlayData>.GetInstance().GetApiData(ApiDataType.news) as List<News>;
				News data = null;
				if (news_apidata != null && news_apidata.Count > 0)
				{
					// Linear search for the News entry whose id equals the sub-category; if none
					// matches, no window opens.
					for (int i = 0, num = news_apidata.Count; i < num; i++)
					{
						if (news_apidata[i] == null) {
							continue;
						}

						// IDで比較
						if (news_apidata[i].id != m_JumpSubCategory) {
							continue;
						}

						data = news_apidata[i];
						break;
					}
				}
				if (data != null)
				{
					PopupWindowManager.TempInitParam.Clear();
					PopupWindowManager.TempInitParam.Add((int)NewsWindow.InputType.TITLE, SystemTextManager.GetText(SystemTextManager.Keywords.infomation));
					PopupWindowManager.TempInitParam.Add((int)NewsWindow.InputType.URL, data.url);
					PopupWindowManager.TempInitParam.Add((int)NewsWindow.InputType.WIDTH, data.width);
					PopupWindowManager.TempInitParam.Add((int)NewsWindow.InputType.HEIGHT, data.height);
					PopupWindowManager.TempInitParam.Add((int)NewsWindow.InputType.WindowMode, (int)NewsWindow.WindowMode.Detail);

					SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PushWindow(PopupWindowManager.PopupKind.NewsWindow, PopupWindowManager.TempInitParam);
				}
				break;

			case JUMP_CATEGORY.Mission :
				PopupWindowManager.TempInitParam.Clear();
				PopupWindowManager.TempInitParam.Add(MissionListWindow.InitParameter.DefaultViewKind, m_JumpSubCategory);
				PopupWindowManager.GetInstance().PushWindow(PopupWindowManager.PopupKind.Mission, PopupWindowManager.TempInitParam);
				break;

			case JUMP_CATEGORY.ExternalLink :
				Application.OpenURL(m_JumpURL);
				break;

		case JUMP_CATEGORY.Point :
				if (PointPlayButton.Instance != null)
				{
					PointPlayButton.Instance.OnForcedClickEvent();
				}
				else
				{
					// Unlike Drop, this fallback does not reload NormalMap when it is already the
					// current scene; ScoreAttack and DecoMode do the same.
					if (AppSystemManager.GetInstance().CurrentScene != AppSystemManager.SceneId.NormalMap)
					{
						AppSystemManager.GetInstance().SetSceneChangeParam((int)MapManager.Scene.NormalMap, MapManager.ViewMode.PointInfo);
						AppSystemManager.GetInstance().ChangeScene(AppSystemManager.SceneId.NormalMap);
					}
				}
				break;

			case JUMP_CATEGORY.HowToPlay :
				SingletonBase<EventInfoManager>.GetInstance().OpenHelp(m_JumpSubCategory, false, false); 
				break;

			case JUMP_CATEGORY.ScoreAttack :
				if (InfinityPlayButton.Instance != null)
				{
					InfinityPlayButton.Instance.OnForcedClickEvent();
				}
				else
				{
					if (AppSystemManager.GetInstance().CurrentScene != AppSystemManager.SceneId.NormalMap)
					{
						AppSystemManager.GetInstance().SetSceneChangeParam((int)MapManager.Scene.NormalMap, MapManager.ViewMode.InfinityPuzzleTop);
						AppSystemManager.GetInstance().ChangeScene(AppSystemManager.SceneId.NormalMap);
					}
				}
				break;

			case JUMP_CATEGORY.DecoMode :
				if (CustomButton.Instance != null)
				{
					CustomButton.Instance.OnForcedClickEvent();
				}
				else
				{
					if (AppSystemManager.GetInstance().CurrentScene != AppSystemManager.SceneId.NormalMap)
					{
						AppSystemManager.GetInstance().SetSceneChangeParam((int)MapManager.Scene.NormalMap, MapManager.ViewMode.InfinityPuzzleTop);
						AppSystemManager.GetInstance().ChangeScene(AppSystemManager.SceneId.NormalMap);
					}
				}
				break;

			default :
				break;
		}
	}
}
