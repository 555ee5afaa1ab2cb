/*
 * Draws a card's background, character art and frame from a CharaDataPack. Load resets the view,
 * starts loading a new pack and enables Update. Update polls until the pack has loaded, then hands
 * it to Set, which paints the images and the frame. Copy reuses another renderer's pack. A pack is
 * released in Reset, in OnDestroy, or when Set replaces it, and only if this renderer loaded it
 * itself, as the auto-destroy flag records.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// カードの絵柄の表示処理を行う
/// </summary>
public class CardRenderer : MonoBehaviour
{
	[SerializeField]
	private AppRenderer m_BackImage = null;
	[SerializeField]
	private AppRenderer m_CharaImage = null;
	[SerializeField]
	private CardDetailFrame m_CardFrame = null;

	private CharaDataPack m_CharaData = null;
	/// <summary>
	/// True only for a pack this renderer loaded; packs passed to Set or Copy are not released
	/// here.
	/// </summary>
	private bool m_IsAutoDestroy = false;
	private bool m_IsVillains = false;	// 悪役側のカードかどうか.
	private bool m_IsLoading = false;

	[SerializeField, Header("Awake()時にメインカードをロードする？")]
	private bool m_IsOnAwakeLoadMain = false;	// Awake時にメインカードでロードするかどうか.

	#region Function

	public CardDataDefine.Rarity CharaRarity()
	{
		if (m_CharaData != null)
		{
			return m_CharaData.Rarity;
		}
		return CardDataDefine.Rarity.None;
	}

	void Awake()
	{
		if (m_BackImage != null)
		{
			m_BackImage.SetBaseAlpha(0.0f);
		}
		if (m_CharaImage != null)
		{
			m_CharaImage.SetBaseAlpha(0.0f);
		}
		if (m_CardFrame != null)
		{
			m_CardFrame.Reset();
		}
		// Update stays off until Load turns it on.
		enabled = false;

		if (m_IsOnAwakeLoadMain)
		{
			LoadMain();
		}
	}

	void OnDestroy()
	{
		// キャラデータ破棄.
		if (m_CharaData != null && m_IsAutoDestroy)
		{
			m_CharaData.Release();
		}
		m_CharaData = null;
	}

	void Update()
	{
		if (m_IsLoading)
		{
			// m_CharaData is present whenever m_IsLoading is true, because only Load raises the
			// flag and it creates the pack at the same time.
			if (m_CharaData.IsLoading)
			{
				return;
			}
			Set(m_CharaData, m_IsVillains);
			// Set clears this flag, so it is raised afterwards to mark the loaded pack as owned.
			m_IsAutoDestroy = true;
			m_IsLoading = false;
		}
		// The component stays enabled only while a load is pending.
		enabled = m_IsLoading;
	}

	#region Load
	public void LoadMain()
	{
		Load(GamePlayData.GetInstance().Player.GetMainCardId());
	}

	public void Load(int cardId)
	{
		UserCardData userData = UserCardData.GetUserCardData(cardId);
		Load(userData, true, false);
	}

	public void Load(UserCardData userData, bool isMain, bool isVillains = false)
	{
		// Reset releases any owned pack before the new one is created.
		Reset();
		m_IsVillains = isVillains;

		m_IsLoading = true;
		m_CharaData = new CharaDataPack();
		m_CharaData.Load(userData, isMain);
		enabled = true;
	}

	public void Set(CharaDataPack cData, bool isVillains)
	{
		if (m_CharaData != null && m_IsAutoDestroy && m_CharaData != cData)
		{
			m_CharaData.Release();
		}
		m_CharaData = cData;
		m_IsAutoDestroy = false;
		m_IsVillains = isVillains;
		if (cData.CharaSet != null)
		{
            // Villains cards use background type 1, and all others use type 0.
            cData.CharaSet.SetBackGroundImage(m_BackImage, (CharaResourceSet.BGType)(isVillains ? 1 :0));
            cData.CharaSet.SetCharaImage(m_CharaImage);
		}

		if (m_CardFrame != null)
		{
			// Villains cards show the Villains frame at level 1, whatever the pack's rarity or
			// skill level.
			m_CardFrame.SetRarity(isVillains ? CardDataDefine.Rarity.Villains : cData.Rarity);
			// カードレベルの設定.
			m_CardFrame.SetLevel(isVillains ? 1 : cData.Data.GetSkillLevel());
		}
	}

	/// <summary>
	/// カードレベルの設定.
	/// </summary>
	/// <param name="cardLevel">カードレベル.</param>
	/// <param name="isVillains">悪キャラかどうか.</param>
	public void SetCardLevel(int cardLevel, bool isVillains)
	{
		// Unlike Set, this passes the animation flag, so level-up animations play and the pips are
		// not toggled.
		if (m_CardFrame == null)
		{
			return;
		}

		// カードフレームにレベルを設定.
		m_CardFrame.SetLevel(isVillains ? 1 : cardLevel, true);
		return;
	}

	/// <summary>
	/// 画像のみコピー.
	/// </summary>
	/// <param name="srcCard">ソースカード.</param>
	public void Copy(CardRenderer srcCard)
	{
		if (srcCard == null)
		{
			return;
		}

		// Shares the source's pack without taking ownership, so the source renderer still releases
		// it.
		Set(srcCard.m_CharaData, srcCard.m_IsVillains);
	}

	public void Reset()
	{
		if (m_BackImage != null)
		{
			m_BackImage.SetSprite(null, false);
		}
		if (m_CharaImage != null)
		{
			m_CharaImage.SetSprite(null, false);
		}
		if (m_CardFrame != null)
		{
			m_CardFrame.Reset();
		}
		
		if (m_CharaData != null && m_IsAutoDestroy)
		{
			m_CharaData.Release();
		}
		m_CharaData = null;
		m_IsLoading = false;
		m_IsAutoDestroy = false;
	}
	#endregion

	#endregion
}
