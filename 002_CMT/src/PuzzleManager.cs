/*
 * Runs the puzzle scene as a small state machine held in m_MainPhase; Update ticks the board and
 * UI each frame once startup has finished. OnStartScene starts a loading coroutine (skin settings,
 * UI and stage in parallel, characters, effect caches), waits for the fade, then chains character
 * appearance, the start window, any special-skill effect and OnEndStartEvent into the Main phase.
 * During play, CheckGameEnd chooses between failure and clear: a clear goes through the finish
 * logo, bonus and score logging, while a failure goes through a continue popup or the game-over
 * animation. Both end in ConnectFinish, whose bool callbacks resend the request on failure.
 * m_BackPhase acts as a one-slot stack for the pause menu and board check.
 */
using VALMEBEX;
using System.Collections;
using System.Collections.Generic;
using AppDefine;
using UnityEngine;
/// <summary>
/// パズルシーン管理
/// </summary>
public class PuzzleManager : SingletonMonoBehaviour<PuzzleManager>, IAppSceneSystemEventListener
{
	/// <summary>
	/// Phases drive the flow: Update does no work in Init, OpenPauseMenu acts only in Main,
	/// EndSkill acts only after Skill, and Update polls RetryRecoveryHeart every frame.
	/// </summary>
	public enum MainPhase : int
	{
		Init = 0,
		StartEvent,
		Main,
		EndEvent,
		Result,
		GameOver,
		Option,
		Item,
		Skill,
		Retry,
		Retire,
		RetryFinish,	//リトライ受付
		RetryRecoveryHeart,	//リトライのハート回復
		CheckBoard,	//盤面確認
	}

	/// <summary>
	/// Set to true when the finish sequence starts in OnPlayFinishEffect, set back to false when a
	/// continue is accepted in OnExecuteContinue, and reset by Initialize.
	/// </summary>
	bool isBonus = false;
	public bool IsBonus()
	{
		return isBonus;
	}
	//--------------------------------
	// フェーズ(状態管理)
	//--------------------------------
	private MainPhase m_MainPhase = MainPhase.Init;
	/// <summary>
	/// A one-slot return phase used by Push/PopMainPhase. ChangeMainPhase resets it to Init, so any
	/// direct phase change while something is pushed makes a later pop land on Init, which also
	/// stops Update.
	/// </summary>
	private MainPhase m_BackPhase = MainPhase.Init;

	//================================
	// アクセス
	//================================
	private PuzzleBoardManager m_BoardManager = null;
	/// <summary>
	/// UI manager calls throughout the scene are made without null checks, so Initialize must find
	/// this singleton before the loading coroutine or any game-end check runs.
	/// </summary>
	private PuzzleUIManager m_UIManager = null;
	private ShuffleManager m_ShuffleManager = null;
	private PuzzleCharaManager m_CharaManager = null;
	
	//--------------------------------
	//イベントアニメーション
	//--------------------------------
	[SerializeField] private MecanimAnimation m_StartEventAnimation = null;
	[SerializeField] private MecanimAnimation m_ClearEventAnimation = null;
	/// <summary>
	/// When this is not assigned, OnCancelContinue skips the animation and goes straight to
	/// OnEndGameOverEvent.
	/// </summary>
	[SerializeField] private MecanimAnimation m_GameOverEventAnimation = null;
	/// <summary>
	/// PlayBonusEffect instantiates m_FinishLogo for infinity stages and this clear logo for every
	/// other stage.
	/// </summary>
	[SerializeField] private GameObject m_ClearLogo = null;
	[SerializeField] private GameObject m_FinishLogo = null;

	/// <summary>
	/// Prefab for PlayBonusLogo; its instance's animation is stored in m_BonusLogoAnimation so that
	/// OnEndClearEvent can wait for it and destroy it.
	/// </summary>
	[SerializeField] private GameObject m_BonusLogoObject = null;
	/// <summary>
	/// Non-null only between PlayBonusLogo and the end of OnEndClearEvent; OnEndClearEvent waits
	/// while it is playing, then destroys its GameObject.
	/// </summary>
	private MecanimAnimation m_BonusLogoAnimation = null;

	//================================
	// 演出関連
	//================================
	[System.Serializable]
	private class ContinueParam
	{
		/// <summary>
		/// Seconds to wait before the continue popup opens. OnDelayPlayGameOverEvent always waits
		/// this long after any showWindowDelay, while OnDelayPlayContinueEvent waits only when the
		/// value is positive.
		/// </summary>
		public float waitSeconds = 0.5f;
	}
	[Header("コンテニュー時のパラメータ")]
	[SerializeField] private ContinueParam _continueParam = null;

	/// <summary>
	/// Live clone of the clear or finish logo, kept so OnEndBonusEvent can destroy it after its
	/// animation stops.
	/// </summary>
	private GameObject m_ClearLogoObject = null;
	private GameObject[] m_TutorialClearMessage = null;

	//プロパティ
	public GameObject[] TutorialClearMessage
	{ get { return m_TutorialClearMessage; } set { m_TutorialClearMessage = value; } }

	/// <summary>
	/// Stays false until the loading coroutine has prepared all effect caches; Update returns early
	/// until then, so the board and UI get no Execute calls while loading.
	/// </summary>
	private bool m_IsInitialized = false;
	/// <summary>
	/// Read-once value: the property getter returns it and resets it to zero.
	/// </summary>
	private int m_PecosNumBeforePuzzleClear = 0;
	/// <summary>タイトルに戻るかどうか</summary>
	public bool isFinishToTitle {get;set;}

	/// <summary>取得すると値はリセットされる</summary>
	public int PecosNumBeforePuzzleClear
	{
		get
		{
			// Copy before clearing so the caller still gets the value. For example, after setting
			// 7 the first read returns 7 and the second returns 0.
			int num = m_PecosNumBeforePuzzleClear;
			m_PecosNumBeforePuzzleClear = 0;
			return num;
		}
		set { m_PecosNumBeforePuzzleClear = value; }
	}

	//--------------------------------
	// 演出
	//--------------------------------
	private bool m_IsMissionClearFinish = false;

	/// <summary>
	/// Saved on entering board check so the barrier hidden there can be shown again on leaving; it
	/// is cleared on every exit.
	/// </summary>
	private bool m_IsCheckingExistBarier = false;	//盤面確認のときにバリアの要素があったか

	/// <summary>途中離脱直前にポップアップが開いてリトライ不可の状色問題の対策</summary>
	private PopupWindowBase m_RetryBackWindow = null;

	/// <summary>パズル終了しないで終了させる用</summary>
	private PuzzleFinishConnection m_FinishConnections = null;

	//--------------------------------
	//bgmコントロール
	//--------------------------------
	private SoundFileSettingMasterData.SoundFileIds m_MainBgmId = SoundFileSettingMasterData.SoundFileIds.None;	//メインBGMのID
	/// <summary>
	/// Tracks the track that is playing so CheckPlayBgm does not restart the same one; StopBgm
	/// resets it to None so the next check plays again.
	/// </summary>
	private SoundFileSettingMasterData.SoundFileIds m_CurrentBgmId = SoundFileSettingMasterData.SoundFileIds.None;	//現在流れてるBGMのID
	/// <summary>
	/// Set by LockBgm when the finish sequence starts so CheckPlayBgm changes nothing; only
	/// PreparePlayBgm clears it.
	/// </summary>
	private bool m_IsLockBgm = false;		//BGMロック

	//================================
	// 継続攻撃関連
	//================================

	//================================
	// 初期化
	//================================

	/// <summary>
	/// 初期化
	/// </summary>
	protected override void Initialize()
	{
		// Clear the init flag and the bonus flag first so Update stays idle until
		// OnInitializePuzzleScene completes again.
		m_IsInitialized = false;
		isBonus = false;
		//------------------------------------------------
		//参照
		//------------------------------------------------
		m_BoardManager = SingletonMonoBehaviour<PuzzleBoardManager>.GetInstance();
		m_UIManager = SingletonMonoBehaviour<PuzzleUIManager>.GetInstance();
		m_ShuffleManager = SingletonBase<ShuffleManager>.GetInstance();
		m_CharaManager = SingletonMonoBehaviour<PuzzleCharaManager>.GetInstance();

		// 一応初期化
		SelectStageColorChecker.Clear();

		//状態管理
		m_MainPhase = MainPhase.Init;
	}

	/// <summary>
	/// 解放
	/// </summary>
	protected override void Release()
	{
		// End any pending result connection with false before dropping it, then release the
		// shuffle manager, which is a plain singleton rather than a scene object.
		if ( m_FinishConnections != null )
		{
			m_FinishConnections.End(false);
		}
		m_FinishConnections = null;
		m_BoardManager = null;
		m_UIManager = null;
		if ( m_ShuffleManager != null )
		{
			m_ShuffleManager.Release();
		}
		m_ShuffleManager = null;
		m_CharaManager = null;

		SelectStageColorChecker.Clear();
	}

	protected void Update()
	{
		// Nothing runs before loading finishes or while the phase is Init (which a pop can also
		// restore).
		if ( !m_IsInitialized || m_MainPhase == MainPhase.Init )
		{
			return;
		}

		//デルタタイム取得(ここで取得しておくので各サブシステムはコレを使って下さい)
		float fDeltaTime = Time.deltaTime;
		// The board and the UI get the same delta time each frame, board first.
		if ( null != m_BoardManager )
		{
			m_BoardManager.Execute(fDeltaTime);
		}
		if ( m_UIManager != null )
		{
			m_UIManager.Execute(fDeltaTime);
		}

		//リトライ関連
		if ( m_MainPhase == MainPhase.RetryRecoveryHeart )
		{
			// Waits until every popup is closed (for example the life recovery windows). It then
			// retries when at least one life remains, or goes back to the map when none is left.
			var popupManager = SingletonMonoBehaviour<PopupWindowManager>.GetInstance();
			if ( !popupManager.IsExistAnyWindow() )
			{
				var lifeManager = SingletonMonoBehaviour<LifeManager>.GetInstance();
				if ( lifeManager.CurrentTotalLife > 0 )
				{
					// The phase is set to RetryFinish before the retry so that, if RetryStage's
					// life check fails, it drops back to RetryRecoveryHeart and this polling
					// repeats.
					ChangeMainPhase(MainPhase.RetryFinish);
					RetryStage(null ,false); //ライフがあったらリトライ復活
				}
				else
				{
					ReturnStage();	//ライフがなかったらフィールドに帰る
				}
			}
		}
	}

	/// <summary>
	/// A direct change also drops the saved return phase.
	/// </summary>
	private void ChangeMainPhase ( MainPhase phase )
	{
		m_MainPhase = phase;
		m_BackPhase = MainPhase.Init;
	}

	// フェーズをスタックします
	private void PushMainPhase ( MainPhase phase )
	{
		// Only one level is kept: pushing twice loses the first saved phase.
		m_BackPhase = m_MainPhase;	//戻るフェーズを設定
		m_MainPhase = phase;			//変更したフェーズを設定
	}
	
	// フェーズをスタックから戻します
	private void PopMainPhase ()
	{
		// Returns to the saved phase; because ChangeMainPhase is used, the slot is cleared again
		// afterwards.
		ChangeMainPhase(m_BackPhase);
	}


	//============================================================
	// シーン制御のイベント
	//============================================================

	/// <summary>
	/// シーン終了
	/// </summary>
	public void OnQuitScene()
	{
		// Stop the music and turn tap effects back on, since loading turned them off for the
		// puzzle.
		StopBgm();
		//--------------
		//タップエフェクト再生
		//--------------
		TapEffectManager.SetEnable(true);
	}

	/// <summary>
	/// シーン開始
	/// </summary>
	public void OnStartScene()
	{
		// All loading happens in the coroutine; IsSceneInitialized reports false until it
		// finishes.
		StartCoroutine(OnInitializePuzzleScene());
	}
	
	/// <summary>
	/// 初期化完了しているかどうか
	/// </summary>
	/// <returns></returns>
	public bool IsSceneInitialized()
	{
		return m_IsInitialized;
	}
	
	/// <summary>
	/// サスペンド
	/// </summary>
	public void OnSuspend()
	{
	}

	/// <summary>
	/// レジューム
	/// </summary>
	public void OnResume()
	{
	}

	/// <summary>
	/// システム側で戻るボタンが押された
	/// </summary>
	/// <returns>true でシステムのキャンセル処理を殺す</returns>
	public bool OnClickBackButton()
	{
		// Returns true only when the pause menu actually opened, so the system's own back handling
		// runs in every other phase or when a popup is open.
		return OpenPauseMenu();
	}

	//============================================================
	// シーン制御　初期化
	//============================================================

	/// <summary>
	/// シーンの初期化
	/// </summary>
	private IEnumerator OnInitializePuzzleScene()
	{
		// One WaitForEndOfFrame instance is reused for every frame wait in this coroutine.
		WaitForEndOfFrame wait = new WaitForEndOfFrame();
		//--------------
		//タップ停止
		//--------------
		TapEffectManager.SetEnable(false);

		// Sound関連の初期化
		StopBgm();
		
		// ログ用
		SingletonBase<PuzzlePlayLogInfo>.GetInstance().PrepareLogging(SingletonBase<PuzzleStageSelectInfo>.GetInstance().SelectEventType,
			SingletonBase<PuzzleStageSelectInfo>.GetInstance().SelectEventId,
			SingletonBase<PuzzleStageSelectInfo>.GetInstance().SelectStageId);

		//--------------
		// チュートリアル表示
		//--------------
		PuzzleTutorialController.Play(
			SingletonBase<PuzzleStageSelectInfo>.GetInstance().SelectEventType, 
			SingletonBase<PuzzleStageSelectInfo>.GetInstance().SelectEventId, 
			SingletonBase<PuzzleStageSelectInfo>.GetInstance().SelectStageId);


//--------------
		// infinity
		//--------------
		if ( SingletonMonoBehaviour<InfinitySettingController>.IsExist )
		{
			// Infinity setup runs only when that controller exists in the scene; its presence is
			// also what later switches OnEndPuzzleStartWindow to the WebView path.
			SingletonMonoBehaviour<InfinitySettingController>.GetInstance().Prepare(SingletonBase<PuzzleStageSelectInfo>.GetInstance().SelectEventId);
		}
		yield return wait;
		//--------------
		//プレーヤーの皮情報等ロード
		//--------------

		SkinLoaderRequest defRequest = SkinLoaderRequest.Create();
		//皮動的設定オブジェクトを生成
		SkinSettingObject sso = null;
		// The skin-setting request is polled every frame until Done. If it fails, sso stays null
		// and the skin load below is skipped instead of stopping startup.
		SkinLoaderRequest skinsettingrequest = SkinSettingObject.DefaultRequest();
		while ( !skinsettingrequest.Done )
		{
			yield return null;
		}

		yield return wait;

		if (skinsettingrequest.Success)
		{
			sso = skinsettingrequest.SkinObject.GetComponent<SkinSettingObject>();
		}
		if ( sso != null )
		{
			// Loads into defRequest, waits until loading ends, then destroys the setting object
			// because only the loaded data is needed afterwards.
			sso.Load(defRequest);
			while ( sso.IsLoading )
			{
				yield return wait;
			}

			yield return wait;

			sso.SelfDestroy();
			sso = null;
		}

		//--------------
		//各要素の負荷を開始 UI、ステージ
		//--------------
		bool isEndLoadUI = false;
		bool isEndLoadStage = false;

		// UI and stage loads run as parallel coroutines, and each completion callback sets its own
		// flag. A null enumerator counts as already finished, so the wait loop below cannot hang
		// on a missing loader.
		IEnumerator loadUIEnumerator = m_UIManager.LoadUI(() => { isEndLoadUI = true; });
		IEnumerator loadStageEnumerator = null;
		if ( null != m_BoardManager )
		{
			loadStageEnumerator = m_BoardManager.LoadStage(() => { isEndLoadStage = true; });
		}
		
		if ( null != loadUIEnumerator )
		{
			StartCoroutine(loadUIEnumerator);
		}
		else	//一応念のため
		{
			isEndLoadUI = true;
		}
		
		if ( null != loadStageEnumerator )
		{
			StartCoroutine(loadStageEnumerator);
		}
		else
		{
			isEndLoadStage = true;
		}

		//--------------
		//ロード待ち
		//--------------
		while ( !isEndLoadUI || !isEndLoadStage )
		{
			// Continue only when both the UI and the stage have reported completion.
			yield return wait;
		}

		//--------------
		//キャラクタ登場処理
		//--------------
		m_CharaManager.LoadCharactor();
		// Characters are loaded only after the UI and stage exist, and the UI gets its first
		// character once loading stops.
		while ( m_CharaManager.IsLoading() )
		{
			yield return wait;
		}
		m_UIManager.SetFirstCharactor(m_CharaManager);
		// On villain stages the skill gauge starts full, but its full effect is held back
		// (IsWaitFullEffect) until OnEndStartEvent calls ForcePlayFullEffect.
		if (SingletonBase<PuzzleStageSelectInfo>.GetInstance().IsVillainsStage)
		{
			SkillGauge.IsWaitFullEffect = true;
			SkillGauge.ForceFull(true);
		}

		m_CharaManager.ShowTopCharactor();

		yield return wait;

		//--------------
		//ボード準備
		//--------------
		if ( null != m_BoardManager )
		{
			// The board stays in event mode from here until OnEndStartEvent calls EndEvent, and
			// the gauge stays locked over the same span.
			m_BoardManager.BeginEvent();			
		}

		//　スキルゲージを使用不可にする
		SkillGauge.IsLock = true;

		//無いと気長く待ってしまうことがあるのでキャッシュしておく

		yield return wait;
		// Effect pools are warmed one kind per frame, with a frame wait before each call so that
		// the cost is spread out.
		SingletonMonoBehaviour<PuzzleAnimeDataList>.GetInstance().EffectList.PrepareCasheObject(
			PieceEffectPrefabList.Ids.NormalDelete, 81, CanvasOrderList.CanvasKind.EffectFrontArea);

		yield return wait;
		SingletonMonoBehaviour<PuzzleAnimeDataList>.GetInstance().EffectList.PrepareCasheObject(
			PieceEffectPrefabList.Ids.NormalDeleteBySkill, 16, CanvasOrderList.CanvasKind.EffectFrontArea);

		yield return wait;
		SingletonMonoBehaviour<PuzzleAnimeDataList>.GetInstance().EffectList.PrepareCasheObject(
			PieceEffectPrefabList.Ids.GetScore, 162, CanvasOrderList.CanvasKind.EffectFrontArea);

		yield return wait;
		SingletonMonoBehaviour<PuzzleAnimeDataList>.GetInstance().EffectList.PrepareCasheObject(
			PieceEffectPrefabList.Ids.WrapAreaBoard, 25, CanvasOrderList.CanvasKind.EffectBackArea);

		yield return wait;
		SingletonMonoBehaviour<PuzzleAnimeDataList>.GetInstance().EffectList.PrepareCasheObject(
			PieceEffectPrefabList.Ids.SkillGaugeUp, 81, CanvasOrderList.CanvasKind.EffectFrontArea);

		yield return wait;
		SingletonMonoBehaviour<PuzzleAnimeDataList>.GetInstance().EffectList.PrepareCasheObject(
			PieceEffectPrefabList.Ids.BomScoreTableUp, 3, CanvasOrderList.CanvasKind.EffectFrontArea);

		yield return wait;
		// Memory refresh runs after all caches are built, and only then is the scene marked
		// initialized.
		AppSystemManager.MemoryRefresh();

		//--------------
		//初期設定完了
		//--------------
		m_IsInitialized = true;

		// フェードイン待ち
		while ( SingletonMonoBehaviour<FadeManager>.GetInstance().GetStatus() != FadeManager.FadeStatus.None )
		{
			// The start event waits until the fade manager reports no fade in progress.
			yield return wait;
		}

		//--------------
		//開始イベント再生
		//--------------
		PlayStartEvent();
	}

	//============================================================
	// イベント再生
	//============================================================

	//------------------------------------------------------------
	// 開始イベントを再生
	//------------------------------------------------------------

	private void PlayStartEvent()
	{
		// Infinity stages first show a popup and pass a callback under key 1001; the character
		// appearance starts only through that callback.
		if (SingletonBase<PuzzleStageSelectInfo>.GetInstance().IsInfinityStage)
		{
			PopupWindowManager.TempInitParam.Clear();
			NoParameterDel callback = delegate()
			{
				m_UIManager.PlayCharaAppear(OnEndCharaAppear);	//メッセージ閉じたら登場演出
			};
			PopupWindowManager.TempInitParam.Add(1001, callback);
			SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PushWindow(PopupWindowManager.PopupKind.InfinityPuzzleSlayerWindow, PopupWindowManager.TempInitParam);
		}
		else
		{
			m_UIManager.PlayCharaAppear(OnEndCharaAppear);
		}
	}

	private void OnEndCharaAppear()
	{
		//ここに演出再生
		ChangeMainPhase(MainPhase.StartEvent);

		// Infinity stages chain the start animation to OnEndPuzzleStartWindow through OnStopEvent,
		// or call it at once when no animation is assigned. Other stages open the stage-start
		// popup.
		if ( SingletonBase<PuzzleStageSelectInfo>.GetInstance().IsInfinityStage )
		{
			if ( m_StartEventAnimation != null )
			{
				m_StartEventAnimation.OnStopEvent = OnEndPuzzleStartWindow;
				m_StartEventAnimation.Play(0, -1.0f, 1, 0.3f, 0.0f);
			}
			else
			{
				OnEndPuzzleStartWindow();
			}
		}
		else
		{
			SingletonMonoBehaviour<PopupWindowManager>.GetInstance().OpenWindow(PopupWindowManager.PopupKind.PuzzleStageStart);
		}
	}

	public void OnEndPuzzleStartWindow()
	{
		if (SingletonMonoBehaviour<InfinitySettingController>.IsExist)
		{
			string[] data = SingletonMonoBehaviour<InfinitySettingController>.GetInstance().GetFirstPuzzlePageUrl();
			// At least two entries and a non-empty second entry are needed. Otherwise the WebView
			// is skipped and the puzzle starts at once.
			if ( data != null && data.Length > 1 && !string.IsNullOrEmpty(data[1]) )
			{
				//WebView起動
				string key = data[0];	//終了時に記憶する文字列
				string url = data[1];	//起動用URL
				// The key is saved only after the WebView closes, after StartPuzzle has been
				// called.
				SingletonBase<PuzzleTutorialController>.GetInstance().OpenTutorialByWebView(url, ()=>
				{
					//WebView終了でパズルスタート
					StartPuzzle();
					SingletonMonoBehaviour<GamePlayData>.GetInstance().Player.SaveInfinityPuzzleEventKey(key);
				});
			}
			else
			{
				StartPuzzle();//一枚絵無しはスキップ
			}
		}
		else if ( !SingletonBase<PuzzleStageSelectInfo>.GetInstance().IsTutorialStage && PuzzleTutorialController.IsTutorialPlaying )
		{
			// The tutorial window receives StartPuzzle as its close action, and the tutorial
			// controller is released right after the window is shown.
			SingletonBase<PuzzleTutorialController>.GetInstance().ShowTutorialWindow(StartPuzzle);	//チュートリアルは引数にパズルスタートを渡すだけ
			SingletonBase<PuzzleTutorialController>.GetInstance().Release();
		}
		else
		{
			StartPuzzle();
		}
	}

	/// <summary>パズル開始</summary>
	public void StartPuzzle()
	{
		// Normal stages skip the special-skill coroutine and its one-second delay and go straight
		// to the start-event end.
		if ( SingletonBase<PuzzleStageSelectInfo>.GetInstance().IsNormalStage )
		{
			OnEndSpecialSkill();	//ノーマルは特殊スキルなし
		}
		else
		{
			StartCoroutine(OnPlaySpecialSkill());
		}
	}

	// 特殊スキルの演出再生
	private IEnumerator OnPlaySpecialSkill()
	{
		// The one-second delay runs before either special-skill effect is checked.
		yield return new WaitForSeconds(1.0f);	//パズル開始から1秒遅らせる。FadeOutタイミングであんまり遅すぎると便利スキルがFadeOutし始めて違和感あるので注意

		//--------------
		//便利スキルがついていたら
		//--------------
		float spSkillParam = 0.0f;

		var eventType = SingletonBase<PuzzleStageSelectInfo>.GetInstance().SelectEventType;
		// A positive turn-up value is cast to int, so any fractional part is dropped before it
		// reaches the move view.
		spSkillParam = SingletonBase<PuzzleStageSelectInfo>.GetInstance().GetSpecialSkillUsedParam(eventType, SpecialSkillKind.TurnUp);
		if ( spSkillParam > 0.0f )
		{
			MoveView moveView = SingletonMonoBehaviour<MoveView>.GetInstance();
			moveView.PlaySpecialSkillEffect((int)spSkillParam);	//文字数分の延長値
		}

		spSkillParam = SingletonBase<PuzzleStageSelectInfo>.GetInstance().GetSpecialSkillUsedParam(eventType, SpecialSkillKind.ScoreUp);
		if ( spSkillParam > 0.0f )
		{
			// The rate includes the base 100. For example, a value of 20 gives a rate of 120.
			m_UIManager.SetScoreUpRate((int)spSkillParam + 100);	//数値での倍率(100%を含めるのが従来どおり)
		}
		
		WaitForEndOfFrame wait = new WaitForEndOfFrame();
		//特殊スキルが落ち居たら
		while ( SingletonMonoBehaviour<MoveView>.GetInstance().IsSpecialSkillPlaying )
		{
			yield return wait;
		}

		//イベント終了
		OnEndSpecialSkill();
	}

	//便利スキル演出後からの初期化
	private void OnEndSpecialSkill()
	{
		OnEndStartEvent();
	}


	// 開始イベントの終了
	private void OnEndStartEvent()
	{
		// Guard so that a second call after play has started does not re-run BGM setup, the gauge
		// unlock or the first matching pass.
		if ( m_MainPhase == MainPhase.Main )
		{
			return;
		}

		// BGM starts only now, not during loading.
		PreparePlayBgm();


		//ゲージ使用可能							//：	pz0028_bm02.pdf
		SkillGauge.IsLock = false;

		//始まったらVSを出す	//：	pz0028_bm16.pdf
		m_UIManager.ShowVillainsView(true);

		// Releases the full-gauge effect held back during loading on villain stages.
		if ( SingletonBase<PuzzleStageSelectInfo>.GetInstance().IsVillainsStage )
		{
			SkillGauge.ForcePlayFullEffect();
		}

		if ( null != m_BoardManager ) 
		{
			// The board leaves event mode before the first match-and-fall pass, so matches already
			// on the starting board resolve before the player moves.
			m_BoardManager.EndEvent();

			// パズル開始時の１回目のマッチ
			m_BoardManager.DoMatchingAndFallProcess();
		}

		ChangeMainPhase(MainPhase.Main);
	}

	//============================================================
	// クリアチェック
	//============================================================

	//================================
	// ミッションクリアチェック
	//================================
	public bool CheckClearMission()
	{
		// Mission completion comes from the UI manager's current missions.
		return m_UIManager.IsCheckOfCurrentAllMission(); // 現在達成している全てのミッションはクリアされたか
	}

	//================================
	// スコアチェック
	//================================
	public bool CheckScore()
	{
		return m_UIManager.IsClearTargetScore();
	}

	/// <summary>
	/// ターン制限の判定だけ
	/// </summary>
	private bool CheckActionLimit()
	{
		// Under the Mole rule this check always reports false, so running out of actions never
		// ends or clears the stage there.
		if ( SingletonBase<PuzzleStageSelectInfo>.GetInstance().ActionLimit == PuzzleSetting.ActionLimitRule.Mole )
		{
			return false;
		}
		return MoveView.IsZero;
	}

	/// <summary>
	/// オールクリアのみ
	/// </summary>
	/// <returns></returns>
	public bool CheckGameClearCondition()
	{
		// Missions and score must both pass. An ActionLimit mission then needs actions used up. A
		// mission other than Score clears at once unless the limit is Time. A Score mission, or a
		// Time limit, needs actions used up. Example: a Score mission with a Move limit clears
		// only when the target is met and MoveView.IsZero.
		if ( !CheckClearMission() ) return false;	//達成状況

		if ( !CheckScore() ) return false;		//スコア条件

		//クリア条件	：	pz0007.pdf		スタンプ0、タイム0、両方0
		if ( MissionView.CurrentMission == PuzzleSetting.ClearCondition.ActionLimit ) return CheckActionLimit();		//ターン０
		if ( MissionView.CurrentMission != PuzzleSetting.ClearCondition.Score &&
			SingletonBase<PuzzleStageSelectInfo>.GetInstance().ActionLimit != PuzzleSetting.ActionLimitRule.Time ) return true;		//スタンプ
		if ( CheckActionLimit() ) return true;	//制限：ターンとタイム

		return false;
	}

	//================================
	// ゲームクリアチェック
	//================================
	public bool CheckGameClearWithEvent()
	{
		//--------------------------------
		// ゲームクリア条件を満たしているかどうか
		//--------------------------------
		if ( CheckGameClearCondition() )
		{
			// The infinity continue flag is consumed before the popup coroutine starts, so the
			// offer is made once; its cancel action plays the clear effect.
			if (SingletonMonoBehaviour<InfinitySettingController>.IsExist && 
				SingletonMonoBehaviour<InfinitySettingController>.GetInstance().IsContinue)
			{
				//続ける演出
				SingletonMonoBehaviour<InfinitySettingController>.GetInstance().IsContinue = false;
				StartCoroutine(OnDelayPlayContinueEvent(PuzzleSetting.FailStatus.movement, () =>
				{
					//クリア演出に行く
					PlayFinishEffect(true);
				},
				PopupWindowManager.PopupKind.InfinityPuzzleContinueWindow));
			}
			else
			{
				//クリア演出に行く
				PlayFinishEffect(true);
			}
			// Returns true even while the continue popup is still pending, so CheckGameEnd reports
			// the game as ended.
			return true;
		}
		

		// クリア条件を満たしていない場合はここでreturnしています
		return false;
	}

	/// <summary>
	/// ゲームが終了しているかどうか
	/// </summary>
	/// <returns></returns>
	public bool CheckGameEnd()
	{
		//--------------------------------
		// 失敗の判定
		//--------------------------------

		//１:爆発
		if ( DeadBombPiece.IsBurstBomb )
		{
			// The order of checks matters: a bomb burst beats a clear on the same turn, while a
			// clear beats a shuffle dead end or the action limit. The burst flag is reset so the
			// same burst is not reported twice.
			DeadBombPiece.IsBurstBomb = false;
			// ボム失敗
			PlayGameOverEvent(SingletonBase<PuzzleStageSelectInfo>.GetInstance().ActionLimit, true, false, 2.5f);
			return true;
		}
		//２：スコアターゲットがおかしい(サーバ情報とズレている)
		else if ( m_UIManager.IsMissionTargetError )
		{
			// A mission target error uses the shuffleError fail status with no window delay.
			PlayGameOverEvent(PuzzleSetting.FailStatus.shuffleError, 0f);
			return true;
		}
		//３:ゲームクリアチェック
		else if ( CheckGameClearWithEvent() )
		{
			// Clear handling, including any infinity continue popup, happens inside
			// CheckGameClearWithEvent.
			return true;
		}
		//４:シャッフル手詰まり
		else if ( ShuffleManager.IsShuffleError )
		{
			// A shuffle dead end reports the movement fail status.
			PlayGameOverEvent(PuzzleSetting.FailStatus.movement, 0f);
			return true;
		}
		//５:操作回数終了
		else if ( CheckActionLimit() )
		{
			PlayGameOverEvent(SingletonBase<PuzzleStageSelectInfo>.GetInstance().ActionLimit, false, false, 0.0f);
			return true;
		}

		// 失敗判定の場合はここでreturnしています
		return false;
	}

	//============================================================
	// クリア演出
	//============================================================
	/// <summary>
	/// クリア用の処理を実行
	/// ここでクリアの条件は確認しません
	/// </summary>
	public void PlayFinishEffect(bool isMissionClear)
	{
		StartCoroutine(OnPlayFinishEffect(isMissionClear));
	}

	public IEnumerator OnPlayFinishEffect(bool isMissionClear)
	{
		// Marks the finish sequence as running; OnExecuteContinue clears it again.
		isBonus = true;

		m_IsMissionClearFinish = isMissionClear;

		//--------------------------------
		//全滅
		//--------------------------------
		if (m_BoardManager != null )
		{
			// The board goes back into event mode so no play happens while the finish plays out.
			m_BoardManager.BeginEvent();
		}

		//クリアミッションが指定されていたら
		if (MissionView.CurrentMissionBoard != null
			&& MissionView.CurrentMissionBoard.CreateMissionAnimatorNum != 0)
		{
			// Wait until all mission-creation animations on the current mission board have
			// finished before the finish begins.
			while (MissionView.CurrentMissionBoard.CreateMissionAnimatorNum != 0)
			{
				yield return null;
			}
		}


		//--------------------------------
		//クリア時に何をするかは個別で実装
		//--------------------------------
		ChangeMainPhase(MainPhase.EndEvent);

		//ゲージを使用不可にする
		SkillGauge.IsLock = true;

		//パズルBGMを止める
		LockBgm();

		//移動ブライアを切る
		m_UIManager.LockMoveAlert(true);

		//クリア時の残り手数を記録
		SingletonBase<PuzzlePlayLogInfo>.GetInstance().SetCleraedRemainingTurn(m_UIManager.GetMove());

		//１：クリア再生判断
		PlayBonusEffect();
	}

	//２：クリア用の演出再生
	private void PlayBonusEffect()
	{
		// When the logo cannot be created or has no animation, the sequence jumps straight to
		// OnEndBonusEvent without fading the BGM down.
		GameObject clone = (SingletonBase<PuzzleStageSelectInfo>.GetInstance().IsInfinityStage) ? m_FinishLogo : m_ClearLogo;
		//クリア時のロゴ再生
		m_ClearLogoObject = Instantiate(clone) as GameObject;
		MecanimAnimation logoAnimation = null;

		if ( null == m_ClearLogoObject )
		{
			OnEndBonusEvent();
			return;
		}
		CanvasOrderList.SetObjectParent(CanvasOrderList.CanvasKind.EffectFrontArea, m_ClearLogoObject.transform);
		logoAnimation = m_ClearLogoObject.GetComponentInChildren<MecanimAnimation>();
		if ( null == logoAnimation )
		{
			OnEndBonusEvent();
			return;
		}

		//BGMをフェードアウトさせる
		SingletonMonoBehaviour<SoundManager>.GetInstance().FadeBgm(0.0f, 0.1f);

		// The end of the logo animation continues the chain in OnEndBonusEvent, which fades the
		// BGM back up.
		logoAnimation.OnStopEvent = OnEndBonusEvent;
		logoAnimation.Play(0, -1.0f, 1, 0.0f, 0.0f);
	}

	/// <summary>
	/// クリア演出ロゴ終わって
	/// </summary>
	private void OnEndBonusEvent()
	{
		// Remove the logo clone first so it does not stay on screen during the bonus.
		if ( null != m_ClearLogoObject )
		{
			Destroy(m_ClearLogoObject);	
			m_ClearLogoObject = null;
		}

		//BGM復活させる
		SingletonMonoBehaviour<SoundManager>.GetInstance().FadeBgm(1.0f, 0.1f);

		// Calling OnEndClearEvent() only creates the enumerator. For a mission clear, the board's
		// DoClearBonus receives it; otherwise it runs here as a coroutine.
		if ( m_IsMissionClearFinish )
		{
			//ハードミッションなら、バニッシュ
			m_BoardManager.DoClearBonus(OnEndClearEvent());
		}
		else
		{
			// コルーチンで実行
			StartCoroutine(OnEndClearEvent());
		}
	}


	/// <summary>
	/// ボーナスロゴの再生
	/// </summary>
	public void PlayBonusLogo()
	{
		// Does nothing when no bonus logo prefab is assigned.
		if ( m_BonusLogoObject == null )
		{
			return;
		}
		GameObject bonusLogoObject = Instantiate(m_BonusLogoObject) as GameObject;
		if ( null != bonusLogoObject )
		{
			// The animation is kept in a field so OnEndClearEvent can wait for it to finish and
			// destroy its object.
			m_BonusLogoAnimation = bonusLogoObject.GetComponent<MecanimAnimation>() as MecanimAnimation;
			m_BonusLogoAnimation.Play(0, -1.0f, 1, 0.0f, 0.0f);
		}
	}

	/// <summary>
	/// クリア演出の終わり(クリア専用演出終わり後)
	/// </summary>
	private IEnumerator OnEndClearEvent()
	{
		// Score logging waits for a bonus logo that is still playing.
		if ( null != m_BonusLogoAnimation )
		{
			while ( m_BonusLogoAnimation.IsPlaying )
			{
				yield return null;
			}
			Destroy(m_BonusLogoAnimation.gameObject);
			m_BonusLogoAnimation = null;
		}

		//--------------------------------
		// スコアを記録する
		//--------------------------------
		int get_score = SingletonMonoBehaviour<ScoreView>.GetInstance().GetCurrentScore();
		int get_num = SingletonMonoBehaviour<ScoreView>.GetInstance().GetNumOfTargetOn();
		SingletonBase<PuzzlePlayLogInfo>.GetInstance().SetScore(get_score, SingletonMonoBehaviour<ScoreView>.GetInstance().GetScoreUpValue());
		SingletonBase<PuzzlePlayLogInfo>.GetInstance().SetStarNum(get_num);


		//--------------------------------
		// クリア判定!!
		//--------------------------------
		UpdateStagePlayStatus(StagePlayStatus.Cleared);

		// 異変解決ならここで情報を消してしまう
		if (SingletonBase<PuzzleStageSelectInfo>.GetInstance().IsVillainsStage)
		{
			// Villain encounter data is deleted on a clear; a loss calls VillainsEncounter.Lose
			// instead.
			VillainsEncounter.DeleteData();
		}

		// ここでクリアフェーズへ
		ConnectFinish(OnClearFinish, false);
		// The phase moves to Result right after the request is sent; OnClearFinish may run later.
		ChangeMainPhase(MainPhase.Result);
	}


	//============================================================
	// ゲームオーバー演出
	//============================================================

	//１：ゲームオーバ用の演出再生
	public void PlayGameOverEvent(PuzzleSetting.ActionLimitRule rule, bool explodedDeadBomb, bool shuffleError, float showWindowDelay)
	{
		// Mapping: a bomb plus used-up actions gives movementBomb (Move), timeBomb (Time) or bomb.
		// A bomb alone gives bomb. A shuffle error gives shuffleError. Used-up actions alone give
		// movement or time. Anything else stays movement.
		PuzzleSetting.FailStatus failStatus = PuzzleSetting.FailStatus.movement;

		bool isActionLimit = CheckActionLimit();

		// The bomb case comes first, so a bomb that bursts on the last action still reports a bomb
		// variant.
		if ( explodedDeadBomb )
		{
			if ( isActionLimit )
			{
				if ( rule == PuzzleSetting.ActionLimitRule.Move )
				{
					failStatus = PuzzleSetting.FailStatus.movementBomb;
				}
				else if ( rule == PuzzleSetting.ActionLimitRule.Time )
				{
					failStatus = PuzzleSetting.FailStatus.timeBomb;
				}
				else
				{
					failStatus = PuzzleSetting.FailStatus.bomb;
				}
			}
			else
			{
				failStatus = PuzzleSetting.FailStatus.bomb;
			}
		}
		else if ( shuffleError)
		{
			failStatus = PuzzleSetting.FailStatus.shuffleError;
		}
		else if ( isActionLimit )
		{
			if ( rule == PuzzleSetting.ActionLimitRule.Move )
			{
				failStatus = PuzzleSetting.FailStatus.movement;
			}
			else if ( rule == PuzzleSetting.ActionLimitRule.Time )
			{
				failStatus = PuzzleSetting.FailStatus.time;
			}
			else
			{
				failStatus = PuzzleSetting.FailStatus.movement;
			}
		}

		PlayGameOverEvent(failStatus, showWindowDelay);
	}

	//１：ゲームオーバ用の演出再生
	public void PlayGameOverEvent(PuzzleSetting.FailStatus status, float showWindowDelay)
	{
		// Infinity stages never show a game-over popup; they go to the finish sequence with
		// isMissionClear set to false.
		if (SingletonBase<PuzzleStageSelectInfo>.GetInstance().IsInfinityStage)
		{
			PlayFinishEffect(false);
		}
		else
		{
			StartCoroutine(OnDelayPlayGameOverEvent(status, showWindowDelay));
		}
	}

	private IEnumerator OnDelayPlayGameOverEvent(PuzzleSetting.FailStatus status, float showWindowDelay)
	{
		// The window delay is skipped when it is zero or negative.
		if ( 0.0f < showWindowDelay )
		{
			yield return new WaitForSeconds(showWindowDelay);	//少し待つ
		}

		// A fail status that maps to DontContinue skips the popup and goes straight to the cancel
		// path.
		ContinueKind cKind = PuzzleSetting.ConvertFailStatusToContinueKind(status);
		if ( cKind != ContinueKind.DontContinue )
		{
			yield return new WaitForSeconds(_continueParam.waitSeconds);	//ちょっと待つ
			
			//ウインドウに引き渡すデータを用意する
			PopupWindowManager.TempInitParam.Clear(); 
			ContinueInfo info = GetCurrentContinueInfo();
			// The message depends on whether this play has continued before.
			if ( info.continue_count > 0 )
			{
				PopupWindowManager.TempInitParam.Add(1, SystemTextManager.GetText(SystemTextManager.Keywords.msg_continue_with_skill));
			}
			else
			{
				PopupWindowManager.TempInitParam.Add(1, SystemTextManager.GetText(SystemTextManager.Keywords.msg_continue));
			}
			// The popup reads its inputs by number: 1 is the message, 2 the accept action taking a
			// flag set, 3 the cancel action, and 4 the continue kind.
			PopupWindowManager.TempInitParam.Add(2, (System.Action<int>)OnExecuteContinue);
			PopupWindowManager.TempInitParam.Add(3, (System.Action)OnCancelContinue);
			PopupWindowManager.TempInitParam.Add(4, (int)cKind);

			//ウインドウを開く
			SingletonMonoBehaviour<PopupWindowManager>.GetInstance().OpenWindow(PopupWindowManager.PopupKind.PuzzleContinue, PopupWindowManager.TempInitParam, PopupWindowManager.WindowBackType.Continue);
		}
		else
		{
			OnCancelContinue();	//継続攻撃できないのでキャンセルしたことにする
		}
	}

	private ContinueInfo GetCurrentContinueInfo()
	{
		// When no continue data was logged, a new object with recovery values of 5 is returned; it
		// is not stored, so each call builds a fresh one.
		ContinueInfo info = SingletonBase<PuzzlePlayLogInfo>.GetInstance().ContinueData;
		if ( info == null )
		{
			info = new ContinueInfo();	//エラーに成る前に用意する
			info.recovery_bomb_value = 5;
			info.recovery_turn_value = 5;
		}

		return info;
	}

	// 継続攻撃実行時(に？！)
	private void OnExecuteContinue ( int continueTypeFlag )
	{
		ContinueInfo info = GetCurrentContinueInfo();
		// The flag set chooses what to restore: the Turn bit adds moves, and the Deadbom bit adds
		// turns to every dead bomb on the board.
		if ( BitFlag.IsBitOn((int)Continue.ContinueFlag.Turn, ref continueTypeFlag ) )
		{
			m_UIManager.AddMove(info.recovery_turn_value);
		}

		if ( BitFlag.IsBitOn((int)Continue.ContinueFlag.Deadbom, ref continueTypeFlag ) )
		{
			// Every piece of DeadBomb kind is cast to DeadBombPiece; null entries in the list are
			// skipped.
			List< BasePiece > deadBombPiece = m_BoardManager.GetPiecesByKind(PuzzleSetting.BoardBitType.DeadBomb);
			for ( int i= 0, max = deadBombPiece.Count; i < max; ++i )
			{
				if ( deadBombPiece[i] == null )
				{
					continue;
				}
				((DeadBombPiece)deadBombPiece[i]).AddBombTurn(info.recovery_bomb_value);
			}
		}

		//継続ダイアログからパズルに戻った時点でブライアが出ていたら消す(バリアが絡んでいるときも含めて)
		if ( null != m_UIManager )
		{
			m_UIManager.DelayPlayBrier(false, 0.0f, true);
		}

		// Infinity stages queue a stripe bomb bonus task and leave the board state as it is. Other
		// stages release the board, first creating a skill piece when continue_count is 2 or more.
		if (SingletonBase<PuzzleStageSelectInfo>.GetInstance().IsInfinityStage)
		{
			List<PuzzleSetting.BoardBitType> bitTypes = new List<PuzzleSetting.BoardBitType>(){ PuzzleSetting.BoardBitType.Stripe };
			m_BoardManager.taskExecuter.Add(new PuzzleTaskBomeBonus(bitTypes));
		}
		else
		{
			// The skill-piece coroutine is run by AppSystemManager rather than this object, and it
			// calls EndEvent itself when done.
			if ( info.continue_count >= 2 )
			{
				SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().RegisterCoroutine(OnCreateSkillByContinue());	//本来は報酬を与えるのが良い
			}
			else
			{
				m_BoardManager.EndEvent();
			}
		}
		// Cleared after the board work is queued, whichever stage type.
		isBonus = false;
	}

	private void OnCancelContinue()
	{
		// BGMとめてゲームオーバ演出再生したい
		StopBgm();

		// The animation's stop event finishes the game over; without an animation it finishes at
		// once.
		if ( null != m_GameOverEventAnimation )
		{
			m_GameOverEventAnimation.OnStopEvent = OnEndGameOverEvent; 
			m_GameOverEventAnimation.Play(0, -1.0f, 1, 1.0f, 0.0f);
		}
		else
		{
			OnEndGameOverEvent();
		}
	}

	private void OnEndGameOverEvent()
	{
		// Retire status is logged before the result request is sent.
		UpdateStagePlayStatus(StagePlayStatus.Retire);

		//リザルトへ
		ConnectFinish(OnGameOverFinish, false);
	}

	private void UpdateStagePlayStatus(StagePlayStatus status)
	{
		//値を更新しておく
		SingletonBase<PuzzlePlayLogInfo>.GetInstance().SetPlayStatus(status);
	}

	public bool IsSkillGaugeFull()
	{
		// Counts as full either when the gauge is already full or when the amount still rising
		// would fill it.
		if ( SkillGauge.IsSkillFull )
		{
			// 既にゲージが満タンの場合
			return true;
		}
		// 上昇中のゲージ量を加えて満タンになるか
		float skillGaugeUpTotalValue = SkillGaugeUpAnimator.GetSkillGaugeUpTotalValue();
		// For example, a gauge one step short with a pending rise of one step already reports full
		// here.
		if(SkillGauge.IsSkillFullAdd(skillGaugeUpTotalValue))
		{
			return true;
		}
		
		return false;	//ゲージが足りない
	}
	
	private IEnumerator OnCreateSkillByContinue()
	{
		// The inner coroutine is stepped by hand: each MoveNext runs one step and the outer loop
		// waits one frame, so objects the inner routine yields are not used as waits.
		IEnumerator checkEnumerator = OnAutoCreateSkillPiece(true);
		if ( null != checkEnumerator )
		{
			WaitForEndOfFrame wait = new WaitForEndOfFrame();
			while ( checkEnumerator.MoveNext() )
			{
				yield return wait;
			}
		}
		// The board leaves event mode only after the skill piece has been placed, or right away
		// when no piece could be created.
		if ( null != m_BoardManager )
		{
			m_BoardManager.EndEvent();
		}
	}

	public IEnumerator OnAutoCreateSkillPiece(bool isContinue)
	{
		WaitForEndOfFrame wait = new WaitForEndOfFrame();
		// A continue skips the gauge-full checks and waits; a gauge-made skill waits for the
		// gauge, its full view and the overflow effect in that order.
		if ( !isContinue )	//特別措置の継続
		{
			if ( !IsSkillGaugeFull() )
			{
				yield break;
			}

			//ゲージ満タン演出終わりを待つ
			while ( !SkillGauge.IsSkillFull )
			{
				yield return wait;
			}
			//満タンゲージ演出終わりまち→スキル演出ゲージ増幅演出待ち→カード表示演出終わり←ここからスタート

			while ( !SkillGauge.IsViewSkillFull )
			{
				yield return wait;
			}

			while ( m_UIManager.IsSkillMaxEffectPlaying )
			{
				yield return wait;	//スキルがあふれる瞬間の演出終りまち
			}
		}

//pz0028_bm16

		//--------------------------------
		//スキルを出す
		//--------------------------------
		CharaDataPack data = m_CharaManager.ViewCharaData;
		// When the board returns no candidate cells, the coroutine ends without placing a piece
		// and without clearing the gauge.
		int[] indexes = m_BoardManager.GetNormalColorPieceIndexes(BasePiece.PieceColor.OUT);
		if ( null != indexes && 0 < indexes.Length )
		{
			// チュートリアルではスキルピースを決定する
			List<int> indexList = new List<int>(indexes);
			SkillPieceCreateAnimator animator = null;
			Vector3 startWorldPosition = SkillGauge.CreateSkillPieceWorldPosition();
			// During a tutorial, a reserved index of 0 or more takes the place of the random pick.
			if ( PuzzleTutorialController.IsTutorialPlaying && SingletonBase<PuzzleTutorialController>.GetInstance().GetReservedSkillPieceIndex() >=0 )
			{
				int tutorialCreateIndex = SingletonBase<PuzzleTutorialController>.GetInstance().GetReservedSkillPieceIndex();
				animator = SkillPieceCreateAnimator.CreateAndPlay(tutorialCreateIndex, startWorldPosition);
			}
			else
			{
				int giveUpIndex = indexList.Count;
				if ( 0 < giveUpIndex )
				{
					// The random pick spans the candidate list, so it always lands on a cell that
					// the board returned.
					int randomIndex = AppUtils.GetRandom( 0, giveUpIndex );		// 指定範囲内からランダムで整数を取得したい場合
					animator = SkillPieceCreateAnimator.CreateAndPlay(indexList[randomIndex], startWorldPosition);
				}
			}

			//まっそこそこ待って消える
			if ( null != animator )
			{
				// Only a gauge-made skill piece updates the creatable count and the gauge's skill
				// limit.
				if ( !isContinue )	//スキルを貯めて作ったときのみ
				{
					m_CharaManager.UpdateCurrentEnableCreateSkillPieceCount();
					SkillGauge.SetSkillLimitNum(m_CharaManager.GetCurrentEnableCreateSkillPieceCount());
				}
				while ( animator.IsMoving )
				{
					yield return wait;
				}
				// The animator is deleted once it stops moving; in a tutorial the gauge-max step
				// is then reported.
				animator.Delete();
				animator = null;

				if ( PuzzleTutorialController.IsTutorialPlaying)
				{
					SingletonBase<PuzzleTutorialController>.GetInstance().OnGaugeMax();		// ゲージ満タン
				}
			}
		}
		else
		{
			yield break;	//スキルピースを置ける場所が無い
		}

		//１フレーム待つ
		yield return wait;

		//ゲージを空にして直す
		if ( !isContinue ) //スキルを貯めて作ったときのみ
		{
			// The gauge is emptied only after a piece was placed, and only for gauge-made skills.
			SkillGauge.ClearGaugeValue();

			//スキルチャージ演出が「create」のまま残ってしまうことがあったのでフラグをクリアしておく。
			m_UIManager.HideSkillReadyEffectOnUI();

			if ( SingletonBase<PuzzleStageSelectInfo>.GetInstance().IsVillainsStage )
			{
				// On villain stages the playable character is swapped next, and the routine waits
				// until the swap ends.
				var partyView = m_UIManager.PlayExchangePlayableCharactor(null);
				if ( partyView != null )
				{
					while ( partyView.IsExchangePlaying )
					{
						yield return wait;
					}
				}
			}
		}

		//pz0028_bm17
	}



	//============================================================
	// スキル使用
	//============================================================

	public void UsedSkill(int partyIndex)
	{
		// A party slot with no character set is ignored, so no phase change happens.
		CharaDataPack data = m_CharaManager.GetPartyCharactorData(partyIndex);
		if ( data.CharaSet == null )
		{
			//おかしなことが起きた
			return;
		}
		

		if (SingletonMonoBehaviour<InfinitySettingController>.IsExist )
		{
			// Infinity skill bonuses are prepared here from the character's rarity and applied in
			// EndSkill after the animation.
			SingletonMonoBehaviour<InfinitySettingController>.GetInstance().PrepareUsedSkillBonus(data.Rarity, 49);
			SingletonMonoBehaviour<InfinitySettingController>.GetInstance().PrepareChangeTurnPlusPieceBySkill(data.Rarity, SkillPiece.ExecutePointData.m_Index);
		}

		//--------------
		// スキルアニメーションに行く
		//--------------
		SkillAnimator skillAnimator = data.CharaSet.GetSkillAnimator();
		if ( null != skillAnimator )
		{
			m_UIManager.ViewSkillPlayEffectOnUI();

			// The phase becomes Skill before the board runs the animation, and EndSkill, passed as
			// its callback, acts only while still in Skill.
			ChangeMainPhase(MainPhase.Skill);
			skillAnimator.SetSkillMasterData(data.SkillId);
			m_BoardManager.UsedSkill(data.CharaId, skillAnimator, EndSkill);
		}
	}
	
	public void EndSkill()
	{
		// Duplicate or late calls outside the Skill phase are ignored.
		if ( m_MainPhase != MainPhase.Skill )
		{
			return;
		}

		if ( SingletonMonoBehaviour<InfinitySettingController>.IsExist )
		{
			SingletonMonoBehaviour<InfinitySettingController>.GetInstance().ExecuteUsedSkillBonus();

			SingletonMonoBehaviour<InfinitySettingController>.GetInstance().ChangeTurnPlusPieceBySkil(m_BoardManager);
			
			// When no more skill pieces can be created, the board is prepared for an infinity
			// party swap.
			if ( m_BoardManager != null && m_CharaManager != null && m_CharaManager.GetCurrentEnableCreateSkillPieceCount() <= 0)
			{
				m_BoardManager.PrepareCheckInfinityExchangeParty();	//交換先のキャラが用意できていたら交換できるようにしておく
			}
		}

		ChangeMainPhase(MainPhase.Main);
	}

	//============================================================
	// 盤面確認関連のイベント
	//============================================================
	public void CheckPuzzleBoard(bool isOn)
	{
		// Turning the check on while it is already on, or off while it is already off, does
		// nothing.
		if ( isOn && m_MainPhase == MainPhase.CheckBoard )
		{
			return;
		}
		else if ( !isOn && m_MainPhase != MainPhase.CheckBoard )
		{
			return;
		}

		if ( isOn )
		{
			if ( null != m_UIManager )
			{
				// A barrier that is showing is hidden for the board check and remembered so it can
				// be brought back.
				m_IsCheckingExistBarier = m_UIManager.IsExistBrier;
				if ( m_IsCheckingExistBarier )
				{
					//盤面確認のときは移動ブライアを消す
					m_UIManager.DelayPlayBrier(false, 0.0f, false);
				}
			}
			// Pushed so the phase active before the check returns on exit.
			PushMainPhase(MainPhase.CheckBoard);
		}
		else
		{
			// Restore the previous phase first, then re-show the barrier if one was hidden.
			PopMainPhase();
			if ( null != m_UIManager && m_IsCheckingExistBarier )
			{
				m_UIManager.DelayPlayBrier(true, 0.0f, false);
			}
			m_IsCheckingExistBarier = false;
		}
	}
	
	//============================================================
	// オプション関連の処理
	//============================================================

	//================================
	// オプションを開く
	//================================
	private bool OpenPauseMenu()
	{
		// The pause menu opens only in Main, with no popup open and options active in the UI.
		if ( m_MainPhase != MainPhase.Main ) return false;				//メインフェーズ以外だったら無効
		if ( SingletonMonoBehaviour<PopupWindowManager>.GetInstance().IsExistAnyWindow() ) return false;
		if ( !m_UIManager.IsActiveOption ) return false;
		// ポーズメニューに遷移！！
		PushMainPhase(MainPhase.Option);

		SingletonMonoBehaviour<PopupWindowManager>.GetInstance().OpenWindow(PopupWindowManager.PopupKind.PuzzlePause);
		return true;
	}

	public void OnOpenPauseMenu()
	{
		OpenPauseMenu();
	}
	
	//================================
	// オプションを閉じる
	//================================
	public void ClosePauseMenu()
	{
		// Ignored unless the pause menu phase is current.
		if ( m_MainPhase != MainPhase.Option )
		{
			return;
		}
		PopMainPhase();
	}

	//================================
	// リトライ用の処理
	//================================

	/// <summary>
	/// ゲームリトライ起動時呼び出し
	/// </summary>
	public void RetryStage(PopupWindowBase window ,bool isFinish)
	{
		// The window is kept so it can be closed on a retry or reopened when the life check fails.
		m_RetryBackWindow = window;
		if ( isFinish )
		{
			//リトライの場合終了APIでリトライ可能かチェック
			ChangeMainPhase(MainPhase.RetryFinish);

			// A retry from the finish path logs Retire and asks the server, with the retry flag
			// set, before any lives are checked.
			UpdateStagePlayStatus(StagePlayStatus.Retire);

			ConnectFinish(OnRetryFinish, true);
		}
		else
		{	// ライフチェック!!
			// A false result means lives are too few; OnRetryStage receives the outcome through
			// its callback.
			if ( !MapUtils.CheckGoToPuzzle(true, OnRetryStage) )
			{
				// ライフが足りなかった->リトライフェーズへ!!
				m_RetryBackWindow = null;
				// Only a retry that came through RetryFinish moves to heart recovery, which Update
				// then polls.
				if ( m_MainPhase == MainPhase.RetryFinish )
				{
					ChangeMainPhase(MainPhase.RetryRecoveryHeart);	//ここにはライフがたりないから来る
				}
				return;
			}

			if ( m_RetryBackWindow != null )
			{
				// The back window closes only once the life check has passed.
				m_RetryBackWindow.Close(false);
			}

			ChangeMainPhase(MainPhase.Retry);
		}
	}

	/// 所持しているライフを確認
	/// → リトライできる場合は、ライフを消費してリトライ
	/// → リトライできない場合は、アイテムウィンドウなどを開いてライフを回復できるようにする
	private void OnRetryStage(bool isSuccess)
	{
		// On failure the saved window is reopened so the player is not left without a way back.
		if ( m_RetryBackWindow != null && !isSuccess )
		{
			m_RetryBackWindow.Open(false);
		}
		m_RetryBackWindow = null;
	}

	//================================
	// 帰る処理
	//================================
	/// <summary>
	/// ステージ帰還
	/// </summary>
	public void ReturnStage()
	{
		//異変だったら
		if (SingletonBase<PuzzleStageSelectInfo>.GetInstance().IsVillainsStage)
		{
			// Villain stages reload their stage data before the scene goes back to the map.
			SingletonBase<PuzzleStageSelectInfo>.GetInstance().ReLoadVillainsStage();
		}

		// Retire is set just before leaving for the map scene.
		ChangeMainPhase(MainPhase.Retire);

		//初期化処理を書かないとおかしくなります
		MapUtils.BackMapScene();
	}

	/// <summary>
	/// リタイヤ
	/// </summary>
	public void RetireStage()
	{
		// Retire is logged first; OnRetireFinish runs when the request returns.
		UpdateStagePlayStatus(StagePlayStatus.Retire);

		// リザルトを経由して帰る
		ConnectFinish(OnRetireFinish, false);
	}
	
	//============================================================
	// リザルトに接続するときの共通処理
	//============================================================

	/// <summary>
	/// リザルトに接続する前の共通処理
	/// </summary>
	private void ConnectFinish(System.Action<bool> callback, bool withRetry)
	{
		// One connection object is created on first use and reused; Release ends it.
		if ( m_FinishConnections == null )
		{
			m_FinishConnections = new PuzzleFinishConnection();
		}
		m_FinishConnections.ConnectFinish(callback, withRetry);
	}


	//============================================================
	// リザルトからのコールバック
	//============================================================

	//ゲームオーバ成功
	private void OnGameOverFinish(bool isSuccess)
	{
		// On failure the same request is sent again and this callback is re-registered, unless
		// HTTP is in maintenance, version-up or forced-title mode, in which case nothing happens.
		if ( !isSuccess )
		{
			if (SingletonDontDestroyMonoBehaviour<HTTP>.GetInstance().MaintenanceMode ||
				SingletonDontDestroyMonoBehaviour<HTTP>.GetInstance().VersionUp ||
				SingletonDontDestroyMonoBehaviour<HTTP>.GetInstance().IsForceToTitleDailyChange)
			{
				// メンテ/バージョンチェックの表示中は何もしない
				return;
			}

			ConnectFinish(OnGameOverFinish, false);	//HTTP通信失敗しているはずなのでリトライしている
			return;
		}

		// リトライするかどうかを問う
		if ( !SingletonBase<PuzzleStageSelectInfo>.GetInstance().IsCurrentStageEnableFailedRetry() )
		{
			// Stages that do not allow a retry after failure go straight to the retire path.
			OnRetireFinish(isSuccess);	//ゲームオーバリザルト確定通信成功後
		}
		else
		{
			// フェイスブック投稿等のウィンドウを開く
			SingletonMonoBehaviour<PopupWindowManager>.GetInstance().OpenWindow(PopupWindowManager.PopupKind.PuzzleGameOver);
			
			// Otherwise the game-over popup opens and the phase becomes GameOver.
			ChangeMainPhase(MainPhase.GameOver);
		}
		
	}
	//離脱成功
	private void OnRetireFinish(bool isSuccess)
	{
		if ( !isSuccess )
		{
			if (SingletonDontDestroyMonoBehaviour<HTTP>.GetInstance().MaintenanceMode ||
				SingletonDontDestroyMonoBehaviour<HTTP>.GetInstance().VersionUp ||
				SingletonDontDestroyMonoBehaviour<HTTP>.GetInstance().IsForceToTitleDailyChange)
			{
				// メンテ/バージョンチェックの表示中は何もしない
				return;
			}
			
			ConnectFinish(OnRetireFinish, false);
			return;
		}

		//異変ステージのバトル情報削除
		if (SingletonBase<PuzzleStageSelectInfo>.GetInstance().IsVillainsStage)
		{
			// A villain-stage loss is recorded before leaving the puzzle.
			VillainsEncounter.Lose();
		}

		//ここでパズルから出て行ってしまう
		ReturnStage();
		
	}
	

	//================================
	// クリア成功
	//================================
	private void OnClearFinish(bool isSuccess)
	{
		if ( !isSuccess )
		{
			if (SingletonDontDestroyMonoBehaviour<HTTP>.GetInstance().MaintenanceMode ||
				SingletonDontDestroyMonoBehaviour<HTTP>.GetInstance().VersionUp ||
				SingletonDontDestroyMonoBehaviour<HTTP>.GetInstance().IsForceToTitleDailyChange)
			{
				// メンテ/バージョンチェックの表示中は何もしない
				return;
			}
			
			ConnectFinish(OnClearFinish, false);
			return;
		}

		// Finish info and the title flag decide what happens for infinity stages.
		PuzzleFinishInfo info = SingletonBase<PuzzlePlayLogInfo>.GetInstance().FinishInfo;
		bool isTitle = SingletonMonoBehaviour<PuzzleManager>.GetInstance().isFinishToTitle;

		// Non-infinity stages always get a popup. Infinity stages get one only when not going to
		// the title and finish info exists; otherwise nothing opens here.
		if ( !SingletonBase<PuzzleStageSelectInfo>.GetInstance().IsInfinityStage || ( !isTitle && info != null ) )
		{
			// 先にフェイスブック投稿等のウィンドウを開くようにした
			if (SingletonBase<PuzzleStageSelectInfo>.GetInstance().IsInfinityStage)
			{
				// Each branch returns after opening its popup, so only one clear popup is opened.
				SingletonMonoBehaviour<PopupWindowManager>.GetInstance().OpenWindow(PopupWindowManager.PopupKind.InfinityPuzzleResult);
				return;
			}
			// ドロップイベントステージの場合はドロップ画面へ！！
			else if (SingletonBase<PuzzleStageSelectInfo>.GetInstance().IsDropStage)
			{
				SingletonMonoBehaviour<PopupWindowManager>.GetInstance().OpenWindow(PopupWindowManager.PopupKind.PuzzleDropClear);
				return;
			}
			else if (SingletonBase<PuzzleStageSelectInfo>.GetInstance().IsPointStage)
			{
				SingletonMonoBehaviour<PopupWindowManager>.GetInstance().OpenWindow(PopupWindowManager.PopupKind.PuzzleDropClear);
				return;
			}
			else if (SingletonBase<PuzzleStageSelectInfo>.GetInstance().IsEventStage)
			{
				SingletonMonoBehaviour<PopupWindowManager>.GetInstance().OpenWindow(PopupWindowManager.PopupKind.PuzzleStageClearNonEvent);
				return;
			}

			// それ以外
			SingletonMonoBehaviour<PopupWindowManager>.GetInstance().OpenWindow(PopupWindowManager.PopupKind.PuzzleStageClearNonEvent);
		}
	}

	//================================
	// リトライの終了
	//================================
	private void OnRetryFinish(bool isSuccess)
	{
		if ( !isSuccess )
		{
			if (SingletonDontDestroyMonoBehaviour<HTTP>.GetInstance().MaintenanceMode ||
				SingletonDontDestroyMonoBehaviour<HTTP>.GetInstance().VersionUp || 
				SingletonDontDestroyMonoBehaviour<HTTP>.GetInstance().IsForceToTitleDailyChange)
			{
				// メンテ/バージョンチェックの表示中は何もしない
				return;
			}
			
			ConnectFinish(OnRetryFinish, true);
			return;
		}

		// Close the current popup before retrying, so a life check that fails shows its windows on
		// a clean stack.
		SingletonMonoBehaviour<PopupWindowManager>.GetInstance().CloseWindow();
		RetryStage(null, false);
	}

	//============================================================
	// BGM制御
	//============================================================

	private void PreparePlayBgm()
	{
		// Villain stages use their own main track; all others use the puzzle track.
		if ( SingletonBase<PuzzleStageSelectInfo>.GetInstance().IsVillainsStage )
		{
			m_MainBgmId = SoundFileSettingMasterData.SoundFileIds.BGM_Villains;
		}
		else
		{
			m_MainBgmId = SoundFileSettingMasterData.SoundFileIds.BGM_IPPuzzle;
		}
		m_CurrentBgmId = SoundFileSettingMasterData.SoundFileIds.None;

		// Unlock and forget the current track so CheckPlayBgm always starts playback here.
		m_IsLockBgm = false;

		CheckPlayBgm();
	}

	public void LockBgm()
	{
		m_IsLockBgm = true;
	}

	public void StopBgm()
	{
		SingletonMonoBehaviour<SoundManager>.GetInstance().StopBGM();
		m_CurrentBgmId = SoundFileSettingMasterData.SoundFileIds.None;
	}

	public void CheckPlayBgm()
	{
		if (m_IsLockBgm)
		{
			return;
		}
		
		// This relies on the faster variant being the next value in the enum. For example, with 5
		// or fewer moves left the main id plus one is requested; if moves rise above 5 again, a
		// later call switches back.
		SoundFileSettingMasterData.SoundFileIds currReqBgmId = m_MainBgmId;

		//残りターンが５以下の場合はBGMの速度をアップ
		if( m_UIManager.GetMove() <= 5 )
		{
			currReqBgmId++;
		}

		// An unchanged request does nothing, so calling this each move does not restart the music.
		if (currReqBgmId == m_CurrentBgmId)
		{
			return;
		}
		m_CurrentBgmId = currReqBgmId;
		//ここでBGMをredirect		
		SingletonMonoBehaviour<SoundManager>.GetInstance().PlayBgm(currReqBgmId);
	}
	
	//カスタマイズされている
	private IEnumerator OnDelayPlayContinueEvent(PuzzleSetting.FailStatus status, System.Action onCancel, PopupWindowManager.PopupKind kind = PopupWindowManager.PopupKind.PuzzleContinue)
	{
		// Builds the same popup as the game-over path, but the cancel action and popup kind come
		// from the caller.
		ContinueKind cKind = PuzzleSetting.ConvertFailStatusToContinueKind(status);
		if ( cKind != ContinueKind.DontContinue )
		{
			if ( 0.0f < _continueParam.waitSeconds )
			{
				yield return new WaitForSeconds(_continueParam.waitSeconds);	//ちょっと待つ
			}
			
			//ウインドウに引き渡すデータを用意する
			PopupWindowManager.TempInitParam.Clear();
			ContinueInfo info = GetCurrentContinueInfo();
			if ( info.continue_count > 0 )
			{
				PopupWindowManager.TempInitParam.Add(1, SystemTextManager.GetText(SystemTextManager.Keywords.msg_continue_with_skill));
			}
			else
			{
				PopupWindowManager.TempInitParam.Add(1, SystemTextManager.GetText(SystemTextManager.Keywords.msg_continue));
			}
			PopupWindowManager.TempInitParam.Add(2, (System.Action<int>)OnExecuteContinue);
			PopupWindowManager.TempInitParam.Add(3, onCancel);
			PopupWindowManager.TempInitParam.Add(4, (int)cKind);

			PopupWindowManager.WindowBackType backType = PopupWindowManager.WindowBackType.Continue;
			// Only the standard continue popup uses the Continue back type; other kinds use
			// Default.
			if ( kind != PopupWindowManager.PopupKind.PuzzleContinue )
			{
				backType = PopupWindowManager.WindowBackType.Default;
			}
			//ウインドウを開く
			SingletonMonoBehaviour<PopupWindowManager>.GetInstance().OpenWindow(kind, PopupWindowManager.TempInitParam, backType);
		}
		else
		{
			// When the status cannot continue, the caller's cancel action runs at once.
			onCancel();	//何をするかはPopupWindow事に設定できるゾ
		}
	}
}
