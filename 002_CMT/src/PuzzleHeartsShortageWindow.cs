/*
 * Variant of the retry popup shown when hearts run short. It retitles the window and keeps an
 * optional close callback from its init parameters. After the shop or mail window returns, it
 * checks the current heart count to decide whether to pop back and re-run Init or close entirely.
 * Retrying with a usable heart calls PuzzleManager directly instead of playing the start button
 * animation.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;


/// <summary>
/// ハート不足ウィンドウ
/// </summary>
public class PuzzleHeartsShortageWindow : PuzzleRetryWindow
{
    /// <summary>
    /// 初期化パラメーター
    /// </summary>
    public new class InitParameter : BaseParameter
    {
        /// <summary>
        /// Same value 2 as the key the base class OnOpenPresent uses for its mail callback.
        /// </summary>
        public const int Callback = 2;  // 戻る時のコールバック
    }

    private Action _onCloseCallback = null;

    // 初期化
    public override void Init( Dictionary<int, object> initData )
    {
        base.Init( initData );

        if( null != initData && initData.ContainsKey( InitParameter.Callback ) )
        {
            // Assigned only when the key is present, so the Init(null) calls from the return
            // callbacks keep the callback from the first Init.
            _onCloseCallback = (Action)initData [ InitParameter.Callback ];
        }
    }

    public override void Open( bool isFast = false )
    {
        base.Open( isFast );

        m_TitleText.text = "ハート不足";
    }

    // 閉じて活性化
    public override void CloseAndDestroy()
    {
        base.CloseAndDestroy();

        // The callback runs after base.CloseAndDestroy returns, and only if one was passed in.
        if( null != _onCloseCallback )
        {
            _onCloseCallback();
        }
    }

    /// <summary>
    /// リトライボタン
    /// </summary>
    public override void OnRetryStage()
    {
        if( !SingletonMonoBehaviour<LifeManager>.GetInstance().IsEnableUseLife(1) )
        {
            PopupWindowManager.TempInitParam.Clear();   // クリア
            PopupWindowManager.TempInitParam.Add( 4, new NoParameterDel( ()=>
            {
                // 減算した残数が現在値よりも小さい？
                int remain = SingletonMonoBehaviour<LifeManager>.GetInstance().CurrentTotalLife - 1;
                // Example: CurrentTotalLife 0 gives remain -1, still lacking, so the shop is
                // popped and this window re-initialised; with 2 hearts remain is 1 and CloseWindow
                // is called.
                bool lackage = ( 0 > remain );

                if( lackage )
                {
                    SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PopWindow(); // 一階層戻って、自己を再初期化
                    Init( null );
                }
                else
                {
                    SingletonMonoBehaviour<PopupWindowManager>.GetInstance().CloseWindow();
                }
            } ) );

            SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PushWindow( PopupWindowManager.PopupKind.ShopMain, PopupWindowManager.TempInitParam );
        }
        else
        {
            // Retries at once with true, skipping the start button animation that
            // PuzzleRetryWindow plays.
            SingletonMonoBehaviour<PuzzleManager>.GetInstance().RetryStage(this, true);
        }
    }

    /// <summary>
    /// もらったギフトボタン
    /// </summary>
    public override void OnOpenPresent()
    {
        PopupWindowManager.TempInitParam.Clear();  // クリア                
        // InitParameter.Callback is 2, the key the base uses; the action applies the same heart
        // check as the shop path.
        PopupWindowManager.TempInitParam.Add( InitParameter.Callback, new Action( ()=>
        {
            // 減算した残数が現在値よりも小さい？
            int remain = SingletonMonoBehaviour<LifeManager>.GetInstance().CurrentTotalLife - 1;
            bool lackage = ( 0 > remain );

            if( lackage )
            {
                SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PopWindow(); // 一階層戻って、自己を再初期化
                Init( null );
            }
            else
            {
                SingletonMonoBehaviour<PopupWindowManager>.GetInstance().CloseWindow();
            }
        } ) );

        SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PushWindow( PopupWindowManager.PopupKind.MailInfo, PopupWindowManager.TempInitParam );
    }
}
