using System;
using System.Collections.Generic;

/// <summary>
/// イベント情報管理クラス
/// イベント情報にアクセスする際はGamePlayDataから取得すること
/// </summary>
public class ActiveEventInfo{

    //========================================
    // .
    //========================================

	public EventInfo		m_EventInfo		{ get; private set; }
	/// <summary>
	/// Either reference can be null. The shop is set on its own through UpdateActiveShop.
	/// </summary>
	public EventShopInfo	m_EventShopInfo	{ get; private set; }

	/// <summary>
	/// The m_ active event infos.
	/// </summary>
	static ActiveEventInfo[]	m_ActiveEventInfos = new ActiveEventInfo[(int)EventInfo.Type.Max];


	/// <summary>
	/// イベントのOpen判定.
	/// 開催中、もしくはイベントショップ開催中であれば True
	/// </summary>
	/// <value><c>true</c> if this instance is active; otherwise, <c>false</c>.</value>
	public bool IsEventOpen
	{
		get {

            // An active event is enough. Otherwise an active shop alone keeps the event open.
            if (IsEventActive == true)
            {
                return true;
            }

		    // イベントショップも判定する
		    if ( m_EventShopInfo != null && m_EventShopInfo.IsActive )
		    {
		        return true;
		    }
		    return false;
		}
	}

    /// <summary>
    /// 対象イベントの実施中判定用のプロパティ
    /// </summary>
    /// <value><c>true</c> if this instance is active; otherwise, <c>false</c>.</value>
    public bool IsEventActive {
        get {
			if ( m_EventInfo == null )
			{
				return false;
			}
            return m_EventInfo.IsActive;
        }
    }

	/// <summary>
	/// .
	/// </summary>
	public int GetEventId()
	{
		// Falls back to the shop id when no event info is set, and to 0 when neither is set.
		if ( m_EventInfo != null )
		{
			return m_EventInfo.id;
		}
		return GetShopId();
	}

	/// <summary>
	/// .
	/// </summary>
	public int GetShopId()
	{
		if ( m_EventShopInfo != null )
		{
			return m_EventShopInfo.id;
		}
		return 0;
	}

    /// <summary>
    /// 所持イベントポイントで交換可能なショップアイテムがあるか判定
    /// </summary>
    /// <returns><c>true</c> if an item can be exchanged; otherwise, <c>false</c>.</returns>
	public bool IsEnableExchangePointShopItem()
	{
        int shopId = GetShopId();
        // 0 means no shop is registered, so nothing can be exchanged.
        if (shopId <= 0)
        {
            return false;
        }

		ShopData shopData		= (ShopData)SingletonMonoBehaviour<GamePlayData>.GetInstance().GetApiData( ApiDataType.item_shop_data );
		if ( shopData != null )
		{
			List<ShopItemData> itemList = shopData.FetchEventShopItems( shopId );
			if ( itemList != null )
			{
				int		hasPoint	= EvPointViewer.GetEventPoint( EvPointViewer.ViewMode.Current );
				// Zero or negative points can buy nothing, so the item scan is skipped.
				if ( hasPoint > 0 )
				{
					// Only items of this purchase kind whose obj_id equals the shop id count. One
					// affordable item is enough to return true.
					const int		kindEvent		= 230;		// イベントショップの購入種別
					foreach( ShopItemData itemData in itemList )
					{
						if ( itemData.obj_kind == kindEvent && itemData.obj_id == shopId && itemData.purchase_value <= hasPoint )
						{
							return	true;
						}
					}
				}
			}
		}
		return false;
	}

    #region static

    //========================================
    // イベント情報取得
    //========================================

    /// <summary>
    /// .
    /// </summary>
    /// <returns>The active event info.</returns>
    /// <param name="eventType">Event type.</param>
    public static ActiveEventInfo GetActiveEventInfo( EventInfo.Type eventType )
    {
        // Creates the slot on first use, so callers never get null. eventType must be below
        // Type.Max, or the index throws.
        if (m_ActiveEventInfos[(int)eventType] == null)
        {
            m_ActiveEventInfos[(int)eventType] = new ActiveEventInfo();
        }

        return m_ActiveEventInfos[(int)eventType];
    }

	/// <summary>
	/// アクティブイベント情報の更新
	/// 
	/// Systemで行うことを推奨
	/// </summary>
	/// <param name="eventInfo">Event info.</param>
	public static void UpdateActiveEvent( EventInfo.Type eventType, EventInfo eventInfo )
	{
		// Creates the slot if needed. Passing null clears the event but keeps any shop.
		ActiveEventInfo		work	= GetActiveEventInfo(eventType);
		work.m_EventInfo	= eventInfo;
	}

	/// <summary>
	/// .
	/// </summary>
	/// <param name="shopinfo">Shopinfo.</param>
	public static void UpdateActiveShop( EventInfo.Type eventType, EventShopInfo shopinfo )
	{
		ActiveEventInfo		work	= GetActiveEventInfo(eventType);
		work.m_EventShopInfo		= shopinfo;
	}

	/// <summary>
	/// イベントデータを全削除
	/// </summary>
	public static void ClearEventInfo()
	{
		// Drops every slot. The next GetActiveEventInfo call recreates an empty one.
		for( int i = m_ActiveEventInfos.Length-1; i >= 0; --i )
		{
			m_ActiveEventInfos[i] = null;
		}
	}

    #endregion // static
}
