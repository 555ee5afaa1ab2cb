/*
 * A reward entry whose look depends on the selected stage. On Villains stages, Show hides the
 * icon, count and name and shows only the box image. On other stages it shows the views and turns
 * the box image off.
 */
using UnityEngine;
using UnityEngine.UI;

public class StarDetailGetItem : ResultGetItem
{
	[SerializeField]
	private Image m_TresureBox;

	/// <summary>
	/// 表示
	/// </summary>
	public override void Show()
	{
		var isVillains = SingletonBase<PuzzleStageSelectInfo>.GetInstance().IsVillainsStage;
		if (isVillains)
		{
			// Hide also turns the box image off, so the box state is set after this branch.
			Hide();
		}
		else
		{
			base.Show();
		}

		if (m_TresureBox != null)
		{
			m_TresureBox.enabled = isVillains;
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
		// A null ObjectSet returns here, so the base Set and its Show call are skipped.
		if( obj == null ){ return; }
		base.Set(obj);
	}

	/// <summary>
	/// 物欲の情報を設定する
	/// </summary>
	public override void Set(AppDefine.PresentKind presentKind,int itemId,int num)
	{
		if( presentKind == AppDefine.PresentKind.Item )
		{
			AppDefine.ItemCategory itemCate = AppDefine.ItemCategory.None;
			int kind = 0;
			ItemMasterData.ParseCategoryAndKind(itemId,out itemCate, out kind);
		}
		base.Set(presentKind, itemId, num);
	}
}
