/*
 * Toggles the main character between a suggested card for the selected event and the card that was
 * main at Awake. OnChangeSuggestCard gets the event's special-skill group and starts a coroutine.
 * The coroutine picks a card while every ExclusionButton is locked, sends the main-card update,
 * waits for the API, and on success writes the new main id into local game data. m_IsSuggestion
 * flips only after a successful update, so the next press goes the other way.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ステージに応じたおすすめキャラクターに変更するボタンのスクリプト
/// </summary>
public class CardSuggestButton : ExclusionButton
{
	private	SpecialSkillManager.EventGroup	m_evSpSkillData;
	private int	m_DefaultCardId;
	private	bool	m_IsSuggestion;

	protected override void Awake()
	{
		base.Awake();
		
		// The default card is captured once here and is not refreshed.
		this.m_DefaultCardId = SingletonMonoBehaviour<GamePlayData>.GetInstance().Player.GetMainCardId();
	}
	
	/// <summary>
	/// ステージごとのおすすめキャラクターに変更する処理を開始
	/// </summary>
	public void OnChangeSuggestCard()
	{
		this.m_evSpSkillData=
			SingletonBase<SpecialSkillManager>.GetInstance()
				.GetEventSpecialSkillDatas( SingletonBase<PuzzleStageSelectInfo>.GetInstance().SelectEventId );
		StartCoroutine(this.ChangeSuggestCard());
	}
	
	/// <summary>
	/// キャラクター変更処理
	/// </summary>
	private IEnumerator ChangeSuggestCard()
	{
		var wait = new WaitForEndOfFrame();
		// With no owned cards, the coroutine exits before any button is locked.
		if (UserCardData.UserCardDataList == null || UserCardData.UserCardDataList.Count <= 0)
		{
			yield break;
		}
		ExclusionButton.SetAllTouchEnable(false);
		
		UserCardData suggestCard;
		if (this.m_IsSuggestion == false)
		{
			List<UserCardData> suggestList = new List<UserCardData>();
			// Sorts a copy so UserCardDataList keeps its own order.
			suggestList.AddRange(UserCardData.UserCardDataList.ToArray());
			suggestList.Sort(this.SortSuggestCard);
			yield return wait;
			suggestCard = suggestList[0];
		}
		else
		{
			suggestCard = UserCardData.GetUserCardData(this.m_DefaultCardId);
		}

		ExclusionButton.SetAllTouchEnable(true);
		// No request is sent when the chosen card is invalid or already the main card. In that
		// case m_IsSuggestion does not flip.
		if (suggestCard.CardId > 0
		    && SingletonMonoBehaviour<GamePlayData>.GetInstance().Player.GetMainCardId() != suggestCard.CardId)
		{
			Connections connection = new Connections();
			int packetNumber = connection.UpdateCharacterMain(suggestCard.CardId);
			if (packetNumber >= 0)
			{
				// Polls until ApiDataManager is no longer busy before checking the packet result.
				while (SingletonMonoBehaviour<ApiDataManager>.GetInstance().IsBusy)
				{
					yield return new WaitForSeconds(ApiDataManager.CONNECTION_WAIT);
				}
				yield return wait;
				if (HTTP.PacketSuccession(packetNumber))
				{
					CharacterMain cm =
						SingletonMonoBehaviour<GamePlayData>.GetInstance().Player.GetMainCard();
					if (cm != null)
					{
						cm.main_id = suggestCard.CardId;
						SingletonMonoBehaviour<GamePlayData>.GetInstance().UpdateApiData(ApiDataType.main_card, cm);
					}
					SingletonBase<PuzzleStageSelectInfo>.GetInstance().CheckSingleSpecialSkillUsed();
					this.m_IsSuggestion = !this.m_IsSuggestion;
				}
			}
		}
	}
	
	/// <summary>
	/// キャラソート
	/// </summary>
	private int SortSuggestCard(UserCardData c1, UserCardData c2)
	{
		// Order: cards with the event's special skill first, then higher skill level, then higher
		// rarity, then lower id. For example, if neither has the skill and the levels are 5 and 3,
		// it returns 3-5 = -2, so c1 comes first.
		if ( this.m_evSpSkillData != null )
		{
			bool	sp1=this.m_evSpSkillData.IsHaveSpecialSkill( c1.CardId );
			bool	sp2=this.m_evSpSkillData.IsHaveSpecialSkill( c2.CardId );
			if ( sp1 != sp2 )
			{
				return (sp1==true)?(-1):(1);
			}
		}
		int lv1 = c1.GetSkillLevel();
		int lv2 = c2.GetSkillLevel();
		if (lv1 != lv2)
		{
			return lv2 - lv1;
		}
		int r1 = (int)c1.Rarity;
		int r2 = (int)c2.Rarity;
		if (r1 != r2)
		{
			return r2 - r1;
		}
		return c1.CardId - c2.CardId;
	}
}
