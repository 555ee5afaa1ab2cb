/*
 * Displays one character card and its name for a card id given in initData. Init starts LoadCard
 * on AppSystemManager, so loading can outlive this window. DeleteCard, run from OnDestroy, resets
 * the renderer, releases the character data and sets m_CardId to zero, and the loader checks that
 * id after waiting.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;


/// <summary>
/// レコメンド周りのクラス
/// </summary>
public class RecommendWindow : PopupWindowBase
{
	/// <summary>
    /// 初期化用パラメータクラス
    /// </summary>
    public class InitParameter : BaseParameter
    {
        public const int CardId = 2;
    }

    [SerializeField] private CardRenderer m_CardRenderer;
	[SerializeField] private Text m_CharaName;

	/// <summary>
	/// Stays -1 when no card id is passed, and LoadCard then loads nothing because it only loads
	/// ids above zero.
	/// </summary>
	protected int m_CardId = -1;
	protected CharaDataPack m_CharaData = new CharaDataPack();

	/// <summary>
    /// 初期化
    /// </summary>
    /// <param name="initData">初期化用パラメータ</param>
    public override void Init(Dictionary<int, object> initData)
    {
        base.Init(initData);

		// カードIDを所得する
        if (initData != null && initData.ContainsKey(InitParameter.CardId))
        {
            m_CardId = (int)initData[InitParameter.CardId];
        }

		// カードを読んでくる
        SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().RegisterCoroutine(LoadCard(m_CardId));
    }

    /// <summary>
    /// データ、カードを削除する
    /// </summary>
    private void DeleteCard()
    {
        // キャラカードを削除する
        if (m_CardRenderer != null )
		{
            m_CardRenderer.Reset();
		}

        // キャラクター用データを削除
        m_CharaData.Release();
		
        // Setting the id to zero tells a LoadCard that is still waiting for data to stop before it
        // touches the renderer.
        m_CardId = 0;
    }

    protected override void OnDestroy()
    {
        DeleteCard();

		// キャラクター用データを削除
        m_CharaData.Release();

        base.OnDestroy();
    }

    // とじるためのイベント
    public void OnClose()
    {
        SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PopWindow(1);
    }

    IEnumerator LoadCard(int card_id)
	{
        if (m_CardId > 0 )
		{
			var cardData = new UserCardData(m_CardId,0,true,0);
            m_CharaData.Load(cardData, true);

            // キャラクター情報が存在するまで待機
            while (m_CharaData.IsLoading)
			{
                yield return null;
			}

            // ウィンドウが破棄済み、またはカードが削除済みなら終了
            if (this == null || m_CardId <= 0)
			{
                // Stopping here keeps a destroyed window from being written to, since the
                // coroutine runs on AppSystemManager and can resume after this window is gone.
                yield break;
			}

            // 名前と、画像の設定
            if ( m_CharaName != null )
			{
				m_CharaName.text = m_CharaData.Name;
			}

            // 設定、メイン画像のみ
			m_CardRenderer.Set(m_CharaData,false);
		}
	}
}
