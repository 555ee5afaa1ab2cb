/*
 * Popup that lists the rewards of a login bonus campaign. After the popup manager opens it,
 * SetData writes the campaign end date into the text. It then gives the row already in the scene
 * the first bonus, and each further bonus gets a copy of that row. Closing pops one window from
 * the manager.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class LoginBonusGetItemWindow : PopupWithOnCloseCallback
{
	#region SerializeField params.

	[SerializeField]
	Text txtCampaign;
	[SerializeField]
	LoginBonusItem item;

	#endregion
	#region Private
	LoginBonusInfo data;
	#endregion

	#region PopupBaseの処理

	/// <summary>
	/// ParameterからView設定用の各種情報を得て、Initialize完了する。
	/// </summary>
	/// <param name="initData">Parameter to create view from.</param>
	public override void Init(Dictionary<int, object> initData)
	{
		base.Init(initData);
	}

	#endregion

	#region Private

	public void SetData( LoginBonusInfo data )
	{
		// data.to_date fills the format argument of the localized campaign template.
		txtCampaign.text = string.Format(SystemTextManager.GetText(SystemTextManager.Keywords.login_bonus_get_item_campaign), data.to_date);

		if(data.bonus_list.Count == 1)
		{
			item.UpdateItemUI(data.bonus_list[0]);
		}
		else if(data.bonus_list.Count > 1)
		{
			item.UpdateItemUI(data.bonus_list[0]);
			// The index starts at 1, because entry 0 already went to the original row.
			for(int index=1; index < data.bonus_list.Count; index++)
			{
				LoginBonusItem copyItem = CreateItem();
				copyItem.UpdateItemUI(data.bonus_list[index]);
			}
		}
		else
		{
			Debug.LogError("data.bonus_list.Count == 0");
		}
		
	}

	public void OnClick_Close()
	{
		SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PopWindow(1);
	}

	#endregion

	#region Animation callback.
	protected override void OnCloseAnimationEnd()
	{
		base.OnCloseAnimationEnd();
	}
	#endregion

	private LoginBonusItem CreateItem()
	{
		return Helper.GetCopy(item.gameObject).GetComponent<LoginBonusItem>();
	}

}
