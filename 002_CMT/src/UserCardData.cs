using System;
using System.Linq;
using System.Collections.Generic;

/// <summary>
/// At the inn use card data.
/// </summary>
public struct UserCardData
{
	/// <summary>
	/// The m_ user card max.
	/// </summary>
	private static int m_UserCardMax;

	/// <summary>
	/// The m_ user card data.
	/// </summary>
	private static List<UserCardData> m_UserCardData = null;

	/// <summary>
	/// Initializes a new instance of the <see cref="UserCardData"/> struct.
	/// </summary>
	public UserCardData (int cardId, int growExp, bool isNew, int stock) : this()
	{
		card_id = cardId;
		card_grow_exp = growExp;
		is_new = isNew;
		this.stock = stock;
		// Stored as a local-time string, which Sort later reads back with DateTime.Parse for the
		// OrderOfGet order.
		this.insert_date = System.DateTime.Now.ToString ("yyyy-MM-dd HH:mm:ss");
		this.skill_stock = 1;
		this.skill_max_stock = 1;
	}

	/// <summary>
	/// Gets WA用宿屋の使用カードデータリスト.
	/// </summary>
	/// <value>The WA用宿屋の使用カードデータ list.</value>
	public static List<UserCardData> UserCardDataList
	{
		get{ return m_UserCardData; }
	}

	/// <summary>
	/// Gets WA用宿屋の使用カード最大数.
	/// </summary>
	/// <value>The length of the WA用宿屋の使用カードデータ.</value>
	public static int UserCardMax
	{
		get { return m_UserCardMax; }
	}

	/// <summary>
	/// WA用宿屋の使用カードデータを設定.
	/// </summary>
	/// <param name="userCardData">User card data.</param>
	public static void SetUserCardData(UserCardData[] userCardData)
	{
		// Cleared first, so passing null leaves an empty collection with a count of 0.
		m_UserCardData = new List<UserCardData>();
		m_UserCardMax = 0;
		if(userCardData != null)
		{
			m_UserCardData = new List<UserCardData>(userCardData);
			m_UserCardMax = userCardData.Length;
		}
	}

	/// <summary>
	/// WA用宿屋の使用カードデータを取得.
	/// </summary>
	/// <param name="cardId">Card identifier.</param>
	public static UserCardData GetUserCardData(int cardId)
	{
		// Loops up to m_UserCardMax, which has to stay equal to the list length;
		// UpdateUserCardData keeps the two in step.
		if(cardId > 0)
		{
			for(int i=0; i<m_UserCardMax; i++)
			{
				if(m_UserCardData[i].CardId == cardId)
				{
					return m_UserCardData[i];
				}
			}
		}
		
		return new UserCardData { card_id = -1 };
    }

    /// <summary>
    /// Skips negative ids and the cards that isLeftOut names; if no card is left, the result has
    /// card_id -1.
    /// </summary>
    public static UserCardData GetMinCardIdUserCardData(System.Predicate<UserCardData> isLeftOut)
    {
        var data = new UserCardData();
        data.card_id = -1;
        foreach(var temp in m_UserCardData )
        {
           if(temp.CardId < 0)  continue;
           if(isLeftOut(temp))  continue;
           
           if(data.CardId < 0 || temp.CardId < data.CardId )
           {
               data = temp;
           }
        }
        return data;
    }
	
	/// <summary>
	/// WA用宿屋の使用カードデータを更新.
	/// </summary>
	/// <param name="data">Card data.</param>
	public static bool UpdateUserCardData(UserCardData data)
	{
		int cardId = data.CardId;
		if(cardId <= 0)
		{
			return false;
		}

		for(int i=0; i<m_UserCardMax; i++)
		{
			if(m_UserCardData[i].CardId == cardId)
			{
				m_UserCardData[i] = data;
				// Returns false when an existing card was replaced, and true only when a new card
				// was appended.
				return false;
			}
		}
		
		m_UserCardData.Add(data);
		m_UserCardMax += 1;
		return true;
    }

    /// <summary>
    /// Check have card.
    /// </summary>
    /// <param name="cardId"></param>
    /// <returns></returns>
    public static bool IsHaveUserCard(int cardId)
    {
        return UserCardData.GetUserCardData(cardId).CardId > 0;
    }

	/// <summary>
	/// WA用宿屋の使用カードの新着フラグを全て解除.
	/// </summary>
	public static void CheckNewCardAll()
	{
		for (int i = 0; i < m_UserCardMax; i++)
		{
			// UserCardData is a struct, so the edited copy has to be written back into the list,
			// or the change would be lost.
			UserCardData data = m_UserCardData[i];
			data.is_new = false;
			m_UserCardData[i] = data;
		}
	}

	/// <summary>
	/// Update all card skill recovery.
	/// </summary>
	/// <param name="deltaTime">Delta time.</param>
	public static void UpdateAllSkillRecover(float deltaTime)
	{
		for (int i = 0; i < m_UserCardMax; i++)
		{
			UserCardData data = m_UserCardData[i];
			data.UpdateSkillRecover(deltaTime);
			m_UserCardData[i] = data;
		}
	}
	
	public int card_id{get;set;}
	/// <summary>
	/// カードID等
	/// </summary>
	public int CardId
	{
		get{ return card_id; }
	}
	
	//-----

	public int card_grow_exp{get;set;}
	/// <summary>
	/// カード成長値
	/// </summary>
	public int CardGrowExp
	{
		get{ return card_grow_exp; }
	}

	//-----
	
	public bool is_new{get;set;}
	/// <summary>
	/// 新カードになっている.
	/// </summary>
	public bool IsNewCard
	{
		get{ return is_new; }
	}

	public int stock{get;set;}
	/// <summary>
	/// カード所持数
	/// </summary>
	public int Stock
	{
		get{ return stock; }
	}
	
	//-----
	
	public string insert_date{get;set;}
	/// <summary>
	/// 所持日
	/// </summary>
	public string InsertDate
	{
		get{ return insert_date; }
	}
	
	/// <summary>
	/// Skill use max count.
	/// </summary>
	public int skill_max_stock{get;set;}
	/// <summary>
	/// Gets the skill use max count.
	/// </summary>
	/// <value>The skill use max count.</value>
	public int SkillEnableUseMaxCount
	{
		get
		{
		    // A value of 0 or less falls back to the current skill level from the growth data.
		    if(skill_max_stock <= 0)
		        return GetSkillLevel();
			return skill_max_stock;
		}
	}
	
	//----
	
	/// <summary>
	/// Used count skill.
	/// </summary>
	public int skill_stock{get;set;}
	/// <summary>
	/// Gets the used count skill.
	/// </summary>
	/// <value>The used count skill.</value>
	public int SkillUseCount
	{
		get
		{
		    // A value of 0 or less falls back to SkillEnableUseMaxCount.
		    if(skill_stock <= 0)
		        return SkillEnableUseMaxCount;
			return skill_stock;
		}
	}

	public CardDataDefine.Rarity Rarity
	{
		get
		{
			// Rare is cast through byte first, so values above 255 wrap around.
			return (CardDataDefine.Rarity)(byte)(CardMasterData.GetMasterData(this.CardId).Rare);
		}
	}

	public void AddExp(int exp)
	{
		this.card_grow_exp += exp;
	}

	/// <summary>
	/// Gets the level of the skill.
	/// </summary>
	/// <returns>The skill level.</returns>
	public int GetSkillLevel()
	{
		return CardMasterData.GetMasterData(this.CardId).GetSkillMasterData().GetGrowData().GetSkillGauge(this.card_grow_exp).GetLevel();	
	}
	
	public int GetSkillMaxLevel()
	{
		return CardMasterData.GetMasterData(this.CardId).GetSkillMasterData().GetGrowData().GetSkillMaxLevel();
	}

	public SkillGaugeData GetSkillGaugeData()
	{
		return CardMasterData.GetMasterData(this.CardId).GetSkillMasterData().GetGrowData().GetSkillGauge( this.card_grow_exp);	
	}
	
	public int GetNeedPieceNum()
	{
		return CardMasterData.GetMasterData(this.CardId).GetSkillMasterData().GetNeedPieceNum(GetSkillLevel());
	}

	/// <summary>
	/// Determines whether this instance is skill use count max.
	/// </summary>
	/// <returns><c>true</c> if this instance is skill use count max; otherwise, <c>false</c>.</returns>
	public bool IsSkillUseCountMax()
	{
		return true;
	}
	
	/// <summary>
	/// Gets the skill recover remaining time.
	/// </summary>
	/// <returns>The skill recover remaining time.</returns>
	public int GetNextSkillRecoverRemainingTime()
	{
		return 0;
	}

	public float GetNextSkillRecoverRate()
	{
		return 1f;
	}

	public int GetTotalSkillRecoverRemainingTime()
	{
		return 0;
	}
	
	private void InitSkillRecover(System.DateTime initDate, bool isElapsedUpdate)
	{
	}

	private void UpdateSkillRecover(float deltaTime)
	{
	}
	
	
	/// <summary>
	/// 並び替え (IDでの並び替え後に、実行する.
	/// </summary>
	/// <returns>The sort.</returns>
	/// <param name="userCardDatas">User card datas.</param>
	/// <param name="sortType">Sort type.</param>
	/// <param name="dictSkillType">Skill type filter.</param>
	public static List<UserCardData> Sort(List<UserCardData> userCardDatas, CardSceneLayouter.ViewOrderSortType sortType, Dictionary<int, object> dictSkillType)
    {
        List<UserCardData> ret = null;
	    
	    
	    //NO.順
        // カードID順
        userCardDatas = userCardDatas.OrderBy(x => x.card_id).ToList();
        
        switch (sortType)
		{
		// 新しいものから
		case CardSceneLayouter.ViewOrderSortType.OrderOfGet:
            ret = userCardDatas.OrderByDescending(x => DateTime.Parse(x.insert_date).ToBinary()).ToList();
			break;
			
		// レア順	
		case CardSceneLayouter.ViewOrderSortType.Rarity:
            ret = userCardDatas.OrderByDescending(x => x.Rarity).ToList();
			break;
			
		//スキルレベル順
		case CardSceneLayouter.ViewOrderSortType.SkillLevel:
            ret = userCardDatas.OrderByDescending(x => x.GetSkillLevel()).ToList();
			break;
			
		//スキル回数順
		case CardSceneLayouter.ViewOrderSortType.SkillCount:
            ret = userCardDatas.OrderByDescending(x => x.SkillUseCount).ToList();
			break;

		case CardSceneLayouter.ViewOrderSortType.Special:
			ret = userCardDatas.OrderByDescending(x => (long)CardAreaController.GetCardSpecialPriority(x.card_id)).ToList();
			break;

		default:
            ret = userCardDatas;
			break;
		}
        

		// Filter: a skill type that has no key in the dictionary is replaced by the last
		// SkillTypeData row, and the card is kept only when the stored value is true.
		if(dictSkillType != null)
		{
			SkillTypeData skillTypeDataDummy = new SkillTypeData();
			
			List<SkillTypeData> skillTypeList = SkillTypeData.DataList;
			if(skillTypeList != null)
			{
				skillTypeDataDummy = skillTypeList[skillTypeList.Count - 1];
			}
			
			List<UserCardData> ret2 = new List<UserCardData> ();
			foreach (UserCardData card in ret)
			{
				CardMasterData cardMasterData = CardMasterData.GetMasterData(card.card_id);
				SkillMasterData skillMasterData = SkillMasterData.GetMasterData(cardMasterData.skill_id);
				SkillTypeData skillTypeData = SkillTypeData.GetMasterData(skillMasterData.SkillTypeId);
				
				object skillData = null;
				dictSkillType.TryGetValue(skillTypeData.SkillTypeId, out skillData);
				if(skillData == null)
				{
					skillTypeData = skillTypeDataDummy;
				}
	
				dictSkillType.TryGetValue(skillTypeData.SkillTypeId, out skillData);
				// Casting to bool throws if the fallback type's key is missing as well, or if a
				// stored value is not a bool.
				if((bool)skillData == false)
				{
					continue;
				}
				
				ret2.Add(card);
			}
			
			ret = ret2;
		}
	    
		return ret;
	}

}
