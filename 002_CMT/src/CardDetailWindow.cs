/*
 * Shows one card in a popup and lets the player make it the main card or put it in a party slot.
 * Init reads the card ID, party slot, lock flag and optional user card data from the init
 * dictionary. When the player doesn't own the card it builds a zero-stock placeholder, then sets
 * up the stock text, skill viewer and buttons, and hands LoadCard to the AppSystemManager
 * coroutine runner. LoadCard fills m_CharaData and the renderer and sets m_IsPrepared at its end;
 * OnDestroy releases both. OnSelectMain writes the choice into the PuzzleStageSelectInfo party or,
 * outside party setting, sends it to the server and patches local player data, then pops the
 * window.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// カード詳細ウィンドウ.
/// </summary>
public class CardDetailWindow : PopupWindowBase
{
	// =============================================
	// パブリック変数
	// =============================================
	/// <summary>初期化パラメーター.</summary>
	public class InitParameter : BaseParameter
	{
		/// <summary>
		/// Keys into the init dictionary. Each value is cast when read, so CardId and PartyNo must
		/// be boxed ints, UnEnableSet a bool and UserCardData a UserCardData instance.
		/// </summary>
		public const int CardId = 2; // カードID
		public const int PartyNo = 3;	// パーティNo.
		public const int UnEnableSet = 4;	// 設定不可
		public const int UserCardData = 5; // ユーザーカードデータ
	}

	// =============================================
	// プロテクト変数
	// =============================================
	protected int m_CardId = 0;


	// =============================================
	// シリアライズ変数
	// =============================================
	[SerializeField]
	protected CardRenderer m_CardRenderer = null;

	/// <summary>
	/// The select button. It is hidden while setting is locked, and it can't be touched when the
	/// shown card is already the selected one.
	/// </summary>
	[SerializeField]
	private PopupButton		m_MainButton = null;
	[SerializeField]
	private PopupButton		m_BackButton = null;
	/// <summary>
	/// Layout position of the back button, captured in Init before InitializeButton moves it.
	/// Restoring from this value keeps repeated Init calls from drifting the button.
	/// </summary>
	private Vector3			m_BackButtonDefaultPosition;

	[SerializeField]
	protected CardDetailViewer		m_CardViewer = null;
	[SerializeField]
	protected CardSkillLevelViewer	m_SkillLevelViewer = null;

	[SerializeField]
	protected GameObject			m_CardStockObj = null;

	[SerializeField]
	private Text					m_Stock;

	[SerializeField]
	protected GameObject			m_NonOwnerCharaObj = null;


	// =============================================
	// プライベート変数
	// =============================================
	protected CharaDataPack m_CharaData = new CharaDataPack();
	/// <summary>
	/// Party slot being edited, or -1 when the window is opened outside party setting.
	/// IsPartySetting is simply this value being non-negative.
	/// </summary>
	private int m_PartyNo = -1;
	/// <summary>
	/// When true, the select button is hidden. It comes from init data, or is forced on when the
	/// card isn't owned.
	/// </summary>
	private bool m_IsUnEnableSetting = false;


	// =============================================
	// プロパティ
	// =============================================
	/// <summary>パーティ設定中かどうか.</summary>
	private bool IsPartySetting
	{
		get { return m_PartyNo >= 0; }
	}


	// =============================================
	// MonoBehaviour
	// =============================================
	protected override void OnDestroy()
	{
		// DeleteCard resets the renderer, releases m_CharaData and zeroes m_CardId. Because the ID
		// is zeroed, a later LoadCard for the same card loads it again.
		this.DeleteCard();
		m_CharaData.Release();

		base.OnDestroy();
	}

	// =============================================
	// abstract function
	// =============================================
	/// <summary>初期化.</summary>
	public override void Init( Dictionary<int, object> initData )
	{
		// Base init runs even for null data, but nothing after the check does. A null dictionary
		// therefore leaves buttons and viewers as they were.
		base.Init( initData );

		if( initData == null )
		{
			return;
		}

		//--------------------------------
		// パーティ指定情報があるか

		m_PartyNo = -1;
		// Every key is optional. A missing PartyNo keeps -1 (not party setting), and a missing
		// CardId keeps -1, which skips both skill viewer init and card loading.
		if( initData.ContainsKey( InitParameter.PartyNo ) == true )
		{
			m_PartyNo = (int)initData[InitParameter.PartyNo];
		}
		
		// カードID
		int cardId = -1;
		if( initData.ContainsKey( InitParameter.CardId ) == true )
		{
			cardId = (int)initData[InitParameter.CardId];
		}

		// 設定可能かどうか
		m_IsUnEnableSetting = false;
		if( initData.ContainsKey( InitParameter.UnEnableSet ) == true )
		{
			m_IsUnEnableSetting = (bool)initData[InitParameter.UnEnableSet];
		}

		// Resets to the owned-card layout first, so only the placeholder branch below flips these
		// two objects back.
		if( m_NonOwnerCharaObj != null )
		{
			m_NonOwnerCharaObj.SetActive( false );
		}

		if( m_CardStockObj != null )
		{
			m_CardStockObj.SetActive( true );
		}

		// カード情報を取得される
		UserCardData userCardData;
		// Caller-supplied data takes priority and skips the ownership lookup, so the non-owner
		// placeholder never appears on this path.
		if( initData.ContainsKey( InitParameter.UserCardData ) == true )
		{
			userCardData = (UserCardData)initData[InitParameter.UserCardData];
		}
		else
		{
			// A lookup counts as a miss when the returned card_id differs from the one asked for.
			// For example, asking for 120 and getting a record with card_id 0 builds a placeholder
			// for 120 with zero values and locks setting.
			userCardData = UserCardData.GetUserCardData( cardId );

			// 取得出来なかったのでダミーを作成
			if( userCardData.card_id != cardId )
			{
				userCardData = new UserCardData( cardId, 0,false, 0 );
				// Forcing the lock makes InitializeButton hide the select button for an unowned
				// card.
				m_IsUnEnableSetting = true;
				m_SkillLevelViewer.gameObject.SetActive( false );

				if( m_NonOwnerCharaObj != null )
				{
					m_NonOwnerCharaObj.SetActive( true );
				}

				if( m_CardStockObj != null )
				{
					m_CardStockObj.SetActive( false );
				}
			}
		}

		//--------------------------------
		// 所持数
		this.UpdateStockValue(userCardData);

		//--------------------------------
		// 詳細ビュワー
		if( cardId >= 0 && m_SkillLevelViewer != null )
		{
			m_SkillLevelViewer.Init( cardId );
		}

		//--------------------------------
		// ボタン類の初期化
		if( m_BackButton != null )
		{
			// Read before InitializeButton, which may move the back button to x = 0.
			m_BackButtonDefaultPosition = m_BackButton.gameObject.transform.localPosition;
		}

		// Runs after m_IsUnEnableSetting is final, including the placeholder override above.
		this.InitializeButton( cardId );

		//--------------------------------
		// カード情報の更新
		if( cardId > 0 )
		{
			// m_IsPrepared stays false until LoadCard sets it again. Only IDs above 0 load, so an
			// ID of 0 initialises the skill viewer but shows no card.
			m_IsPrepared = false;
			SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().RegisterCoroutine(this.LoadCard(cardId, userCardData));
		}
	}


	// =============================================
	// private function
	// =============================================
	/// <summary>ボタンの初期化.</summary>
	private void InitializeButton( int cardId )
	{
		// 設定不可なようなのでボタン類消す
		if( m_IsUnEnableSetting == true )
		{
			// When locked, the select button is hidden and the back button is centred horizontally
			// at x = 0, keeping its y and z from the saved default.
			if( m_MainButton != null )
			{
				m_MainButton.gameObject.SetActive( false );
			}
			
			if( m_BackButton != null )
			{
				Vector3 pos = m_BackButtonDefaultPosition;
				pos.x = 0.0f;
				m_BackButton.gameObject.transform.localPosition = pos;
			}
		}
		else
		{
			if( m_MainButton != null )
			{
				m_MainButton.Show();
			}

			if( m_BackButton != null )
			{
				m_BackButton.gameObject.transform.localPosition = m_BackButtonDefaultPosition;
			}
		}

		//--------------------------------
		// 選択中カードならブロック
		if( IsPartySetting == true )
		{
			// The button is touchable only when the shown card differs from the card in the target
			// slot (party setting) or the current main card. For example, slot card 30 with shown
			// card 30 disables it.
			int cardId2 = GetPartyCardId( m_PartyNo );
			if( m_MainButton != null )
			{
				m_MainButton.SetTouchActive( (cardId2 != cardId) );
			}
		}
		else
		{
			int cardId2 = this.GetCurrentMainCardId();
			if( m_MainButton != null )
			{
				m_MainButton.SetTouchActive( (cardId2 != cardId) );
			}
		}
	}

	/// <summary>カード更新.</summary>
	protected virtual IEnumerator LoadCard( int cardId, UserCardData userCardData )
	{
		// The same ID is already loaded, so it is only marked prepared. m_CardId is reset only by
		// DeleteCard, so a repeated Init for the same card reuses the loaded data and never shows
		// the loading overlay.
		if( m_CardId == cardId )
		{
			// ロード出来たのでイベント実行に任せる
			m_IsPrepared = true;
			yield break;
		}
		// The overlay shown here is hidden only at the end of this coroutine.
		LoadingCanvas.SetVisible(LoadingCanvas.ViewType.Loading, true);
		// Old character data is released before m_CardId points at the new card.
		m_CharaData.Release();

		//--------------------------------
		// 更新

		m_CardId = cardId;
		if( m_CardViewer != null )
		{
			m_CardViewer.SetCardId( m_CardId );
		}

		// 1フレーム待っておく.
		yield return null;

		// カードのON・OFF
		m_CharaData.Load( userCardData, true );
		// Polls once per frame until CharaDataPack reports loading is over.
		while( m_CharaData.IsLoading == true )
		{
			yield return null;
		}

		// ロードされているので新規カードが来るまで待つ
		if( m_CharaData.CharaId > 0 )
		{
			// The renderer is set only when loading produced a chara ID above 0. Otherwise the
			// window still becomes prepared, with nothing drawn.
			if( m_CardRenderer != null )
			{
				m_CardRenderer.Set( m_CharaData, false );
			}

			// 1フレーム待っておく.
			yield return null;
		}

		// ロード出来たのでイベント実行に任せる
		m_IsPrepared = true;

		// ローディング表示オフにする
		LoadingCanvas.SetVisible(LoadingCanvas.ViewType.Loading, false);
	}
	/// <summary>カード削除.</summary>
	private void DeleteCard()
	{
		if( m_CardRenderer != null )
		{
			m_CardRenderer.Reset();
		}
		
		m_CharaData.Release();

		// Zero never equals a loadable ID (LoadCard runs only for IDs above 0), so the guard in
		// LoadCard misses on the next real card.
		m_CardId = 0;
	}

	/// <summary>現在選択中のカードIDを返す.</summary>
	private int GetCurrentMainCardId()
	{
		return SingletonMonoBehaviour<GamePlayData>.GetInstance().Player.GetMainCardId();
	}

	/// <summary>指定しているパーティのカードIDを返す.</summary>
	private int GetPartyCardId( int no )
	{
		// Valid slots are 0 to 4; any other index returns -1, which callers treat as no card.
		if( no < 0 || no >= 5 )
		{
			return -1;
		}

		return SingletonBase<PuzzleStageSelectInfo>.GetInstance().GetPartyCard( no ).m_CardData.CardId;
	}


	/// <summary>
	/// Fills m_Stock from userCardData.Stock, so placeholder data shows a count of 0.
	/// </summary>
	private void UpdateStockValue(UserCardData userCardData)
	{
		if( m_Stock != null )
		{
			m_Stock.text = string.Format(SystemTextManager.GetText(SystemTextManager.Keywords.card_chage_num), userCardData.Stock);
		
			//　置き換えるのがだるかったので直接値を入れる
			m_Stock.text = userCardData.Stock.ToString() + "枚";
		}
	}

	// =============================================
	// public function
	// =============================================
	/// <summary>
	/// 一覧ウィンドウを閉じるだけしかできないボタン.
	/// </summary>
	public void OnClose()
	{
		// ウィンドウを閉じる
		SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PopWindow( 1 );
	}
	/// <summary>メイン選択ボタンイベント.</summary>
	public void OnSelectMain()
	{
		if( IsPartySetting == true )
		{
			// The window stays open if the slot index gives -1 or the slot already holds this
			// card.
			int partyCardId = GetPartyCardId( m_PartyNo );
			// 現在選択中なので変更しなくていい
			if( partyCardId < 0 || partyCardId == m_CardId )
			{
				return;
			}

			// 入れ替える相手がいるか探す
			for( int i = 0; i < 4; ++i )
			{
				// 自分自身なので無視
				if( i == m_PartyNo )
				{
					continue;
				}

				// パーティにいる
				int tmpCardId = GetPartyCardId( i );
				// If the shown card already sits in another slot, that slot gets the target slot's
				// current card first, so the two swap instead of duplicating. For example, slot 0
				// holds 10 and slot 2 holds 25; choosing 25 for slot 0 puts 10 in slot 2 and then
				// 25 in slot 0.
				if( tmpCardId == m_CardId )
				{
					// 先に交換しておく
					SingletonBase<PuzzleStageSelectInfo>.GetInstance().SetMyParty( i, partyCardId );
					break;
				}
			}

			// リーダーカードは変えれる
			SingletonBase<PuzzleStageSelectInfo>.GetInstance().SetMyParty( m_PartyNo, m_CardId );

			// 特殊スキル判定
			SingletonBase<PuzzleStageSelectInfo>.GetInstance().CheckSpecialSkillUsed(AppDefine.EventType.Villains);
		}
		else
		{
			// Main-card path, used when no party slot was given.
			int cardId = GetCurrentMainCardId();
			// 現在選択中なので変更しなくていい
			if( cardId == m_CardId )
			{
				return;
			}

			// すでに作っているので送信して情報変更する
			Connections conn = new Connections();
			// The request is issued and the local record is patched right after. If GetMainCard
			// returns null, only the request is made.
			conn.UpdateCharacterMain( m_CardId );

			//　情報を渡す時間がないのでローカルで書き換えを行う
			CharacterMain dat = SingletonMonoBehaviour<GamePlayData>.GetInstance().Player.GetMainCard();
			if( dat != null )
			{
				dat.main_id = m_CardId;
				SingletonMonoBehaviour<GamePlayData>.GetInstance().UpdateApiData( ApiDataType.main_card, dat );
			}

			// 特殊スキル判定
			SingletonBase<PuzzleStageSelectInfo>.GetInstance().CheckSingleSpecialSkillUsed();
		}

		// ウィンドウを閉じる
		SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PopWindow( 1 );
	}
	/// <summary>ゲスト選択ボタンイベント.</summary>
	public void OnSelectSub()
	{
		// ウィンドウを閉じる
		SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PopWindow( 1 );
	}
	/// <summary>スキル詳細押した.</summary>
	public void OnSkillDetail()
	{
		// URL
		string url = UrlMasterData.Data.skill_detail;
		// The card ID itself is bound into the skill detail URL as the skill ID.
		int skillId = m_CardId;
		url = UrlHelper.DefaultBindWithId( url, skillId );

		// ウィンドウの中身変更
		PopupWindowManager.TempInitParam.Clear();
		// Keys 0 and 2 of the shared TempInitParam carry the title and URL for the pushed window.
		// Clearing first drops values left over from an earlier push.
		PopupWindowManager.TempInitParam.Add(
			0
			, SystemTextManager.GetText( SystemTextManager.Keywords.title_skill_detail )
			);
		PopupWindowManager.TempInitParam.Add(
			2
			,url
			);
		
		SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PushWindow(
			PopupWindowManager.PopupKind.skillDetail
			, PopupWindowManager.TempInitParam
			, PopupWindowManager.WindowBackType.Default
			);
	}
}
