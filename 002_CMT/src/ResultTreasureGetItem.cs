/*
 * A reward entry shown behind a treasure box. Both Set overloads mark the box closed and put back
 * its first sprite before filling the views. While the box is closed, Show hides the icon, count
 * and name but keeps the box image visible.
 */
using UnityEngine;
using UnityEngine.UI;

public class ResultTreasureGetItem : ResultGetItem
{
	[SerializeField]
	private Image m_TresureBox;
	[SerializeField]
	private Sprite[] m_TresureBoxSprite = new Sprite[2];
	private bool m_IsBoxOpen = false;

	/// <summary>
	/// 表示
	/// </summary>
	public override void Show()
	{
		if (m_IsBoxOpen)
		{
			base.Show();
		}
		else
		{
			// Hide turns the box image off as well, so it has to be re-enabled after this branch.
			Hide();
		}

		if (m_TresureBox != null)
		{
			m_TresureBox.enabled = true;
		}
	}

	/// <summary>
	/// 非表示
	/// </summary>
	public override void Hide()
	{
		if( m_TresureBox != null )
		{
			m_TresureBox.enabled = false;
		}
		base.Hide();
	}

	/// <summary>
	/// 物欲の情報を設定する
	/// </summary>
	/// <param name="obj">物欲の情報</param>
	public override void Set(ObjectSet obj)
	{
		m_IsBoxOpen = false;

		if( m_TresureBox != null )
		{
			// The first sprite is the one used for the reset, closed box.
			m_TresureBox.sprite = m_TresureBoxSprite[0];
		}
		base.Set(obj);
	}
	
	/// <summary>
	/// 物欲の情報を設定する
	/// </summary>
	public override void Set(AppDefine.PresentKind presentKind,int itemId,int num)
	{
		m_IsBoxOpen = false;

		if( m_TresureBox != null )
		{
			m_TresureBox.sprite = m_TresureBoxSprite[0];
		}
		base.Set(presentKind, itemId, num);
	}
}
