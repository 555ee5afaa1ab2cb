/*
 * Shows one card's art, name, skill level and skill description. The thumbnail loads through a
 * ThumbnailLoader that is created on first use. SetCard reads CardMasterData for the id and fills
 * each part through virtual setters that skip unassigned references, so subclasses can change how
 * each part is shown. A card id of zero or below goes to Reset, which blanks the text and loads
 * the thumbnail for id 0.
 */
using UnityEngine;
using UnityEngine.UI;

public class SupportMemberCardViewer : MonoBehaviour {
	[SerializeField]
	private AppImage m_CardBackImage;
	[SerializeField]
	private AppImage m_CardImage;
	private ThumbnailLoader m_IconLoader = null;
	public AppImage CardImage {
		get {
			return m_CardImage;
		}
	}

	public int m_CardId { get; private set; }

	[SerializeField]
	private Text m_CardName;
	private const string LEVEL_FORMAT = "Lv.{0}";
	[SerializeField]
	private Text m_CardLevel;
	[SerializeField]
	private Text m_SkillDiscription;

	protected virtual void Awake() {
		// -1 marks that no card is assigned yet, and disabling the component stops Unity's
		// per-frame Update calls on it.
		m_CardId = -1;
		enabled = false;
	}

	virtual public void SetCard(UserCardData data) {
		m_CardId = data.card_id;
		if (m_CardId <= 0) {
			Reset();
			return;
		}

		LoadIcon();
		CardMasterData cardMasterData = CardMasterData.GetMasterData(m_CardId);
		SetName(cardMasterData.CharaName);
		SetSkillInfo(cardMasterData, data.GetSkillLevel());
	}


	public void SetCardSize(Vector2 size) {
		if (m_CardBackImage == null) {
			return;
		}

		m_CardBackImage.SetSize(size);
	}

	virtual protected void LoadIcon() {
		if (m_CardImage == null) {
			return;
		}
		// The loader is created once, bound to m_CardImage, and reused for every later card.
		if (m_IconLoader == null) {
			m_IconLoader = new ThumbnailLoader();
			m_IconLoader.SetTarget(m_CardImage);
		}
		int Id = m_CardId;
		// A negative id, such as the starting -1, is raised to 0 before loading.
		if (Id < 0) {
			Id = 0;
		}
		m_IconLoader.LoadThumbnail(global::AppDefine.PresentKind.Card, global::AppDefine.ItemCategory.None, Id);
	}

	virtual protected void SetName(string text) {
		if (m_CardName != null) {
			m_CardName.text = text;
		}
	}

	protected void SetSkillInfo(CardMasterData data, int skillLevel) {
		SkillMasterData skillMasterData = data.GetSkillMasterData();
		SetSkillDiscription(skillMasterData.SkillDiscription);
		SetSkillLevel(skillLevel);
	}

	virtual protected void SetSkillLevel(int level) {
		if (m_CardLevel != null) {
			// A level of 0 or below clears the text, which Reset relies on; level 3 shows "Lv.3".
			if (level <= 0) {
				m_CardLevel.text = string.Empty;				
			} else {
				m_CardLevel.text = string.Format(LEVEL_FORMAT, level);				
			}
		}
	}

	virtual protected void SetSkillDiscription(string text) {
		if (m_SkillDiscription != null) {
			m_SkillDiscription.text = text;
		}
	}

	virtual protected void Reset() {
		m_CardId = 0;
		LoadIcon();
		SetName(string.Empty);
		SetSkillLevel(0);
		SetSkillDiscription(string.Empty);
	}
}
