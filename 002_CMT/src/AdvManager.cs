/*
 * Plays scripted adventure scenes. Static entry points take a file name directly or build one from
 * a stage, area or event number, and check on AppSystemManager's coroutine runner that the script
 * text can be loaded from the AdvReadObject asset bundle. They then hand playback to the
 * AdvManager singleton, loading Prefabs/AdvUI when none exists. The instance fades its canvas in,
 * parses the text into AdvCommand objects plus a label table, and steps through them in a
 * coroutine that sends each tag to the text, object or select viewer, sound, camera or map. Waits
 * for touch, time, choices, camera moves, map animations and system pause hold the command index
 * in place frame by frame. Reaching the end or skipping fades out, restores any BGM the script
 * replaced, runs the caller's callbacks and destroys the game object.
 */
using UnityEngine;
using System.Collections;
using System;

/// <summary>
/// Static methods reach the instance through SingletonMonoBehaviour&lt;AdvManager&gt;.GetInstance.
/// DeleteAll destroys the game object at the end of a scenario, so PrepareAdvManager has to make a
/// new instance available for the next one.
/// </summary>
public class AdvManager : SingletonMonoBehaviour<AdvManager>
{
	/// <summary>
	/// The {0:D4} specifier zero-pads to at least four digits: stage 5 gives "map0005", and stage
	/// 12345 gives "map12345" because D4 sets a minimum width, not a maximum.
	/// </summary>
	private const string MAP_SCRIPT_FORMAT = "map{0:D4}";	//!< マップシナリオのファイル名
	/// <summary>
	/// Formatted with the area's last stage id plus one, so an area whose last stage is 20 plays
	/// "map0021m".
	/// </summary>
	private const string MAP_COMPLETE_SCRIPT_FORMAT = "map{0:D4}m";	//!< マップ攻略演出シナリオのファイル名
	private const string MAP_WORLDOPEN_SCRIPT_FORMAT = "map{0:D4}_2";	//!< ワールドオープン演出シナリオのファイル名
	private const string IPMAP_SCRIPT_FORMAT = "IPMAP{0:D4}";	//!< IPマップシナリオのファイル名

	private Action m_AdvEndCallback = null;	//!< アドベンチャーパートが完了した時に呼ばれるコールバック
	private Action m_FadeoutEvent = null;	//!< フェードアウトしたときに呼ばれるコールバック
	private Action m_SystemPauseEvent = null;	//!< SystemPauseが呼ばれたときのイベント
	private bool m_EnableOnEndAdvFade = false;	// シナリオ終わった時からのフェード処理を画面暗くしてから行うか

	[SerializeField]
	private AdvTextViewer m_TextViewer = null;	//!< テキストビューワ
	[SerializeField]
	private AdvObjectViewer m_ObjectViewer = null;	//!< オブジェクトビューワ
	[SerializeField]
	private AdvSelectViewer m_SelectViewer = null;	//!< セレクトビューワ

	[SerializeField]
	private CanvasGroup m_CanvasGroup = null;	//!< Canvasのグループ
	[SerializeField]
	private RenderGroups m_RenderGroups = null;	//!< 描画制御グループ

	[SerializeField]
	private FadeAnimation m_FrontFadeAnimator = null;	//！< フェードアニメーション

	private AdvCommand[] m_Commands = null;	//!< シナリオコマンド格納場所
	/// <summary>
	/// Index of the next command the loop will run. JumpLabel and LoadAdv overwrite it, and the
	/// loop's last step adds one.
	/// </summary>
	private int m_CommandIndex = 0;	//!< 現在実行されているコマンドのインデックス：シナリオ復帰用
	/// <summary>
	/// Number of valid entries reported by AdvCommand.Create. The loop and ClearCommand are bounded
	/// by this count, not by the array length.
	/// </summary>
	private int m_CommandNum = 0;	//!< コマンド数

	/// <summary>
	/// Searched in order by GetJumpCommandIndex; null until a script has been parsed.
	/// </summary>
	private AdvLabel[] m_LabelTable = null;	//!< ジャンプ先ラベルテーブル

	private IEnumerator m_ExecCoroutine = null;	//!< シナリオ再生コルーチンの登録先

	/// <summary>
	/// Seconds left to wait. WaitTime and WaitTouchOrTime commands set it, each loop pass subtracts
	/// Time.deltaTime and clamps at 0, and OnSkip and EndScript zero it.
	/// </summary>
	private float m_WaitTime = 0f;	//!< ウエイト用にカウントダウンする時間

	private bool m_IsWaitingTouch = false;	//!< タッチ待機中

	private bool m_IsWaitingTimeOrTouch = false;	//!< タッチ待ち入力の時間待ち入力を処理中

	/// <summary>
	/// None means nothing has been backed up yet. The first BGM command stores the current track
	/// here, and OnEndFadeOutEnd plays it again and resets this to None.
	/// </summary>
	private SoundFileSettingMasterData.SoundFileIds m_BackupBgmId = SoundFileSettingMasterData.SoundFileIds.None;	//!< ADV非表示時に戻すBGM

	[SerializeField]
	private ExclusionButton[] m_SkipButtons = null;	//!< スキップボタン
	/// <summary>
	/// Position of the skip button to show. ShowSkipButton clamps it to the array and reuses it
	/// when called without an index.
	/// </summary>
	private int m_ViewSkipButtonIndex = 0;	//!< 表示しているスキップボタンのテーブル上の位置

	private bool m_IsSkipButtonOn = false;	//!< スキップボタンON状態


	/// <summary>
	/// Looked up once in Initialize from a scene object named WorldMap. When it stays null,
	/// MoveCamera skips the camera and only fades the canvas back in.
	/// </summary>
	private MapControl.MapCameraController m_CameraController = null;		//!< マップカメラコントローラ	// 追加 2014/12/09

	/// <summary>
	/// Once true, the script loop fades characters out and stops on its next pass, and OnSkip
	/// ignores further presses.
	/// </summary>
	private bool m_IsSkip = false;	//!< シナリオ終了処理が実行される
	/// <summary>
	/// Set by SkipTo. A skip jumps to this label instead of ending, and CheckSkipLabel clears it
	/// once the script reaches the label.
	/// </summary>
	private string m_SkipLabelName = null;	//!< スキップ直前で止めるラベル名

	/// <summary>
	/// While true the script loop idles a frame at a time. Only the canvas fade-in callback at the
	/// end of a camera command clears it.
	/// </summary>
	private bool m_IsMovingCamera = false;	//!< カメラ移動の演出中

	/// <summary>
	/// Works like m_IsMovingCamera, but is set by PlayMapEffect and cleared after the map
	/// animation's fade-in.
	/// </summary>
	private bool m_IsPlayingMapAnim = false;	//!< マップアニメーションの演出中

	private const string ADV_SCRIPT_PATH = "AdvScripts";	//!< アドベンチャースクリプトデータへのパス

	private string m_PlayFileName = null;	//!< 現在再生中のファイル名


	// 2016/04/08 追加
	private int m_PlayEventId = 0;		//!< 現在再生中のシナリオEventId

	private bool isEnabled = false;

	/***************************************************************************/
	// ステージイベント再生速度調整のための
	// Update処理変更関連 2016/06/22 ここから
	/***************************************************************************/
	private IEnumerator m_ScreenFadeEnumerator = null;		//!< スクリーンフェードコルーチンの登録先
	/// <summary>
	/// EndScreenFade empties this field before invoking it, so each callback runs at most once even
	/// if a new fade starts inside it.
	/// </summary>
	private Action m_ScreenFadeCallback = null;				//!< スクリーンフェード完了コールバック
	// Update処理変更関連 2016/06/22 ここまで

	private bool m_IsSystemPause = false;	//!< システムによるシナリオの一時停止

	private const string FILE_ALL_FINISH = "tobecontinue";	//!< 全ステージクリア時に再生するシナリオのファイル名


	/// <summary>
	/// アドベンチャーを再生する
	/// </summary>
	/// <param name="stageId">ステージID</param>
	/// <param name="playCallback">再生成功、失敗時のコールバック</param>
	/// <param name="endCallback">アドベンチャー終了時に呼ばれるコールバック</param>
	/// <param name="fadeoutEvent">フェードアウトしたタイミングをBGM制御に合わせたいときに指定する</param>
	public static void PlayAdvAsync(int stageId, BoolParameterDel playCallback, Action endCallback, Action fadeoutEvent = null, bool enableOnEndAdvFade = false, Action systempauseEvent = null)
	{
		// 追加 2014/09/10
		StageProgressInfo stageProcessInfo = StageProgressInfo.GetMapStageInfo();
		// Both progress and scene info must be present for the all-clear branch; if either is
		// missing, the plain playback at the end of the method runs.
		SceneInfo sceneInfo = (SceneInfo)SingletonMonoBehaviour<GamePlayData>.GetInstance().GetApiData(ApiDataType.scene_info);
		if(stageProcessInfo != null && sceneInfo != null)
		{
			// プレイヤーのクリアステージが全てを上回っていたら
			if(stageProcessInfo.LastClearStage.StageId >= sceneInfo.last_stage_id)
			{
				// コールバック指定で一括で再生する
				Action callback = delegate()
				{
					SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().RegisterCoroutine(PlayFinishAllStage(endCallback, fadeoutEvent, enableOnEndAdvFade, systempauseEvent));
				};
		
				SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().RegisterCoroutine(OnPlayAsync(string.Format(MAP_SCRIPT_FORMAT, stageId), playCallback, callback, delegate(){ return; }, false, systempauseEvent));
				return;
			}
		}

		// Normal path: the caller's callbacks and fade flag go straight to the stage script.
		SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().RegisterCoroutine(OnPlayAsync(string.Format(MAP_SCRIPT_FORMAT, stageId), playCallback, endCallback, fadeoutEvent, enableOnEndAdvFade, systempauseEvent));
	}

	/// <summary>
	/// マップ攻略演出アドベンチャーを再生する
	/// </summary>
	/// <param name="worldId">ワールドID</param>
	/// <param name="areaId">エリアID</param>
	/// <param name="playCallback">再生成功、失敗時のコールバック</param>
	/// <param name="endCallback">アドベンチャー終了時に呼ばれるコールバック</param>
	public static void PlayMapCompleteAdvAsync (int worldId, int areaId, BoolParameterDel playCallback, Action endCallback, Action systempauseEvent)
	{
		// Uses the last stage of the area in the normal event with id 0; the script number is that
		// stage plus one.
		int lastStageId = StageMasterData.GetLastStageIdInArea (AppDefine.EventType.Normal, 0, worldId, areaId);
		SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().RegisterCoroutine(OnPlayAsync(string.Format(MAP_COMPLETE_SCRIPT_FORMAT, lastStageId + 1), playCallback, endCallback, null, false, systempauseEvent));
	}


	/// <summary>
	/// ワールドオープン演出アドベンチャーのファイル名を取得する
	/// </summary>
	/// <param name="lastStageId">最終ステージID</param>
	/// <returns>ファイル名</returns>
	public static string GetWorldOpenAdvFileName (int lastStageId)
	{
		// Only builds the name: lastStageId 20 gives "map0021_2".
		return string.Format(MAP_WORLDOPEN_SCRIPT_FORMAT, lastStageId + 1);
	}

	/// <summary>
	/// IPアドベンチャーを再生する
	/// </summary>
	/// <param name="eventId">イベントID</param>
	/// <param name="stageId">ステージID</param>
	/// <param name="playCallback">再生成功、失敗時のコールバック</param>
	/// <param name="endCallback">アドベンチャー終了時に呼ばれるコールバック</param>
	public static void PlayIPEventAdvAsync(int eventId, int stageId, BoolParameterDel playCallback, Action endCallback, Action systempauseEvent)
	{
		// The file is chosen by stage only, so stage 3 gives "IPMAP0003". eventId is forwarded to
		// PlayAdv and stored as m_PlayEventId.
		SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().RegisterCoroutine(OnPlayAsync(string.Format(IPMAP_SCRIPT_FORMAT, stageId), playCallback, endCallback, null, false, systempauseEvent, eventId));
	}

	/// <summary>
	/// アドベンチャーを再生する
	/// </summary>
	/// <param name="fileName">再生するファイル名</param>
	/// <param name="playCallback">再生成功、失敗時のコールバック</param>
	/// <param name="endCallback">アドベンチャー終了時に呼ばれるコールバック</param>
	/// <param name="fadeoutEvent">フェードアウトしたタイミングをBGM制御に合わせたいときに指定する</param>
	public static void PlayAdvAsync(string fileName, BoolParameterDel playCallback, Action endCallback, Action fadeoutEvent = null, bool enableOnEndAdvFade = false, Action systempauseEvent = null)
	{
		SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().RegisterCoroutine(OnPlayAsync(fileName, playCallback, endCallback, fadeoutEvent, enableOnEndAdvFade, systempauseEvent));
	}

	/// <summary>
	/// Returns the bare script path for eventId 0 or below and a per-event subfolder otherwise:
	/// eventId 12 gives "AdvScripts/ev0012".
	/// </summary>
	private static string GetAssetBundlePath(int eventId)
	{
		if(eventId <= 0)
		{
			return ADV_SCRIPT_PATH;
		}else{
			return ADV_SCRIPT_PATH + "/" + string.Format ("ev{0:D4}", eventId);
		}
	}

	/// <summary>
	/// Polls at each end of frame until the existence check calls back. It then starts playback,
	/// or, when the script cannot be loaded, calls endCallback at once so the caller's flow
	/// continues. playCallback gets the check result last, after Play has only begun its canvas
	/// fade, so true means the file was found, not that the scene finished.
	/// </summary>
	private static IEnumerator OnPlayAsync(string fileName, BoolParameterDel playCallback, Action endCallback, Action fadeoutEvent = null, bool enableOnEndAdvFade = false, Action systempauseEvent = null, int eventId = 0)
	{
		bool isExist = false;
		bool isWait = true;
		CheckAdvFileExist(eventId, fileName, 
			delegate(bool isSuccess, TextAsset assetData) {
				isExist = isSuccess;
				isWait = false;
			});

		WaitForEndOfFrame wait = new WaitForEndOfFrame ();
		// Every return path of LoadAdvReadObject invokes the callback, so this loop ends as soon
		// as loading finishes either way.
		while(isWait){
			yield return wait;
		}

		if(isExist)
		{
			PlayAdv(eventId, fileName, endCallback, fadeoutEvent, enableOnEndAdvFade, systempauseEvent);
		}else{
			if(endCallback != null) {
				endCallback ();
			}
		}
		
		if (playCallback != null) {
			playCallback (isExist);
		}
	}

	/// <summary>
	/// The loaded text is not kept; LoadCommand loads the same asset again when the script actually
	/// starts.
	/// </summary>
	private static void CheckAdvFileExist(int eventId, string fileName, Action<bool, TextAsset> callback)
	{
		SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().RegisterCoroutine(LoadAdvReadObject(fileName, callback));
	}

	public static void PlayAdv(int eventId, string fileName, Action endCallback, Action fadeoutEvent = null, bool enableOnEndAdvFade = false, Action systempauseEvent = null)
	{
		// Touch-enable state of all exclusion buttons is reset before playback begins.
		ExclusionButton.ReSetAllTouchEnable ();

		// If no instance can be made ready, endCallback runs immediately so the caller is not left
		// waiting for a scene that never plays.
		if(PrepareAdvManager())
		{
			SingletonMonoBehaviour<AdvManager>.GetInstance ().Play (eventId, fileName, endCallback, fadeoutEvent, enableOnEndAdvFade, systempauseEvent);
		}else{
			// 新しいアドベンチャーの準備が完了せずに抜けたらとりあえず進む
			if(endCallback != null) {
				endCallback();
			}
		}
	}

	/// <summary>
	/// Returns true when an AdvManager instance is available. It loads Prefabs/AdvUI when none
	/// exists, and fails if the prefab is not returned or if the singleton still does not exist
	/// after loading.
	/// </summary>
	private static bool PrepareAdvManager()
	{
		// アドベンチャーパートが存在しなければプレハブから生成する
		if(SingletonMonoBehaviour<AdvManager>.IsExist == false)
		{
			GameObject advObj = SingletonBase<ResourceManager>.GetInstance().LoadPrefab("Prefabs/AdvUI");
			if(advObj == null)
			{
				return false;
			}

			if(SingletonMonoBehaviour<AdvManager>.IsExist == false)
			{
				return false;
			}
		}

		return true;
	}

	/// <summary>
	/// Loads the AdvReadObject bundle under AdvScripts, waiting each end of frame until it is done.
	/// It asks the prefab's AdvParamLoad component for the script named fileName and unloads the
	/// bundle one frame later. The callback gets (false, null) when the prefab, the script or its
	/// text is missing or empty, and (true, asset) otherwise, so exactly one call is made whenever
	/// a callback is given.
	/// </summary>
	private static IEnumerator LoadAdvReadObject(string fileName, Action<bool, TextAsset> callback = null)
	{
		WaitForEndOfFrame wait = new WaitForEndOfFrame ();

		AssetBundleLoader loader = new AssetBundleLoader ();
		loader.Init (ADV_SCRIPT_PATH, "AdvReadObject");
		while(loader.IsLoading){
			yield return wait;
		}

		GameObject asset = loader.LoadPrefab ("AdvReadObject", true);
		if (asset == null) {
			if (callback != null) {
				callback (false, null);
			}
			yield break;
		}

		TextAsset assetData = asset.GetComponent<AdvParamLoad>().GetMapScript(fileName);
		yield return wait;
		loader.UnLoad ();
		if (assetData == null) {
			if (callback != null) {
				callback (false, null);
			}
			yield break;
		}

		// A script with empty text counts as missing, so callers treat it like an absent file.
		if(string.IsNullOrEmpty(assetData.text))
		{
			if(callback != null)
			{
				callback(false, null);
			}
			yield break;
		}

		if(callback != null)
		{
			callback(true, assetData);
		}
	}

	/// <summary>
	/// Monobehaviourの初期化処理
	/// </summary>
	protected override void Initialize()
	{
		// Resets viewers and every flag, so a freshly created instance starts with a hidden, empty
		// text window, no objects or choices, no pending skip and no camera or map wait.
		if(m_TextViewer != null)
		{
			m_TextViewer.Clear();
			m_TextViewer.Hide();
		}

		if(m_ObjectViewer != null)
		{
			m_ObjectViewer.AllClear();
		}

		if(m_SelectViewer != null)
		{
			m_SelectViewer.Clear();
		}

		if(m_TextViewer != null && m_ObjectViewer != null)
		{
			// The object viewer receives the text frame's width and height before any command
			// runs.
			m_ObjectViewer.SetTextFrameSize(m_TextViewer.FrameWidth, m_TextViewer.FrameHeight);
		}

		if(m_FrontFadeAnimator != null)
		{
			// The fade image's own renderer is registered as a fade target, and FastFade(true) is
			// applied before any scenario fade command uses this animator.
			m_FrontFadeAnimator.AddTargetImage (m_FrontFadeAnimator.GetComponent<AppRenderer> ());
			m_FrontFadeAnimator.FastFade (true);
		}

		if (m_CameraController == null) {
			// Searched by name only while no controller is set; if WorldMap is absent, the field
			// stays null.
			GameObject mapObj = GameObject.Find ("WorldMap");
			if (mapObj != null) {
				m_CameraController = GameObject.Find ("WorldMap").GetComponent<MapControl.MapCameraController> ();
			}
		}

		m_BackupBgmId = SoundFileSettingMasterData.SoundFileIds.None;

		m_IsSkip = false;
		m_SkipLabelName = null;

		m_IsSkipButtonOn = false;
		// m_IsSkipButtonOn is cleared first, so this call hides every skip button.
		HideSkipButton();

		m_IsMovingCamera = false;
		m_IsPlayingMapAnim = false;

		m_IsSystemPause = false;
	}

	/// <summary>
	/// 常駐リソースの解放
	/// </summary>
	protected override void Release()
	{
		// Drops the stored end, fade-out and pause callbacks so the instance keeps no references
		// to the callers' delegates after release.
		m_AdvEndCallback = null;
		m_FadeoutEvent = null;
		m_SystemPauseEvent = null;

		// メモリリフレッシュは行わない。
		// 各アセットバンドル一つ一つをUnloadするのでトータルも自然にUnloadされる。いずれ消える。

		m_ScreenFadeCallback = null;
	}

	/// <summary>
	/// Canvasを表示状態にする
	/// </summary>
	private void ShowCanvas()
	{
		// Makes the canvas fully opaque, shows the render groups, clears leftover text and
		// restores the current skip button if skipping is switched on.
		if(m_CanvasGroup != null)
		{
			m_CanvasGroup.alpha = 1f;
		}

		if(m_RenderGroups != null)
		{
			m_RenderGroups.View();
		}

		if(m_TextViewer != null)
		{
			m_TextViewer.Clear();
		}

		ShowSkipButton();
	}

	/// <summary>
	/// Canvasを非表示状態にする
	/// </summary>
	private void HideCanvas()
	{
		// Mirror of ShowCanvas, except the text is not cleared here.
		if(m_CanvasGroup != null)
		{
			m_CanvasGroup.alpha = 0f;
		}

		if(m_RenderGroups != null)
		{
			m_RenderGroups.Hide();
		}

		HideSkipButton();
	}

	/// <summary>
	/// Canvasを表示状態にする
	/// </summary>
	/// <param name="time">かかる時間</param>
	/// <param name="callback">フェード終了後に呼ばれるコールバック</param>
	private void FadeinCanvas(float time, Action callback)
	{
		// Render groups are shown before the fade starts, so the canvas is visible while its alpha
		// rises.
		if(m_RenderGroups != null)
		{
			m_RenderGroups.View();
		}

		StartCoroutine(FadeCanvasCoroutine(true, time, callback));
	}

	/// <summary>
	/// Canvasを非表示状態にする
	/// </summary>
	/// <param name="time">かかる時間</param>
	private void FadeoutCanvas(float time, Action callback)
	{
		// Render groups stay as they are here; HideCanvas hides them afterwards.
		StartCoroutine(FadeCanvasCoroutine(false, time, callback));
	}

	/// <summary>
	/// Canvasのフェード処理をするコルーチン
	/// </summary>
	/// <param name="isFadein">フェードイン、アウト</param>
	/// <param name="time">かかる時間</param>
	/// <returns></returns>
	private IEnumerator FadeCanvasCoroutine(bool isFadein, float time, Action callback)
	{
		// Without a CanvasGroup the callback still runs immediately, so chained steps such as
		// PlayScript are not lost.
		if(m_CanvasGroup == null)
		{
			if(callback != null)
			{
				callback();
			}
			yield break;
		}

		// Uses real time since startup, so the fade ignores Time.timeScale. With time 0.5, after
		// 0.2 s a fade-in alpha is 0.4 and a fade-out alpha is 0.6; a time of 0 or less skips the
		// loop.
		float begin = Time.realtimeSinceStartup;
		float elapsedTime = 0.0f;
		while(elapsedTime < time)
		{
			if(isFadein)
			{
				m_CanvasGroup.alpha = elapsedTime / time;
			}else{
				m_CanvasGroup.alpha = 1f - (elapsedTime / time);
			}
			yield return null;
			elapsedTime = Time.realtimeSinceStartup - begin;
		}

		m_CanvasGroup.alpha = 0f;

		if(callback != null)
		{
			callback();
		}
	}

	/// <summary>
	/// アドベンチャーを再生する(外部から呼ばれるメソッドはにStatic版をつかわないと止められてしまう)
	/// </summary>
	/// <param name="fileName">再生するファイル名</param>
	/// <param name="m_EndCallback">アドベンチャー終了時に呼ばれるコールバック</param>
	/// <param name="fadeoutEvent">フェードアウトしたタイミングをBGM制御に合わせたいときに指定する</param>
	/// <returns>アドベンチャーの再生が可能な状態だったか</returns>
	private bool Play(int eventId, string fileName, Action m_EndCallback, Action fadeoutEvent = null, bool enableOnEndAdvFade = false, Action systempauseEvent = null)
	{
		// 2016/04/08 追加
		m_PlayEventId =  eventId;
		// Stores the file, event and callbacks for the script coroutine and End, then fades the
		// canvas in over 0.5 s. The script itself starts only in OnPlayFadeOutEnd, and true is
		// returned whether or not the script later loads.
		m_PlayFileName = fileName;

		m_AdvEndCallback = m_EndCallback;
		m_FadeoutEvent = fadeoutEvent;
		m_EnableOnEndAdvFade = enableOnEndAdvFade;
		m_SystemPauseEvent = systempauseEvent;

		FadeinCanvas(0.5f, new Action(OnPlayFadeOutEnd));

		return true;
	}

	private void OnPlayFadeOutEnd()
	{
		// ShowCanvas runs before PlayScript, so the canvas is opaque and its text cleared before
		// the first command executes.
		ShowCanvas();
		PlayScript();
	}

	/// <summary>
	/// アドベンチャーを終了する
	/// </summary>
	private void End()
	{
		// With the end-fade flag, the canvas and the screen fade out together, and only the screen
		// fade's completion moves on to OnEndFadeOutEnd. Otherwise the 0.5 s canvas fade-out
		// triggers it.
		if(m_EnableOnEndAdvFade)
		{
			// 暗転させて終了する
			FadeoutCanvas(0.5f, null);
			ScreenFadeOut(new Action(OnEndFadeOutEnd));
		}
		else
		{
			FadeoutCanvas(0.5f, new Action(OnEndFadeOutEnd));
		}
	}

	private void OnEndFadeOutEnd()
	{
		// The order matters: the script stops and the viewers are cleared, then the backed-up BGM
		// is played again, and only then does m_FadeoutEvent run.
		HideCanvas();

		EndScript();

		if(m_BackupBgmId != SoundFileSettingMasterData.SoundFileIds.None)
		{
			SingletonMonoBehaviour<SoundManager>.GetInstance().PlayBgm(m_BackupBgmId);
			m_BackupBgmId = SoundFileSettingMasterData.SoundFileIds.None;
		}

		if(m_FadeoutEvent != null)
		{
			m_FadeoutEvent();
		}

		// DeleteAll is reached either after the screen fades back in or 0.5 s later through Invoke
		// by method name, so renaming DeleteAll breaks that path.
		if(m_EnableOnEndAdvFade)
		{
			ScreenFadeIn(new Action(DeleteAll));
		}
		else
		{
			Invoke("DeleteAll", 0.5f);
		}
	}

	// 実体を削除する(Invokeで名前指定して呼ばれる)
	private void DeleteAll()
	{
		// The end callback runs before the object is destroyed. The field is then cleared so a
		// second DeleteAll call cannot run it again, and MemoryRefresh follows the destroy.
		if(m_AdvEndCallback != null)
		{
			// コールバックを呼ぶ
			m_AdvEndCallback();
		}

		m_AdvEndCallback = null;

		Destroy(gameObject);

		AppSystemManager.MemoryRefresh();
	}

	/// <summary>
	/// シナリオ終了時に暗転消す
	/// </summary>
	/// <param name="callback">フェードイン完了後に呼ばれるコールバック</param>
	private void ScreenFadeIn(Action callback)
	{
		// EndScreenFade first stops any running screen fade and invokes its pending callback, so
		// starting a new fade completes the old one instead of dropping it.
		EndScreenFade();
		m_ScreenFadeCallback = callback;

		m_ScreenFadeEnumerator = OnScreenFadeIn();
		if(m_ScreenFadeEnumerator != null)
		{
			StartCoroutine(m_ScreenFadeEnumerator);
		}
		else
		{
			EndScreenFade();
		}
	}

	/// <summary>
	/// フェードイン再生
	/// </summary>
	/// <returns></returns>
	private IEnumerator OnScreenFadeIn()
	{
		if(m_FrontFadeAnimator != null){
			m_FrontFadeAnimator.Play (true, -1f, 1f, 1, 0f);
			while(m_FrontFadeAnimator.IsPlaying){
				yield return null;
			}
		}

		// Cleared before EndScreenFade so that call does not stop the very coroutine it is running
		// in.
		m_ScreenFadeEnumerator = null;

		EndScreenFade();
	}

	/// <summary>
	/// アドベンチャー終了時に画面を暗くする
	/// </summary>
	/// <param name="callback">コールバック</param>
	private void ScreenFadeOut(Action callback)
	{
		EndScreenFade();
		m_ScreenFadeCallback = callback;

		m_ScreenFadeEnumerator = OnScreenFadeOut();
		if(m_ScreenFadeEnumerator != null)
		{
			StartCoroutine(m_ScreenFadeEnumerator);
		}
		else
		{
			EndScreenFade();
		}
	}

	/// <summary>
	/// フェードアウト再生
	/// </summary>
	/// <returns></returns>
	private IEnumerator OnScreenFadeOut()
	{
		if(m_FrontFadeAnimator != null){
			m_FrontFadeAnimator.Play (false, -1f, 1f, 1, 0f);
			while(m_FrontFadeAnimator.IsPlaying){
				yield return null;
			}
		}

		// Cleared here for the same reason as in OnScreenFadeIn before the final EndScreenFade.
		m_ScreenFadeEnumerator = null;

		EndScreenFade();
	}

	/// <summary>
	/// Adv画面フェード終了
	/// </summary>
	private void EndScreenFade()
	{
		if(m_FrontFadeAnimator != null){
			m_FrontFadeAnimator.CancelEvent ();
		}

		if(m_ScreenFadeEnumerator != null)
		{
			StopCoroutine(m_ScreenFadeEnumerator);
		}
		m_ScreenFadeEnumerator = null;

		// The callback is taken out of the field before it is invoked, so a fade started from
		// inside it keeps its own callback.
		Action callback = m_ScreenFadeCallback;
		m_ScreenFadeCallback = null;

		if(callback != null)
		{
			callback();
		}
	}

	/// <summary>
	/// アドベンチャーを一時停止する
	/// </summary>
	private void SystemPause()
	{
		// The script loop idles one frame at a time while this flag is set, until outside code
		// calls SystemRestart.
		m_IsSystemPause = true;
		if(m_SystemPauseEvent != null)
		{
			m_SystemPauseEvent();
		}
	}

	/// <summary>
	/// アドベンチャーを再開する
	/// </summary>
	public void SystemRestart()
	{
		m_IsSystemPause = false;
	}

	/// <summary>
	/// シナリオスキップ処理
	/// </summary>
	public void OnSkip()
	{
		// A pending SkipTo label takes precedence: if that jump succeeds, only the position
		// changes and the scenario keeps playing from the label.
		if(m_IsSkip)
		{
			return;
		}

		// Zeroing the timer lets a WaitTime pause end on the next pass.
		m_WaitTime = 0f;

		if(m_SkipLabelName != null)
		{
			if(JumpLabel(m_SkipLabelName))
			{
				m_SkipLabelName = null;
				return;
			}
		}

		// Otherwise the skip flag ends the scenario on the loop's next pass, and the text viewer
		// is told to skip its queued text.
		m_IsSkip = true;
		m_SkipLabelName = null;
		if(m_TextViewer != null)
		{
			m_TextViewer.SkipTextCommand();
		}
	}

	/// <summary>
	/// シナリオにスキップ中断位置が設定されているかを検査し、
	/// そこにシナリオが到達していたらスキップ中断位置を解除する
	/// </summary>
	/// <param name="cmdIndex">シナリオ検査コマンドの位置</param>
	private void CheckSkipLabel(int cmdIndex)
	{
		if(m_SkipLabelName == null)
		{
			return;
		}

		// Example: a label at command 40 is kept while checks run at index 10 and cleared at index
		// 40 or later. After that, a skip ends the scenario instead of jumping back. A label that
		// does not exist is cleared at once.
		int jumpCommandIndex = GetJumpCommandIndex(m_SkipLabelName);

		// ラベル名が無かった場合は設定済みラベル名を消去する
		if(jumpCommandIndex < 0)
		{
			m_SkipLabelName = null;
			return;
		}

		// スキップ中断位置を設定したシナリオコマンド位置以下まで検査が達したら設定済みラベル名を消去
		if(jumpCommandIndex <= cmdIndex)
		{
			m_SkipLabelName = null;
		}
	}

	/// <summary>
	/// スキップボタンを表示する
	/// </summary>
	/// <param name="index">スキップボタンの表示位置</param>
	private void ShowSkipButton(int index = -1)
	{
		if(m_SkipButtons == null)
		{
			return;
		}

		int num = m_SkipButtons.Length;

		// With three buttons, an index of -1 keeps the current position, 1 shows button 1, and 5
		// is clamped to 2.
		if(index < 0)
		{
			// 現在表示中の位置を使う
			index = m_ViewSkipButtonIndex;
		}
		else if(index >= num)
		{
			index = num - 1;
		}

		m_ViewSkipButtonIndex = index;
		UpdateVisibleSkipButton(true);
	}

	/// <summary>
	/// スキップボタンを隠す
	/// </summary>
	private void HideSkipButton()
	{
		UpdateVisibleSkipButton(false);
	}

	/// <summary>
	/// スキップボタンの表示状態を更新する
	/// </summary>
	/// <param name="isVisible">表示するか</param>
	private void UpdateVisibleSkipButton(bool isVisible)
	{
		if(m_SkipButtons == null)
		{
			return;
		}

		// Showing also requires m_IsSkipButtonOn, so ShowCanvas after SkipOff still keeps every
		// button hidden. At most the button at m_ViewSkipButtonIndex is shown, and null entries
		// are skipped.
		isVisible = isVisible && m_IsSkipButtonOn;

		int num = m_SkipButtons.Length;
		for(int i = 0; i < num; ++i)
		{
			if(m_SkipButtons[i] == null)
			{
				continue;
			}

			if(i == m_ViewSkipButtonIndex && isVisible)
			{
				m_SkipButtons[i].Show();
			}
			else
			{
				m_SkipButtons[i].Hide();
			}
		}
	}

	/// <summary>
	/// シナリオを再生する
	/// </summary>
	private void PlayScript()
	{
		// The enumerator is kept so EndScript can stop this exact coroutine.
		m_ExecCoroutine = OnExecuteScript();
		StartCoroutine(m_ExecCoroutine);
	}

	/// <summary>
	/// シナリオ再生を終了する
	/// </summary>
	private void EndScript()
	{
		// Stops the script coroutine, resets waiting and commands, and clears characters, effects
		// and choices; the canvas itself is left to HideCanvas.
		if(m_ExecCoroutine != null)
		{
			StopCoroutine(m_ExecCoroutine);
		}

		m_ExecCoroutine = null;
		m_WaitTime = 0f;

		ClearCommand();

		if(m_ObjectViewer != null)
		{
			m_ObjectViewer.AllClear();
		}

		if(m_SelectViewer != null)
		{
			m_SelectViewer.Clear();
		}
	}

	/// <summary>
	/// シナリオファイルを読み込みコマンドを生成する
	/// </summary>
	/// <param name="fileName">ファイル名</param>
	private IEnumerator LoadCommand(int eventId, string fileName)
	{
		// The previous commands are cleared first, so a failed load leaves m_Commands null and
		// m_CommandNum at 0. At start-up OnExecuteScript then ends the scenario; from a LoadAdv
		// command, the loop condition fails and the scenario ends.
		ClearCommand();

		TextAsset assetData = null;
		isEnabled = false;

		WaitForEndOfFrame wait = new WaitForEndOfFrame ();

		// Yielding on StartCoroutine waits until loading completes. Only the asset is kept,
		// because a null asset already means failure.
		yield return StartCoroutine(LoadAdvReadObject(fileName,
			delegate(bool isSuccess, TextAsset data) {
				assetData = data;
			}));

		if(assetData == null)
		{
			yield break;
		}

		if(string.IsNullOrEmpty(assetData.text))
		{
			yield break;
		}

		string[] lines = assetData.text.Split('\n');

		// Windowsで正常に動作させるために不要な物をカットする
		if(lines != null)
		{
			int lines_length = lines.Length;
			for(int i = 0; i < lines_length; ++i)
			{
				// Splitting on '\n' leaves a trailing '\r' on each CRLF line; stripping it makes
				// "Message\r\n" parse the same as "Message\n".
				lines[i] = lines[i].Replace("\n", string.Empty).Replace("\r", string.Empty);

			}
		}

		m_CommandIndex = 0;
		m_CommandNum = 0;
		m_LabelTable = null;
		// Create returns the command array together with the count and the label table that
		// JumpLabel and CheckSkipLabel search.
		m_Commands = AdvCommand.Create(lines, out m_CommandNum, out m_LabelTable);
	}

	/// <summary>
	/// コマンド情報を削除する
	/// </summary>
	private void ClearCommand ()
	{
		if(m_Commands != null)
		{
			// Releases only the first m_CommandNum entries, the count Create reported.
			for(int i = 0; i < m_CommandNum; ++i)
			{
				m_Commands[i].Release();
			}

			m_Commands = null;
		}

		m_CommandIndex = 0;
		m_CommandNum = 0;
		m_LabelTable = null;
	}

	/// <summary>
	/// ジャンプ先テーブルから指定のラベルを探してシナリオで次に動作させるコマンドインデックスを変更する
	/// </summary>
	/// <param name="label">ラベル名</param>
	public bool JumpLabel(string label)
	{
		if(m_LabelTable == null)
		{
			return false;
		}

		int commandIndex = GetJumpCommandIndex(label);

		if(commandIndex >= 0)
		{
			// Callers use 'continue' after a successful jump, so the loop's increment is skipped
			// and the label's command runs next. The text window is cleared on every jump.
			m_CommandIndex = commandIndex;
			m_TextViewer.Clear();
			return true;
		}

		// On false the caller falls through and simply moves past the jump command.
		return false;
	}

	/// <summary>
	/// ジャンプ先テーブルに基づき、指定ラベルに設定されたコマンドインデックスを取得する
	/// </summary>
	/// <param name="label">ラベル名</param>
	/// <returns>コマンドインデックス</returns>
	private int GetJumpCommandIndex(string label)
	{
		if(m_LabelTable == null)
		{
			return -1;
		}

		int labelNum = m_LabelTable.Length;
		// Linear scan in table order: if a label appears twice, the first entry wins, and -1 means
		// there is no table or no match.
		for(int i = 0; i < labelNum; ++i)
		{
			if(m_LabelTable[i].IsSameLabel(label))
			{
				return m_LabelTable[i].CommandIndex;
			}
		}

		return -1;
	}

	/// <summary>
	/// タイマーかタップまで待ち入力を処理する
	/// </summary>
	private bool WaitingTouchOrTime()
	{
		// For WaitTouchOrTime: if the player already tapped past the text, object animations are
		// skipped ahead by the remaining time and the timer is zeroed. If the timer ran out first,
		// a click is simulated on the text viewer instead.
		if(m_IsWaitingTimeOrTouch)
		{
			if(m_TextViewer.IsWaitingTouch == false)
			{
				if(m_ObjectViewer != null)
				{
					m_ObjectViewer.SkipTime(m_WaitTime);
				}

				m_WaitTime = 0f;
			}
			else if(m_WaitTime <= 0f)
			{
				m_TextViewer.OnClick();
			}
		}

		// テキスト送り待機が優先される
		if(m_TextViewer.IsWaitingTouch)
		{
			return true;
		}
		else if(m_IsWaitingTouch)
		{
			// A plain WaitTouch ends once the text viewer stops waiting; the object viewer then
			// receives SkipTime(-1) once.
			m_IsWaitingTouch = false;

			if(m_ObjectViewer != null)
			{
				m_ObjectViewer.SkipTime(-1f);
			}
		}

		// シナリオ待ち
		if(m_WaitTime > 0f)
		{
			return true;
		}

		// 待機処理が解除されたらフラグクリア
		m_IsWaitingTimeOrTouch = false;
		// Returns false only when no touch, text or timer wait remains, letting the loop run the
		// next command.
		m_IsWaitingTouch = false;

		return false;
	}

	/// <summary>
	/// スクリプトを実行するコルーチン
	/// </summary>
	private IEnumerator OnExecuteScript()
	{
	
		// Commands are loaded lazily on first run. The second null check ends the scenario when
		// the file could not be loaded or parsed.
		if(m_Commands == null)
		{
			yield return StartCoroutine(LoadCommand(m_PlayEventId, m_PlayFileName));
			if(m_Commands == null)
			{
				End();
				yield break;
			}
		}

		// みっつのビューワが生成済みか
		if(m_TextViewer == null || m_ObjectViewer == null || m_SelectViewer == null)
		{
			End();
			yield break;
		}

		WaitForEndOfFrame wait = new WaitForEndOfFrame();

		// Each pass either idles one frame or runs one command and advances. Commands that start
		// no wait run back to back in the same frame, because nothing yields after the switch.
		while(m_CommandIndex < m_CommandNum)
		{
			// Checked before the pause, so a skip also ends a system-paused scenario.
			if(m_IsSkip)
			{
				// バトルに進む場合等はキャラクターにフェードアウトをかけてから終了する
				m_ObjectViewer.AllCharaFade(true, 0.5f);
				break;
			}

			// Runs on every pass, even passes that then idle, so the skip label is cleared as soon
			// as the index reaches it.
			CheckSkipLabel(m_CommandIndex);

			if(m_IsSystemPause)
			{
				yield return wait;
				continue;
			}

			// 待ち時間処理
			if(m_WaitTime > 0f)
			{
				// Scaled game time: at 60 fps a 1.5 s wait lasts about 90 frames, and it stops
				// counting while Time.timeScale is 0.
				m_WaitTime -= Time.deltaTime;

				if(m_WaitTime < 0f)
				{
					m_WaitTime = 0f;
				}
			}

			// どれかの待ち中は処理をしない
			if(WaitingTouchOrTime())
			{
				yield return wait;
				continue;
			}

			// 選択肢表示処理
			if(m_SelectViewer.IsShowing)
			{
				yield return wait;
				continue;
			}

			// カメラ移動
			if(m_IsMovingCamera){
				yield return wait;
				continue;
			}

			// マップアニメーション
			if(m_IsPlayingMapAnim){
				yield return wait;
				continue;
			}

			AdvCommand cmd = m_Commands[m_CommandIndex];
			switch(cmd.CommandTag)
			{
			// Replaces the command list with another file and restarts at its first command;
			// 'continue' skips the increment so the new file's command 0 is not passed over.
			case AdvCommand.Tag.LoadAdv:
				if(cmd.CommandParam != null)
				{
					if(cmd.CommandParam.Length > 0)
					{
						m_PlayFileName = cmd.CommandParam[0];
						yield return StartCoroutine(LoadCommand(m_PlayEventId, m_PlayFileName));
						continue;
					}
				}
				break;

			case AdvCommand.Tag.Message:
			case AdvCommand.Tag.MessageClear:
			case AdvCommand.Tag.MessageSpeed:
			case AdvCommand.Tag.Color:
			case AdvCommand.Tag.FontSize:
			case AdvCommand.Tag.PlayerName:
				// Text commands are queued to the text viewer, which plays them itself; the loop
				// goes straight on to the next command.
				m_TextViewer.AddTextCommand(m_Commands[m_CommandIndex]);
				break;

			case AdvCommand.Tag.WaitTouch:
				m_TextViewer.AddTextCommand(m_Commands[m_CommandIndex]);
				// The wait itself is enforced by WaitingTouchOrTime on the next pass.
				m_IsWaitingTouch = true;
				break;

			case AdvCommand.Tag.WaitTime:
				// Reset first, so a missing or unparseable duration, which falls back to 0, waits
				// no time.
				m_WaitTime = 0;

				if(cmd.CommandParam != null)
				{
					if(cmd.CommandParam.Length > 0)
					{
						m_WaitTime = AppUtils.StringToFloat(cmd.CommandParam[0], 0);
					}
				}
				break;

			// Example: parameter "3" waits until the player taps or 3 s pass, whichever comes
			// first.
			case AdvCommand.Tag.WaitTouchOrTime:
				m_TextViewer.AddTextCommand(m_Commands[m_CommandIndex]);
				m_WaitTime = 0;

				if(cmd.CommandParam != null)
				{
					if(cmd.CommandParam.Length > 0)
					{
						m_WaitTime = AppUtils.StringToFloat(cmd.CommandParam[0], 0);
					}
				}

				m_IsWaitingTimeOrTouch = true;
				break;

			case AdvCommand.Tag.LoadChara:
				if(cmd.CommandParam != null)
				{
					if(cmd.CommandParam.Length >= 3)
					{
						// Needs at least three parameters, and a negative or unparseable id skips
						// the load.
						int charaId = AppUtils.StringToInt(cmd.CommandParam[0], -1);
						if(charaId >= 0)
						{
							m_ObjectViewer.LoadChara(charaId, cmd.CommandParam[1], cmd.CommandParam[2]);
						}
					}
				}
				break;

			case AdvCommand.Tag.DeleteChara:
				if(cmd.CommandParam != null)
				{
					if(cmd.CommandParam.Length > 0)
					{
						m_ObjectViewer.DeleteChara(AppUtils.StringToInt(cmd.CommandParam[0], -1));
					}
				}
				break;

			case AdvCommand.Tag.SetChara:
				if(cmd.CommandParam != null)
				{
					if(cmd.CommandParam.Length >= 6)
					{
						// Takes six parameters: an id, an anchor, two ints defaulting to 0 and two
						// defaulting to 2 when they do not parse.
						m_ObjectViewer.SetChara(AppUtils.StringToInt(cmd.CommandParam[0], -1),
							AdvObject.ViewAnchorParse(cmd.CommandParam[1]),
							AppUtils.StringToInt(cmd.CommandParam[2], 0),
							AppUtils.StringToInt(cmd.CommandParam[3], 0),
							AppUtils.StringToInt(cmd.CommandParam[4], 2),
							AppUtils.StringToInt(cmd.CommandParam[5], 2));
					}
				}
				break;

			case AdvCommand.Tag.FocusChara:
				// Without a parameter -1 is passed, the same value an unparseable id yields.
				if(cmd.CommandParam != null && cmd.CommandParam.Length > 0)
				{
					m_ObjectViewer.FocusChara(AppUtils.StringToInt(cmd.CommandParam[0], -1));
				}
				else
				{
					m_ObjectViewer.FocusChara(-1);
				}
				break;

			case AdvCommand.Tag.UnFocusChara:
				if(cmd.CommandParam != null && cmd.CommandParam.Length > 0)
				{
					m_ObjectViewer.UnFocusChara(AppUtils.StringToInt(cmd.CommandParam[0], -1));
				}
				else
				{
					m_ObjectViewer.UnFocusChara(-1);
				}
				break;

			case AdvCommand.Tag.FadeInChara:
				if(cmd.CommandParam != null)
				{
					if(cmd.CommandParam.Length > 1)
					{
						// Needs an id and a duration; the same call with the flag true is used
						// below for FadeOutChara.
						m_ObjectViewer.CharaFade(AppUtils.StringToInt(cmd.CommandParam[0], -1), false, AppUtils.StringToFloat(cmd.CommandParam[1], 0));
					}
				}
				break;

			case AdvCommand.Tag.FadeOutChara:
				if(cmd.CommandParam != null)
				{
					if(cmd.CommandParam.Length > 1)
					{
						m_ObjectViewer.CharaFade(AppUtils.StringToInt(cmd.CommandParam[0], -1), true, AppUtils.StringToFloat(cmd.CommandParam[1], 0));
					}
				}
				break;

			case AdvCommand.Tag.CharaLayer:
				if(cmd.CommandParam != null)
				{
					if(cmd.CommandParam.Length > 1)
					{
						m_ObjectViewer.SetCharaLayer(AppUtils.StringToInt(cmd.CommandParam[0], -1), AppUtils.StringToInt(cmd.CommandParam[1], 0));
					}
				}
				break;

			case AdvCommand.Tag.CharaFrontCanavs:
				if(cmd.CommandParam != null)
				{
					if(cmd.CommandParam.Length > 0)
					{
						m_ObjectViewer.SetCharaOnFrontCanvas(AppUtils.StringToInt(cmd.CommandParam[0], -1));
					}
				}
				break;

			case AdvCommand.Tag.ResetCharaCanvas:
				if(cmd.CommandParam != null)
				{
					if(cmd.CommandParam.Length > 0)
					{
						m_ObjectViewer.ResetCharaCanvas(AppUtils.StringToInt(cmd.CommandParam[0], -1));
					}
				}
				break;

			case AdvCommand.Tag.MoveChara:
				if(cmd.CommandParam != null)
				{
					if(cmd.CommandParam.Length > 3)
					{
						m_ObjectViewer.CharaMove(AppUtils.StringToInt(cmd.CommandParam[0], -1),
							AppUtils.StringToFloat(cmd.CommandParam[1], 0),
							AppUtils.StringToFloat(cmd.CommandParam[2], 0),
							AppUtils.StringToFloat(cmd.CommandParam[3], 0));
					}
				}
				break;

			case AdvCommand.Tag.QuakeChara:
				if(cmd.CommandParam != null)
				{
					if(cmd.CommandParam.Length > 4)
					{
						// Needs five parameters: the second is cast to
						// AdvQuakeAnimation.QuakeType, and the last falls back to 1.
						m_ObjectViewer.CharaQuake(AppUtils.StringToInt(cmd.CommandParam[0], -1),
							(AdvQuakeAnimation.QuakeType)AppUtils.StringToInt(cmd.CommandParam[1], 0),
							AppUtils.StringToFloat(cmd.CommandParam[2], 0),
							AppUtils.StringToFloat(cmd.CommandParam[3], 0),
							AppUtils.StringToInt(cmd.CommandParam[4], 1));
					}
				}
				break;

			case AdvCommand.Tag.QuakeCharaStop:
				if(cmd.CommandParam != null)
				{
					if(cmd.CommandParam.Length > 0)
					{
						m_ObjectViewer.CharaStopQuake(AppUtils.StringToInt(cmd.CommandParam[0], -1));

					}
				}
				break;

			case AdvCommand.Tag.ScaleChara:
				if(cmd.CommandParam != null)
				{
					if(cmd.CommandParam.Length > 3)
					{
						m_ObjectViewer.CharaScale(AppUtils.StringToInt(cmd.CommandParam[0], -1),
							AppUtils.StringToFloat(cmd.CommandParam[1], 0),
							AppUtils.StringToFloat(cmd.CommandParam[2], 0),
							AppUtils.StringToFloat(cmd.CommandParam[3], 0));
					}
				}
				break;

			case AdvCommand.Tag.FlipChara:
				if(cmd.CommandParam != null)
				{
					if(cmd.CommandParam.Length > 1)
					{
						// Any non-zero second parameter passes true, so "2" acts like "1".
						m_ObjectViewer.CharaFlip(AppUtils.StringToInt(cmd.CommandParam[0], -1),
							(AppUtils.StringToInt(cmd.CommandParam[1], 0) != 0));
					}
				}
				break;

			case AdvCommand.Tag.Name:
				if(cmd.CommandParam != null)
				{
					if(cmd.CommandParam.Length > 0)
					{
						m_TextViewer.SetNamePlate(cmd.CommandParam[0]);
					}
				}
				break;

			case AdvCommand.Tag.HideName:
				// A null name plate hides the name.
				m_TextViewer.SetNamePlate(null);
				break;

			case AdvCommand.Tag.ShowWindow:
				m_TextViewer.Show();
				break;

			case AdvCommand.Tag.HideWindow:
				m_TextViewer.Hide();
				break;

			case AdvCommand.Tag.LoadEffect:
				if(cmd.CommandParam != null)
				{
					if(cmd.CommandParam.Length >= 2)
					{
						m_ObjectViewer.LoadEffect(AppUtils.StringToInt(cmd.CommandParam[0], -1),
							cmd.CommandParam[1]);
					}
				}
				break;

			case AdvCommand.Tag.PlayEffect:
				if(cmd.CommandParam != null)
				{
					if(cmd.CommandParam.Length >= 1)
					{
						m_ObjectViewer.PlayEffect(AppUtils.StringToInt(cmd.CommandParam[0], -1));
					}
				}
				break;

			case AdvCommand.Tag.SetEffect:
				if(cmd.CommandParam != null)
				{
					if(cmd.CommandParam.Length >= 5)
					{
						m_ObjectViewer.SetEffect(AppUtils.StringToInt(cmd.CommandParam[0], -1),
							AppUtils.StringToInt(cmd.CommandParam[1], 0),
							AdvObject.ViewAnchorParse(cmd.CommandParam[2]),
							AppUtils.StringToFloat(cmd.CommandParam[3], 0),
							AppUtils.StringToFloat(cmd.CommandParam[4], 0));
					}
				}
				break;

			case AdvCommand.Tag.DeleteEffect:
				if(cmd.CommandParam != null)
				{
					if(cmd.CommandParam.Length > 0)
					{
						m_ObjectViewer.DeleteChara(AppUtils.StringToInt(cmd.CommandParam[0], -1));
					}
				}
				break;

			case AdvCommand.Tag.FadeInEffect:
				if(cmd.CommandParam != null)
				{
					if(cmd.CommandParam.Length > 1)
					{
						m_ObjectViewer.EffectFade(AppUtils.StringToInt(cmd.CommandParam[0], -1), false, AppUtils.StringToFloat(cmd.CommandParam[1], 0));
					}
				}
				break;

			case AdvCommand.Tag.FadeOutEffect:
				if(cmd.CommandParam != null)
				{
					if(cmd.CommandParam.Length > 1)
					{
						m_ObjectViewer.EffectFade(AppUtils.StringToInt(cmd.CommandParam[0], -1), true, AppUtils.StringToFloat(cmd.CommandParam[1], 0));
					}
				}
				break;

			case AdvCommand.Tag.SkipOn:
				// The flag is set before showing, because UpdateVisibleSkipButton only shows
				// buttons while it is on. Without a parameter, the previously shown position is
				// reused.
				m_IsSkipButtonOn = true;
				if(cmd.CommandParam != null)
				{
					if(cmd.CommandParam.Length > 0)
					{
						ShowSkipButton(AppUtils.StringToInt(cmd.CommandParam[0], -1));
					}
					else
					{
						ShowSkipButton();
					}
				}
				else
				{
					ShowSkipButton();
				}
				break;

			case AdvCommand.Tag.SkipOff:
				m_IsSkipButtonOn = false;
				HideSkipButton();
				break;

			case AdvCommand.Tag.SkipTo:
				if(cmd.CommandParam != null)
				{
					if(cmd.CommandParam.Length > 0)
					{
						// Stores the label for OnSkip; an empty SkipTo removes a pending one.
						m_SkipLabelName = cmd.CommandParam[0];
					}
					else
					{
						m_SkipLabelName = null;
					}
				}
				else
				{
					m_SkipLabelName = null;
				}
				break;

			case AdvCommand.Tag.BGM:
				if(cmd.CommandParam != null)
				{
					if(cmd.CommandParam.Length > 0)
					{
						// Only the first BGM command backs up the track playing before the
						// scenario, so several BGM changes still restore that original track at
						// the end.
						if(m_BackupBgmId == SoundFileSettingMasterData.SoundFileIds.None)
						{
							m_BackupBgmId = SingletonMonoBehaviour<SoundManager>.GetInstance().GetCurrentBgmId();
						}

						SoundFileSettingMasterData.SoundFileIds bgmId = SoundFileSettingMasterData.ConvertBgm(
							AppUtils.StringToInt(
								cmd.CommandParam[0],
								103));	// 103　無音
						SingletonMonoBehaviour<SoundManager>.GetInstance().PlayBgm(bgmId);
					}
				}
				break;

			case AdvCommand.Tag.SE:
				if(cmd.CommandParam != null)
				{
					if(cmd.CommandParam.Length > 0)
					{
						
						SoundFileSettingMasterData.SoundFileIds seId = SoundFileSettingMasterData.ConvertSe(
							AppUtils.StringToInt(
								cmd.CommandParam[0],
								103));	// 103　無音
						// The SE id is converted and played with 0 as the second argument.
						SingletonMonoBehaviour<SoundManager>.GetInstance().PlaySE(seId, 0);
					}
				}
				break;

			case AdvCommand.Tag.Select:
				// Choices accumulate in the select viewer until a SelectView command displays
				// them.
				m_SelectViewer.AddSelectCommand(cmd);
				break;

			case AdvCommand.Tag.SelectView:
				m_SelectViewer.Show();
				break;

			case AdvCommand.Tag.JumpLabel:
				if(cmd.CommandParam != null)
				{
					if(cmd.CommandParam.Length > 0)
					{
						if(JumpLabel(cmd.CommandParam[0]))
						{
							continue;
						}
					}
				}
				break;

			// 追加 2014/09/11
			case AdvCommand.Tag.CheckLastArea:
				if(cmd.CommandParam != null)
				{
					if(cmd.CommandParam.Length >= 3)
					{
						// Needs three parameters: an area id and two labels. With 5 worlds, area 5
						// jumps to the second parameter's label and area 3 to the third's; if the
						// jump fails, the script just advances.
						int checkAreaId = AppUtils.StringToInt(cmd.CommandParam[0], 0);
						// 遊べるエリアを再検出
						int worldNum = StageMasterData.GetWorldNum (AppDefine.EventType.Normal, 0);

						// 最終エリアであれば
						// その最終エリア用のタグを飛ばす
						if(worldNum <= checkAreaId)
						{
							if(JumpLabel(cmd.CommandParam[1]))
							{
								continue;
							}
						}
						// 次のエリアがあれば
						// 次エリア用のタグを飛ばす
						else
						{
							if(JumpLabel(cmd.CommandParam[2]))
							{
								continue;
							}
						}
					}
				}
				break;

			case AdvCommand.Tag.FadeIn:
				if(m_FrontFadeAnimator != null){
					if(cmd.CommandParam != null && cmd.CommandParam.Length > 0){
						// A given duration is parsed with 1 as fallback; without parameters -1 is
						// passed.
						m_FrontFadeAnimator.Play(true, AppUtils.StringToFloat(cmd.CommandParam[0], 1), 1f, 1, 0f);
					} else {
						m_FrontFadeAnimator.Play (true, -1f, 1f, 1, 0f);
					}
				}

				break;

			case AdvCommand.Tag.FadeOut:
				if(m_FrontFadeAnimator != null){
					if(cmd.CommandParam != null && cmd.CommandParam.Length > 0){
						int colorArray = cmd.CommandParam.Length;
						// Missing colour parts default to 0: parameters ["1.5","1"] give r 1, g 0,
						// b 0 and a 1.5 duration.
						float r = (colorArray >= 2) ? AppUtils.StringToFloat (cmd.CommandParam [1], 0f) : 0f;
						float g = (colorArray >= 3) ? AppUtils.StringToFloat (cmd.CommandParam [2], 0f) : 0f;
						float b = (colorArray >= 4) ? AppUtils.StringToFloat (cmd.CommandParam [3], 0f) : 0f;
						m_FrontFadeAnimator.ChangeColor(r, g, b);
						m_FrontFadeAnimator.Play(false, AppUtils.StringToFloat(cmd.CommandParam[0], 1), 1f, 1, 0f);
					} else {
						m_FrontFadeAnimator.Play (false, -1f, 1f, 1, 0f);
					}
				}
				
				break;

			case AdvCommand.Tag.MoveCamera:
				if(cmd.CommandParam != null)
				{
					if(cmd.CommandParam.Length >= 2)
					{
						// The flag blocks the loop from the next pass; this case itself still
						// advances the index. Characters and canvas fade out, the camera moves to
						// the x and y parameters, and only the canvas fade-in callback clears the
						// flag.
						m_IsMovingCamera = true;
						m_ObjectViewer.AllCharaFade(true, 0.5f);
						FadeoutCanvas(0.5f, delegate() {
							if(m_CameraController != null)
							{
								CameraTarget target = new CameraTarget(new Vector2(
									AppUtils.StringToFloat(cmd.CommandParam[0], 0),
									AppUtils.StringToFloat(cmd.CommandParam[1], 0)
								));
								
								// An optional third parameter sets the target size.
								if(cmd.CommandParam.Length >= 3)
								{
									target.Size = AppUtils.StringToFloat(cmd.CommandParam[2], 0);
								}
								
								// カメラ移動
								m_CameraController.ForceMoveTo(target, 0.2f, 0.1f,
								                               delegate(){
									
									// 2014/12/09
									if (SingletonMonoBehaviour<AdvManager>.IsExist) {
										// Reached only while the instance still exists, so a scene
										// destroyed during the camera move gets no fade-in.
										FadeinCanvas (0.5f, delegate() {
											m_IsMovingCamera = false;
											ShowCanvas ();
										});
									}
								});
							}else{
								FadeinCanvas(0.5f, delegate() {
									m_IsMovingCamera = false;
									ShowCanvas();
								});
							}
						});
					}
				}
				break;

			case AdvCommand.Tag.StartupCamera:
				// Needs a StartupMapSceneManager plus area and node parameters. A third parameter
				// is used as the focus tag only when there are exactly three; otherwise the canvas
				// simply fades back in.
				m_IsMovingCamera = true;
				m_ObjectViewer.AllCharaFade(true, 0.5f);
				FadeoutCanvas(0.5f, delegate() {
					if(cmd.CommandParam != null && cmd.CommandParam.Length >= 2 && 
					   SingletonMonoBehaviour<StartupMapSceneManager>.IsExist)
					{
						string targetArea = cmd.CommandParam[0];
						string targetNode = cmd.CommandParam[1];
						string targetNodeFocusTag = (cmd.CommandParam.Length == 3)? cmd.CommandParam[2] : string.Empty;

						SingletonMonoBehaviour<StartupMapSceneManager>.GetInstance().MoveCamera(
							targetArea, targetNode, targetNodeFocusTag,
								delegate() {
									if (SingletonMonoBehaviour<AdvManager>.IsExist) {
										FadeinCanvas(0.5f, delegate() {
											m_IsMovingCamera = false;
											ShowCanvas();
										});
									}
								});
					}
					else{
						FadeinCanvas(0.5f, delegate() {
							m_IsMovingCamera = false;
							ShowCanvas();
						});
					}
				});
				break;


			case AdvCommand.Tag.PlayMapEffect:
				// Blocks the loop the way MoveCamera does, through m_IsPlayingMapAnim. An optional
				// second parameter names a linked map object, and a third gives a frame count
				// defaulting to 1.
				m_IsPlayingMapAnim = true;
				m_ObjectViewer.AllCharaFade(true, 0.5f);
				FadeoutCanvas(0.5f, delegate() {
					if(cmd.CommandParam != null && cmd.CommandParam.Length >= 1 && MapManager.instance != null)
					{
						string playAnimId = cmd.CommandParam[0];
						string linkageMapObjName = null;
						int frameCnt = 1;

						if(cmd.CommandParam.Length >= 2)
						{
							linkageMapObjName = cmd.CommandParam[1];
						}
						
						if(cmd.CommandParam.Length >= 3)
						{
							frameCnt = AppUtils.StringToInt(cmd.CommandParam[2],1);
						}
						
						// MapObjectのNewObjをノードの上でフェードインさせる演出
						MapManager.instance.PlayScenarioNewObjEffect(playAnimId, frameCnt,linkageMapObjName,
						                                             delegate() {
							
								// 2014/12/09
								if (SingletonMonoBehaviour<AdvManager>.IsExist) {
									FadeinCanvas (0.5f, delegate() {
										m_IsPlayingMapAnim = false;
										ShowCanvas ();
									});
								}
						});
					}
					else{
						FadeinCanvas(0.5f, delegate() {
							m_IsPlayingMapAnim = false;
							ShowCanvas();
						});
					}
				});
				break;

			case AdvCommand.Tag.SystemPause:
				// The index still advances; the loop then idles until SystemRestart.
				SystemPause();
				break;
			case AdvCommand.Tag.SaveNewArea:
				// Saving happens only while a MapManager instance exists and an area id is given.
				if (MapManager.instance != null) {
					if (cmd.CommandParam != null && cmd.CommandParam.Length > 0) {
						int areaId = AppUtils.StringToInt (cmd.CommandParam [0], 0);
						SingletonMonoBehaviour<GamePlayData>.GetInstance().Player.SaveShowNewAreaAdv(areaId);
					}
				}
				break;

			case AdvCommand.Tag.End:
				// Only advances the index: the loop ends when the index reaches m_CommandNum, not
				// at this tag.
				break;
			}

			// Reached by every command that did not 'continue', including commands whose
			// parameters were missing.
			m_CommandIndex += 1;
		}

		// Reached on normal completion, after a skip, or when a LoadAdv leaves no commands.
		End();
	}

	/// <summary>
	/// バックキー押下時の処理
	/// </summary>
	public bool OnPressBackKey()
	{
		// The back key counts as a skip only while the skip button is enabled; true tells the
		// caller the key was handled.
		if(m_IsSkipButtonOn)
		{
		    OnSkip ();
		    return true;
		}

		return false;
	}

	/// <summary>
	/// 全てのステージをクリアしていた場合に連続して再生を続ける
	/// </summary>
	private static IEnumerator PlayFinishAllStage(Action endCallback, Action fadeoutEvent = null, bool enableOnEndAdvFade = false, Action systempauseEvent = null)
	{
		// 呼び分けた直後にそのままパスの位置が変わって読み込みを失敗する場合があるため、
		// Playの前に1フレーム待つ。
		yield return null;

		// The play callback only logs whether the all-finish script was found; the caller's end,
		// fade-out and pause callbacks go to that script.
		yield return OnPlayAsync(FILE_ALL_FINISH, delegate(bool isSuccess)
	         {
				Log.i(" ===>> PlayAdvAsync : " + FILE_ALL_FINISH + " success ? " + isSuccess);
			}, endCallback, fadeoutEvent, enableOnEndAdvFade, systempauseEvent);
	}
}
