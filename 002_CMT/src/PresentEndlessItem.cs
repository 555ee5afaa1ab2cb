/*
 * Fills one row of the unreceived-present list from a PresentEndlessItemData. A normal row gets
 * the sender name, count, title, remaining days and two icons. A row with m_IsOver100 set only
 * swaps which block is visible. After the rows are filled, the list calls ShowGetButton to show or
 * hide the button and date together.
 */
using System;
using UnityEngine.UI;

public class PresentEndlessItem : EndlessListItem {
	#region - Inspecterからセットするコンポーネント

	/// <summary> アイコン </summary>
	[UnityEngine.SerializeField]
	private Image imgIcon;
	/// <summary>
	/// Created on the first SetData with an icon image and reused for all later data, so the target
	/// is bound only once.
	/// </summary>
	private ThumbnailLoader iconLoader;

	/// <summary> ユーザーアイコン </summary>
	[UnityEngine.SerializeField]
	private PlayerIconViewer userIcon;

	/// <summary> 個数テキスト </summary>
	[UnityEngine.SerializeField]
	private Text txtCount;
	/// <summary> プレゼント名テキスト </summary>
	[UnityEngine.SerializeField]
	private Text txtName;
	/// <summary> 受取期限 </summary>
	[UnityEngine.SerializeField]
	private Text txtDate;
	/// <summary> メール送信者 </summary>
	[UnityEngine.SerializeField]
	private Text userName;

	/// <summary> プレゼント受け取りボタン </summary>
	[UnityEngine.SerializeField]
	private UnityEngine.GameObject btnGet;

	[UnityEngine.SerializeField]
	private UnityEngine.GameObject PresentLess100;
	[UnityEngine.SerializeField]
	private UnityEngine.GameObject PleaseReceiveGiftText;

	#endregion

	public override void Init() {
		base.Init();
	}

	public override void SetData(EndlessListItemData data, int dataIndex) {
		base.SetData(data, dataIndex);
		var info = ((PresentEndlessItemData)data).PresentInfo;

		// In the over-100 case none of the texts or icons below are touched, so they keep whatever
		// values earlier data left in them.
		if(!((PresentEndlessItemData)data).m_IsOver100) {
			if(this.userName != null) {
				this.userName.text = this.GetUserName(info);
			}
			if(this.txtCount != null) {
				this.txtCount.text = "x" + info.obj.obj_value.ToString();
			}
			if(this.txtName != null) {
				this.txtName.text = info.title;
			}
			if(this.txtDate != null) {
				this.txtDate.text = string.Format("あと{0}日", ((PresentEndlessItemData)data).RestDay);
			}
			// Runs after the remaining-days text, so a nonzero expired_flag overwrites it with the
			// no-limit text.
			if(info.expired_flag != 0 && this.txtDate != null) {
				this.txtDate.text = SystemTextManager.GetText(SystemTextManager.Keywords.present_notimelimit);
			}
			if(this.imgIcon != null) {
				if(this.iconLoader == null) {
					this.iconLoader = new ThumbnailLoader();
					this.iconLoader.SetTarget(this.imgIcon);
				}
				this.iconLoader.LoadThumbnail((ObjKind)info.obj.obj_kind, info.obj.obj_id);
			}

			// ユーザーアイコン
			if(this.userIcon != null) {
				// An empty sns_image falls back to the character id; otherwise the image value is
				// passed instead.
				if(string.IsNullOrEmpty(info.sns_image)) {
					this.userIcon.Set(System.String.Empty, info.chara_id_1, 0);
				} else {
					this.userIcon.Set(System.String.Empty, info.sns_image, System.String.Empty);
				}
			}
		}

		//100以上フラグがたっていたら種類を「プレゼントが増殖中」にする
		if(this.PresentLess100 != null) {
			this.PresentLess100.SetActive(!((PresentEndlessItemData)data).m_IsOver100);
		}
		if(this.PleaseReceiveGiftText != null) {
			this.PleaseReceiveGiftText.SetActive(((PresentEndlessItemData)data).m_IsOver100);
		}
	}

	/// <summary>
	/// Unlike SetData this has no null checks, so btnGet and txtDate must both be assigned.
	/// </summary>
	public void ShowGetButton(bool isShow) {
		this.btnGet.SetActive(isShow);
		this.txtDate.enabled = isShow;
	}


	/// <summary>
	/// Maps the present type to a sender label: 1 and 3 give fixed labels, 2 gives the sender's
	/// from_name, any other value gives "Unknown", and a null info gives an empty string.
	/// </summary>
	private string GetUserName(PresentInfo info) {
		if(info == null) {
			return System.String.Empty;
		}

		switch(info.type) {
			case 1:
				return "運営";
			case 2:
				return info.from_name;
			case 3:
				return "報酬";

			default:
				break;
		}
		return "Unknown";
	}
}
