/*
 * Retry confirmation popup. Init checks whether a retry would leave the heart count below zero. If
 * not, it lays out the normal yes button at once. If so, it fetches the present list, and
 * OnFetchPresentList switches the yes button to the shop sprite and shows the gift entry when a
 * matching present exists. m_IsPrepared stays false until one of these paths finishes the layout,
 * and the shop and mail return callbacks pop back and call Init(null) to redo the check.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;


/// <summary>
/// リトライウィンドウ
/// </summary>
public class PuzzleRetryWindow : PopupWindowBase
{
    [SerializeField]
    GameObject m_HeartMinusParent = null;   // ハートマイナスを表示制御しているもの


    [SerializeField]
    GameObject m_Present = null;

    [SerializeField]
    GameObject m_RemainingObj = null;

    [SerializeField]
    GameObject m_HeartsObj = null;

    /// <summary>
    /// Indexed by YesBtnType: element 0 for the normal yes button, element 1 for the shop button.
    /// </summary>
    [SerializeField]
    UnityEngine.Sprite[] m_Sprite = null;

    [SerializeField]
    GameObject m_YesBtn=null;

    [SerializeField]
    PuzzleStartButton _startButton = null;

    enum YesBtnType
    {
        Yes=0,
        Shop=1,
    }

    public override void Init( Dictionary<int, object> initData )
    {
        bool infinity = SingletonMonoBehaviour<LifeManager>.GetInstance().IsInfinityLife;
        // Example: CurrentTotalLife 1 gives remain 0, not lacking; CurrentTotalLife 0 gives -1,
        // lacking, so the layout waits for the present fetch.
        int  remain = SingletonMonoBehaviour<LifeManager>.GetInstance().CurrentTotalLife - 1;
        bool lackage = ( 0 > remain );

        m_IsPrepared = false;
        
        if( m_HeartMinusParent != null )
        {
            m_HeartMinusParent.SetActive( false == infinity );   // ハートの状態を加味して減算分は表示しない
        }

        if( lackage )
        {
            FetchPresentList( OnFetchPresentList );
        }
        else
        {
            if( m_Present != null )
            {
                m_Present.SetActive( false );
            }
            if( m_RemainingObj != null )
            {
                // Without the gift entry the remaining display sits at y 146 and the hearts at y
                // 0; OnFetchPresentList moves them to 197 and 111 when the gift entry shows.
                m_RemainingObj.GetComponent<RectTransform>().anchoredPosition3D=new Vector3(0,146,0);
            }
            if( m_HeartsObj != null )
            {
                m_HeartsObj.GetComponent<RectTransform>().anchoredPosition3D=new Vector3(0,0,0);
            }
            var sprite = m_Sprite[(int)YesBtnType.Yes];
            m_YesBtn.GetComponent<Image>().sprite = sprite;
            // The button is resized to the sprite's rect, so each sprite shows at its own size.
            m_YesBtn.GetComponent<RectTransform>().sizeDelta=new Vector2(sprite.rect.width, sprite.rect.height);                
            m_IsPrepared = true;
        }
    }

    /// <summary>
    /// PresentListの取得リクエスト発行
    /// </summary>
    private void FetchPresentList( Action<List<PresentInfo>, bool> callback )
    {
        // Same request as PuzzleGameOverWindow: the first 100 presents at offset 0, a copied list
        // and true on success, or null and false on failure.
        Dictionary<string, object> sendParam = ApiDataManager.RequestParam();
        sendParam["limit"] = 100;
        sendParam["offset"] = 0;
        
        Connections connect = new Connections();
        
        int packetNumber = connect.CallAPI<PresentInfo>( AppDefine.ApiDefine.present_list, ( List<PresentInfo> _listData, bool isError ) => 
        {                                                           
            if( _listData == null || isError )
            {
                Debug.LogError("通信失敗 ....");
                
                callback?.Invoke( null, false );
                return;
            }
            
            callback?.Invoke( new List<PresentInfo>(_listData), true );
            return;                        
        }, sendParam );
    }
    
    // PresentListの取得完了
    //   一つでもCoinギフトがあれば有効
    private void OnFetchPresentList( List<PresentInfo> presents, bool result )
    {
        if( !result )
        {
            if( m_Present != null )
            {
                m_Present.SetActive( false );
            }
            var shopSprite = m_Sprite[(int)YesBtnType.Shop];
            m_YesBtn.GetComponent<Image>().sprite = shopSprite;
            m_YesBtn.GetComponent<RectTransform>().sizeDelta=new Vector2(shopSprite.rect.width, shopSprite.rect.height);
            m_IsPrepared = true;
            return;
        }
        
        bool enable = false;            
        // Enabled when any fetched present has obj.obj_kind equal to 100; an empty list leaves it
        // false.
        enable = -1 != presents.FindIndex( t => 100 == t.obj.obj_kind );
        
        if( enable )
        {
            if( m_Present != null )
            {
                m_Present.SetActive( true );
            }
            if( m_RemainingObj != null )
            {
                m_RemainingObj.GetComponent<RectTransform>().anchoredPosition3D=new Vector3(0,197,0);
            }
            if( m_HeartsObj != null )
            {
                m_HeartsObj.GetComponent<RectTransform>().anchoredPosition3D=new Vector3(0,111,0);
            }
        }
        else
        {                
            if( m_Present != null )
            {
                m_Present.SetActive( false );
            }
            if( m_RemainingObj != null )
            {
                m_RemainingObj.GetComponent<RectTransform>().anchoredPosition3D=new Vector3(0,146,0);
            }
            if( m_HeartsObj != null )
            {
                m_HeartsObj.GetComponent<RectTransform>().anchoredPosition3D=new Vector3(0,0,0);
            }
        }

        // Any lacking case, failed fetch included, uses the shop sprite; on failure the early
        // return sets the same sprite and prepared flag before leaving.
        var sprite = m_Sprite[(int)YesBtnType.Shop];
        m_YesBtn.GetComponent<Image>().sprite = sprite;
        m_YesBtn.GetComponent<RectTransform>().sizeDelta=new Vector2(sprite.rect.width, sprite.rect.height);                
        m_IsPrepared = true;
    }

    /// <summary>
    /// 「いいえ」ボタン
    /// </summary>
    public void OnNo()
    {
        SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PopWindow();
    }

    /// <summary>
    /// リトライボタン
    /// </summary>
    public virtual void OnRetryStage()
    {
        // Without one usable heart, the shop opens with a key 4 callback that pops it and runs
        // Init(null), so the layout reflects any hearts bought.
        if( !SingletonMonoBehaviour<LifeManager>.GetInstance().IsEnableUseLife(1) )
        {
            PopupWindowManager.TempInitParam.Clear();   // クリア
            PopupWindowManager.TempInitParam.Add( 4, new NoParameterDel( ()=>{
                SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PopWindow();
                Init(null);
            }) );

            SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PushWindow( PopupWindowManager.PopupKind.ShopMain, PopupWindowManager.TempInitParam );
            return;
        }
        else
        {
            // Listeners are cleared first so repeated presses leave a single handler, and
            // RetryStage runs only after the click animation completes.
            _startButton.onClickedAnimationCompleteEvent.RemoveAllListeners();
            _startButton.onClickedAnimationCompleteEvent.AddListener(() =>
            {
                SingletonMonoBehaviour<PuzzleManager>.GetInstance().RetryStage(this, true);
            });
            _startButton.PlayAnimator();
        }

    }

    /// <summary>
    /// もらったギフトボタン
    /// </summary>
    public virtual void OnOpenPresent()
    {
        PopupWindowManager.TempInitParam.Clear();   // クリア                
        // Key 2 carries the return callback; PuzzleHeartsShortageWindow overrides this with a
        // heart check that may close the window instead of re-initialising.
        PopupWindowManager.TempInitParam.Add( 2, new Action( ()=>{
            SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PopWindow();
            Init(null);
        } ) );

        SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PushWindow( PopupWindowManager.PopupKind.MailInfo, PopupWindowManager.TempInitParam );
    }
}
