/*
 * Confirms a gacha draw. Init reads the gacha entry and the ticket flag from the init dictionary
 * and writes the prompt, Open fills in the cost display, and OnYes spends tickets, gems or Pecos
 * locally before the request chain starts. That chain runs from GashaDo to the empty request's
 * callback ConnEmptyResult, and then to the GashaConnection coroutine. On success, the coroutine
 * switches the scene to the draw effect and closes this window. m_RunningCoroutine and
 * m_IsGashaConnection together block a second tap while a request is in flight, and every failure
 * path clears m_IsGashaConnection so the player can try again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 確認ダイアログでのボタン処理。
/// </summary>
public class GachaConfirmWindow : PopupWindowBase
{
    /// <summary>初期化用パラメータ。</summary>
	public class InitParameter : PopupWindowBase.BaseParameter
    {
        public InitParameter()
		{
		}

        /// <summary>ガジェット引き情報。</summary>
        public const int GachaInfo  = 2;
        /// <summary>回数。</summary>
        public const int IsMulti    = 3;
        /// <summary>チケット使用フラグ。</summary>
        public const int UseTicket  = 4;
    }

    [SerializeField]
    private ValueChangeNodeByPurchase m_ValueNode;
    /// <summary>
    /// Gacha entry being confirmed. Its payment_id picks the cost path (1001 takes the Pecos path,
    /// 1002 the gem or ticket path), and its id goes into the draw request.
    /// </summary>
    private GashaList m_GashaData;
    /// <summary>
    /// Draw coroutine now running, or null. OnYes and GashaDo refuse to start another while it is
    /// set. A retry replaces it with the new coroutine, and it is reset to null on success or when
    /// retries stop.
    /// </summary>
    private System.Collections.IEnumerator m_RunningCoroutine;
    private bool m_UseTicket = false;
    /// <summary>
    /// Set by OnYes as soon as a draw is accepted and cleared on each failure path, so repeated
    /// taps during the currency check and the empty request are ignored.
    /// </summary>
    private bool m_IsGashaConnection = false;
    /// <summary>
    /// Copy of the init dictionary, handed to GachaSceneManager after a successful draw.
    /// </summary>
    private Dictionary<int, object> m_InitData;
    
    public override void Init(Dictionary<int, object> initData)
    {
        base.Init(initData);

        // base.Init still runs with null data; without data, the body text and fields are left as
        // they were.
        if (initData == null)
        {
            return;
        }

        m_RunningCoroutine = null;

        // Fields are not reset first, so when a key is missing the value from an earlier Init
        // stays.
        if(initData.ContainsKey(InitParameter.GachaInfo))
        {
            m_GashaData = (GashaList)initData[InitParameter.GachaInfo];
        }
        if(initData.ContainsKey(InitParameter.UseTicket))
        {
            m_UseTicket = (bool)initData[InitParameter.UseTicket];
        }

        if(m_UseTicket)
        {
            // The ticket prompt takes no cost arguments.
            m_BodyText.text = SystemTextManager.GetText(SystemTextManager.Keywords.msg_confirm_gacha_ticket_request);
        }
        else
        {
            // The cost name defaults to Pecos, and only payment_id 1002 switches it to gems. The
            // format string receives that name and payment_num; for example, payment_id 1002 with
            // payment_num 300 fills in the gem name and 300.
            ObjKind kind = ObjKind.Pecos;
            if (m_GashaData.payment_id == 1002)
            {
                kind = ObjKind.Gem;
            }
            string x = string.Format(SystemTextManager.GetText(SystemTextManager.Keywords.msg_confirm_gacha_request), ObjectDataGetUtils.GetName(kind, 0, false), m_GashaData.payment_num);
            m_BodyText.text = x;
        }

        // Copied rather than stored, so later changes to the caller's dictionary don't reach the
        // data passed on after the draw.
        m_InitData = new Dictionary<int, object>(initData);
    }

    public override void Open(bool isFast = false)
    {
        base.Open(false);

        // Without a gacha entry or a cost node, the window opens with no cost display.
        if(m_GashaData != null && m_ValueNode != null)
        {
            // Only payment_id 1002 and 1001 set up the node; any other id leaves it untouched.
            if(m_GashaData.payment_id == 1002)
            {
                // A ticket draw on the 1002 path shows the held ticket count, read from
                // GachaSceneManager, as an item cost. Otherwise payment_num is shown as gem
                // credit.
                if(m_UseTicket)
                {
                    ShopItemData itemData = new ShopItemData();
                    itemData.purchase_kind  = 210;
                    itemData.purchase_id    = 30001;
                    itemData.purchase_value = SingletonMonoBehaviour<GachaSceneManager>.GetInstance().m_PaymentTicketNum;

                    m_ValueNode.Setup(ObjKind.Item,itemData);
                }
                else
                {
                    ShopGemData gemData = new ShopGemData();
                    gemData.credit = m_GashaData.payment_num;

                    m_ValueNode.Setup(ObjKind.Gem, gemData);
                }
            }
            else if(m_GashaData.payment_id == 1001)
            {
                // The Pecos cost shows payment_num as the purchase value; no purchase id is set on
                // this path.
                ShopItemData pecosData = new ShopItemData();
                pecosData.purchase_kind     = 110;//ペコス課金タイプ
                pecosData.purchase_value    = m_GashaData.payment_num;

                m_ValueNode.Setup(ObjKind.Pecos, pecosData);
            }
        }
    }

    /// <summary>
    /// ガチャ抽選処理
    /// </summary>
    private void GashaDo()
    {
        //コルーチン重複を防ぐ用
        if (m_RunningCoroutine != null)
        {
            // Reached only while a draw coroutine still exists. The flag is cleared so the player
            // is not locked out, and nothing new is sent.
            m_IsGashaConnection = false;
            return;
        }

        //HTTPクライアントを崩していると繋がらないので、仮の空の送受信を毎回入れてみる
        Connections connection = new Connections();
        // The draw request itself is sent only from ConnEmptyResult, after this empty request
        // answers.
        connection.RequestEmpty(ConnEmptyResult);
    }

    /// <summary>
    /// 仮の空の送受信の結果取得処理
    /// </summary>
    private void ConnEmptyResult(bool res, bool isError)
    {
        if (isError)
        {
            m_IsGashaConnection = false;
            return;
        }

        // When gacha maintenance is flagged on the HTTP singleton, the notice is shown and no draw
        // request is made.
        if (SingletonDontDestroyMonoBehaviour<HTTP>.GetInstance().GashaMaintenanceMode)
        {
            GachaSceneManager.ShowGashaMaintenance();
            m_IsGashaConnection = false;
            return;
        }
        else
        {
            // Stored before StartCoroutine so OnYes and GashaDo see a draw in progress from this
            // point on.
            m_RunningCoroutine = GashaConnection(0);
            StartCoroutine(m_RunningCoroutine);
        }
    }

    /// <summary>
    /// ガチャの抽選コールバック。
    /// </summary>
    private IEnumerator GashaConnection(int time)
    {
        int ticket = (m_UseTicket) ? 1 : 0;//回数を増やして URL を長くしないためにチケット判定は 1 と 0 のみで送る
        // time counts earlier failed attempts. The coroutine sends the draw request, polls
        // ApiDataManager.IsBusy every CONNECTION_WAIT seconds until the response is handled, and
        // then checks the packet number returned by GashaDo.
        WaitForSeconds wait = new WaitForSeconds(ApiDataManager.CONNECTION_WAIT);

        Connections connection = new Connections();
        int packetNum = connection.GashaDo(m_GashaData.id, 1, ticket, true);

        while (SingletonMonoBehaviour<ApiDataManager>.GetInstance().IsBusy)
        {
            yield return wait;
        }

        yield return new WaitForEndOfFrame();

        // 通信失敗時、再トライ処理.
        if (!HTTP.PacketSuccession(packetNum))
        {
            // Retry trace: an attempt with time 0 fails and restarts with 1, that one fails and
            // restarts with 2, and a third failure meets 2 <= 2 and stops. At most three requests
            // are sent.
            if (2 <= time)
            {
                // 再トライ中止.
                m_RunningCoroutine = null;
                m_IsGashaConnection = false;
                yield break;
            }

            // ++time hands the incremented count to the new coroutine, which replaces this one in
            // m_RunningCoroutine before this one ends.
            m_RunningCoroutine = GashaConnection(++time);
            StartCoroutine(m_RunningCoroutine);
            yield break;
        }

        // On success, the effect scene starts and this window closes before m_RunningCoroutine is
        // cleared. m_IsGashaConnection stays set here.
        ChangeToEffect();

        m_RunningCoroutine = null;

        SingletonMonoBehaviour<GachaSceneManager>.GetInstance().SetGachaConfirmInitData(m_InitData);
    }

    /// <summary>
    /// ガチャのエフェクトへの遷移
    /// </summary>
    private void ChangeToEffect()
    {
        // 呼び先を統一させて種別はGachaExchangeWindow.GachaTypeで保持するように.
        GachaExchangeWindow.GachaType chanseGashaType = GachaExchangeWindow.GachaType.MAX;
        // payment_id 1001 plays the Flower effect, and every other id, including ticket and gem
        // draws, plays Premium.
        if(m_GashaData.payment_id == 1001)
        {
            chanseGashaType = GachaExchangeWindow.GachaType.Flower;
        }
        else
        {
            chanseGashaType = GachaExchangeWindow.GachaType.Premium;
        }
        SingletonMonoBehaviour<GachaSceneManager>.GetInstance().ChangeExecMode(GachaSceneManager.ExecMode.GachaEffect, null, chanseGashaType);
        SingletonMonoBehaviour<PopupWindowManager>.GetInstance().CloseWindow();
    }

    /// <summary>
    /// 選択時の処理
    /// </summary>
    public void OnYes()
    {
        if (m_RunningCoroutine != null)
        {
            return;
        }

        if (m_IsGashaConnection)
        {
            return;
        }
        m_IsGashaConnection = true;

        // The cast relies on PaymentType values matching the payment_id numbers.
        SingletonMonoBehaviour<GachaEffectManager>.GetInstance().SetPaymentType((GachaExchangeWindow.PaymentType)m_GashaData.payment_id);

        // Tickets are checked first because ticket draws also carry payment_id 1002. Each branch
        // spends locally and calls GashaDo only when the spend returns true.
        if (m_GashaData.payment_id == 1002 && m_UseTicket)
        {
            //回数を消費した際に回数計算し、結果を返す
            if (SingletonMonoBehaviour<GamePlayData>.GetInstance().Player.UseGashaTickets(1))
            {
                GashaDo();
            }
            else
            {
                m_IsGashaConnection = false;
            }
        }
        else if (m_GashaData.payment_id == 1002)
        {
            if (SingletonMonoBehaviour<GamePlayData>.GetInstance().Player.UseGem(m_GashaData.payment_num, true))
            {
                GashaDo();
            }
            else
            {
                m_IsGashaConnection = false;
            }
        }
        else if (m_GashaData.payment_id == 1001)
        {
            if (SingletonMonoBehaviour<GamePlayData>.GetInstance().Player.UsePecos(m_GashaData.payment_num))
            {
                GashaDo();
            }
            else
            {
                m_IsGashaConnection = false;
            }
        }
        else
        {
            //殆ど起こり得ないけど
            GashaDo();
        }
    }

    /// <summary>
    /// キャンセル時の処理
    /// </summary>
    public void OnNo()
    {
        // Closes through PopupWindowManager without touching the draw state.
        SingletonMonoBehaviour<PopupWindowManager>.GetInstance().CloseWindow();
    }
}
