/*
 * Displays the held count of one puzzle item with an icon and a number, drawn through a
 * NumberViewer, a Text, or both. Start maps the serialized index to a PuzzleItem and draws once.
 * Update then polls the count every frame and redraws only when it changes, so counts changed
 * elsewhere appear without any call into this class. ChangeItemKind repeats Start's setup for a
 * new kind. Show and Hide toggle only the number displays, not the icon, and subclasses can
 * override the count source and both draw steps.
 */
using UnityEngine;
using UnityEngine.UI;

public class ItemViewer : MonoBehaviour {
	[SerializeField]
	protected ItemInfo.PuzzleItemIndex	m_ItemKindIndex;

	[SerializeField]
	private Image						m_ItemIcon;
	[SerializeField]
	private NumberViewer				m_NumberViewer;
	[SerializeField]
	private Text						m_NumberText;

	private int							m_ViewValue;
	/// <summary>
	/// Set only by SetupItemType; an index it does not map leaves the previous value in place.
	/// </summary>
	protected PuzzleItem				m_ItemType;

	private void Start() {
		// 数値変更
		SetupItemType();
		this.m_ViewValue = this.GetCurrentValue();
		this.UpdateIcon();
		this.UpdateValue();
	}

	/// <summary>
	/// Wand, Hummer and SkillMax are the only indices mapped.
	/// </summary>
	private void SetupItemType() {
		switch( this.m_ItemKindIndex ) {
		case ItemInfo.PuzzleItemIndex.Wand :
			m_ItemType = PuzzleItem.MagicalRod;
			break;
		case ItemInfo.PuzzleItemIndex.Hummer :
			m_ItemType = PuzzleItem.MagicalShovel;
			break;
		case ItemInfo.PuzzleItemIndex.SkillMax :
			m_ItemType = PuzzleItem.SkillMax;
			break;
		}
	}

	private void Update() {
		int num = GetCurrentValue();
		// Comparing with the cached value avoids touching the UI on frames where nothing changed.
		if( num == this.m_ViewValue ) {
			return;
		}

		// 数値が変わっている
		this.m_ViewValue = num;
		this.UpdateValue();
	}

	protected virtual int GetCurrentValue() {
		// ユーザーが所持しているアイテム数を取得
		UserItemData userItemData
		= (UserItemData)SingletonMonoBehaviour<GamePlayData>.GetInstance().GetApiData(ApiDataType.user_item_data);
		
		if( userItemData == null ) {
			// No item data yet counts as zero held.
			return 0;
		}

		return userItemData.PuzzleItemCount(this.m_ItemType);
	}

	/// <summary>
	/// Setting the same kind again does nothing. m_ItemType is remapped here, so the count
	/// reflects the newly chosen kind.
	/// </summary>
	public void ChangeItemKind(ItemInfo.PuzzleItemIndex kind) {
		if( this.m_ItemKindIndex == kind ) {
			return;
		}

		this.m_ItemKindIndex = kind;
		this.SetupItemType();
		this.m_ViewValue = this.GetCurrentValue();
		this.UpdateIcon();
		this.UpdateValue();
	}

	protected virtual void UpdateIcon() {
		// アイコンを更新する
		if ( this.m_ItemIcon != null ) {
			// The icon id is the index plus one, e.g. index 0 requests icon 1.
			this.m_ItemIcon.sprite = ItemIconLoader.GetIconSprite(
					AppDefine.ItemCategory.PuzzleItem, (int)m_ItemKindIndex+1 );
		}
	}

	protected virtual void UpdateValue() {
		// 数値を変更(NumberViewerを使用した場合)
		if( this.m_NumberViewer != null ) {
			this.m_NumberViewer.SetValue( this.m_ViewValue, false, true );
		}

		// 数値を変更(Textを使用した場合)
		if( this.m_NumberText != null ) {
			this.m_NumberText.text = this.m_ViewValue.ToString();
		}
	}

	public void Show() {
		if( this.m_NumberViewer != null ) {
			this.m_NumberViewer.SetEnable(true);
		}

		if( this.m_NumberText != null ) {
			this.m_NumberText.enabled = true;
		}
	}

	public void Hide() {
		if( this.m_NumberViewer != null ) {
			this.m_NumberViewer.SetEnable(false);
		}

		if( this.m_NumberText != null ) {
			this.m_NumberText.enabled = false;
		}
	}
}
