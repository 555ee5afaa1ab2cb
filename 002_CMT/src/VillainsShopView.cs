/*
 * Builds a scrolling list of Villains trade-shop items from cached shop data, showing the player's
 * Villains medal count on each node, and runs the medal exchange flow. A node's exchange button
 * opens a Yes/No popup; Yes starts a payment coroutine that retries on failure and then shows an
 * OK popup. Both No and OK call OnReturnWindow, which refreshes the nodes in place through Reload.
 * A static instance, set in Prepare and cleared in Delete or OnDestroy, lets other code call
 * ReloadView without holding a reference.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// ヴィランズでメダル交換・ショップ画面
/// </summary>
public class VillainsShopView : MonoBehaviour
{
	[SerializeField] private AppScrollRect m_ScrollRect = null;
	[SerializeField] private GameObject m_NodeSrcPrefab = null;

	private bool m_IsReload = false;
	/// <summary>
	/// Holds the item chosen in OnExchange until the user confirms, because OnExchangeYes reads it
	/// from here; a newer OnExchange call replaces it.
	/// </summary>
	private ShopItemData m_ExchangeInfo = null;

	/// <summary>
	/// Kept in the same order as the shop item list, so Reload can update node i with item i.
	/// </summary>
	private List<VillainsItemShopNode> m_Nodes = new List<VillainsItemShopNode>();
	
	static VillainsShopView instance = null;

	public VillainsShopView()
	{
	}

	// メダル交換個数を更新
	public static void ReloadView()
	{
		// Before Prepare or after Delete or OnDestroy, the call does nothing.
		if( instance == null ){
			return;
		}
		
		instance.Reload();
	}

	/// <summary>
	/// 解放時
	/// </summary>
	void OnDestroy()
	{
		// Clears the static only while it still points to this view, so a newer view registered by
		// Prepare is kept.
		if( instance == this ){
			instance = null;
		}
	}
	
	/// <summary>
	/// 初期化
	/// </summary>
	public void Prepare()
	{
		instance = this;
		
		CreateNodes();
	}

	/// <summary>
	/// 削除
	/// </summary>
	public void Delete()
	{
		DeleteNodes();
		
		if( instance == this ){
			instance = null;
		}
	}

	/// <summary>
	/// メダル交換ボタンが押された
	/// </summary>
	/// <param name="info">交換商品情報</param>
	void OnExchange( ShopItemData info )
	{
		// 最終確認
		m_ExchangeInfo = info;

		// The parameter dictionary is shared, so it is cleared first; keys 0 to 3 carry the title,
		// message, Yes callback and No callback.
		PopupWindowManager.TempInitParam.Clear();
		PopupWindowManager.TempInitParam.Add( 0, "メダル交換" );
		PopupWindowManager.TempInitParam.Add( 1, "交換しますか？" );
		PopupWindowManager.TempInitParam.Add( 2, new System.Action( OnExchangeYes ) );
		PopupWindowManager.TempInitParam.Add( 3, new System.Action( OnReturnWindow ) );
		
		SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PushWindow( PopupWindowManager.PopupKind.YesNo, PopupWindowManager.TempInitParam, PopupWindowManager.WindowBackType.Default );
	}

	/// <summary>
	/// メダル交換ボタンから最終確認OKが押された
	/// </summary>
	void OnExchangeYes()
	{
		// The coroutine is registered on AppSystemManager rather than started on this component;
		// the retry count starts at 0.
		SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().RegisterCoroutine( MakePayment( m_ExchangeInfo, 0 ) );
	}

	/// <summary>
	/// ショップ画面に戻る
	/// </summary>
	void OnReturnWindow()
	{
		// 更新
		Reload();
		
		SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PopWindow( 1 );
	}

	/// <summary>
	/// ノード生成
	/// </summary>
	void CreateNodes()
	{
		// 生成prefab
		if( m_NodeSrcPrefab == null ){
			return;
		}
		
		// ショップデータ
		ShopData shopData = (ShopData)SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData[ ApiDataType.item_shop_data ];
		if( shopData == null ){
			return;
		}
		
		// アイテムショップ一覧
		List<ShopItemData> shopItemList = shopData.FetchShopItems( ShopID.VilliansTradeShop );
		if( shopItemList == null ){
			return;
		}
		
		if( shopItemList == null || shopItemList.Count <= 0 ){
			return;
		}
		
		// One node is created per shop item; if the prefab lacks VillainsItemShopNode, that
		// instance is destroyed and the loop stops, keeping earlier nodes.
		for( int i=0, max_i=shopItemList.Count; i<max_i; i++ ){
			// ノード生成
			GameObject tempObj = (GameObject)Object.Instantiate( m_NodeSrcPrefab );
			VillainsItemShopNode nodeData = tempObj.GetComponent<VillainsItemShopNode>();
			if( nodeData == null ){
				Object.Destroy( tempObj );
				return;
			}
			
			// スクロールビューに追加
			if( m_ScrollRect != null ){
				m_ScrollRect.AddNode( tempObj );
			}
			
			// リストに保管
			m_Nodes.Add( nodeData );
			
			// ノードにデータ登録
			nodeData.Set( shopItemList[ i ], GetMedalAmount(), OnExchange );
		}
	}

	/// <summary>
	/// ノードすべて削除
	/// </summary>
	void DeleteNodes()
	{
		if( m_ScrollRect != null ){
			m_ScrollRect.ClearAll( true );
		}
		// The scroll rect is cleared first; emptying the list keeps Reload from touching the
		// removed nodes.
		m_Nodes.Clear();
	}

	/// <summary>
	/// 所持メダル枚数取得
	/// </summary>
	int GetMedalAmount()
	{
		// アイテムデータ
		UserItemData itemData = (UserItemData)SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData[ ApiDataType.user_item_data ];
		if( itemData == null ){
			return 0;
		}
		
		return itemData.MedalCount( MedalItem.Villains );
	}
	
	/// <summary>
	/// データ更新
	/// </summary>
	public void Reload()
	{
		// ショップデータ
		ShopData shopData = (ShopData)SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData[ ApiDataType.item_shop_data ];
		if( shopData == null ){
			return;
		}
		
		// アイテムショップ一覧
		List<ShopItemData> shopItemList = shopData.FetchShopItems( ShopID.VilliansTradeShop );
		if( shopItemList == null ){
			return;
		}
		
		if( shopItemList == null || shopItemList.Count <= 0 ){
			return;
		}
		
		// Only existing nodes are updated: with 5 items and 3 nodes, items 3 and 4 are skipped,
		// and no node is added or removed.
		for( int i=0, max_i=shopItemList.Count; i<max_i; i++ ){
			if( i >= m_Nodes.Count ){
				break;
			}
			
			if( m_Nodes[ i ] == null ){
				continue;
			}
			
			// ノードにデータ登録
			m_Nodes[ i ].Set( shopItemList[ i ], GetMedalAmount(), OnExchange );
		}
	}

	/// <summary>
	/// メダル交換ボタンから最終確認OKが押された
	/// </summary>
	/// <param name="data">メダル交換情報</param>
	/// <param name="time">リトライ回数</param>
	IEnumerator MakePayment( ShopItemData data, int time )
	{
		// パケットを送る
		Connections connection = new Connections();
		// The returned packet number is what HTTP.PacketSuccession checks once the manager is
		// idle.
		int packetNumber = connection.PaymentItem( data.id, 1, false, 0 );

		// Polls every CONNECTION_WAIT seconds until ApiDataManager is no longer busy.
		while( SingletonMonoBehaviour<ApiDataManager>.GetInstance().IsBusy ){
			yield return new WaitForSeconds( ApiDataManager.CONNECTION_WAIT );
		}
		
		yield return new WaitForEndOfFrame();	// 1フレームだけ待つ

		// パケットの解析
		if( !HTTP.PacketSuccession( packetNumber ) ){
			// With time 0, 1 and 2, the request is sent at most three times; after the third
			// failure the coroutine ends with no popup.
			if( time >= 2 ){
				yield break;
			}
			
			// 失敗したらリトライ
			SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().RegisterCoroutine( MakePayment( data, time + 1 ) );
			yield break;
		}

		// ポップアップ
		PopupWindowManager.TempInitParam.Clear();
		PopupWindowManager.TempInitParam.Add( 0, "メダル交換" );
		PopupWindowManager.TempInitParam.Add( 1, "交換しました" );
		// The OK callback is OnReturnWindow, so closing the result popup reloads the node data
		// with the new medal count.
		PopupWindowManager.TempInitParam.Add( 2, new System.Action( OnReturnWindow ) );
		
		SingletonMonoBehaviour<PopupWindowManager>.GetInstance().OpenWindowWithoutClearLog( PopupWindowManager.PopupKind.Ok, PopupWindowManager.TempInitParam, PopupWindowManager.WindowBackType.Default );
	}
}
