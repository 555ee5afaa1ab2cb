/*
 * Shows the offer to continue a failed puzzle by spending gems, and carries out the player's
 * choice. Init reads the callbacks and the continue kind from the init dictionary. It then shows
 * either the copied mission board or, for infinity play, the gap to the high score, looks up the
 * gem cost in ContinueMasterData, and builds a flag describing what the continue extends. Open
 * shows either the gems left after paying or the shortage. OnYes spends the gems and runs the
 * continue API in a coroutine; once that request succeeds, the flag goes to the yes callback and
 * the window closes, while OnNo runs the no callback and closes.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// パズルポップアップのコンティニューウィンドウを管理します.
/// </summary>
public class PuzzleContinueWindow : PopupWindowBase
{
    /// <summary>
    /// コールバック制御用.
    /// </summary>
    private Action<int> m_OnCallBackYes;
    /// <summary>
    /// Run from OnNo just before the window is destroyed; the yes callback instead receives
    /// m_ContinueTypeFlag after the continue request succeeds.
    /// </summary>
    private Action m_OnCallBackNo;

    /// <summary>
    /// 翻訳用のテクストパラメーターの雛形
    /// </summary>
    private static readonly string[] CONTINUE_ADD_FORMAT = new string[]
    {
        "\n" + "移動数+{0}",
        "\n" + "時間+{0}",
        "\n" + "爆弾ターン+{0}",
    };

    /// <summary>
    /// 渡すパラメーター一覧.
    /// </summary>
    public new class InitParameter : PopupWindowBase.BaseParameter
    {
        /// <summary>
        /// YES.
        /// </summary>
        public const int CbYes = 2;

        /// <summary>
        /// NO.
        /// </summary>
        public const int CbNo = 3;

        /// <summary>
        /// コンティニュー種別
        /// </summary>
        public const int ContinueKind = 4;
    }

    [SerializeField]
    private GameObject m_MissionObjs;
    [SerializeField]
    private Transform m_MissionBoardParent;

    /// <summary>
    /// コンティニュー種別.
    /// </summary>
    private AppDefine.ContinueKind m_ContinueKind = AppDefine.ContinueKind.None;
    /// <summary>
    /// Read-only view of the kind Init stored; it stays None until an init dictionary supplies a
    /// ContinueKind entry.
    /// </summary>
    public AppDefine.ContinueKind PuzzleContinueKind { get { return m_ContinueKind; } }

    /// <summary>
    /// Init hides every entry, then shows index 0 for the turn kinds and index 2 for the bomb
    /// kinds. Both indexes are read without a length check, so the array must hold at least three
    /// entries.
    /// </summary>
    [SerializeField]
    private GameObject[] m_FaileContinueObjects;    //< 失敗した時に出すエフェクトハンドル [0]ターンが伸びた時、[2]ボムが伸びた時. 

    /// <summary>
    /// Shown only when the kind is TurnAndBomb, and hidden for every other kind.
    /// </summary>
    [SerializeField]
    GameObject _line;


    /// <summary>
    /// コンティニュータイプフラグ（ターンが伸びた、ボムが伸びたの情報（パズルに渡したいやつ））
    /// </summary>
    private int m_ContinueTypeFlag = 0;

    /// <summary>
    /// 必要なジェム数.
    /// </summary>
    private int m_NeedGemValue = 0;

    [SerializeField]
    private Text m_GemRemainingText = null;

    [SerializeField]
    private Text m_GemLackText = null;


    [SerializeField]
    private GameObject m_MsgContinueWithSkill;
    [SerializeField]
    private GameObject m_InfinityPuzzleMissonParent;
    [SerializeField]
    private GameObject m_TxtAchieveHighScore;
    [SerializeField]
    private GameObject m_MsgContinueInfinity;

    [SerializeField]
    private Text m_TxtScore;
    
    /// <summary>
    /// 初期化.
    /// </summary>
    public override void Init(Dictionary<int, object> initData)
    {
        // With a null dictionary Init stops here, so the kind, the gem cost and the flag keep
        // whatever values they already had (None, 0 and 0 on a fresh window).
        base.Init(initData);

        if (initData == null)
        {
            return;
        }

        if (initData.ContainsKey(PuzzleContinueWindow.InitParameter.CbYes))
        {
            // The entry must be an Action<int>, or this cast throws InvalidCastException; the same
            // holds for Action under the CbNo key.
            SetCallBackYes((Action<int>)initData[PuzzleContinueWindow.InitParameter.CbYes]);
        }

        if (initData.ContainsKey(PuzzleContinueWindow.InitParameter.CbNo))
        {
            SetCallBackNo((Action)initData[PuzzleContinueWindow.InitParameter.CbNo]);
        }

        // ミッションボードセット
        if (false == SingletonMonoBehaviour<InfinitySettingController>.IsExist)
        {
            // Without an InfinitySettingController the window is in normal quest mode, so only the
            // mission board area is shown and all infinity texts are hidden.
            m_MissionObjs.SetActive(true);
            m_InfinityPuzzleMissonParent.SetActive(false);
            m_TxtAchieveHighScore.SetActive(false);
            m_MsgContinueInfinity.SetActive(false);

            GameObject copyBoard = MissionView.GetCopyMissionBoard;     // パズル端末に受け渡す、クエスト達成状況のミッションコメントが入っているボードのコピーを取得する(getされるまでアクティブ)
            // If no copy is available, the mission board parent is simply left empty.
            if (copyBoard != null)
            {
                // ミッションボード親子付け
                copyBoard.transform.SetParent(m_MissionBoardParent, false);
                MissionBoard board = copyBoard.GetComponent<MissionBoard>();    // 渡されてきたミッションボードにmissionを受け渡す

                if (board != null)
                {
                    board.Copy(MissionView.CurrentMissionBoard);    // 既に画像データを落とした状態で保持データだけ受け取ります.

                    // ミッションボードレイヤー変更
                    board.ChangeLayer(CanvasOrderList.CanvasKind.SystemWindow);

                    // ミッションボードのスケール補正
                    board.ParentFit((RectTransform)m_MissionBoardParent);
                }
            }
        }
        else
        {
            // Infinity mode hides the mission board and instead compares the current score with
            // the stored high score.
            m_MissionObjs.gameObject.SetActive(false);
            m_InfinityPuzzleMissonParent.SetActive(false);
            m_TxtAchieveHighScore.SetActive(false);
            m_MsgContinueInfinity.SetActive(true);

            int highScore = SingletonMonoBehaviour<GamePlayData>.GetInstance().HighScore;
            int currentScore = SingletonMonoBehaviour<ScoreView>.GetInstance().GetCurrentScore();

            // Example: a high score of 12000 and a current score of 9500 shows the gap text as
            // "2,500"; a current score of 12000 or more shows the high-score-achieved text
            // instead.
            if (currentScore < highScore )
            {
                m_InfinityPuzzleMissonParent.SetActive(true);
                m_TxtScore.text = (highScore - currentScore).ToString("#,0");
            }
            else
            { 
                m_TxtAchieveHighScore.SetActive(true);
            }

        }
        // デフォルトはなし.
        m_ContinueKind = AppDefine.ContinueKind.None;
        // Both values are reset before reading the dictionary, so a missing ContinueKind entry
        // means None with no extension bits, not the values from an earlier Init.
        m_ContinueTypeFlag = 0;

        if (initData.ContainsKey(InitParameter.ContinueKind))
        {
            m_ContinueKind = (AppDefine.ContinueKind)((int)initData[InitParameter.ContinueKind]);
        }

        // The gem cost comes from master data keyed by the kind's number, so None is looked up as
        // well and the result is used without a null check.
        ContinueMasterData master = ContinueMasterData.GetMasterData((int)m_ContinueKind);
        m_NeedGemValue = master.NeedNum;

        // エフェクト
        for (int i = 0, max = m_FaileContinueObjects.Length; i < max; ++i)
        {
            if (m_FaileContinueObjects[i] == null)
            {
                continue;
            }

            m_FaileContinueObjects[i].SetActive(false);
        }

        // 各コンティニュー種別によって.
        if (m_ContinueKind == AppDefine.ContinueKind.Turn0 || m_ContinueKind == AppDefine.ContinueKind.TurnAndBomb)
        {
            // ターンON.
            BitFlag.BitOn(0, ref m_ContinueTypeFlag);

            // エフェクト
            if (m_FaileContinueObjects[0] != null)
            {
                // Turn0 and TurnAndBomb set bit position 0 in the flag and show effect 0; the bomb
                // branch below uses position 2 and effect 2, so TurnAndBomb ends up with both.
                m_FaileContinueObjects[0].SetActive(true);
            }
        }
        if (m_ContinueKind == AppDefine.ContinueKind.Bomb || m_ContinueKind == AppDefine.ContinueKind.TurnAndBomb)
        {
            // ボムON.
            BitFlag.BitOn(2, ref m_ContinueTypeFlag);

            // エフェクト
            if (m_FaileContinueObjects[2] != null)
            {
                m_FaileContinueObjects[2].SetActive(true);
            }
        }

        // for 新UI.
        if (_line != null)
        {
            _line.SetActive(m_ContinueKind == AppDefine.ContinueKind.TurnAndBomb);
        }

        // 使い切った後の現在のGEM量設定
        if (m_GemRemainingText != null)
        {
            // This first value may be negative; Open recomputes it and decides which of the
            // remaining and shortage texts is visible.
            m_GemRemainingText.text = (SingletonMonoBehaviour<GamePlayData>.GetInstance().Player.GetTotalGemValue() - m_NeedGemValue).ToString();
        }

        // スキル使用分の説明は省く
		if( m_MsgContinueWithSkill != null )
		{
			// The skill explanation object is shown only when the body text set by the base Init
			// equals the msg_continue_with_skill system text exactly.
			if( m_BodyText.text == SystemTextManager.GetText( SystemTextManager.Keywords.msg_continue_with_skill ) )
			{
				m_MsgContinueWithSkill.SetActive( true );
			}
			else
			{
				m_MsgContinueWithSkill.SetActive( false );
			}
		}
    }

    /// <summary>
    /// ポップアップウィンドウの起動を行います
    /// </summary>
    /// <param name="isFast">演出を短縮させるかどうか.</param>
    public override void Open(bool isFast = false)
    {
        // Example: with 50 gems and a cost of 30, the remaining text shows 20 and the shortage
        // text is hidden; with 10 gems the result is -20, so the remaining text is hidden and the
        // shortage text is shown.
        int remain = SingletonMonoBehaviour<GamePlayData>.GetInstance().Player.GetTotalGemValue() - m_NeedGemValue;

        if (m_GemRemainingText != null)
        {
            m_GemRemainingText.text = remain.ToString();
            m_GemRemainingText.gameObject.SetActive((0 <= remain));
        }

        if (m_GemLackText != null)
        {
            m_GemLackText.gameObject.SetActive((remain < 0));
        }

        base.Open(isFast);
    }

    /// <summary>
    /// YESのコールバック指定.
    /// </summary>
    public void SetCallBackYes(Action<int> callback)
    {
        m_OnCallBackYes = callback;
    }

    /// <summary>
    /// NOのコールバック指定.
    /// </summary>
    public void SetCallBackNo(Action callback)
    {
        m_OnCallBackNo = callback;
    }

    /// <summary>
    /// yesボタンの認識.
    /// </summary>
    public void OnYes()
    {
        // If UseGem returns false, nothing happens and the window stays open with touch still
        // enabled.
        if (SingletonMonoBehaviour<GamePlayData>.GetInstance().Player.UseGem(m_NeedGemValue, true))
        {
            // Touch stays off while the continue request runs, so the buttons cannot be pressed
            // again; OnConnectContinue turns it back on.
            SetTouchEnable(false);
            //閉じる前にAPIを叩く
            AppSystemManager systemManager = SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance();
            // The coroutine is registered with AppSystemManager rather than started on this window
            // with StartCoroutine.
            systemManager.RegisterCoroutine(this.OnConnectContinue());
        }
    }

    /// <summary>
    /// noボタンの認識.
    /// </summary>
    public void OnNo()
    {
        if (m_OnCallBackNo != null)
        {
            m_OnCallBackNo();
        }
        // The no callback runs before CloseAndDestroy, while this window still exists.
        this.CloseAndDestroy();
    }

    /// <summary>
    /// パズル盤の確認ボタンの認識.
    /// </summary>
    public void OnCheckPuzzle()
    {
        // The board check window is pushed on top, and this window is neither closed nor changed.
        SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PushWindow(PopupWindowManager.PopupKind.PuzzleBoardCheck);
    }

    /// <summary>
    /// 特定商取引のボタンを押した時の処理.
    /// </summary>
    public void OnTransaction()
    {
        string url = UrlMasterData.Data.tokushoho;

        // TempInitParam is a shared static dictionary, so it is cleared first; key 0 then carries
        // the specifiedtrading system text and key 2 the URL passed through UrlHelper.DefaultBind.
        PopupWindowManager.TempInitParam.Clear();
        PopupWindowManager.TempInitParam.Add(0, SystemTextManager.GetText(SystemTextManager.Keywords.specifiedtrading));
        PopupWindowManager.TempInitParam.Add(2, UrlHelper.DefaultBind(url));
        SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PushWindow(PopupWindowManager.PopupKind.WebView, PopupWindowManager.TempInitParam);
    }

    /// <summary>
    /// IEnumeratorの実行
    /// </summary>
    private IEnumerator OnConnectContinue()
    {
        Connections co = new Connections();
        // The returned packet number is checked after ApiDataManager stops being busy.
        int packetNumber = co.ContinuePuzzle( m_ContinueKind );

        // Polls ApiDataManager every CONNECTION_WAIT seconds until it is no longer busy, then
        // waits one more frame end.
        while (SingletonMonoBehaviour<ApiDataManager>.GetInstance().IsBusy)
        {
            yield return new WaitForSeconds(ApiDataManager.CONNECTION_WAIT);
        }
        yield return new WaitForEndOfFrame();

        SetTouchEnable(true);

        // A negative packet number counts as success, the same as a packet HTTP.PacketSuccession
        // accepts. Otherwise the window stays open with touch enabled again and the gems already
        // passed to UseGem.
        if (packetNumber < 0 || HTTP.PacketSuccession(packetNumber))
        {
            if (m_OnCallBackYes != null)
            {
                m_OnCallBackYes(m_ContinueTypeFlag);
            }
            this.CloseAndDestroy();
        }
        yield break;
    }
}
