/*
 * Fills one row of the received-present history with the count as "x" plus obj_value, the title,
 * the comment, update_date as the receive date, and a thumbnail for the object kind and id.
 */
using UnityEngine;
using UnityEngine.UI;
public class PresentReceivedEndlessItem : EndlessListItem {
	#region - Inspecterからセットするコンポーネント

	/// <summary> アイコン </summary>
	[UnityEngine.SerializeField]
	private Image imgIcon;
	private ThumbnailLoader iconLoader;

	/// <summary> 個数テキスト </summary>
	[UnityEngine.SerializeField]
	private Text txtCount;
	/// <summary> プレゼント名テキスト </summary>
	[UnityEngine.SerializeField]
	private Text txtName;
	/// <summary> プレゼント詳細テキスト </summary>
	[UnityEngine.SerializeField]
	private Text txtDetail;
	/// <summary> 受け取り日 </summary>
	[UnityEngine.SerializeField]
	private Text txtGetDate;

	#endregion

	public override void Init() {
		base.Init();
	}

	public override void SetData(EndlessListItemData data, int dataIndex) {
		base.SetData(data, dataIndex);
		var info = ((PresentReceivedEndlessItemData)data).PresentInfo;

		// Unlike the icon, these four texts are not null-checked, so all of them must be assigned.
		this.txtCount.text = "x" + info.obj.obj_value.ToString();
		this.txtName.text = info.title;
		this.txtDetail.text = info.comment;
		this.txtGetDate.text = info.update_date;

		if(this.imgIcon != null) {
			if(this.iconLoader == null) {
				this.iconLoader = new ThumbnailLoader();
				// The loader is created once per row object, bound to imgIcon and reused for later
				// data.
				this.iconLoader.SetTarget(this.imgIcon);
			}

			this.iconLoader.LoadThumbnail((ObjKind)info.obj.obj_kind, info.obj.obj_id);
		}
	}
}
