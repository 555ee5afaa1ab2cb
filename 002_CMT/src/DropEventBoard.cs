/*
 * Shows the active drop event on a board. Awake builds a DropInfoBoard from a prefab under this
 * board, fills the date and short-detail texts from the active drop event, and starts in the
 * player's own view. PlayDropAnimation plays a clear effect whose callback runs the info board's
 * count-up. While m_IsGetDropPlaying is set, Update redraws the gauge from the counter's displayed
 * number, and the flag is cleared once the count-up ends. Reward and ranking data are fetched by a
 * coroutine registered with AppSystemManager, and OnDestroy unregisters it.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ドロップイベントボード.
/// </summary>
public class DropEventBoard : DropCompBoard
{
	//----------------------------------------------------------------
	// 定数.
	//----------------------------------------------------------------
	#region 定数

	#endregion

	//----------------------------------------------------------------
	// 変数.
	//----------------------------------------------------------------
	#region 変数

	#region インスペクタ設定

	/// <summary>
	/// 報酬情報上部分の表示用プレファブ.
	/// </summary>
	[SerializeField]
	private GameObject m_BoardInfoSrcPrefab;

	/// <summary>
	/// 報酬情報上部分の表示.
	/// </summary>
	private DropInfoBoard m_DropInfoBoard;

	/// <summary>
	/// 日時テキスト.
	/// </summary>
	[SerializeField]
	private Text m_DateText;

	/// <summary>
	/// 簡易説明テキスト.
	/// </summary>
	[SerializeField]
	private Text m_ShortDetailText;

	/// <summary>
	/// プレイボタンの背景フレーム.
	/// </summary>
	[SerializeField]
	private GameObject[] m_ModeBackFrame = new GameObject[2];

	/// <summary>
	/// クリア演出(ドロップ)プレファブ.
	/// </summary>
	[SerializeField]
	private GameObject m_ClearDropPrefab;

	/// <summary>
	/// クリア演出.
	/// </summary>
	private ClearDropAnimation m_ClearDrop;
	#endregion

	/// <summary>
	/// ドロップ獲得演出中.
	/// </summary>
	private bool m_IsGetDropPlaying;
	/// <summary>
	/// This is also true while any pot-full animation in the info board is running, even after the
	/// drop flag has been cleared.
	/// </summary>
	public bool IsGetDropPlaying {
		get {
			if (m_DropInfoBoard != null && m_DropInfoBoard.IsPlayingPotFull()) {
				return true;
			}
			return m_IsGetDropPlaying;
		}
	}
	#endregion

	//----------------------------------------------------------------
	// 派生クラスで実装するメソッド.
	//----------------------------------------------------------------
	#region 派生クラスで実装するメソッド

	/// <summary>
	/// ボタンのオンオフを設定
	/// </summary>
	public override void SetEnableButton(bool flag)
	{
		if (m_DropInfoBoard != null) {
			m_DropInfoBoard.SetEnableButton(flag);
		}
	}
	#endregion

	//----------------------------------------------------------------
	// MonoBehaviourのイベント.
	//----------------------------------------------------------------
	#region MonoBehaviourのイベント

	/// <summary>
	/// スクリプトが有効になる前に呼び出されるメソッド.オブジェクト生成された直後に一回だけ呼ばれる.
	/// </summary>
	private void Awake()
	{
		// m_Transform, m_DefaultPosition and m_IsSelfDestroy belong to the base board; the
		// position is captured before PrepareSlide runs below.
		if(m_Transform != null) m_DefaultPosition = m_Transform.anchoredPosition;
		m_IsSelfDestroy = false;

		if (m_BoardInfoSrcPrefab != null) {
			GameObject infoObj = GameObject.Instantiate(m_BoardInfoSrcPrefab);
			// Passing false keeps the prefab's local layout relative to this board instead of its
			// world position.
			infoObj.transform.SetParent(m_Transform, false);
			m_DropInfoBoard = infoObj.GetComponent<DropInfoBoard>();
			if (m_DropInfoBoard != null) {
				// The info board's mode button reports back here so that this board's play-button
				// frames follow the new mode.
				m_DropInfoBoard.OnViewModeChangeCallback = this.OnViewModeChange;
			}
		}

		// When no drop event is active, both texts are set to empty.
		EventInfo eventInfo = EventInfoManager.GetInstance().GetActiveEventInfo(EventInfo.Type.Drop);
		if(m_DateText != null) {
			if(eventInfo != null) {
				m_DateText.text = eventInfo.GetActiveDateText();
			} else {
				m_DateText.text = string.Empty;
			}
		}
		if(m_ShortDetailText != null) {
			if(eventInfo != null) {
				// Random-drop stages use the short_detail_rnd text and all other stages use
				// short_detail.
				if (PuzzleStageSelectInfo.GetInstance().IsRandomDropStage) {
					m_ShortDetailText.text = EventDetailTextMasterData.GetMasterData(eventInfo.id).short_detail_rnd;
				} else {
					m_ShortDetailText.text = EventDetailTextMasterData.GetMasterData(eventInfo.id).short_detail;
				}
			} else {
				m_ShortDetailText.text = string.Empty;
			}
		}

		PrepareSlide();

		// The flag is set before SetViewMode because the info board's ChangeViewMode reapplies the
		// stored flag for the new mode.
		SetEnableButton(true);

		SetViewMode(DropViewer.ViewMode.Self, true);
	}

	/// <summary>
	/// 表示変更の競合を避けるための中継.(時間差で実行される場合があるので)
	/// </summary>
	private void OnViewModeChange(DropViewer.ViewMode mode)
	{
		// withBoard is false because DropInfoBoard.OnChangeViewMode calls its own ChangeViewMode
		// right after this callback, so the board would otherwise be changed twice.
		SetViewMode(mode, false);
	}

	/// <summary>
	/// 更新.
	/// </summary>
	private void Update()
	{
		//ドロップの獲得演出
		UpdateNextComp();
	}
	#endregion
		 
	//----------------------------------------------------------------
	// 表示設定.
	//----------------------------------------------------------------	
	#region 表示設定

	/// <summary>
	/// 表示モード設定
	/// </summary>
	public override void SetViewMode(DropViewer.ViewMode mode, bool withBoard)
	{
		if(m_ModeBackFrame != null) {
			// Only the frame whose index equals the mode's integer value is active, and every
			// other frame is hidden.
			for(int i = 0, max = m_ModeBackFrame.Length; i < max; i++) {
				if(m_ModeBackFrame[i] == null) continue;
				m_ModeBackFrame[i].SetActive( (i == (int)mode) );
			}
		}

		// Callers pass false when the info board has already switched, or will switch, its mode
		// itself.
		if(m_DropInfoBoard != null && withBoard == true) {
			m_DropInfoBoard.ChangeViewMode(mode);
		}
	}
	#endregion

	//----------------------------------------------------------------
	// レベル報酬関連.
	//----------------------------------------------------------------	
	#region レベル報酬関連

	/// <summary>
	/// リザルト表示用のデータで初期化
	/// </summary>
	public override void InitResultView(List<EventRewardInfo> compList, int addNum)
	{
		if (m_DropInfoBoard != null) {
			m_DropInfoBoard.InitResultView(compList, addNum);
		}
		// DropInfoBoard.InitResultView already forces Self mode on itself, so only the frames are
		// updated here.
		SetViewMode(DropViewer.ViewMode.Self, false);
	}

	/// <summary>
	/// ドロップアニメーション実行.
	/// </summary>
	public void PlayDropAnimation()
	{
		// The flag is set before the coroutine starts so that Update begins redrawing the gauge
		// from this frame on.
		m_IsGetDropPlaying = true;
		// The effect is instantiated once and reused by later calls. It is parented to the
		// EffectFrontArea canvas, not to this board.
		if(m_ClearDrop == null && m_ClearDropPrefab != null) {
			GameObject dropObj = GameObject.Instantiate(m_ClearDropPrefab) as GameObject;
			if(dropObj != null) {
				m_ClearDrop = dropObj.GetComponentInChildren<ClearDropAnimation>(true);
				CanvasOrderList.SetObjectParent(CanvasOrderList.CanvasKind.EffectFrontArea, dropObj.transform, false);
			}
		}
		StartCoroutine(DropAnimationCoroutine());
	}
	
	/// <summary>
	/// ドロップアニメコルーチン.
	/// </summary>
	private IEnumerator DropAnimationCoroutine()
	{
		//クリア演出
		if(m_ClearDrop == null) {
			//クリア演出が見つからないので、即終了
			CountUpEffect();
			// With no clear effect, the count-up starts at once, so the gauge still advances.
			OnDropEnd();
			yield break;
		}

		// A single WaitForEndOfFrame instance is reused for every yield in this coroutine.
		WaitForEndOfFrame wait = new WaitForEndOfFrame();
		//ドロップを飛ばすエフェクト開始
		m_ClearDrop.Play(CountUpEffect);

		//一呼吸おく
		yield return wait;
		// Two frame ends pass before IsPlayingAnim is checked for the first time.
		yield return wait;

		//飛ばしてるのを待つ
		while (m_ClearDrop.IsPlayingAnim == true) {
			// Waiting here does not clear the drop flag. OnDropAddEnd clears it after the count-up
			// that Play's callback started.
			yield return wait;
		}

		//ドロップ演出終了
		OnDropEnd();
	}

	/// <summary>
	/// ドロップ演出終了.
	/// </summary>
	private void OnDropEnd()
	{
	}

	/// <summary>
	/// CountUpエフェクト演出
	/// </summary>
	private void CountUpEffect()
	{
		//ゲージを増やすエフェクトに合わせて増やす.
		if(m_DropInfoBoard != null) {
			// OnDropAddEnd runs when the counter finishes, or at once when there is no info board.
			m_DropInfoBoard.PlayAddEffect(this.OnDropAddEnd);
		} else {
			OnDropAddEnd();
		}
	}

	/// <summary>
	/// ドロップゲージが増える演出が終わったら呼ばれる.
	/// </summary>
	private void OnDropAddEnd()
	{
		if(m_DropInfoBoard != null) {
			// The final redraw uses the real self drop total instead of the counter's displayed
			// value. CancelDrop then stops the per-frame redraw.
			m_DropInfoBoard.UpdateResultTargetView(DropViewer.GetDropNum(DropViewer.ViewMode.Self), false);
		}
		CancelDrop();
	}


	/// <summary>
	/// 次のコンプリートを見る
	/// </summary>
	private void UpdateNextComp()
	{
		if(this.m_IsGetDropPlaying == false) return;
		// Passing -1 makes UpdateResultTargetView read the counter's currently displayed number,
		// so the gauge follows the count-up frame by frame.
		m_DropInfoBoard.UpdateResultTargetView(-1, false);
	}
	
	/// <summary>
	/// コンプリートボードの更新をキャンセル.
	/// </summary>
	private void CancelDrop()
	{
		m_IsGetDropPlaying = false;
	}

	#endregion

	//----------------------------------------------------------------
	// ランキング報酬関連.
	//----------------------------------------------------------------	
	#region ランキング報酬関連

	/// <summary>
	/// 報酬と順位のランキングの情報を更新
	/// </summary>
	public override void UpdateRewardAndRankingInfomation()
	{
		// Only one fetch runs at a time. The reference is released by CancelConnection at the end
		// of the coroutine or on destroy.
		if(m_RewardAndRankingConnection != null) return;

		m_RewardAndRankingConnection = OnConnectRewardAndRanking();
		// The coroutine is run by AppSystemManager, not by this component, so OnDestroy must
		// unregister it explicitly.
		AppSystemManager.GetInstance().RegisterCoroutine(m_RewardAndRankingConnection);
	}
	
	/// <summary>
	/// 報酬情報の情報更新。通信を介さない。
	/// </summary>
	public override void UpdateRewardAndRankingInfomationWithoutConnection()
	{
		EventNextRewardInfo nextReward = EventInfoManager.GetInstance().GetEventNextReward();
		if (m_DropInfoBoard != null) {
			// List 0 feeds the friend-total view and list 1 the self view. Both receive the same
			// next-reward info, and ChangeViewMode later picks its group or single part.
			m_DropInfoBoard.InitViewInfo(DropViewer.ViewMode.FriendTotal, EventInfoManager.GetInstance().GetEventRewardList(AppDefine.EventType.Drop, 0), nextReward);
			m_DropInfoBoard.InitViewInfo(DropViewer.ViewMode.Self, EventInfoManager.GetInstance().GetEventRewardList(AppDefine.EventType.Drop, 1), nextReward);
			SetViewMode(DropViewer.ViewMode.Self, true);
		}
	}

	/// <summary>
	/// 通信のキャンセル.
	/// </summary>
	private void CancelConnection()
	{
		// IsExist is checked first so that teardown does not call GetInstance on a manager that no
		// longer exists. The reference is cleared in either case.
		if(AppSystemManager.IsExist == true && m_RewardAndRankingConnection != null) {
			AppSystemManager.GetInstance().UnRegisterCoroutine(m_RewardAndRankingConnection);
		}
		m_RewardAndRankingConnection = null;
	}

	/// <summary>
	/// 報酬と順位情報を通信を介して取得.
	/// </summary>
	private IEnumerator OnConnectRewardAndRanking()
	{
		//ランキング
		EventInfo info = EventInfoManager.GetInstance().GetActiveEventInfo(EventInfo.Type.Drop);
		int eventId = info.id;
		
		Connections connection = new Connections ();
		// The request is started here, and completion is detected by polling ApiDataManager.IsBusy
		// every CONNECTION_WAIT seconds.
		connection.FetchRewardAndMyRank (eventId);

		WaitForEndOfFrame wait = new WaitForEndOfFrame ();
		// 通信終了を待ってからタップ操作を受け付ける
		while (ApiDataManager.GetInstance().IsBusy) {
			yield return new WaitForSeconds (ApiDataManager.CONNECTION_WAIT);
		}

		// One more frame passes after the API is idle before the fetched data is read.
		yield return wait;
		
		EventNextRewardInfo nextReward = EventInfoManager.GetInstance().GetEventNextReward();
		if (m_DropInfoBoard != null) {
			// This is the same refresh as UpdateRewardAndRankingInfomationWithoutConnection, run
			// after the fetch has finished.
			m_DropInfoBoard.InitViewInfo(DropViewer.ViewMode.FriendTotal, EventInfoManager.GetInstance().GetEventRewardList(AppDefine.EventType.Drop, 0), nextReward);
			m_DropInfoBoard.InitViewInfo(DropViewer.ViewMode.Self, EventInfoManager.GetInstance().GetEventRewardList(AppDefine.EventType.Drop, 1), nextReward);
			SetViewMode(DropViewer.ViewMode.Self, true);
		}
		
		//通信の終了
		CancelConnection();
	}
	#endregion

	//----------------------------------------------------------------
	// インターフェース.
	//----------------------------------------------------------------	
	#region インターフェース

	public void ShowParticleEffect()
	{
		if (m_DropInfoBoard != null) {
			// This forwards to the info board, which applies it to every reward slot.
			m_DropInfoBoard.ShowParticleEffect();
		}
	}

	public void HideParticleEffect()
	{

		if (m_DropInfoBoard != null) {
			m_DropInfoBoard.HideParticleEffect();
		}
	}
	#endregion

	//----------------------------------------------------------------
	// PrivateMethod.
	//----------------------------------------------------------------	
	#region PrivateMethod
	#endregion

	
	// ==============================================================================================================
	// MonoBehaviour Events
	// ==============================================================================================================
	#region MonoBehaviour Events
	/// <summary>
	/// オブジェクトが破棄された時のイベント
	/// </summary>
	private void OnDestroy()
	{
		// The base cleanup runs first; then the pending fetch is unregistered and the per-frame
		// gauge redraw is stopped.
		base.OnDestroy();

		CancelConnection();

		CancelDrop();
	}
	#endregion

}
