/*
 * Shows one reward entry: the icon is loaded through a ThumbnailLoader that is created on first
 * use and then reused, and the text shows the amount.
 */
using UnityEngine;
using UnityEngine.UI;

public class FriendRankingBonusItem : MonoBehaviour
{
	[SerializeField]
	private Image	imgIcon;
	private ThumbnailLoader iconLoader;
	[SerializeField]
	private Text	count;

	/// <summary>
	/// 更新
	/// </summary>
	/// <param name="_obj"></param>
	public void UpdateItemUI( PresentInfo.Obj _obj )
	{
		if(imgIcon != null)
		{
			if(iconLoader == null)
			{
				iconLoader = new ThumbnailLoader();
				iconLoader.SetTarget(imgIcon);
			}
			iconLoader.LoadThumbnail((ObjKind)_obj.obj_kind,_obj.obj_id);
		}

		// count must be assigned in the inspector, because only the icon is optional.
		count.text = _obj.obj_value.ToString();
	}
}
