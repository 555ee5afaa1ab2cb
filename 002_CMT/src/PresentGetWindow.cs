/*
 * Popup shown after presents are received, in one of two modes chosen by SetData_GetOne or
 * SetData_GetAll. Each mode activates its own UI root. Single mode shows a card renderer or a
 * thumbnail and one message. Bulk mode merges the received presents into one line per group with
 * summed counts, then shows a success, failure or count-over note. While the open animation runs
 * the text scroll is held at the top, card growth plays once the animation ends, and closing fires
 * OnClose once.
 */
using System;
using System.Collections.Generic;
using System.Collections;

using UnityEngine;
using UnityEngine.UI;

public class PresentGetWindow : PopupWindowBase {
	//UI Parts Setting/GetOne
	[UnityEngine.SerializeField]
	private GameObject getOneUIRoot;
	[UnityEngine.SerializeField]
	private CardRenderer cardRenderer;
	[UnityEngine.SerializeField]
	private Image getOneIcon;
	private ThumbnailLoader iconLoader;
	[UnityEngine.SerializeField]
	private Text getOneText;

	//UI Parts Setting/GetAll
	[UnityEngine.SerializeField]
	private GameObject getAllUIRoot;
	[UnityEngine.SerializeField]
	private Text getAllUIText;
	[UnityEngine.SerializeField]
	private ScrollRect m_TextScrollRect;

	[UnityEngine.SerializeField]
	private Text allPresentGetSuccessText;
	[UnityEngine.SerializeField]
	private Text allPresentGetFailerText;
	[UnityEngine.SerializeField]
	private Text allPresentGetCountOverText;
	/// <summary>
	/// Defaults to true; SetData_GetAll overwrites it before SetDataToGetAllUI reads it to choose
	/// the note.
	/// </summary>
	private bool isAllSuccess = true;

	public NoParameterDel OnClose;


	//==========================================================
	//◆受け取るプレゼントは一つ
	public void SetData_GetOne(PresentInfo getData) {
		this.getOneUIRoot.SetActive(true);
		this.getAllUIRoot.SetActive(false);

		this.SetDataToGetOneUI(getData);
	}

	//◆受け取るプレゼントは複数
	public void SetData_GetAll(List<PresentInfo> getDatats, bool isAllSuccess = true) {
		this.isAllSuccess = isAllSuccess;

		this.getOneUIRoot.SetActive(false);
		this.getAllUIRoot.SetActive(true);

		this.SetDataToGetAllUI(getDatats);
	}


	public override void CloseAndDestroy() {
		if(this.OnClose != null) {
			// OnClose is cleared after the call, so a second CloseAndDestroy does not run the
			// handler again.
			this.OnClose();
			this.OnClose = null;
		}
		base.CloseAndDestroy();
	}
	//========================================

	private void SetDataToGetOneUI(PresentInfo info) {
		ObjKind kind = (ObjKind)info.obj.obj_kind;
		int objID = info.obj.obj_id;

		// Cards use the card renderer and hide the thumbnail, and every other kind does the
		// reverse, so only one of the two is visible.
		if(kind == ObjKind.Card) {
			this.cardRenderer.gameObject.SetActive(true);
			this.getOneIcon.gameObject.SetActive(false);

			this.cardRenderer.Load(objID);
		} else {
			this.cardRenderer.gameObject.SetActive(false);
			this.getOneIcon.gameObject.SetActive(true);

			//カードじゃなかったらサムネイルを表示
			if(this.iconLoader == null) {
				this.iconLoader = new ThumbnailLoader();
				this.iconLoader.SetTarget(this.getOneIcon);
			}
			this.iconLoader.LoadThumbnail(kind, objID);
		}


		//最後にウィンドウ内のテキストをセット
		if(kind == ObjKind.Gem) {
			//ジェムだったら objID は名前取得で邪魔なので 0 に。
			objID = 0;
		}

		// The template receives the object's display name and its obj_value count.
		string getMessage = string.Format(
			SystemTextManager.GetText(SystemTextManager.Keywords.msg_get_present),
			ObjectDataGetUtils.GetName(kind, objID, false),
			info.obj.obj_value);
		this.getOneText.text = getMessage;
	}

	private void SetDataToGetAllUI(List<PresentInfo> infos) {
		List<int> getIDList = new List<int>();
		Dictionary<string, List<PresentInfo>> itemDic = new Dictionary<string, List<PresentInfo>>();

		// Items are keyed "kind,id", so each item id gets its own line, while every other kind is
		// keyed by kind alone and merges into one line. Example: item 5 x2, item 5 x3 and gem
		// presents of 100 and 50 form two groups whose lines show 5 and 150.
		for(int i = 0; i < infos.Count; i++) {
			string key = string.Empty;
			if(infos[i].obj.obj_kind == (int)ObjKind.Item) {
				key = infos[i].obj.obj_kind.ToString() + "," + infos[i].obj.obj_id.ToString();
			} else {
				key = infos[i].obj.obj_kind.ToString();
			}

			if(!itemDic.ContainsKey(key)) {
				itemDic.Add(key, new List<PresentInfo>());
			}

			itemDic[key].Add(infos[i]);
		}

		string getMessage = string.Empty;
		int messageCount = 0;
		foreach(KeyValuePair<string, List<PresentInfo>> item in itemDic) {
			string key;
			string[] keySplit = item.Key.Split(',');

			// The first key part is always the kind number, and only item keys have a second part,
			// so non-item groups keep itemID -1.
			ObjKind kind = (ObjKind)int.Parse(keySplit[0]);
			int itemID = -1;
			if(keySplit.Length > 1) {
				itemID = int.Parse(item.Key.Split(',')[1]);
			}

			if(kind == ObjKind.Card) {
				key = SystemTextManager.GetText(SystemTextManager.Keywords.card);
			} else {
				// Item id 10000 takes its name from the first present's own obj_id; every other
				// case uses itemID.
				if(kind == ObjKind.Item && itemID == 10000) {
					key = ObjectDataGetUtils.GetName(kind, item.Value[0].obj.obj_id, false);
				} else {
					key = ObjectDataGetUtils.GetName(kind, itemID, false);
				}
			}

			getMessage += string.Format(
				SystemTextManager.GetText(SystemTextManager.Keywords.msg_get_present_all),
				key,
				this.GetItemCount(item.Value));

			getMessage += "\n";

			messageCount++;
		}

		this.getAllUIText.text = getMessage;

		// When all succeeded, a positive present_count switches to the count-over note instead of
		// the plain success note; a partial failure shows only the failure note.
		if(this.isAllSuccess) {
			int todayReceiveCount = (int)SingletonMonoBehaviour<GamePlayData>.GetInstance().GetApiData(ApiDataType.present_count);
			if(0 < todayReceiveCount) {
				this.SetEnableText(ref this.allPresentGetCountOverText, true);
				this.SetEnableText(ref this.allPresentGetSuccessText, false);
				this.SetEnableText(ref this.allPresentGetFailerText, false);
			} else {
				this.SetEnableText(ref this.allPresentGetCountOverText, false);
				this.SetEnableText(ref this.allPresentGetSuccessText, true);
				this.SetEnableText(ref this.allPresentGetFailerText, false);
			}
		} else {
			this.SetEnableText(ref this.allPresentGetCountOverText, false);
			this.SetEnableText(ref this.allPresentGetSuccessText, false);
			this.SetEnableText(ref this.allPresentGetFailerText, true);
		}
	}

	/// <summary>
	/// Tolerates null, so any of the three notes may be left unassigned.
	/// </summary>
	private void SetEnableText(ref Text text, bool bFlg) {
		if(text != null) {
			text.enabled = bFlg;
		}
	}

	private void RecieveTextSet() {

	}
	public override void Open(bool isFast = false) {
		base.Open(isFast);
		this.StartCoroutine(this.HoldScroll());
	}
	/// <summary>
	/// Pins the text to the top (normalized position 1) every frame while mAnimationFlag is set and
	/// stops once it clears; without a ScrollRect it ends at once.
	/// </summary>
	private IEnumerator HoldScroll() {
		if(this.m_TextScrollRect == null){
			yield break;
		}

		while(this.mAnimationFlag){
			this.m_TextScrollRect.verticalNormalizedPosition = 1f;
			yield return null;
		}
	}
	protected override void OnOpenAnimationEnd() {
		base.OnOpenAnimationEnd();
		SingletonBase<CardGrowManager>.GetInstance().PlayGrowing();
	}

	/// <summary>
	/// Sums obj_value over the group; an empty list gives 0.
	/// </summary>
	private int GetItemCount(List<PresentInfo> infos) {
		int result = 0;
		for(int i = 0; i < infos.Count; i++) {
			result += infos[i].obj.obj_value;
		}
		return result;
	}
}
