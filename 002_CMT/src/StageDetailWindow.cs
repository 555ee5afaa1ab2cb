/*
 * Shows the details of the selected stage in a popup. Init hands off to the InitProcess coroutine,
 * which picks a difficulty frame, offsets the window for an event header and waits for the open
 * animation. It then fills, in order, the target score, quest name, drop or point header, mission
 * board, stars, high score, friend scores and main card. LoadCard and ChangeSuggestCard fill the
 * main and suggested card panels, and OnSetButton can make the suggested card the main card
 * through a server request and then reload it. The header board in m_DropCompBoard slides with
 * Open and Close and is torn down in OnDestroy, while MapUtils.isCheckGoToPuzzle is the shared
 * flag that turns the button handlers off during stage entry checks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class StageDetailWindow : PopupWindowBase {
	public class InitParameter : PopupWindowBase.BaseParameter {
		/// <summary>
		/// Key in the init dictionary whose value, cast to Action, becomes m_CallBack and replaces
		/// the default close-and-destroy in OnBackStageSelect.
		/// </summary>
		public const int CallBack = 2;
	}

	[SerializeField]
	private Transform m_MissionBoardParent;
	/// <summary>
	/// Mission board instance loaded in InitProcess for the stage's clear condition; it is
	/// destroyed and replaced on each init and destroyed in OnDestroy.
	/// </summary>
	private GameObject m_ViewMissionBoard;

	[SerializeField, Header("難易度別フレーム(0:通常,1:ハード)")]
	private StageDetailFrame[] m_WindowFrames;
	[SerializeField]
	private Image[] m_StarOnImage = new Image[3];

	[SerializeField]
	private NumberViewer m_HighScoreNumber;

	[SerializeField]
	private GameObject m_TargetScoreAreaParent;
	[SerializeField]
	private Text m_TargetScoreText;

	[SerializeField]
	private Transform m_FriendHighScoreViewParent;
	[SerializeField]
	private GameObject m_FriendHighScoreViewSrcPrefab;
	/// <summary>
	/// Kept so that the next init can destroy the previous friend high score view before making a
	/// new one.
	/// </summary>
	private GameObject m_FriendHighScoreView;

	[SerializeField]
	private GameObject m_DropHeaderSrcPrefab;
	/// <summary>
	/// Header board parented to the SystemWindow canvas; on a point stage SetupPointEventBoard
	/// stores _PointEventBoard here, so both fields then refer to one object.
	/// </summary>
	private DropCompBoard m_DropCompBoard;

	[SerializeField, Header("しずくヘッダー表示する場合のオフセットをかけるオブジェクト")]
	private Transform m_WindowOffsetParent;

	/// <summary>
	/// クエスト表示用
	/// </summary>
	[SerializeField]
	private GameObject m_QuestArea;
	[SerializeField]
	private Text m_QuestText;

	/// <summary>
	/// カード
	/// </summary>
	[SerializeField]
	private CardRenderer m_CardRenderer;
	/// <summary>
	/// Id of the card now loaded into m_CharaData; 0 means none, and LoadCard returns at once when
	/// asked for this same id.
	/// </summary>
	protected int m_CardId = 0;
	/// <summary>
	/// best_chara_id from the selected stage's master record, the card offered as a replacement.
	/// </summary>
	protected int m_suggestCardid = 0;
	/// <summary>
	/// OnSetButton and ChangeSuggestCard treat a CardId of 0 or less here as a card the user does
	/// not hold.
	/// </summary>
	protected UserCardData m_suggestCard;
	protected CharaDataPack m_CharaData = new CharaDataPack();
	/// <summary>
	/// Special-skill data for the selected event, fetched in SetSuggestCard and read by
	/// SortSuggestCard.
	/// </summary>
	private SpecialSkillManager.EventGroup m_evSpSkillData = null;
	/// <summary>
	/// サムネイル
	/// </summary>
	private ThumbnailLoader m_ThumbnailLoader;
	[SerializeField]
	private AppImage m_CardImage;
	[SerializeField]
	private Image m_SetButtonNonActive;

	[SerializeField]
	private Text m_MainCardName;
	[SerializeField]
	private SkillLevelPlate m_MainCardSkillLevel;
	[SerializeField]
	private Text m_MainCardSkillText;
	[SerializeField]
	private Text m_SuggestCardName;
	[SerializeField]
	private SkillLevelPlate m_SuggestCardSkillLevel;
	[SerializeField]
	private Text m_SuggestCardSkillText;
	[SerializeField]
	private GameObject m_SuggestSetActiveText;
	[SerializeField]
	private Text m_suggestSetInactiveButton;

	/// <summary>
	/// コールバック
	/// </summary>
	private Action m_CallBack = null;

	/// <summary>
	/// Set by CheckGoToPuzzle to isLackLife when stage entry is refused; cleared on Awake, on each
	/// Open and at the start of each check.
	/// </summary>
	private bool m_PurchaseLife = false;

	[SerializeField]
	private GameObject _PointEventBoardPrefab = null;
	/// <summary>
	/// Created once and reused; SetupPointEventBoard also puts it in m_DropCompBoard so Open, Close
	/// and OnDestroy act on it.
	/// </summary>
	private PointEventBoard _PointEventBoard = null;

	/// <summary>
	/// Looked up from the open point event only while it is 0, then kept for later Setup calls,
	/// including OnDropEventDataFetch.
	/// </summary>
	private int _EventId = 0;

	#region MonoBehaviour

	protected override void Awake() {
		m_PurchaseLife = false;
		base.Awake();
	}

	protected override void OnDestroy() {
		if (m_ViewMissionBoard != null) {
			GameObject.Destroy(m_ViewMissionBoard);
		}
		m_ViewMissionBoard = null;

		// The header sits under the SystemWindow canvas rather than under this window, so it is
		// slid out and removed here explicitly.
		if (m_DropCompBoard != null) {
			m_DropCompBoard.SlideOutAndSelfDestroy();
		}
		m_DropCompBoard = null;

		if (m_CardRenderer != null) {
			m_CardRenderer.Reset();
		}
		// Releasing the character data and resetting m_CardId to 0 means the next LoadCard reloads
		// even the same card.
		m_CharaData.Release();
		m_CardId = 0;

		if (m_CardImage != null) {
			m_CardImage.SetSprite(null);
		}
		base.OnDestroy();
	}
	#endregion

	/// <summary>
	/// 初期化
	/// </summary>
	public override void Init(Dictionary<int, object> initData) {
		base.Init(initData);
		// A pooled window's new stage opens as a first open: InitProcess, not Open, slides its header in.
		mInitFlag = false;

		// Any other type stored under this key makes the cast throw.
		if (initData != null && initData.ContainsKey(InitParameter.CallBack)) {
			m_CallBack = (Action)initData[InitParameter.CallBack];
		}

		SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().RegisterCoroutine(InitProcess());
	}

	/// <summary>
	/// ドロップイベントのダウンロードが終了したときに呼び出される
	/// </summary>
	public void OnDropEventDataFetch() {
		// Both boards refresh from data already fetched; on a point stage the two references are
		// the same board, so it is set up through both.
		if (m_DropCompBoard != null) {
			m_DropCompBoard.UpdateRewardAndRankingInfomationWithoutConnection();
		}

		if (_PointEventBoard != null) {
			_PointEventBoard.Setup(_EventId);
		}
	}

	/// <summary>
	/// ウィンドウのオフセットをずらす
	/// </summary>
	private void ShiftFramePosition(int posY) {
		// Without an offset parent the window stays where the layout puts it.
		if (m_WindowOffsetParent == null)
			return;

		Vector3 pos = m_WindowOffsetParent.localPosition;
		// Only y is replaced; the x and z of the local position are kept.
		pos.y = posY;
		m_WindowOffsetParent.localPosition = pos;
	}

	/// <summary>
	/// 子複数のコルーチンを呼んで初期化処理を待つ
	/// </summary>
	private IEnumerator InitProcess() {
		var wait = new WaitForEndOfFrame();
		// mPoolFlag is refreshed on each init from whether the manager pools StageDetail windows.
		mPoolFlag = SingletonMonoBehaviour<PopupWindowManager>.GetInstance().IsPool(PopupWindowManager.PopupKind.StageDetail);
		StageData sData = GetStageData();
		//難易度別のフレーム
		SetWindowFrame(StageMasterData.GetData(sData.EventType, sData.EventId, sData.StageId).difficulty);
		yield return wait;

		//しずくアニメ分オフセット
		if (IsEnableEventHeader()) {
			// Drop, event and point stages all get the -160 offset, from IsEnableEventHeader.
			ShiftFramePosition(-160);
		}
		else {
			ShiftFramePosition(0);
		}

		//再生待ち
		while (mAnimationFlag) {
			yield return wait;
		}

		//クリア条件
		if (sData.ClearCondition == PuzzleSetting.ClearCondition.DeleteObject) {
			if (m_TargetScoreAreaParent != null) {
				m_TargetScoreAreaParent.SetActive(false);
			}
		}
		else if (m_TargetScoreText != null) {
			if (sData.ClearTargetScores != null && sData.ClearTargetScores.Length > 0) {
				m_TargetScoreText.text = sData.ClearTargetScores[0].ToString();
				if (m_TargetScoreAreaParent != null) {
					m_TargetScoreAreaParent.SetActive(true);
				}
			}
			else if (m_TargetScoreAreaParent != null) {
				m_TargetScoreAreaParent.SetActive(false);
			}
			else {
				m_TargetScoreText.text = "0";
			}
		}

		//クエスト名(特殊イベント以外)
		if (m_QuestArea != null) {
			// The quest name shows only for Normal, Drop and Point events, read from the same
			// stage master record that is used for the frame.
			if (sData.EventType == AppDefine.EventType.Normal
				|| sData.EventType == AppDefine.EventType.Drop
				|| sData.EventType == AppDefine.EventType.Point) {
				m_QuestArea.SetActive(true);
				if (m_QuestText != null) {
					var status = StageMasterData.GetData(sData.EventType, sData.EventId, sData.StageId);
					m_QuestText.text = status.quest_name;
				}
			}
			else {
				m_QuestArea.SetActive(false);
			}
			yield return wait;
		}

		//しずくかしずくガチャ取得状況
		if (SingletonBase<PuzzleStageSelectInfo>.GetInstance().IsDropStage
			&& m_DropHeaderSrcPrefab != null) {
			// After a half-second delay the header is placed in the SystemWindow canvas, moved off
			// screen, made untouchable, refreshed without a network call and then slid in.
			yield return new WaitForSeconds(0.5f);
			// A drop board is reused if it already exists, so a pooled window does not stack a second
			// header; the point board that a point stage left in the field is no drop header.
			if (m_DropCompBoard == null || m_DropCompBoard == _PointEventBoard) {
				var obj = GameObject.Instantiate(m_DropHeaderSrcPrefab) as GameObject;
				m_DropCompBoard = obj.GetComponent<DropCompBoard>();
			}
			CanvasOrderList.SetObjectParent(CanvasOrderList.CanvasKind.SystemWindow, m_DropCompBoard.gameObject.transform, false);
			m_DropCompBoard.ScreenOut();
			m_DropCompBoard.SetEnableButton(false);
			m_DropCompBoard.UpdateRewardAndRankingInfomationWithoutConnection();
			m_DropCompBoard.Slide(true);
			yield return wait;
		}
		else if (SingletonBase<PuzzleStageSelectInfo>.GetInstance().IsPointStage){
			yield return new WaitForSeconds(0.5f);
			SetupPointEventBoard();
			if (m_DropCompBoard != null) {
				m_DropCompBoard.Slide(true);
			}
			yield return wait;
		}


		// The mission board is loaded again on each init, as a pooled window may show a stage of
		// another clear condition.
		if (m_ViewMissionBoard != null) {
			GameObject.Destroy(m_ViewMissionBoard);
		}
		m_ViewMissionBoard = MissionBoardLoader.Load(sData.ClearCondition);
		if (m_ViewMissionBoard != null) {
			m_ViewMissionBoard.transform.SetParent(m_MissionBoardParent, false);

			MissionBoard mBoard = m_ViewMissionBoard.GetComponent<MissionBoard>();
			if (mBoard != null) {
				mBoard.Initialize(sData.ClearTargetDatas);
				mBoard.ChangeLayer(CanvasOrderList.CanvasKind.SystemWindow);
				mBoard.ParentFit(m_MissionBoardParent as RectTransform);
			}
		}
		yield return wait;


		//starを表示
		if (m_StarOnImage != null) {
			// With starNum 2 and three images, images 0 and 1 are enabled and image 2 is disabled;
			// null entries are skipped.
			var starNum = StageList.GetInstance().GetStageStarNum(sData.EventType, sData.EventId, sData.StageId);
			for (int i = 0, size = m_StarOnImage.Length; i < size; i++) {
				if (m_StarOnImage[i] == null) {
					continue;
				}
				m_StarOnImage[i].enabled = (starNum > i);
			}
			yield return wait;
		}


		//自己ベストスコア
		if (m_HighScoreNumber != null) {
			m_HighScoreNumber.SetValue(StageList.GetInstance().GetStageHighScore(sData.EventType, sData.EventId, sData.StageId));
			yield return null; // こうしないと左側に0がつく
		}

		//フレンドハイスコア
		if (m_FriendHighScoreViewSrcPrefab != null) {
			//失敗したプレイならハイスコアが0のはず
			// A pooled window is initialised again for each stage, so the last init's view goes first.
			if (m_FriendHighScoreView != null) {
				GameObject.Destroy(m_FriendHighScoreView);
			}
			var obj = m_FriendHighScoreView = GameObject.Instantiate(m_FriendHighScoreViewSrcPrefab) as GameObject;
			if (m_FriendHighScoreViewParent != null) {
				obj.transform.SetParent(m_FriendHighScoreViewParent, false);
			}

			var view = obj.GetComponent<FriendHighScoreView>();
			if (view != null) {
				view.Show(sData.EventType, sData.EventId, sData.StageId, true);
			}
			yield return wait;
		}



		//設定しているカード
		yield return new WaitForSeconds(0.5f);
		// If the lookup returns a record for another id, a UserCardData is built from cardId with
		// default arguments instead.
		var cardId = SingletonMonoBehaviour<GamePlayData>.GetInstance().Player.GetMainCardId();
		var cardData = UserCardData.GetUserCardData(cardId);

		if (cardData.card_id != cardId) {
			cardData = new UserCardData(cardId, 0, false, 0);
		}

		// m_IsPrepared stays false while LoadCard runs and is set again when it ends; with an id
		// of 0 or less no card is loaded.
		if (cardId > 0) {
			m_IsPrepared = false;
			SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().RegisterCoroutine(this.LoadCard(cardId, cardData));
		}
		// The suggestion is worked out whether or not a main card load was started.
		SetSuggestCard();
	}

	/// <summary>
	/// 演出タイプに従ったイベント情報を表示する必要があるか
	/// </summary>
	private bool IsEnableEventHeader() {
		if (SingletonBase<PuzzleStageSelectInfo>.GetInstance().IsDropStage
			|| SingletonBase<PuzzleStageSelectInfo>.GetInstance().IsEventStage
			|| SingletonBase<PuzzleStageSelectInfo>.GetInstance().IsPointStage
			) {
			return true;
		}

		return false;
	}

	/// <summary>
	/// 詳細を見るステージのデータを返す
	/// </summary>
	protected virtual StageData GetStageData() {
		return SingletonBase<PuzzleStageSelectInfo>.GetInstance().SelectStageData;
	}

	/// <summary>
	/// ステージ詳細画面のフレームをセット
	/// </summary>
	/// <param name="difficulty"> ステージ難易度 </param>
	protected virtual void SetWindowFrame(int difficulty) {
		StageDetailFrame currentFrame = null;
		if (m_WindowFrames != null && m_WindowFrames.Length > 0) {
			// Difficulty is one-based: 2 with two frames selects index 1, while 0 or below clamps
			// to index 0, and a value past the array (e.g. 3 with two frames) falls back to index
			// 0; only the chosen frame is made visible and gets the title.
			difficulty--;
			if (difficulty < 0) {
				difficulty = 0;
			}

			int size = m_WindowFrames.Length;
			if (size <= difficulty) {
				difficulty = 0;
			}

			currentFrame = m_WindowFrames[difficulty];
			for (int i = 0; i < size; i++) {
				if (m_WindowFrames[i] == null) {
					continue;
				}
				m_WindowFrames[i].SetVisible(i == difficulty);
			}
		}

		if (currentFrame != null) {
			currentFrame.SetStageTitle(SingletonBase<PuzzleStageSelectInfo>.GetInstance().GetSelectStageName());
		}
	}

	/// <summary>
	/// 開く
	/// </summary>
	public override void Open(bool isFast = false) {
		m_PurchaseLife = false;
		// Only a window opened again after its init's open slides its header back in; on the open
		// after an init, InitProcess does this.
		if (mInitFlag && m_DropCompBoard != null) {
			m_DropCompBoard.Slide(true);
		}

		base.Open(isFast);
	}

	/// <summary>
	/// 閉じる
	/// </summary>
	public override void Close(bool isFast = false) {
		// The header board slides out together with the window, when there is one.
		if (m_DropCompBoard != null) {
			m_DropCompBoard.Slide(false);
		}

		base.Close(isFast);
	}

	/// <summary>
	/// ステージ遷移処理が入る前に、ライフを購入しているか判定して購入していれば購入するように命令する
	/// </summary>
	protected virtual bool CheckGoToPuzzle(bool isLackLife) {
		// While a check is already running, this returns true at once without checking again.
		if (MapUtils.isCheckGoToPuzzle) {
			return true;
		}

		// The flag is set before MapUtils.CheckGoToPuzzle runs, which turns off the handlers that
		// test it; it is cleared here only when entry is refused. The lambda shows the particle
		// effect when the header is a DropEventBoard.
		MapUtils.isCheckGoToPuzzle = true;
		m_PurchaseLife = false;
		var dropEB = m_DropCompBoard as DropEventBoard;
		if (!MapUtils.CheckGoToPuzzle(isLackLife, null, null, () => {
			if (dropEB != null) {
				dropEB.ShowParticleEffect();
			}
		})) {
			// When entry is refused, m_PurchaseLife records isLackLife and the drop board's
			// particles are hidden.
			m_PurchaseLife = isLackLife;
			MapUtils.isCheckGoToPuzzle = false;
			if (dropEB != null) {
				dropEB.HideParticleEffect();
			}
			return false;
		}

		return true;
	}

	/// <summary>
	/// ★獲得条件確認ダイアログ
	/// </summary>
	public void OnOpenStarDetail() {
		//アニメーション中は無効
		if (SingletonMonoBehaviour<PopupWindowManager>.GetInstance().IsAnimationAnyWindow()) {
			return;
		}

		//マップ遷移時は無効
		if (MapUtils.isCheckGoToPuzzle) {
			return;
		}

		//フェードしてたら無効
		if (SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().IsPlaySceneFade()) {
			return;
		}

		SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PushWindow(PopupWindowManager.PopupKind.StarDetail);
	}


	/// <summary>
	/// ステージ開始判定
	/// </summary>
	public virtual void OnStageStart() {
		if (CheckGoToPuzzle(true)) {
			// こっちはオーバーライドして使う
		}
	}

	/// <summary>
	/// もどる
	/// </summary>
	public void OnBackStageSelect() {
		//マップ遷移中
		if (MapUtils.isCheckGoToPuzzle) {
			return;
		}

		//手動イベント以外ならステージ選択情報をリセット
		if (!SingletonBase<PuzzleStageSelectInfo>.GetInstance().IsEventStage) {
			SingletonBase<PuzzleStageSelectInfo>.GetInstance().SetSelectNewNormalStage();
		}

		//コールバックがあるならコールバックを実行
		if (m_CallBack != null) {
			m_CallBack();
		}
		else {
			//無いならセルフダウン
			CloseAndDestroy();
		}
	}

	/// <summary>
	/// カードをロードする
	/// </summary>
	protected virtual IEnumerator LoadCard(int cardId, UserCardData userCardData) {
		//セット済み
		if (m_CardId == cardId) {
			m_IsPrepared = true;
			yield break;
		}

		// The loading overlay stays up until the end of this coroutine.
		LoadingCanvas.SetVisible(LoadingCanvas.ViewType.Loading, true);

		m_CharaData.Release();
		// m_CardId is updated before the load, so a second call with this id during the load
		// returns at once.
		m_CardId = cardId;
		yield return null;

		//Unity::TextureのグラボメモリにDMAされるまで待つ必要がある
		m_CharaData.Load(userCardData, true);
		while (m_CharaData.IsLoading) {
			yield return null;
		}

		//ロードしたカードデータをセット
		if (m_CharaData.CharaId > 0) {
			// The renderer is set only when the loaded data has a positive CharaId.
			if (m_CardRenderer != null) {
				m_CardRenderer.Set(m_CharaData, false);
			}
			yield return new WaitForEndOfFrame();
		}


		// Name, skill level, rarity and skill text come from the card master for m_CardId; a
		// master CardId of 0 or less leaves the labels as they were.
		var cmd = CardMasterData.GetMasterData(m_CardId);
		if (cmd.CardId > 0) {
			if (m_MainCardName != null) {
				m_MainCardName.text = cmd.CharaName;
			}
			if (m_MainCardSkillLevel != null) {
				m_MainCardSkillLevel.SetSkillLevel(userCardData.GetSkillLevel());
				m_MainCardSkillLevel.SetRarity(cmd.Rare);
			}
			if (m_MainCardSkillText != null) {
				m_MainCardSkillText.text = cmd.GetSkillMasterData().SkillDiscription;
			}
		}

		m_IsPrepared = true;
		LoadingCanvas.SetVisible(LoadingCanvas.ViewType.Loading, false);
	}

	/// <summary>
	/// スキル優先順位にてセットカードを1つ提案する
	/// </summary>
	public void SetSuggestCard() {
		// 1.特技優先
		m_evSpSkillData = SingletonBase<SpecialSkillManager>.GetInstance().GetEventSpecialSkillDatas(SingletonBase<PuzzleStageSelectInfo>.GetInstance().SelectEventId);
		SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().RegisterCoroutine(ChangeSuggestCard());
	}

	/// <summary>
	/// 変更カードの提案
	/// </summary>
	private IEnumerator ChangeSuggestCard() {
		var wait = new WaitForEndOfFrame();
		// With no user cards, nothing is suggested and the panel keeps its previous content.
		if (UserCardData.UserCardDataList == null || UserCardData.UserCardDataList.Count <= 0) {
			yield break;
		}

		//サイト側の機能追加対応までボタンの連打は許可しない
		ExclusionButton.SetAllTouchEnable(false);

		// 選択中のステージで最も良かった選択カードのIdを参照する
		m_suggestCardid = StageMasterData.GetData(
			SingletonBase<PuzzleStageSelectInfo>.GetInstance().SelectEventType,
			SingletonBase<PuzzleStageSelectInfo>.GetInstance().SelectEventId,
			SingletonBase<PuzzleStageSelectInfo>.GetInstance().SelectStageId).best_chara_id;

		m_suggestCard = UserCardData.GetUserCardData(m_suggestCardid);

		//重くなるので1fずらす
		yield return wait;

		// Touch input stays off from before the stage lookup until one frame has passed.
		ExclusionButton.SetAllTouchEnable(true);

		// The thumbnail loader is created once per window and bound to m_CardImage.
		if (m_ThumbnailLoader == null) {
			m_ThumbnailLoader = new ThumbnailLoader();
			m_ThumbnailLoader.SetTarget(m_CardImage);
		}

		m_ThumbnailLoader.LoadThumbnail(AppDefine.PresentKind.Card, AppDefine.ItemCategory.None, m_suggestCardid, false);

		var cmd = CardMasterData.GetMasterData(m_suggestCardid);
		if (cmd.CardId > 0) {
			if (m_SuggestCardName != null) {
				m_SuggestCardName.text = cmd.CharaName;
			}
			if (m_SuggestCardSkillLevel != null) {
				// The skill level plate shows only when the user holds the suggested card, i.e.
				// its CardId is above 0.
				if (m_suggestCard.CardId > 0) {
					m_SuggestCardSkillLevel.gameObject.SetActive(true);
					m_SuggestCardSkillLevel.SetSkillLevel(m_suggestCard.GetSkillLevel());
					m_SuggestCardSkillLevel.SetRarity(cmd.Rare);
				}
				else {
					m_SuggestCardSkillLevel.gameObject.SetActive(false);
				}
			}
			if (m_SuggestCardSkillText != null) {
				m_SuggestCardSkillText.text = cmd.GetSkillMasterData().SkillDiscription;
			}
		}

		//セットボタン先行対応
		if (m_CardId != m_suggestCard.CardId) {
			if (m_SetButtonNonActive != null) {
				m_SetButtonNonActive.gameObject.SetActive(false);
			}
			if (m_SuggestSetActiveText != null) {
				m_SuggestSetActiveText.SetActive(true);
			}
			if (m_suggestSetInactiveButton != null) {
				m_suggestSetInactiveButton.gameObject.SetActive(false);
			}
		}
		else {
			if (m_SetButtonNonActive != null) {
				m_SetButtonNonActive.gameObject.SetActive(true);
			}

			if (m_SuggestSetActiveText != null) {
				m_SuggestSetActiveText.SetActive(false);
			}

			if (m_suggestSetInactiveButton != null) {
				m_suggestSetInactiveButton.gameObject.SetActive(true);
			}


		}
	}

	/// <summary>
	/// スキル優先評価ソーティング用
	/// </summary>
	private int SortSuggestCard(UserCardData c1, UserCardData c2) {

		// Order: cards with the event special skill first, then higher skill level, then higher
		// rarity, then lower CardId. Example: levels 3 and 5 give 5 - 3 = 2, so the level-5 card
		// sorts first.
		if (m_evSpSkillData != null) {
			bool skill_judge1 = m_evSpSkillData.IsHaveSpecialSkill(c1.CardId);
			bool skill_judge2 = m_evSpSkillData.IsHaveSpecialSkill(c2.CardId);
			if (skill_judge1 != skill_judge2) {
				if (skill_judge1) {
					return -1;
				}
				else {
					return 1;
				}
			}
		}


		var level = c1.GetSkillLevel();
		var nextLevel = c2.GetSkillLevel();
		if (level != nextLevel) {
			return nextLevel - level;
		}


		var rank = (int)c1.Rarity;
		var nextRank = (int)c2.Rarity;
		if (rank != nextRank) {
			return nextRank - rank;
		}

		return c1.CardId - c2.CardId;
	}

	/// <summary>
	/// セットボタン
	/// </summary>
	public void OnSetButton() {
		//サーバーと同じデータの場合何もしない
		if (m_CardId == m_suggestCard.CardId) {
			return;
		}

		//アニメーション中は無効
		if (SingletonMonoBehaviour<PopupWindowManager>.GetInstance().IsAnimationAnyWindow()) {
			return;
		}

		//マップ遷移時は無効
		if (MapUtils.isCheckGoToPuzzle) {
			return;
		}

		//フェードしてたら無効
		if (SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().IsPlaySceneFade()) {
			return;
		}
		//変更提案カードが持ってなくクラフトで作ったキャラクターの場合はカード一覧へ飛ばす
		if (m_suggestCard.CardId > 0) {
			StartCoroutine(SetMainCard());
		}
		else {
			// TempInitParam is a shared dictionary, so it is cleared before the suggested id is
			// added.
			PopupWindowManager.TempInitParam.Clear();
			PopupWindowManager.TempInitParam.Add(2, m_suggestCardid);
			SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PushWindow(PopupWindowManager.PopupKind.Recommend, PopupWindowManager.TempInitParam);
		}

	}

	/// <summary>
	/// 変更カードをメインカードにセットして変更する
	/// </summary>
	private IEnumerator SetMainCard() {
		var wait = new WaitForEndOfFrame();
		if (m_suggestCard.CardId > 0) {
			var connection = new Connections();
			// The request is sent and ApiDataManager is polled until idle; only on packet success
			// is the new main_id written into the local player data.
			int packetNumber = connection.UpdateCharacterMain(m_suggestCard.CardId);
			// A negative packet number skips the wait and the local update.
			if (packetNumber >= 0) {
				while (SingletonMonoBehaviour<ApiDataManager>.GetInstance().IsBusy) {
					yield return new WaitForSeconds(ApiDataManager.CONNECTION_WAIT);
				}
				yield return wait;

				if (HTTP.PacketSuccession(packetNumber)) {
					var player = SingletonMonoBehaviour<GamePlayData>.GetInstance().Player.GetMainCard();
					if (player != null) {
						player.main_id = m_suggestCard.CardId;
						SingletonMonoBehaviour<GamePlayData>.GetInstance().UpdateApiData(ApiDataType.main_card, player);
					}
				}
			}
		}

		// The panel reloads from local card data, with the same fallback to a default UserCardData
		// as in InitProcess.
		var cardData = UserCardData.GetUserCardData(m_suggestCard.CardId);
		if (cardData.card_id != m_suggestCard.CardId) {
			cardData = new UserCardData(m_suggestCard.CardId, 0, false, 0);
		}

		if (m_suggestCard.CardId > 0) {
			m_IsPrepared = false;
			StartCoroutine(this.LoadCard(m_suggestCard.CardId, cardData));
		}
		// The buttons then switch to the already-set state.
		if (m_SetButtonNonActive != null) {
			m_SetButtonNonActive.gameObject.SetActive(true);
		}

		if (m_SuggestSetActiveText != null) {
			m_SuggestSetActiveText.SetActive(false);
		}

		if (m_suggestSetInactiveButton != null) {
			m_suggestSetInactiveButton.gameObject.SetActive(true);
		}

	}

	/// <summary>
	/// メインカードの詳細を見る
	/// </summary>
	public void OnMainCardDetail() {
		//アニメーション中は無効
		if (SingletonMonoBehaviour<PopupWindowManager>.GetInstance().IsAnimationAnyWindow()) {
			return;
		}

		//マップ遷移時は無効
		if (MapUtils.isCheckGoToPuzzle) {
			return;
		}

		//フェードしてたら無効
		if (SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().IsPlaySceneFade()) {
			return;
		}

		ShowCardDetail(m_CardId);
	}

	/// <summary>
	/// 変更カードの詳細を見る
	/// </summary>
	public void OnSuggestCardDetail() {
		//アニメーション中は無効
		if (SingletonMonoBehaviour<PopupWindowManager>.GetInstance().IsAnimationAnyWindow()) {
			return;
		}

		//マップ遷移時は無効
		if (MapUtils.isCheckGoToPuzzle) {
			return;
		}

		//フェードしてたら無効
		if (SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().IsPlaySceneFade()) {
			return;
		}

		ShowCardDetail(m_suggestCardid);
	}

	/// <summary>
	/// 設定カードの詳細を見る
	/// </summary>
	public void ShowCardDetail(int card_id) {
		// Ids of 0 or less open no detail window.
		if (card_id <= 0) {
			return;
		}

		PopupWindowManager.TempInitParam.Clear();
		PopupWindowManager.TempInitParam.Add(2, card_id);
		PopupWindowManager.TempInitParam.Add(4, true);
		SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PushWindow(PopupWindowManager.PopupKind.CardDetail, PopupWindowManager.TempInitParam);
	}

	/// <summary>
	/// Creates the point board once, puts it in the SystemWindow canvas, sets it up with the open
	/// point event's id and makes it the header board.
	/// </summary>
	private void SetupPointEventBoard() {
		if (_PointEventBoardPrefab == null) {
			return;
		}

		if (_PointEventBoard == null) {
			var obj = GameObject.Instantiate(_PointEventBoardPrefab) as GameObject;
			_PointEventBoard = obj.GetComponent<PointEventBoard>();
		}
		CanvasOrderList.SetObjectParent(CanvasOrderList.CanvasKind.SystemWindow, _PointEventBoard.gameObject.transform, false);

		// If no point event is open, _EventId stays 0 and the lookup runs again on the next call.
		if (_EventId == 0) {
			var activePointInfo = SingletonBase<EventInfoManager>.GetInstance().GetOpenEventInfo(EventInfo.Type.Point);
			if (activePointInfo != null && activePointInfo.m_EventInfo != null) {
				_EventId = activePointInfo.m_EventInfo.id;
			}
		}

		_PointEventBoard.Setup(_EventId);
		m_DropCompBoard = _PointEventBoard;
		// The board starts off screen; InitProcess slides it in.
		m_DropCompBoard.ScreenOut();
	}
}
