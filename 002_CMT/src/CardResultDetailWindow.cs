/*
 * Extends the card detail window with a status label for gacha results. Init only delegates to
 * CardDetailWindow. The two SetCardIconType overloads pick the label text from the result's icon
 * type: skill-max shows the stock info text in place of the icon text, and level-up, new and synth
 * each get their own message. The overloads differ in how they hide the icon label. The
 * GachaResultNode version toggles the Text component's enabled flag, while the GachaResultList
 * version toggles the label's whole GameObject.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// 結果カード詳細ウィンドウ.
/// </summary>
public class CardResultDetailWindow : CardDetailWindow
{
	// =============================================
	// プロテクト変数
	// =============================================

	// =============================================
	// シリアライズ変数
	// =============================================
	[SerializeField]
	private Text	m_StatusIconToText = null;
	/// <summary>
	/// The status text is used only for the skill-max type, where it shows the stock info text.
	/// </summary>
	[SerializeField]
	
	private Text m_StatusText = null;
	[SerializeField]
	private Sprite[]	m_IconSprites = new Sprite[5] { null, null, null, null, null };
	
	// =============================================
	// プライベート変数
	// =============================================

	// =============================================
	// MonoBehaviour
	// =============================================


	// =============================================
	// セットアップ
	// =============================================
	/// <summary>初期化.</summary>
	public override void Init( Dictionary<int, object> initData )
	{
		// All card loading, stock display and button setup comes from the base Init.
		base.Init( initData );
	}

	// =============================================
	// private
	// =============================================


	// =============================================
	// public
	// =============================================
	/// <summary>アイコン画像を設定する.</summary>
	public void SetCardIconType( GachaResultNode.IconType iconType )
	{
		// スキル最大時は所持情報を表示
		if( iconType == GachaResultNode.IconType.SkillMax )
		{
			// Skill-max swaps to the status text and disables the icon label. Every other type
			// hides the status text and shows the icon label.
			if( m_StatusText != null )
			{
				m_StatusText.gameObject.SetActive( true );
				m_StatusText.text = SystemTextManager.GetText( SystemTextManager.Keywords.card_stock_info );
			}
			
			if( m_StatusIconToText != null )
			{
				m_StatusIconToText.enabled = false;
			}
		}
		else
		{
			if( m_StatusText != null )
			{
				m_StatusText.gameObject.SetActive( false );
			}
			
			if( m_StatusIconToText != null )
			{
				m_StatusIconToText.enabled = true;
				
				// Any type other than level-up, new or synth leaves the icon label disabled, so no
				// message is shown.
				switch (iconType)
				{
				case GachaResultNode.IconType.LevelUp:
					m_StatusIconToText.text = SystemTextManager.GetText( SystemTextManager.Keywords.msg_card_lvup );
					break;
				case GachaResultNode.IconType.New:
					m_StatusIconToText.text = SystemTextManager.GetText( SystemTextManager.Keywords.msg_card_new );
					break;
				case GachaResultNode.IconType.Synth:
					m_StatusIconToText.text = SystemTextManager.GetText( SystemTextManager.Keywords.msg_card_synth );
					break;
				default:
					m_StatusIconToText.enabled = false;
					break;
				}
			}
		}
	}



	/// <summary>アイコン画像を設定する.</summary>
	public void SetCardIconType( GachaResultList.IconType iconType )
	{
		// スキル最大時は所持情報を表示
		if( iconType == GachaResultList.IconType.SkillMax )
		{
			if( m_StatusText != null )
			{
				m_StatusText.gameObject.SetActive( true );
				m_StatusText.text = SystemTextManager.GetText( SystemTextManager.Keywords.card_stock_info );
			}
			
			if( m_StatusIconToText != null )
			{
				// This overload deactivates the label's GameObject instead of disabling the Text
				// component.
				m_StatusIconToText.gameObject.SetActive( false );
			}
		}
		else
		{
			if( m_StatusText != null )
			{
				m_StatusText.gameObject.SetActive( false );
			}
			
			if( m_StatusIconToText != null )
			{
				m_StatusIconToText.gameObject.SetActive( true );
				
				// Unknown types deactivate the label's GameObject, matching the skill-max branch.
				switch( iconType )
				{
				case GachaResultList.IconType.LevelUp:
					m_StatusIconToText.text = SystemTextManager.GetText( SystemTextManager.Keywords.msg_card_lvup );
					break;
				case GachaResultList.IconType.New:
					m_StatusIconToText.text = SystemTextManager.GetText( SystemTextManager.Keywords.msg_card_new );
					break;
				case GachaResultList.IconType.Synth:
					m_StatusIconToText.text = SystemTextManager.GetText( SystemTextManager.Keywords.msg_card_synth );
					break;
				default:
					m_StatusIconToText.gameObject.SetActive( false );
					break;
				}
			}
		}
	}
}
