/*
 * Shows the continue prompt of an infinity puzzle run and charges gems for it. Init reads the Yes
 * and No callbacks and the continue kind from the parameter dictionary, looks up the gem cost for
 * that kind, turns on the matching shortfall objects while building a bit flag, and fills in the
 * score and remaining-gem texts. Open refreshes the gem texts just before showing. OnYes spends
 * the gems, locks touch and runs OnConnectContinue, which waits for the server call and then hands
 * the flag to the Yes callback. OnNo runs the No callback and closes.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using AppDefine;

public class InfinityPuzzleContinueWindow : PopupWindowBase
{
	/// <summary>
	/// Keys for the Init dictionary. CbYes must map to an Action&lt;int&gt;, CbNo to an Action and
	/// ContinueKind to a boxed int, or the casts in Init throw.
	/// </summary>
	public class InitParameter : BaseParameter
	{
		public const int CbYes = 2;
		public const int CbNo = 3;
		public const int ContinueKind = 4;
	}
		
	private static readonly string[] CONTINUE_ADD_FORMAT = new[]{"\n移動数+{0}", "\n時間+{0}", "\n爆弾ターン+{0}"};

	private Action<int> m_OnCallBackYes;
	private Action m_OnCallBackNo;
	private ContinueKind m_ContinueKind;

	public ContinueKind PuzzleContinueKind { get { return m_ContinueKind; } }

	[SerializeField]
	private GameObject[] m_FaileContinueObjects;

	[SerializeField]
	private Text m_CurrentScore;
	[SerializeField]
	private Text m_HighScore;
	[SerializeField]
	private Text m_TxtScoreCondition;

	private const string TXT_CONDITION_HIGH_SCORE = "ハイスコア更新中！";
	private const string TXT_CONDITION_CHANCE = "もう少しでハイスコア！";
	private const string TXT_CONDITION_COMON = "ハイスコアを目指そう！";

	//コンティニューで使用するジェム
	private int m_ContinueTypeFlag = 0;
	/// <summary>
	/// Gem cost of this continue. Init reads it from ContinueMasterData for m_ContinueKind, and
	/// OnYes charges it.
	/// </summary>
	private int m_NeedGemValue = 0;

	[SerializeField]
    private Text m_GemRemainingText = null;

	[SerializeField]
	private Text m_GemLackText = null;
		
	public override void Init(Dictionary<int, object> initData)
	{
		base.Init(initData);
		if (initData == null)
		{
			// A null dictionary returns right after base.Init, so callbacks, kind, cost, objects
			// and texts stay as they were.
			return;
		}

		if (initData.ContainsKey(InitParameter.CbYes))
		{
			SetCallBackYes((Action<int>)initData[InitParameter.CbYes]);
		}

		if (initData.ContainsKey(InitParameter.CbNo))
		{
			SetCallBackNo((Action)initData[InitParameter.CbNo]);
		}

		//コンティニューの種類
		m_ContinueKind = ContinueKind.None;
		// Reset on every Init so a reused window keeps no bits from an earlier kind. When no kind
		// is supplied, the cost below is read for ContinueKind.None.
		m_ContinueTypeFlag = 0;

		if (initData.ContainsKey(InitParameter.ContinueKind))
		{
			m_ContinueKind = (ContinueKind)((int)initData[InitParameter.ContinueKind]);
		}

		//コンティニューで使用するジェム
		ContinueMasterData continueMasterData = ContinueMasterData.GetMasterData((int)m_ContinueKind);
		m_NeedGemValue = continueMasterData.NeedNum;

		//コンティニューの種類に応じて不足要素を表示する
		for (int n=0, max=m_FaileContinueObjects.Length; n<max; ++n)
		{
			if (m_FaileContinueObjects[n] == null)
			{
				continue;
			}

			// All shortfall objects start hidden. Null slots are skipped here, but the switch
			// below indexes slots 0 and 2 directly, so the array needs at least three entries for
			// those kinds.
			m_FaileContinueObjects[n].SetActive(false);
		}

		// Bit positions match the object slots: Turn0 sets bit 0 and shows slot 0, Bomb sets bit 2
		// and shows slot 2, and TurnAndBomb does both. Any other kind leaves the flag at 0 and
		// every object hidden.
		switch (m_ContinueKind)
		{
		case ContinueKind.Turn0:
			BitFlag.BitOn(0, ref m_ContinueTypeFlag);
			if (m_FaileContinueObjects[0] != null)
			{
				m_FaileContinueObjects[0].SetActive(true);
			}
			break;

		case ContinueKind.Bomb:
			BitFlag.BitOn(2, ref m_ContinueTypeFlag);
			if (m_FaileContinueObjects[2] != null)
			{
				m_FaileContinueObjects[2].SetActive(true);
			}
			break;

		case ContinueKind.TurnAndBomb:
			BitFlag.BitOn(0, ref m_ContinueTypeFlag);
			BitFlag.BitOn(2, ref m_ContinueTypeFlag);

			if (m_FaileContinueObjects[0] != null)
			{
				m_FaileContinueObjects[0].SetActive(true);
			}
			if (m_FaileContinueObjects[2] != null)
			{
				m_FaileContinueObjects[2].SetActive(true);
			}

			break;
		}

		//残りジェム設定
		if (m_GemRemainingText!=null)
		{
			// Shows the gems left after paying, e.g. 10 owned and a cost of 5 shows 5. The value
			// can go negative.
			m_GemRemainingText.text = (SingletonMonoBehaviour<GamePlayData>.GetInstance().Player.GetTotalGemValue()-m_NeedGemValue).ToString();
		}

		SetupScore();

		// Assumes the body text's first child carries a Text component. The message is written
		// into that child, not into m_BodyText itself.
		Text txt = m_BodyText.rectTransform.GetChild(0).GetComponent<Text>();
		txt.text = "ラインボムが1つ配置されます\nコンティニューは1プレイに1回だけです";
	}

	//残りジェムが設定されている場合は、設定する
	public override void Open(bool isFast=false)
	{
		//ジェム不足
		int shortage = SingletonMonoBehaviour<GamePlayData>.GetInstance().Player.GetTotalGemValue()-m_NeedGemValue;
		// Recomputed at open so the texts use the gem count at that moment. With 3 gems and a cost
		// of 5, shortage is -2, so the remaining text is hidden and the lack text shown; a
		// shortage of 0 or more shows the remaining count instead.
		if (m_GemRemainingText!=null)
		{
			m_GemRemainingText.text = shortage.ToString();
			m_GemRemainingText.gameObject.SetActive(shortage>=0);
		}
		if (m_GemLackText!=null)
		{
			m_GemLackText.gameObject.SetActive(shortage<0);
		}

		//表示
		base.Open(isFast);
	}

	public void SetCallBackYes(Action<int> callback){
		m_OnCallBackYes = callback;
	}

	public void SetCallBackNo(Action callback){
		m_OnCallBackNo = callback;
	}

	public void OnYes()
	{
		//ジェムが足りているかチェックし、ダメであれば何もしない
		if(!SingletonMonoBehaviour<GamePlayData>.GetInstance().Player.UseGem(m_NeedGemValue,true))
		{
			// When UseGem reports failure the method returns before locking touch, so the window
			// stays open and usable.
			return;
		}

		//タッチ禁止
		SetTouchEnable(false);


		//コンティニュー通信
		SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().RegisterCoroutine(OnConnectContinue());
	}

	/// <summary>
	/// The No callback runs before the window is destroyed.
	/// </summary>
	public void OnNo()
	{
		if(m_OnCallBackNo != null){
			m_OnCallBackNo();
		}
		CloseAndDestroy();
	}

	public void OnCheckPuzzle()
	{
		SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PushWindow(PopupWindowManager.PopupKind.PuzzleBoardCheck, null, PopupWindowManager.WindowBackType.Default);
	}

	/// <summary>
	/// Reuses the shared PopupWindowManager.TempInitParam, clearing it first so entries from an
	/// earlier popup don't carry over. Slot 0 holds the system text and slot 2 the bound URL for
	/// the WebView popup.
	/// </summary>
	public void OnTransaction()
	{
		string url = UrlMasterData.Data.tokushoho;
		PopupWindowManager.TempInitParam.Clear();
		PopupWindowManager.TempInitParam.Add(0, SystemTextManager.GetText(SystemTextManager.Keywords.specifiedtrading));
		PopupWindowManager.TempInitParam.Add(2, UrlHelper.DefaultBind(url));
		SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PushWindow(PopupWindowManager.PopupKind.WebView, PopupWindowManager.TempInitParam, PopupWindowManager.WindowBackType.Default);
	}

	private IEnumerator OnConnectContinue()
	{
		Connections script = new Connections();
		int packetNumber = script.ContinuePuzzle(m_ContinueKind);

		// Polls the API manager until it is idle, which covers the continue request started above.
		while(SingletonMonoBehaviour<ApiDataManager>.GetInstance().IsBusy)
		{
			yield return new WaitForSeconds(ApiDataManager.CONNECTION_WAIT);
		}

		// After one more frame, touch is restored whatever the outcome. Only a negative packet
		// number or a successful packet passes m_ContinueTypeFlag to the Yes callback and closes
		// the window, so a failed request leaves it open.
		yield return new WaitForEndOfFrame();

		//タッチ禁止
		SetTouchEnable(true);

		//全ての通信が終わったら終了
		if(packetNumber < 0 || HTTP.PacketSuccession(packetNumber)){
            //コールバック
            if (m_OnCallBackYes != null)
            {
                m_OnCallBackYes(m_ContinueTypeFlag);
            }
            //消去する
            CloseAndDestroy();
		}
	}

	/// <summary>
	/// Score labels use "#,0", e.g. 1234567 shows as 1,234,567 in a comma-grouping culture.
	/// </summary>
	private void SetupScore()
	{
		int highScore = SingletonMonoBehaviour<GamePlayData>.GetInstance().HighScore;
		int curScore = SingletonMonoBehaviour<ScoreView>.GetInstance().GetCurrentScore();

		if(m_CurrentScore!=null)
		{
			m_CurrentScore.text = curScore.ToString("#,0");
		}
		if(m_HighScore!=null)
		{
			m_HighScore.text = highScore.ToString("#,0");
		}

		//HSCondition
		if(m_TxtScoreCondition!=null)
		{
			m_TxtScoreCondition.text = TXT_CONDITION_COMON;
			// There are three message tiers: above the high score, at least 90% of it, or neither.
			// With a high score of 10000, a score of 10001 gives the first, 9000 the second and
			// 8999 the third. With both scores at 0, the 90% tier is chosen.
			float a= highScore*0.9f;
			if(curScore>highScore)
			{
				m_TxtScoreCondition.text = TXT_CONDITION_HIGH_SCORE;
			}else if(curScore>=a)
			{
				m_TxtScoreCondition.text = TXT_CONDITION_CHANCE;
			}
		}
	}
}
