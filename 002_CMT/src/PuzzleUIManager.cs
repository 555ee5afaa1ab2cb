/*
 * Runs the puzzle screen's UI layer. It collects the score, move, combo, item, mission and boss
 * views in PrepareManager, which is called at the start of LoadUI. LoadUI then loads and
 * composites the board background, prepares the cut-ins and skill glow animators. After that, game
 * code calls into it to change moves and score (feeding the obstacle gauge as well), to advance
 * mission targets, and to drive the boss, skill and game-over warning effects. Mission updates go
 * to whichever condition MissionView.CurrentMission names, and a sticky target-error flag stops
 * them all. Several methods use the cached views directly, so LoadUI must have run before they are
 * called.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PuzzleUIManager : SingletonMonoBehaviour<PuzzleUIManager>
{
	PuzzleItemView m_ItemView;
	ComboView m_ComboView;
	ScoreView m_ScoreView;
	/// <summary>
	/// Every score passed through AddScore or AddBonusScore is also added here. When the field is
	/// unassigned, the gauge is skipped.
	/// </summary>
	[SerializeField] ObstacleSpownGauge obstacleGauge;
	MoveView m_MoveView;
	/// <summary>
	/// PrepareManager sets this to 0. AllowedToElapseTurn adds one on every call, even when a free
	/// replace skips SubMove. For example, one normal turn plus one free turn lowers the move count
	/// by 1 but raises this counter by 2.
	/// </summary>
	int m_ElapsedTurn;

	MissionView m_MissionView;
	/// <summary>
	/// Only TargetErrorByForceDelete sets this, and only PrepareManager clears it. While it is
	/// true, every Update*Mission method returns false and SubValueOfMission ignores its input.
	/// </summary>
	bool m_IsMissionTargetError;

	//スキルUI
	ScoreUpView m_ScoreUpView;
	[SerializeField] PuzzlePartyViewBase m_PartyView;
	VillainsAttackView m_VillainsView;
	[SerializeField] protected ExclusionButton	m_OptionButton;
	[SerializeField] protected SkillButton		m_SkillButton;
	[SerializeField] PuzzleTopViewArea			m_CharaViewArea;
	[SerializeField] CardTouchButton			m_CardTouchButton;
	/// <summary>
	/// At the end of LoadUI this value is handed to the card touch button as its long-press time
	/// before the option window opens.
	/// </summary>
	[SerializeField] int						m_WindowOpenLongPressTime;
	/// <summary>
	/// This is non-null only while a warning effect instance exists. PlayBrier creates it, and
	/// OnEndBrier destroys it and sets the field back to null.
	/// </summary>
	MecanimAnimation							m_BrierGameOverEffect;

	[SerializeField][Header("盤面背景表示オブジェクトの親")]
	Transform m_BackImageParent = null;

	[SerializeField][Header("スキル発動可能時盤面演出の親")]
	Transform m_SkillReadyParent = null;
	[SerializeField][Header("スキル発動可能時カード演出の親")]
	Transform m_SkillReadyOnCardParent = null;
	[SerializeField][Header("スキルMAX時の演出制御")]
	SkillGaugeMaxAnimator m_SkillMaxAnimator = null;
	[SerializeField][Header("スキル失敗時の演出制御")]
	GameObject m_SkillMissSrcPrefab = null;

	//盤面THIN：アニメ再生制御 更新処理で参照する
	SkillReadyAnimator m_SkillReadyAnimator = null;
	/// <summary>
	/// LoadUI sets this only on non-villain stages. Later code checks it for null before touching
	/// either card glow handle.
	/// </summary>
	SkillReadyAnimator m_SkillReadyOnCardAnimator = null;
	/// <summary>
	/// This is the Animator on the same object as m_SkillReadyOnCardAnimator. It is driven directly
	/// through the state hashes below.
	/// </summary>
	Animator _skillReadyOnCardAnimator = null;

	/// <summary>
	/// The state hashes are computed once per instance, so Animator.Play never has to hash the
	/// state names per call.
	/// </summary>
	readonly int AnimStateSkillCardPlay = Animator.StringToHash("SkillReadyFrameFlashStart");
	readonly int AnimStateSkillCardEnd = Animator.StringToHash("SkillReadyFrameFlashEnd");

	[SerializeField][Header("盤面背景合成関連")]
	GameObject[] m_HideObject = null;
	[SerializeField] GameObject m_Back2DSynthObject = null;
	[SerializeField] GameObject m_Back2DObject = null;
	[SerializeField] Camera m_BackImageCamera = null;

	[Header("スキルフェード")]
	[SerializeField]
	private float _skillBackgroundFadeinTime=1f;
	[SerializeField]
	private float _skillBackgroundFadeoutTime=1f;


	/// <summary>
	/// Once true, it stays true for this instance, so PlayFirstTurn plays its effect at most once.
	/// </summary>
	bool m_IsVillainsFistTurn = false;  //!< 盤面操作後の攻撃を行う

	/// <summary>
	/// These two flags make each show/hide pair idempotent: a repeated show, or a hide without a
	/// prior show, returns early.
	/// </summary>
	bool m_IsSkillReadyView;//!< スキル演出 盤面上
	bool m_IsSkillUseView;  //!< スキル演出 キャラカード付近		
	bool m_IsChangeCharaBg; //!< スキル演出からデフォルトに変化中	

	public ObstacleSpownGauge GetObstacleSpownGauge(){
		return obstacleGauge;
	}

	//ターン経過数
	public int ElapsedTurn
	{
		get { return m_ElapsedTurn; }
	}

	//ミッションのターゲット設定エラー
	public bool IsMissionTargetError
	{
		get { return m_IsMissionTargetError; }
	}

	//オプション起動中
	public bool IsActiveOption
	{
		get
		{
			// A missing option button counts as no option window being active.
			if (m_OptionButton == null) return false;
			return m_OptionButton.IsActive;
		}
	}

	//キャラ表示 エリア
	public PuzzleTopViewArea CharaViewArea
	{
		get { return m_CharaViewArea; }
	}


	/// <summary>
	/// These static effect systems are initialized and released together with this singleton.
	/// </summary>
	protected override void Initialize()
	{
		//スコア獲得演出の初期化
		ScoreGetEffect.Initialize();
		MoveGetEffect.Initialize();
	}

	protected override void Release()
	{
		//スコア獲得演出の開放
		ScoreGetEffect.Release();
		MoveGetEffect.Release();
	}

	public void Execute(float deltaTime)
	{
	}

	/// <summary>
	/// UIのタッチ操作の許可設定
	/// </summary>
	public void SetButtonTouchEnable(bool flag)
	{
		//アイテムボタンはここでまとめて切り替え
		SetItemTouchEnable(flag);

		//カードタッチボタン
		if(m_CardTouchButton != null)
			m_CardTouchButton.SetTouchEnable(flag);

		//オプションボタン
		if (m_OptionButton != null)
		{
			// In a tutorial, the option button is deactivated whatever flag says, so this method
			// cannot re-enable it there. After the buttons, SkillPiece.IsLockExecute is set to the
			// inverse of flag, so enabling touch also unlocks board and skill execution.
			if (SingletonBase<PuzzleStageSelectInfo>.GetInstance().IsTutorialStage)
			{
				m_OptionButton.SetTouchActive(false);
			}
			else
			{
				m_OptionButton.SetTouchEnable(flag);
			}
		}

		//盤面タッチとスキルボタンの効果
		SkillPiece.IsLockExecute = !flag;
	}

	//スキル発動発音のUIで使用
	public void ForcedSkillButtonOn()
	{
		// Without a skill button on screen, the board manager is never asked to force the skill
		// on.
		if (m_SkillButton == null)
			return;

		//スキルのタッチ許可を出す
		SingletonMonoBehaviour<PuzzleBoardManager>.GetInstance().ForcedSkillOn();
	}
	
	/// <summary>
	/// The steps are strictly sequential: views, then the background load, then the board frame,
	/// then texture synthesis, then cut-ins and glow animators, and finally the callback. Each wait
	/// polls once per frame, and none of the waits has a timeout.
	/// </summary>
	public IEnumerator LoadUI(System.Action callback = null)
	{
		//ここでは、キャラ用のスキルをロードするだけ
		PrepareManager();

		SkinLoaderRequest    bgRequest = SkinLoaderRequest.Create();
		WaitForEndOfFrame wait      = new WaitForEndOfFrame();

		// The world id is fixed at 1. With the D2 format the request name becomes "BackGround01".
		int bgWorldId = 1;
		bgRequest.Request(string.Format("BackGround{0:D2}", bgWorldId));
		while (bgRequest.Done == false)
		{
			yield return null;
		}
		// One more end-of-frame wait follows the load before the loaded object is used.
		yield return wait;

		//なるべく早めに生成
		GameObject tmpbackobj = null;
		tmpbackobj = bgRequest.SkinObject;

		//!< ボード奥側の背景画像読み込み
		if (tmpbackobj != null && m_BackImageParent != null)
		{
			// Passing false keeps the object's local position, rotation and scale under the new
			// parent. SetAsFirstSibling then moves it to the front of the parent's child order.
			tmpbackobj.transform.SetParent(m_BackImageParent.transform,false);
			tmpbackobj.transform.SetAsFirstSibling();
		}

		yield return null;

		//ボード枠ができるまで待つ
		while (BoardFrameCreator.m_CreateEndFlg == false)
		{
			yield return wait;
		}

		bool bResult = false;

		// TextureSynth receives the objects to hide, the 2D object to composite and the capture
		// camera. Its completion callback dereferences m_BackImageCamera, so the camera must be
		// assigned.
		TextureSynth texSynth=new TextureSynth(m_HideObject ,m_Back2DSynthObject,m_BackImageCamera);

		StartCoroutine(texSynth.CreateTexture(() =>
		{
			//合成が完了したら2D背景は削除(3Dは、画像に張り付く)
			Destroy(m_Back2DObject);
			Destroy(m_BackImageCamera.gameObject);
			// Setting this local flag is the only thing that releases the wait loop below. If the
			// callback never fires, LoadUI never finishes.
			bResult = true;
		}));

		//テクスチャ合成待ち
		while(bResult == false)
		{
			yield return wait;
		}

		//スキルカットイン構成物の生成
		if (m_PartyView != null)
		{
			m_PartyView.Prepare();
		}

		//ボスキャラスキルカットイン
		if (m_VillainsView != null)
		{
			m_VillainsView.Prepare();
		}

		//盤面が光る
		m_SkillReadyAnimator = SingletonMonoBehaviour<PuzzleAnimeDataList>.GetInstance().Skill.GetSkillReadySideAnimator(m_SkillReadyParent);

		if (!SingletonBase<PuzzleStageSelectInfo>.GetInstance().IsVillainsStage)
		{
			//キャラカードが光る
			m_SkillReadyOnCardAnimator = SingletonMonoBehaviour<PuzzleAnimeDataList>.GetInstance().Skill.GetSkillReadyOnCardAnimator(m_SkillReadyOnCardParent);
			_skillReadyOnCardAnimator = m_SkillReadyOnCardAnimator.GetComponent<Animator>();
		}

		if (m_SkillMaxAnimator != null)
		{
			// The max-gauge effect is stopped and m_IsSkillReadyView is cleared, so the first
			// ViewSkillReadyEffectOnUI call after loading plays the effect.
			m_SkillMaxAnimator.Stop();
		}

		m_IsSkillReadyView = false;

		//カードタッチから発動されたオプションウィンドウを開くまでの時間設定
		if(m_CardTouchButton != null)
			m_CardTouchButton.SetWindowOpenLongPressTime(m_WindowOpenLongPressTime);

		// The callback runs only after every step above has finished.
		if (callback != null)
		{
			callback();
		}
	}

	/// <summary>
	/// マネージャの初期化
	/// </summary>
	void PrepareManager()
	{
		//アイテム
		m_ItemView = SingletonMonoBehaviour<PuzzleItemView>.GetInstance();
	
		//コンボ
		m_ComboView = SingletonMonoBehaviour<ComboView>.GetInstance();

		//スコア
		m_ScoreView = SingletonMonoBehaviour<ScoreView>.GetInstance();

		//MOVE
		m_MoveView = SingletonMonoBehaviour<MoveView>.GetInstance();

		//経過ターン数
		m_ElapsedTurn = 0;

		//スキルスコアアップ
		m_ScoreUpView = SingletonMonoBehaviour<ScoreUpView>.GetInstance();
		// The score-up display starts at a rate of 0. SetScoreUpRate changes it later.
		m_ScoreUpView.Set(0);

		//ミッションの表示初期化
		m_MissionView = null;
		// Infinity stages leave m_MissionView null. On those stages the mission methods that check
		// for null do nothing, and IsCheckOfCurrentAllMission reports true.
		if (!SingletonBase<PuzzleStageSelectInfo>.GetInstance().IsInfinityStage)
		{
			m_MissionView = SingletonMonoBehaviour<MissionView>.GetInstance();
		}
		m_IsMissionTargetError = false;

		// When no boss view exists, every boss-stage method below returns immediately with false
		// or nothing.
		if (SingletonMonoBehaviour<VillainsAttackView>.IsExist)
		{
			//ボスキャラ演出
			m_VillainsView = SingletonMonoBehaviour<VillainsAttackView>.GetInstance();
		}
	}

	#region キャラクター表示
	public void PlayCharaAppear(System.Action cbEnd)
	{
		// Without a character area, the callback still runs at once, so the caller's sequence is
		// not stalled. No sound is played in that case.
		if (m_CharaViewArea == null)
		{
			if(cbEnd != null)
				cbEnd();

			return;
		}
		m_CharaViewArea.PlayStartAnimation(cbEnd);
		//SE
		if (SingletonBase<PuzzleStageSelectInfo>.GetInstance().IsVillainsStage == true)
		{
			//ボスステージ
			SingletonMonoBehaviour<SoundManager>.GetInstance().PlaySE(SoundFileSettingMasterData.SoundFileIds.SE_CardIn_Villains, 0);
		}
		else
		{
			//通常ステージ
			SingletonMonoBehaviour<SoundManager>.GetInstance().PlaySE(SoundFileSettingMasterData.SoundFileIds.SE_CardIn_N, 0);
		}
	}

	//パーティとねーちゃんの1枚目の設定
	public void SetFirstCharactor(PuzzleCharaManager charaMgr)
	{
		if (charaMgr == null)
			return;

		if (m_PartyView != null)
		{
			// Without a party view, index 0 is made the playable character directly.
			m_PartyView.SetFirstCharactor(charaMgr);
		}
		else
		{
			//再生タイプ
			charaMgr.SetPlayableCharactor(0);
		}
	}

	//水着キャラクター変更 演出
	public PuzzlePartyViewBase PlayExchangePlayableCharactor(System.Action callback)
	{
		// Callers must handle a null return. In that case the callback has already run
		// synchronously.
		if (m_PartyView == null)
		{
			if (callback != null)
				callback();
			return null;
		}

		return m_PartyView.PlayExchangePlayableCharactor(callback);
	}
	#endregion


	#region ボスステージ
	//ボスステージUI表示切り替え
	public void ShowVillainsView(bool flag)
	{
		//UI
		if (m_VillainsView == null)
			return;

		if(flag)
			m_VillainsView.Show();
		else
			m_VillainsView.Hide();
	}

	//カウントダウン ボスマスター演出
	public void PlayFirstTurn()
	{
		//UI
		if (m_VillainsView == null)
			return;

		//初回ターンの演出は既にやってる
		if (m_IsVillainsFistTurn)
			return;

		// The flag is set before the effect starts, so a second call during the effect is ignored.
		m_IsVillainsFistTurn = true;

		m_VillainsView.PlayAttackTurnEffect();
	}

	//何ターンごとの敵の攻撃ターンかどうか
	public bool CheckVillainsAttack()
	{
		//UI
		if (m_VillainsView == null)
			return false;

		//ターンUI更新
		if(m_VillainsView.UpdateTurn())
		{
			//攻撃来るっす
			return true;
		}

		return false;
	}

	//カウントダウン演出中かどうか
	public bool IsVillainsCountdown()
	{
		//UI
		if (m_VillainsView == null)
			return false;

		return m_VillainsView.IsCountdownPlaying;
	}

	//敵の攻撃ターン（演出）
	public void PlayVillainsAttack()
	{
		//UI
		if (m_VillainsView == null)
			return;

		m_VillainsView.PlayAttack();
	}

	//敵の攻撃ターンが来たのかどうか
	public bool IsVillainsAttack()
	{
		//UI
		if (m_VillainsView == null)
			return false;

		return m_VillainsView.IsAttack;
	}
	#endregion

	//スコアアップ倍率の設定
	public void SetScoreUpRate(int rate)
	{
		//スコアアップUI
		if (m_ScoreUpView != null)
		{
			m_ScoreUpView.Set(rate);
		}
	}


	#region  スキルUI関係処理まとめ
	/// <summary>
	/// The property is true only while a max animator exists and reports IsEnableCreatePiece as
	/// false. With no animator it is always false.
	/// </summary>
	public bool IsSkillMaxEffectPlaying => m_SkillMaxAnimator != null ? !m_SkillMaxAnimator.IsEnableCreatePiece : false;

	public bool IsChangeCharaBg => m_IsChangeCharaBg;

	public void ViewSkillReadyEffectOnUI()
	{
		if (m_IsSkillReadyView == true)
		{
			return;
		}

		//スキルゲージMAX演出
		m_IsSkillReadyView = true;
		if (m_SkillMaxAnimator != null)
		{
			// The max-gauge effect and the skill button glow start together.
			// HideSkillReadyEffectOnUI undoes both.
			m_SkillMaxAnimator.Play();
		}

		//UIの発光
		if (m_SkillButton != null)
		{
			m_SkillButton.ReadyEffectView(true);
		}
	}

	public void HideSkillReadyEffectOnUI()
	{
		//スキルゲージMAX演出終了
		if (m_IsSkillReadyView == false)
		{
			return;
		}

		m_IsSkillReadyView = false;

		// OnUsedSkill is called before the glow is turned off.
		if (m_SkillButton != null)
		{
			//ゲージも0になる
			m_SkillButton.OnUsedSkill();
		}
		if (m_SkillButton != null)
		{
			m_SkillButton.ReadyEffectView(false);
		}
	}

	public void ViewSkillPlayEffectOnUI()
	{
		if (m_IsSkillUseView == true)
		{
			return;
		}

		//スキル発動で発光
		m_IsSkillUseView = true;

		//UI上のスコアは止める。後で値が再生されてしまうので・・・
		SingletonMonoBehaviour<ScoreView>.GetInstance().Pause();

		//フェード処理
		if(SingletonMonoBehaviour<SkillFadeImage>.IsExist)
			SingletonMonoBehaviour<SkillFadeImage>.GetInstance().View(_skillBackgroundFadeinTime);

		//発動したスキル所持キャラが発光
		if (m_SkillReadyOnCardAnimator != null)
		{
			// The wrapper plays first. Then the raw Animator has its speed reset to 1, is enabled,
			// and jumps to the flash-start state. Because of the null check on the wrapper, none
			// of this happens on villain stages.
			m_SkillReadyOnCardAnimator.Play(1f, 1f);
			//メカニムアニメーションのスピードを設定
			_skillReadyOnCardAnimator.speed = 1f;
			_skillReadyOnCardAnimator.enabled = true;
			_skillReadyOnCardAnimator.Play(AnimStateSkillCardPlay);
		}
		//盤面の光演出
		if (m_SkillReadyAnimator != null)
		{
			// The board-side glow starts alongside the card glow.
			m_SkillReadyAnimator.Play(1f, 1f);
		}
	}

	//!< スキル発動演出からデフォルト演出へ
	public void HideSkillEffectOnUI()
	{
		if (m_IsSkillUseView == false)
		{
			return;
		}

		m_IsSkillUseView = false;

		// The coroutine below has no yield before its end, so its whole body runs inside
		// StartCoroutine and sets this flag back to false before HideSkillEffectOnUI returns.
		m_IsChangeCharaBg =true;
		StartCoroutine(OnChangeBackSkillToDefault());
		
	}


	/// <summary>
	/// This reverses ViewSkillPlayEffectOnUI: the card glow goes to its end state, the board glow
	/// stops and the fade hides over the fade-out time. Last, the score view is restarted, which
	/// pairs with the Pause made when the skill started.
	/// </summary>
	IEnumerator OnChangeBackSkillToDefault()
	{
		//発動したスキル所持キャラの光演出終了
		if (m_SkillReadyOnCardAnimator != null)
			_skillReadyOnCardAnimator.Play(AnimStateSkillCardEnd);

		//光演出終了
		if (m_SkillReadyAnimator != null)
		{
			m_SkillReadyAnimator.Stop();
		}

		if(SingletonMonoBehaviour<SkillFadeImage>.IsExist)
			SingletonMonoBehaviour<SkillFadeImage>.GetInstance().Hide(_skillBackgroundFadeoutTime);

		m_IsChangeCharaBg = false;

		//UI上のスコアを再開。
		SingletonMonoBehaviour<ScoreView>.GetInstance().Restart();
		yield break;
	}

	public GameObject GetSkillMissEffectSrcPrefab()
	{
		return m_SkillMissSrcPrefab;
	}
	#endregion
	//-------------------------------------

	//アイテム
	public void InitItem()
	{
		//初期化はないが…
	}

	/// <summary>
	/// アイテムボタンのタッチ状態変更
	/// </summary>
	/// <param name="flag"></param>
	void SetItemTouchEnable(bool flag)
	{
		//チュートリアル中はアイテム使用不可
		if (SingletonBase<PuzzleStageSelectInfo>.GetInstance().IsTutorialStage)
		{
			// In a tutorial, both item buttons are deactivated regardless of flag. Outside a
			// tutorial, their touch state follows flag.
			m_ItemView.SetTouchActive(PuzzleItemView.ItemType.MagicalRod, false);
			m_ItemView.SetTouchActive(PuzzleItemView.ItemType.MagicalShovel, false);
		}
		else
		{
			m_ItemView.SetTouchEnable(PuzzleItemView.ItemType.MagicalRod, flag);
			m_ItemView.SetTouchEnable(PuzzleItemView.ItemType.MagicalShovel, flag);
		}
	}

	/// <summary>
	/// アイテムボタンのフォーカスUI表記変更
	/// </summary>
	/// <param name="itemType"></param>
	public void FocusItemButton(PuzzleItemView.ItemType itemType)
	{
		m_ItemView.FocusItemButton(itemType);
	}

	/// <summary>
	/// アイテムボタンの表記を通常状態に戻す
	/// </summary>
	public void ResetItemButtonFocus()
	{
		m_ItemView.ResetItemButtonFocus();
	}

	/// <summary>
	/// ターン経過API
	/// </summary>
	/// <param name="isFreeReplace"></param>
	public void AllowedToElapseTurn(bool isFreeReplace)
	{
		//ターン経過してもよい？
		if (!isFreeReplace) SubMove();

		//経過ターンを足し込む。
		m_ElapsedTurn++;
	}

	public int GetMove()
	{
		return m_MoveView.Get();
	}
	public int GetMoveWithReserve()
	{
		return m_MoveView.GetWithReserve();
	}
	public bool IsReserve()
	{
		// Any non-zero reserve, negative as well as positive, counts as a pending reserve.
		return 0 == m_MoveView.GetReserve() ? false : true;
	}
	public void SetMove(int count)
	{
		m_MoveView.Set(count);
		// After the move count is set, the move effect system is told the turn has ended.
		MoveGetEffect.EndTurn(); // ターン終了に備える
	}

	public void AddMove(int add = 1)
	{
		m_MoveView.Add(add);
	}

	public void AddMoveWithEffect(int boardIndex, int add = 1)
	{
		if (m_MoveView != null)
		{
			// The amount is reserved first. The effect's completion callback, OnConfirmAddMove,
			// later confirms the same amount. If the move view is null, the effect still plays but
			// nothing is reserved or confirmed.
			m_MoveView.ReserveAdd(add); // 加算予約開始
		}
		MoveGetEffect.CreateAndPlay(add, boardIndex, OnConfirmAddMove);
	}

	void OnConfirmAddMove(int add)
	{
		if (m_MoveView != null)
		{
			m_MoveView.ConfirmAdd(add); // 予約を確定させる
		}
	}

	public bool SubMove(int sub = 1)
	{
		// The result is whatever the move view's Sub returns.
		return m_MoveView.Sub(sub);
	}

	//ムーブのロックアラート
	public void LockMoveAlert(bool flag)
	{
	}


	//コンボ
	public void AddCombo(int add = 1)
	{
		m_ComboView.Add(add);
	}

	public void ResetCombo()
	{
		m_ComboView.Reset();
	}


	//スコア
	public void InitScore(int[] scores)
	{
		m_ScoreView.InitView(scores);
		// After the score view is reset with the target scores, the score effect system is told
		// the turn has ended.
		ScoreGetEffect.EndTurn(); // ターン終了に備える
	}
	/// <summary>
	/// The tutorial multiplier is applied before both the gauge and the view, so both see the
	/// multiplied value. For example, 50 becomes 300 in a tutorial.
	/// </summary>
	public void AddScore(int score, int boardIndex)
	{
		// チュートリアル中なら獲得スコアを 6 倍にする
		if (PuzzleTutorialController.IsTutorialPlaying) score *= 6;

		if(obstacleGauge != null)
			obstacleGauge.AddScore(score);

		m_ScoreView.AddScore(score);
		ScoreGetEffect.CreateAndPlay(PieceEffectPrefabList.Ids.GetScore, score, boardIndex);
	}
	/// <summary>
	/// This overload places the effect at a world position instead of a board cell. Otherwise it
	/// follows the same order as the board-index overload.
	/// </summary>
	public void AddScore(int score, Vector3 position)
	{
		// チュートリアル中なら獲得スコアを 6 倍にする
		if (PuzzleTutorialController.IsTutorialPlaying) score *= 6;

		if (obstacleGauge != null)
			obstacleGauge.AddScore(score);

		m_ScoreView.AddScore(score);
		ScoreGetEffect.CreateAndPlay(PieceEffectPrefabList.Ids.GetScore, score, position, 0.0f);
	}
	/// <summary>
	/// No tutorial multiplier is applied here. The view and gauge are updated only in the effect's
	/// completion callback. If the created object has no InfinitPuzzleSkillBonusEffect, no score is
	/// added.
	/// </summary>
	public void AddBonusScore(int score, int boardIndex)
	{
		// ボーナス演出を再生
		var bonusEffect = SingletonMonoBehaviour<PuzzleAnimeDataList>.GetInstance().EffectList.CreateObject(PieceEffectPrefabList.Ids.GetBonusScore);
		var pie = bonusEffect.GetComponent<InfinitPuzzleSkillBonusEffect>();
		if (pie != null)
		{
			pie.SetAddScoreAndPlay(score, () =>
			{
				m_ScoreView.AddScore(score);
				if (obstacleGauge != null)
					obstacleGauge.AddScore(score);
			});
		}
	}

	//スコアターゲットクリア
	public bool IsClearTargetScore()
	{
		// The result is true as soon as at least one score target is on.
		return ( m_ScoreView.GetNumOfTargetOn() > 0);
	}

	public void ForcedSetClearScore(int starNum)
	{
		m_ScoreView.ForcedSetClearScore(starNum);
	}


	//ミッション
	public void InitMission(PuzzleSetting.ClearCondition condition, ClearTargetData[] clearDatas)
	{
		if (m_MissionView == null)
		{
			return;
		}
		
		m_MissionView.SetMission(condition, clearDatas);
	}

	//ミッション目標値の更新
	//個数の減少アクション
	void AddValueOfMission(int boardIndex, PuzzleSetting.ClearCondition condition, int targetId, int targetSubIndex, int value)
	{
		// Requests for any condition other than the current mission are ignored. Unlike
		// SubValueOfMission, this path does not check the target-error flag.
		if (m_MissionView == null)
		{
			return;
		}

		//現在ミッション以外からの要求
		if (MissionView.CurrentMission != condition)
		{
			return;
		}
				
		//個数の更新
		m_MissionView.AddValue(targetId, targetSubIndex, value);		
	}

	//個数の増加アクション
	void SubValueOfMission(int boardIndex, PuzzleSetting.ClearCondition condition, int targetId, int targetSubIndex, int value)
	{
		//エラー中
		if(m_IsMissionTargetError == true)
			return;

		// The error flag is checked first, then the view, then the mission condition. A request
		// that passes all three reaches the view's SubValue along with its board index.
		if (m_MissionView == null)
		{
			return;
		}

		//現在ミッション以外からの要求
		if (MissionView.CurrentMission != condition)
		{
			return;
		}

		//個数の更新
		m_MissionView.SubValue(boardIndex, targetId, targetSubIndex, value);			
	}

	/// <summary>
	/// 全項目ミッションのクリア確認
	/// </summary>
	/// <returns></returns>
	public bool IsCheckOfCurrentAllMission()
	{
		// When no mission view exists, the stage counts as having all missions cleared.
		if (m_MissionView == null)
		{
			return true;
		}
		return m_MissionView.IsCheckOfMission(-1, 0);
	}

	/// <summary>
	/// 指定項目ミッションのクリア確認
	/// </summary>
	/// <returns></returns>
	public bool IsCheckOfMission(PuzzleSetting.ClearCondition condition, int targetId, int targetSubIndex)
	{
		// A condition that does not match the current mission is reported as already cleared.
		// Callers then treat the target as done and skip the update. This path uses m_MissionView
		// without a null check.
		if (MissionView.CurrentMission != condition)
		{
			return true;
		}
		return m_MissionView.IsCheckOfMission(targetId, targetSubIndex);
	}

	//順番条件（個数が減少するミッション）
	public bool UpdateOrderMission(int boardIndex, int targetId, int value)
	{
		// This overload passes a sub index of 0.
		return UpdateOrderMission(boardIndex, targetId, 0, value);
	}
	//順番条件（個数が減少するミッション） subIndex指定あり
	public bool UpdateOrderMission(int boardIndex, int targetId, int targetSubIndex, int value)
	{
		// The error flag wins over everything else, so no target moves once it is set.
		if (m_IsMissionTargetError)
		{
			return false;
		}

		//要求ミッション、もしくは複合ミッション
		if (MissionView.CurrentMission == PuzzleSetting.ClearCondition.Multi)
		{
			// On a Multi mission, each of the four Update*Mission methods forwards here first, so
			// targets of every kind feed the one combined mission.
			return UpdateMultiMission(boardIndex, targetId, targetSubIndex, value);
		}
		if (MissionView.CurrentMission != PuzzleSetting.ClearCondition.Order)
		{
			return false;
		}

		//達成チェック
		if(IsCheckOfMission(PuzzleSetting.ClearCondition.Order, targetId, targetSubIndex))
		{
			//達成済み
			return false;
		}
		SubValueOfMission(boardIndex, PuzzleSetting.ClearCondition.Order, targetId, targetSubIndex, value);
		// A true result means the target count was decremented. Callers use it to award score.
		return true;
	}

	//破壊条件
	public bool UpdateBreakMission(int boardIndex, int targetId, int value)
	{
		return UpdateBreakMission(boardIndex, targetId, 0, value);
	}
	public bool UpdateBreakMission(int boardIndex, int targetId, int targetSubIndex, int value)
	{
		if (m_IsMissionTargetError)
		{
			return false;
		}

		//要求ミッション、もしくは複合ミッション
		if (MissionView.CurrentMission == PuzzleSetting.ClearCondition.Multi)
		{
			return UpdateMultiMission(boardIndex, targetId, targetSubIndex, value);
		}
		// The flow matches UpdateOrderMission but only for DeleteObject missions.
		if (MissionView.CurrentMission != PuzzleSetting.ClearCondition.DeleteObject)
		{
			return false;
		}

		//達成チェック
		if (IsCheckOfMission(PuzzleSetting.ClearCondition.DeleteObject, targetId, targetSubIndex))
		{
			//達成済み
			return false;
		}
		SubValueOfMission(boardIndex, PuzzleSetting.ClearCondition.DeleteObject, targetId, targetSubIndex, value);
		return true;
	}

	//ドロップ 条件
	public bool UpdateDropMission(int boardIndex, int targetId, int value)
	{
		return UpdateDropMission(boardIndex, targetId, 0, value);
	}
	public bool UpdateDropMission(int boardIndex, int targetId, int targetSubIndex, int value)
	{
		if (m_IsMissionTargetError)
		{
			return false;
		}

		//要求ミッション、もしくは複合ミッション
		if (MissionView.CurrentMission == PuzzleSetting.ClearCondition.Multi)
		{
			return UpdateMultiMission(boardIndex, targetId, targetSubIndex, value);
		}
		// The flow matches UpdateOrderMission but only for DropObject missions.
		if (MissionView.CurrentMission != PuzzleSetting.ClearCondition.DropObject)
		{
			return false;
		}

		//達成チェック
		if (IsCheckOfMission(PuzzleSetting.ClearCondition.DropObject, targetId, targetSubIndex))
		{
			//達成済み
			return false;
		}
		SubValueOfMission(boardIndex, PuzzleSetting.ClearCondition.DropObject, targetId, targetSubIndex, value);
		return true;
	}

	//像 条件
	public bool UpdateStatueMission(int boardIndex, int targetId, int value)
	{
		return UpdateStatueMission(boardIndex, targetId, 0, value);
	}
	public bool UpdateStatueMission(int boardIndex, int targetId, int targetSubIndex, int value)
	{
		if (m_IsMissionTargetError)
		{
			return false;
		}

		//要求ミッション、もしくは複合ミッション
		if (MissionView.CurrentMission == PuzzleSetting.ClearCondition.Multi)
		{
			return UpdateMultiMission(boardIndex, targetId, targetSubIndex, value);
		}
		// The flow matches UpdateOrderMission but only for Statue missions.
		if (MissionView.CurrentMission != PuzzleSetting.ClearCondition.Statue)
		{
			return false;
		}

		//達成チェック
		if (IsCheckOfMission(PuzzleSetting.ClearCondition.Statue, targetId, targetSubIndex))
		{
			//達成済み
			return false;
		}
		SubValueOfMission(boardIndex, PuzzleSetting.ClearCondition.Statue, targetId, targetSubIndex, value);
		return true;
	}

	/// <summary>
	/// 個数条件のミッション確認
	/// </summary>
	/// <param name="col"></param>
	/// <param name="kind"></param>
	/// <param name="index"></param>
	public void CheckDeleteTarget(BasePiece.PieceColor col, PuzzleSetting.BoardBitType kind, int index)
	{
		//プレイログへ記録
		SingletonBase<PuzzlePlayLogInfo>.GetInstance().DeletePieceColorCountUp(col);
		// Color and kind are logged for every piece before any mission check runs.
		SingletonBase<PuzzlePlayLogInfo>.GetInstance().DeletePieceKindCountUp(kind);

		//特殊な種類
		switch (kind)
		{
			//スキルや合成のちカウント
			case PuzzleSetting.BoardBitType.Stripe://隣接条件消しを起動したときにカウント
			// Stripe and Border share one target id. Each of these special kinds awards
			// Mission-kind score when its Order target advances.
			case PuzzleSetting.BoardBitType.Border://引っ張ってきたコマをカウント
				if (UpdateOrderMission(index, 1006, 1))
				{
					//スコアの計算
					AddScore(ScoreUtils.CalculateScore(ScoreUtils.ScorePointKind.Mission, 1, false), index);
				}
				break;
			case PuzzleSetting.BoardBitType.Wrapping:
				if (UpdateOrderMission(index, 1007, 1))
				{
					//スコアの計算
					AddScore(ScoreUtils.CalculateScore(ScoreUtils.ScorePointKind.Mission, 1, false), index);
				}
				break;
			case PuzzleSetting.BoardBitType.ColorBomb:
				if (UpdateOrderMission(index, 1008, 1))
				{
					//スコアの計算
					AddScore(ScoreUtils.CalculateScore(ScoreUtils.ScorePointKind.Mission, 1, false), index);
				}
				break;
		}

		//色指定
		if (col < BasePiece.PieceColor.COLOR_MAX)
		{
			// A color piece advances target 1000 plus its color index; for example, index 2 gives
			// target 1002. Because the kind switch runs first, a special colored piece can advance
			// two targets and score twice.
			int id = BasePiece.GetPieceColorIndex(col);
			if (UpdateOrderMission(index, 1000 + id, 1))
			{
				//スコアの計算
				AddScore(ScoreUtils.CalculateScore(ScoreUtils.ScorePointKind.UserDelete, 1, false), index);
			}
		}

	}

	/// <summary>
	/// 個数条件（合成）ミッション確認
	/// </summary>
	/// <param name="col"></param>
	/// <param name="kind"></param>
	/// <param name="index"></param>
	public void CheckDeleteSynthesizeTarget(BasePiece.PieceColor col, PuzzleSetting.OrderConditionsIndex kind, int index)
	{
		//種類を、ログ記録用に変換して記録
		switch (kind)
		{
			//スキルや合成のちカウント
			case PuzzleSetting.OrderConditionsIndex.stripeBoarder://隣接条件消しを起動したときにカウント
				// Each combination kind is converted to its log category. Kinds missing from the
				// switch are not logged but still reach the mission update below.
				SingletonBase<PuzzlePlayLogInfo>.GetInstance().DeletePieceMixCountUp(AppDefine.MixDeleteKind.LinexLine);
				break;
			case PuzzleSetting.OrderConditionsIndex.stripeWrapping:
				SingletonBase<PuzzlePlayLogInfo>.GetInstance().DeletePieceMixCountUp(AppDefine.MixDeleteKind.LinexArea);
				break;
			case PuzzleSetting.OrderConditionsIndex.stripeColorBomb:
				SingletonBase<PuzzlePlayLogInfo>.GetInstance().DeletePieceMixCountUp(AppDefine.MixDeleteKind.LinexColor);
				break;
			case PuzzleSetting.OrderConditionsIndex.wrappingW:
				SingletonBase<PuzzlePlayLogInfo>.GetInstance().DeletePieceMixCountUp(AppDefine.MixDeleteKind.AreaxArea);
				break;
			case PuzzleSetting.OrderConditionsIndex.wrappingColorBomb:
				SingletonBase<PuzzlePlayLogInfo>.GetInstance().DeletePieceMixCountUp(AppDefine.MixDeleteKind.AreaxColor);
				break;
			case PuzzleSetting.OrderConditionsIndex.colorBombW:
				SingletonBase<PuzzlePlayLogInfo>.GetInstance().DeletePieceMixCountUp(AppDefine.MixDeleteKind.ColorxColor);
				break;
		}

		//指定ミッション達成条件
		if (UpdateOrderMission(index, (int)kind, 1))
		{
			//スコアの計算
			AddScore(ScoreUtils.CalculateScore(ScoreUtils.ScorePointKind.Synthesize, 1, false), index);
		}

	}

	//ドロップミッション ゲーム内カウントと実数が合わなくなる状態の確認
	public void CheckDropMissionTargetError()
	{
		//ドロップ系ミッション
		if (MissionView.CurrentMission != PuzzleSetting.ClearCondition.DropObject && MissionView.CurrentMission != PuzzleSetting.ClearCondition.Multi) 
		{
			// Only DropObject and Multi missions can enter the error state.
			return;
		}

		//マスに落ちる
		if (SingletonBase<BoardMarkChecker>.GetInstance().IsExistDroppingPosition()) 
		{
			// If any cell remains where a piece can still fall, the target is still reachable.
			return;
		}

		//あと落ちる奴らで目標が満たせる
		if (SingletonBase<RandomPieceFallChecker>.GetInstance().IsDropAllTargetOnBoard()) 
		{
			// If the pieces still to fall can meet every drop target, no error is raised.
			return;
		}

		//それ以外：並べ替え等でミッション目標が無くなったってこと
		TargetErrorByForceDelete();
		return;
	}

	//奪われた
	public void TargetErrorByForceDelete()
	{
		m_IsMissionTargetError = true;
	}

	//全部のミッションを達成済みにする
	public void ForcedClearAllMission()
	{
		if (m_MissionView != null)
		{
			m_MissionView.ForcedClearAll();
		}
	}

	//重篤演出表示中
	public bool IsExistBrier
	{
		// The property is true from creation in PlayBrier until OnEndBrier clears the field.
		get { return (m_BrierGameOverEffect != null); }
	}

	//重篤演出ディレイ再生
	public void DelayPlayBrier(bool isOn, float delayTime, bool noWindow)
	{
		StartCoroutine(OnDelayPlayBrier(isOn, delayTime, noWindow));
	}
	IEnumerator OnDelayPlayBrier(bool isOn, float delayTime, bool noWindow)
	{
		//指定秒後に遅延
		if (delayTime > 0.0f)
		{
			// A delay of zero or less skips the wait entirely.
			yield return new WaitForSeconds(delayTime);
		}

		//ウィンドウが開いていないことを確認
		if (noWindow)
		{
			// The loop polls each frame until no popup window is open. When noWindow is false, the
			// effect plays right after the delay.
			while (SingletonMonoBehaviour<PopupWindowManager>.GetInstance().IsExistAnyWindow())
			{ yield return null; }
		}

		PlayBrier(isOn);
	}

	//重篤演出開始
	public void PlayBrier(bool isOn)
	{
		//表示されていないので終了する必要なし
		if (!isOn && m_BrierGameOverEffect == null)
		{
			// A stop request with no instance is a no-op.
			return;
		}

		//まだ表示されてなければ生成
		if (m_BrierGameOverEffect == null)
		{
			//暴発アニメーション:Behaviourも取得
			GameObject prefabObject = SingletonMonoBehaviour<PuzzleAnimeDataList>.GetInstance().EffectList.CreateObject(PieceEffectPrefabList.Ids.DeadBombGameOver);
			m_BrierGameOverEffect = prefabObject.GetComponent<MecanimAnimation>();
			// When the component is missing, the object is destroyed and the field stays null, so
			// the next PlayBrier call tries to create it again.
			if (m_BrierGameOverEffect == null)
			{
				//取得失敗の場合は削除
				Destroy(prefabObject);
				return;
			}
			//配置・座標設定
			CanvasOrderList.SetObjectParent(CanvasOrderList.CanvasKind.EffectBackArea, prefabObject.transform, false);
		}

		if (!isOn)
		{
			// The stop callback is attached only when stopping, so OnEndBrier destroys the
			// instance once the stop animation ends.
			m_BrierGameOverEffect.OnStopEvent = OnEndBrier;
		}
		// The first argument selects 0 when turning the effect on and 1 when turning it off.
		m_BrierGameOverEffect.Play(isOn ? 0 : 1, 1.0f, 1, 0, 0);
	}
	//重篤アニメーション終了
	void OnEndBrier()
	{
		if (m_BrierGameOverEffect != null)
		{
			Destroy(m_BrierGameOverEffect.gameObject);
		}
		m_BrierGameOverEffect = null;
	}


	//獲得イベント
	IEnumerator PlayScoreBonusAnimation()
	{
		//ボーナス演出:Animatorも取得
		GameObject prefabObject = SingletonMonoBehaviour<PuzzleAnimeDataList>.GetInstance().EffectList.CreateObject(PieceEffectPrefabList.Ids.GetBonusScore);
		if (prefabObject != null)
		{
			Animator skillBonusAnimation = prefabObject.GetComponent<Animator>();
			if (skillBonusAnimation != null)
			{
				// The loop waits each frame until layer 0's normalized time reaches 1, then
				// destroys the object. Without an Animator, the object is destroyed at once.
				while (skillBonusAnimation.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f)
				{
					yield return new WaitForEndOfFrame();
				}
			}
			Destroy(prefabObject);
		}
	}

	/// <summary>
	/// 複合条件ミッションの場合
	/// </summary>
	/// <param name="boardIndex"></param>
	/// <param name="targetId"></param>
	/// <param name="targetSubIndex"></param>
	/// <param name="value"></param>
	/// <returns></returns>
	public bool UpdateMultiMission(int boardIndex, int targetId, int targetSubIndex, int value)
	{
		// This can also be called directly. It applies the same error, condition and
		// already-cleared guards as the single-kind updates.
		if (m_IsMissionTargetError)
		{
			return false;
		}

		//要求ミッション
		if (MissionView.CurrentMission != PuzzleSetting.ClearCondition.Multi)
		{
			return false;
		}
		//達成チェック
		if (IsCheckOfMission(PuzzleSetting.ClearCondition.Multi, targetId, targetSubIndex))
		{
			//達成済み
			return false;
		}
		SubValueOfMission(boardIndex, PuzzleSetting.ClearCondition.Multi, targetId, targetSubIndex, value);
		return true;
	}
}
