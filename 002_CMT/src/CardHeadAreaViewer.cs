/*
 * Builds the card scene's head area by instantiating one layout prefab for the view mode under
 * this object, replacing the previous one. In Normal mode, a CardMainViewer on the new layout gets
 * the player's main card. In Vilalins mode, the party selection is refreshed and a CardPartyViewer
 * gets the party card list from game data. The card-id setters find those components on the
 * current layout and do nothing when the layout or the component is missing.
 */
using System.Collections.Generic;
using UnityEngine;

public class CardHeadAreaViewer : MonoBehaviour
{
	[SerializeField]
	private GameObject[] m_LayoutPrefabs = null;

	private Transform m_Parent = null;

	private GameObject m_CurrentLayoutObject = null;

	void Awake()
	{
		m_Parent = gameObject.transform;
		enabled = false;
	}

	public void Load(CardSceneLayouter.ViewMode mode)
	{
		Delete();

		if (m_LayoutPrefabs == null)
		{
			return;
		}
		if (mode == CardSceneLayouter.ViewMode.PartyChange)
		{
			mode = CardSceneLayouter.ViewMode.Vilalins;
		}
		// Mode values map to prefab slots offset by one, so value 1 uses slot 0; value 0 or a
		// value past the array loads nothing.
		int index = (int)mode - 1;
		if (index < 0 || index >= m_LayoutPrefabs.Length)
		{
			return;
		}
		if (m_LayoutPrefabs[index] == null)
		{
			return;
		}
		m_CurrentLayoutObject = Instantiate(m_LayoutPrefabs[index]);
		if (m_Parent != null)
		{
			m_CurrentLayoutObject.transform.SetParent(m_Parent, false);
		}
		if (mode == CardSceneLayouter.ViewMode.Normal)
		{
			SetMainCardViewerCardId(GamePlayData.GetInstance().Player.GetMainCardId());
		}

		if (mode == CardSceneLayouter.ViewMode.Vilalins)
		{
			// Passing -1 re-highlights the previously selected slot, or slot 0 when none was
			// chosen.
			PartyCardSelectViewer.Select(-1);

			CharacterParty characterParty = (CharacterParty)GamePlayData.GetInstance().GetApiData(ApiDataType.party_card);
			if (characterParty != null)
			{
				SetPartyCardId(characterParty.character_party);
			}
		}
	}

	public void Delete()
	{
		if (m_CurrentLayoutObject != null)
		{
			Destroy(m_CurrentLayoutObject);
		}
		m_CurrentLayoutObject = null;
	}

	public void SetCardId(int cardId)
	{
		SetMainCardViewerCardId(cardId);
	}

	public void SetPartyCardId(List<int> cardIdList)
	{
		if (cardIdList == null)
		{
			return;
		}
		// The list position becomes the party order, so the third id goes to order 2.
		for (int i = 0; i < cardIdList.Count; i++)
		{
			SetPartyCardId(i, cardIdList[i]);
		}
	}

	public void SetPartyCardId(int order, int cardId)
	{
		SetVillainsHeadCardId(order, cardId);
	}

	private void SetMainCardViewerCardId(int cardId)
	{
		if (m_CurrentLayoutObject == null)
		{
			return;
		}

		CardMainViewer comp = m_CurrentLayoutObject.GetComponent<CardMainViewer>();
		if (comp != null)
		{
			comp.Init(cardId);
		}
	}

	private void SetVillainsHeadCardId(int order, int cardId)
	{
		if (m_CurrentLayoutObject == null)
		{
			return;
		}

		CardPartyViewer comp = m_CurrentLayoutObject.GetComponent<CardPartyViewer>();
		if (comp != null)
		{
			comp.SetPartyCard(order, cardId);
		}
	}
}
