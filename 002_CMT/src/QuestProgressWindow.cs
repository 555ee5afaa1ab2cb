/*
 * A popup shown when a quest is achieved. Init reads optional entries from an int-keyed
 * dictionary, using the InitParameter keys, to set the caption, the play-button flag and two
 * callbacks. A completed quest plays a clear animation with skipping locked; when it stops,
 * skipping is unlocked and OnSkip closes the window. In the other mode, the open animation's end
 * starts OnGaugeUpCheck, which waits for the gauge, stops its loop sound and then unlocks
 * skipping. m_IsSkip is the shared lock: while it is true, OnSkip does nothing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// クエスト達成時に表示されPopupWindow
/// </summary>
public class QuestProgressWindow : PopupWindowBase
{
	/// <summary>
	/// 初期化に使用するデータ構造体.
	/// </summary>
	public new class InitParameter : PopupWindowBase.BaseParameter
	{
		/// <summary>ゲージ拡張先の値.</summary>
		public const int ProgressNext = 2;

		/// <summary>ゲージのMAX値.</summary>
		public const int ProgressMax = 3;

		/// <summary>ゲージのアニメーション実行 有効.</summary>
		public const int ProgressAnimeOn = 4;

		/// <summary>クエスト名のテキスト.</summary>
		public const int ProgressCaption = 5;

		/// <summary>次のステージボタンを出すかどうか.</summary>
		public const int NextStagePlayButton = 6;

		/// <summary>閉じた時のコールバック</summary>
		public const int CbOfClose = 7;

		/// <summary>クエストスキップ、ボタン押下のコールバック</summary>
		public const int CbOfButtonOrClose = 8;
	}

	[SerializeField]
	private QuestProgressGauge m_ProgressGauge;

	// ゲージ演出用コルーチン.
	IEnumerator m_GaugeUpEnumerator;
	protected int m_GaugeNextValue = 0;
	protected bool	m_IsCompleteQuest = false;

	[SerializeField]
	private Text m_QuestCaption;
	private bool m_ProgressAnimeOn = false;
	private bool m_IsDisplayPlayButton = false;

	[SerializeField]
	private ExclusionButton	m_SkipButton = null;
	/// <summary>
	/// True while skipping is locked or has already been used. Only SkipButtonOn clears it.
	/// </summary>
	private bool				m_IsSkip = false;

	[SerializeField]
	private GameObject m_PlayButton;

	[SerializeField]
	private MecanimAnimation m_QuestClearAni = null;

	private System.Action m_CbOfClose;
	private System.Action m_CbOfButtonOrClose;

	/// <summary>
	/// 削除時の終了処理.
	/// </summary>
	protected override void OnDestroy()
	{
		if(m_GaugeUpEnumerator != null)
		{
			// m_GaugeUpEnumerator is non-null only while the gauge coroutine has not finished,
			// because the coroutine clears it on exit.
			StopCoroutine(m_GaugeUpEnumerator);
		}

		m_GaugeUpEnumerator = null;

		base.OnDestroy();
	}

	/// <summary>
	/// Init with specified parameter.
	/// </summary>
	/// <param name="initData">渡されるパラメータ群.</param>
	public override void Init(Dictionary<int, object> initData)
	{
		base.Init(initData);

		if(initData == null)
		{
			// base.Init still runs for a null dictionary, but nothing else is set, so the window
			// keeps its defaults: gauge mode, play button hidden, no callbacks.
			return;
		}

		// クエスト達成名
		if(m_QuestCaption != null 
			&& initData.ContainsKey(InitParameter.ProgressCaption))
		{
			// Each entry must hold the exact type being cast (string, int, bool or System.Action);
			// any other type throws InvalidCastException.
			m_QuestCaption.text = (string)initData[InitParameter.ProgressCaption];
		}

		int nextValue = 0;
		int maxValue = 0;

		if(initData.ContainsKey(InitParameter.ProgressNext))
		{
			nextValue = (int)initData[InitParameter.ProgressNext];
		}

		if(initData.ContainsKey (InitParameter.ProgressMax))
		{
			maxValue = (int)initData[InitParameter.ProgressMax];
		}

		if (initData.ContainsKey (InitParameter.ProgressAnimeOn))
		{
			m_ProgressAnimeOn = (bool)initData[InitParameter.ProgressAnimeOn];
		}

		if (initData.ContainsKey (InitParameter.NextStagePlayButton))
		{
			m_IsDisplayPlayButton = (bool)initData[InitParameter.NextStagePlayButton];
		}

		if (initData.ContainsKey (InitParameter.CbOfClose))
		{
			m_CbOfClose = (System.Action)initData[InitParameter.CbOfClose];
		}

		if (initData.ContainsKey (InitParameter.CbOfButtonOrClose))
		{
			m_CbOfButtonOrClose = (System.Action)initData[InitParameter.CbOfButtonOrClose];
		}

		if(m_ProgressGauge != null)
		{
			m_ProgressGauge.Hide();
		}

		// The animation flag passed in is moved into m_IsCompleteQuest, which picks the
		// clear-animation path, and m_ProgressAnimeOn is then cleared.
		m_IsCompleteQuest = m_ProgressAnimeOn;
		m_ProgressAnimeOn = false;

		Log.i(" ===>>> Quest  =  "+ nextValue + "/"+ maxValue+"/"+ m_ProgressAnimeOn);

		if (m_IsCompleteQuest && m_QuestClearAni != null)
		{
			m_QuestClearAni.OnStopEvent = () =>
			{
				// SkipButtonOn must run first: it clears m_IsSkip so that OnSkip is not rejected
				// and can lock again and close the window.
				SkipButtonOn();
				OnSkip();
			};
			m_QuestClearAni.Play( 0, -1f, 1, 0, 0 );

			// Locks skipping right after starting the clear animation, so the player cannot skip
			// until the animation's stop event unlocks it.
			SkipButtonOff();
		}
	}

	/// <summary>
	/// ウィンドウを開く.
	/// </summary>
	/// <param name="isFast">For fast open mode.</param>
	public override void Open(bool isFast=false)
	{
		// Visibility is set before base.Open so the button is already correct when the window
		// appears.
		if(m_PlayButton != null)
		{
			if (m_IsDisplayPlayButton)
			{
				m_PlayButton.SetActive(true);
			}
			else
			{
				m_PlayButton.SetActive(false);
			}
		}

		base.Open(isFast);
	}

	/// <summary>
	/// Oがアニメーション終了した時のコールバック.
	/// </summary>
	protected override void OnOpenAnimationEnd()
	{
		base.OnOpenAnimationEnd();

		// Completed quests skip the gauge; their flow is driven by the clear animation's stop
		// event.
		if (m_IsCompleteQuest == false)
		{
			// ゲージ演出
			OnGaugeUp();
		}
	}

	/// <summary>
	/// Pが閉じるアニメーションが終了した時のコールバック
	/// </summary>
	protected override void OnCloseAnimationEnd()
	{
		base.OnCloseAnimationEnd();

		if (m_CbOfClose != null)
		{
			m_CbOfClose();
		}
	}

	/// <summary>
	/// Raises the gauge up event.
	/// </summary>
	private void OnGaugeUp()
	{

		if(m_ProgressAnimeOn)
		{
			SoundManager.Instance.PlayLoopSE( SoundFileSettingMasterData.SoundFileIds.SE_QuestGaugeMove );
		}

		if(m_ProgressAnimeOn && m_ProgressGauge != null)
		{
			m_ProgressGauge.SetValue( m_GaugeNextValue , !m_ProgressAnimeOn);
		}
		// The enumerator is kept so that OnDestroy can stop it.
		m_GaugeUpEnumerator = OnGaugeUpCheck();
		StartCoroutine( m_GaugeUpEnumerator );

	}

	/// <summary>
	/// 演出終了を待つためのコルーチン.
	/// </summary>
	private IEnumerator OnGaugeUpCheck()
	{
		if(m_ProgressGauge != null && m_ProgressAnimeOn)
		{
			WaitForEndOfFrame wait = new WaitForEndOfFrame();

			// Leaves the loop when the gauge stops playing or skipping is locked, then sets the
			// target value directly.
			while (m_ProgressGauge.IsPlaying && !m_IsSkip)
			{
				// ゲージ演出が終わるのを待つ.
				yield return wait;
			}

			m_ProgressGauge.SetValue( m_GaugeNextValue , true);
		}

		if(m_GaugeUpEnumerator != null)
		{
			StopCoroutine(m_GaugeUpEnumerator);
		}
		m_GaugeUpEnumerator = null;

		SoundManager.Instance.StopSE( SoundFileSettingMasterData.SoundFileIds.SE_QuestGaugeMove );

		// The skip button becomes usable only after the gauge step ends.
		SkipButtonOn();
	}

	private void SkipButtonOn()
	{
		m_IsSkip = false;

		if(m_SkipButton != null){ m_SkipButton.SetTouchActive(true); }
	}

	private void SkipButtonOff()
	{
		m_IsSkip = true;

		if(m_SkipButton != null){ m_SkipButton.SetTouchActive(false); }
	}

	/// <summary>
	/// 全てスキップする.
	/// </summary>
	public void OnSkip( bool isClose = true )
	{
		if( m_IsSkip )
		{
			return;
		}

		SkipButtonOff();

		if ( isClose )
		{
			CloseAndDestroy();
		}
	}

	/// <summary>
	/// ボタンのスキップ処理
	/// </summary>
	public void OnClickedSkipButton()
	{
		// Locks skipping without closing; the callback below runs even when OnSkip returned early.
		OnSkip(false);

		if (m_CbOfButtonOrClose != null)
		{
			m_CbOfButtonOrClose();
		}
	}

	/// <summary>
	/// 次のステージを開始
	/// </summary>
	public void OnPlayNextStage()
	{
		AppDefine.EventType eventType = PuzzleStageSelectInfo.GetInstance().SelectEventType;
		int playStageId = StageList.GetInstance().GetNewPlayStageId( eventType, PuzzleStageSelectInfo.GetInstance().SelectEventId );

		bool isDropStage = false;

		// It is a drop stage only for Normal events with an active Drop event.
		if (eventType == AppDefine.EventType.Normal)
		{
			var dropEvt = EventInfoManager.GetInstance().GetActiveEventInfo(EventInfo.Type.Drop);
			if (dropEvt != null)
			{
				isDropStage = true;
			}
		}

		if (isDropStage)
		{
			// 確率で経験値獲得かアイテムドロップを抽選する.
			PuzzleStageSelectInfo.GetInstance().LotteryDropStage();
		}

		// MapManager takes priority; the IPMapManager fallback gets no callback and always passes
		// false.
		if (MapManager.instance != null)
		{
			// ステージ情報を表示する.
			MapManager.instance.OnOpenStageDetail(playStageId, isDropStage, false, m_CbOfButtonOrClose);
		}
		else
		{
			if(IPMapManager.IsExist) { IPMapManager.Instance.OnOpenStageDetail(playStageId, false); }
		}
	}

	/// <summary>
	/// クエスト達成のSEを鳴らす
	/// </summary>
	public void PlayQuestCompleteSE()
	{
		SoundManager.Instance.PlaySE( SoundFileSettingMasterData.SoundFileIds.SE_QuestComplete );
	}
}
