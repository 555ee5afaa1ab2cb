/*
 * Plays a tutorial guide as a web view popup and reports its completion to the server when the
 * popup is closed. Play checks that the id is a defined guide and registers a coroutine that waits
 * until no popup is animating, then opens the web view for guides that have one. Closing waits a
 * second, sends the guide update and waits for the API to go idle. On success it runs the end
 * callback and destroys the window.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

/// <summary>
/// フック提督説明モーダル
/// </summary>
public class TutorialGuideWindow : WebViewWindow
{
	public class TutorialGuidParam : WebViewWindow.InitParameter
	{
		public const int CbEnd	= 7;	//コールバック
		public const int Id		= 8;	//id
	}

	[SerializeField]
	private System.Action				m_EndCallback				= null;
	
	private AppDefine.TutorialGuide		m_TutorialGuideId;	//id
	
	/// <summary>
	/// ガイド再生
	/// </summary>
	public static void Play(AppDefine.TutorialGuide id, System.Action callback = null)
	{
		// Undefined ids skip the window, and the callback still runs.
		if(Enum.IsDefined(typeof(AppDefine.TutorialGuide), id))
		{
			AppSystemManager.GetInstance().RegisterCoroutine(OnWaitingOpenWindow(id, callback));
		}
		else
		{
			if(callback != null)
			{
				callback();
			}
		}
	}

	/// <summary>
	/// ウィンドウが開くのを待つ
	/// </summary>
	public static IEnumerator OnWaitingOpenWindow(AppDefine.TutorialGuide id, System.Action callback = null)
	{
		while(PopupWindowManager.GetInstance().IsAnimationAnyWindow())
		{
			yield return null;
		}

		// Only SkillFirstGrow opens a window. For StageStartFirstIntroduction and any other id,
		// the coroutine ends without calling the callback.
		switch((AppDefine.TutorialGuide)id)
		{
			case AppDefine.TutorialGuide.SkillFirstGrow:
				OpenWebViewWindow(id, callback);
				break;

			case AppDefine.TutorialGuide.StageStartFirstIntroduction:
				break;
		}
	}

	/// <summary>
	/// Webビューウィンドウ起動
	/// </summary>
	public static void OpenWebViewWindow(AppDefine.TutorialGuide id, System.Action callback = null)
	{
		var url = UrlHelper.DefaultBind(UrlMasterData.Data.skillup_guide);

		PopupWindowManager.TempInitParam.Clear();
		PopupWindowManager.TempInitParam.Add(TutorialGuidParam.Id, id);
		PopupWindowManager.TempInitParam.Add(2, url);
		var str = SystemTextManager.GetText(SystemTextManager.Keywords.title_skillup_guide);
		PopupWindowManager.TempInitParam.Add(0, SystemTextManager.GetText(SystemTextManager.Keywords.title_skillup_guide));

		// The callback is added under both key 3 and CbEnd. Only CbEnd is read by this class's
		// Init, which stores the callback for the close flow.
		PopupWindowManager.TempInitParam.Add(3, callback);
		PopupWindowManager.TempInitParam.Add(TutorialGuidParam.CbEnd, callback);
		PopupWindowManager.TempInitParam.Add(4, SystemTextManager.GetText(SystemTextManager.Keywords.btn_close));

		PopupWindowManager.GetInstance().PushWindow(PopupWindowManager.PopupKind.TutorialGuideWindow, PopupWindowManager.TempInitParam);
	}
	
	protected override void Awake()
	{
		base.Awake();
		
		m_TutorialGuideId = AppDefine.TutorialGuide.None;
	}

	/// <summary>
	/// 破棄
	/// </summary>
	protected override void OnDestroy()
	{
		base.OnDestroy();
	}
	
	/// <summary>
	/// 初期化
	/// </summary>
	public override void Init(Dictionary<int,object> initData)
	{
		base.Init(initData);
		
		if ( initData == null )
		{
			return;
		}
		
		if ( initData.ContainsKey( TutorialGuidParam.Id ) )
		{
			// When this key is absent, the id stays None as set in Awake.
			m_TutorialGuideId = (AppDefine.TutorialGuide)initData[TutorialGuidParam.Id];
		}
		
		if ( initData.ContainsKey( TutorialGuidParam.CbEnd ) )
		{
			m_EndCallback = initData[TutorialGuidParam.CbEnd] as System.Action;
		}
	}

	/// <summary>
	/// チュートリアル更新
	/// </summary>
	IEnumerator OnUpdateTutorialGuide()
	{
		//0が初期値なので、フック提督ガイド以外がゼロになる
		//（複数のチュートリアル会話を追加したときに対応できないかもしれない
		if(Enum.IsDefined(typeof(AppDefine.TutorialGuide), m_TutorialGuideId))	//idがあるなら更新処理
		{
			//universalpanelephの再生待ち（仕様
			yield return new WaitForSeconds(1f);

			//再生終了
			var con				= new Connections();
			int packetNumber	= con.UpdateTutorialGuide((int)m_TutorialGuideId, true);

			while(ApiDataManager.GetInstance().IsBusy)
			{
				yield return new WaitForSeconds(ApiDataManager.CONNECTION_WAIT);
			}

			yield return new WaitForEndOfFrame();

			con					= null;

			// If the packet failed, the coroutine stops here, so the end callback is not run and
			// the window stays open.
			if(!HTTP.PacketSuccession(packetNumber))
			{
				yield break;
			}
		}
		
		//終了コールバック
		if(m_EndCallback != null)
		{
			m_EndCallback();
		}
		
		m_EndCallback = null;

		CloseAndDestroy();
	}

	/// <summary>
	/// 閉じる
	/// </summary>
	public override void OnClose()
	{
		// Closing starts the report coroutine instead of closing directly. The window is destroyed
		// at the end of that coroutine.
		StartCoroutine(OnUpdateTutorialGuide());
	}
}
