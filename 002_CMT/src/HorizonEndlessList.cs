/*
 * Horizontal list that shows any number of data entries using at most onePageCount + 1 recycled
 * item views. datas holds every entry and items holds the views, each bound to one data index.
 * Each frame, Update turns nowInertia, which the drag handlers set, into a distance and passes it
 * to every view's PBLIUpdate. PBLIUpdate moves the view, and when the view leaves one side it
 * wraps to the other with data onePageCount + 1 entries away. CheckOut stops motion past either
 * end, a finished drag snaps one view to x = 0, and the scrollbar follows the accumulated distance
 * nowDis. Init must run before data is added, because it sets itemWidth and viewportWidth.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class HorizonEndlessList : MonoBehaviour, IBeginDragHandler, IEndDragHandler, IDragHandler, IPointerDownHandler{

	[SerializeField]
	protected GameObject itemPrefab;

	[SerializeField]
	protected Scrollbar scrollbar;

	[SerializeField]
	private RectTransform content;

	protected List<EndlessListItemData> datas = new List<EndlessListItemData>();

	public List<EndlessListItemData> Datas {
		get {
			return datas;
		}
	}

	protected List<HorizonEndlessListItem> items = new List<HorizonEndlessListItem>();

	public List<HorizonEndlessListItem> Items {
		get{ 
			return items;
		}
	}

	public RectTransform Content {
		get {
			return content;
		}
	}

	protected float itemWidth = 0f;
	protected float viewportWidth = 0f;

	/// <summary>
	/// One view more than this is created, so 6 gives 7 views.
	/// </summary>
	public int onePageCount = 6;

	/// <summary>
	/// Subtracted from the inertia's magnitude every frame in Update.
	/// </summary>
	public float Resistance = 10f;

	public float ScrollSensitivity = 80f;

	/// <summary>
	/// Limits nowInertia in both directions in OnDrag and OnEndDrag.
	/// </summary>
	public float MaxInertia = 1400f;
	/// <summary>
	/// How far views may go past either end, in anchoredPosition units, before CheckOut reports
	/// UpOut or DownOut.
	/// </summary>
	public float MaxOutDis = 80;
	public float Rebound = 5f;

	/// <summary>
	/// Bounds for the scrollbar handle size set in ResetScrollbarWhenDataCountChange.
	/// </summary>
	public float BarMinSize = 0.1f;
	public float BarMaxSize = 0.9f;
	/// <summary>
	/// Data count at which the handle reaches BarMinSize.
	/// </summary>
	public int minSizeBarToItemCount = 30; 

	/// <summary>
	/// Signed scroll speed per second; a positive value moves the views right.
	/// </summary>
	protected float nowInertia = 0;

	protected EndlessListItem.OnClickDel onClick;
	protected EndlessListItem.OnLongTapDel onLongTap;

	public EndlessListItem.OnItemDataSwitchDel OnLastItemDataSet = null;

	//item生成時の特殊処理が必要ならセットする.
	public OnItemCreateDel OnItemCreate = null;

	public delegate void OnItemCreateDel(EndlessListItem newItem);

	public virtual void Init(EndlessListItem.OnClickDel onClick)
	{

		this.onClick = onClick;

		// The width is read from the template prefab, so every view is taken to be that wide. With
		// 6 per page and a width of 100, viewportWidth is 600.
		itemWidth = itemPrefab.GetComponent<RectTransform>().rect.width;

		viewportWidth = onePageCount * itemWidth;

		// The prefab stays as a hidden template, and its clones are parented beside it.
		itemPrefab.SetActive(false);

		if (scrollbar != null) {
			scrollbar.gameObject.SetActive (false);
		}
	}

	public void AddLongTapEvent(EndlessListItem.OnLongTapDel onLongTap){
		this.onLongTap = onLongTap;
	}

	public void AddData(EndlessListItemData data){
		datas.Add (data);

		// Only the first onePageCount + 1 entries get their own view. With 6 per page, the eighth
		// AddData re-binds the existing seven views to the start of the list and resets the
		// scrollbar instead of creating a view.
		if (datas.Count <= onePageCount + 1) {
			CreateItem (data);
		} else {
			ResetAllItemPosAndData ();
		}

		nowInertia = 0f;
	}

	/// <summary>
	/// Same as AddData but without the reset, so once all views exist their positions and the
	/// scrollbar are left as they are.
	/// </summary>
	public void AddDataWithoutResetUI(EndlessListItemData data){
		datas.Add (data);		

		if (datas.Count <= onePageCount + 1) {
			CreateItem (data);
		}
		nowInertia = 0f;
	}

    public void RemoveData(int dataIndex)
    {
        if (dataIndex < 0 || dataIndex >= datas.Count ||
            items.Count == 0)
        {
            return;
        }

        datas.RemoveAt(dataIndex);

		// With fewer entries than views, the first views are re-bound in order and the surplus
		// views are destroyed. The i-- keeps the loop on the element that RemoveAt shifted into
		// slot i.
		if (datas.Count < items.Count) {
			for (int i = 0; i < items.Count; i++) {

				if (i < datas.Count) {
					items [i].SetData (datas [i], i);
				} else {
					Destroy (items [i].gameObject);
					items [i] = null;
					items.RemoveAt (i);
					i--;
				}
			}
		} else {
			// Otherwise every view goes back to the start, bound to data 0 onwards.
			ResetAllItemPosAndData ();
		}
    }

	/// <summary>
	/// Binds the new view to the last data index, so the data must have just been appended to
	/// datas. OnItemCreate runs before SetData.
	/// </summary>
	protected virtual HorizonEndlessListItem CreateItem(EndlessListItemData data)
	{
		HorizonEndlessListItem t_HorizonEndlessListItem = null;

		t_HorizonEndlessListItem = GameObject.Instantiate (itemPrefab).GetComponent <HorizonEndlessListItem> ();

		t_HorizonEndlessListItem.Init ();

		if (OnItemCreate != null) {
			OnItemCreate (t_HorizonEndlessListItem);
		}

		t_HorizonEndlessListItem.SetData (data, datas.Count - 1);

		t_HorizonEndlessListItem.transform.SetParent (itemPrefab.transform.parent);
		t_HorizonEndlessListItem.transform.localPosition = itemPrefab.transform.localPosition;
		t_HorizonEndlessListItem.transform.localScale = Vector3.one;
		
		t_HorizonEndlessListItem.gameObject.SetActive (true);
		t_HorizonEndlessListItem.OnClick += onClick;
		t_HorizonEndlessListItem.OnLongTap += onLongTap;

		RectTransform t_rectTransform = t_HorizonEndlessListItem.GetComponent<RectTransform> ();

		Vector2 t_pos = t_rectTransform.anchoredPosition;
	
		// Set before the Add, so the n-th view created (counting from 0) sits at n × itemWidth: 0,
		// 100, 200 with a width of 100.
		t_pos.x = items.Count * itemWidth;
		t_rectTransform.anchoredPosition = t_pos;

		items.Add (t_HorizonEndlessListItem);

		return t_HorizonEndlessListItem;
	}

	/// <summary>
	/// Re-binds each view to the data and index it already holds, redrawing it without moving it.
	/// </summary>
	public void RefreshAllItem() {
		foreach (var item in items) {
			item.SetData (item.Data, item.DataIndex);
		}
	}

	protected virtual void Update()
	{
		if (datas.Count == 0) {
			return;
		}

		float moveDis=0;
		if (Mathf.Abs (nowInertia) > 0.0001f) {
			
			float inertia = Mathf.Abs (nowInertia);

			// Resistance takes off a fixed amount per frame, not scaled by deltaTime, so the
			// slowdown depends on frame rate; a magnitude below Resistance stops at zero rather
			// than flipping the sign.
			inertia = Mathf.Max(inertia - Resistance, 0f);

			nowInertia = inertia * GetSign (nowInertia);
        
			// Speed is per second, so at 1390 and 60 frames per second the list moves about 23
			// units this frame.
			moveDis = nowInertia * Time.deltaTime;
		}
		else
		{
			nowInertia = 0f;
		}

		// ドラッグ終了後も慣性を加算しない調整を行うと、移動後に上下で空きができないように見えます
		EndlessListItem.OutStatus t_outStatus = CheckOut (MaxOutDis);

        // Past the left end (UpOut) only rightward motion is cancelled, and past the right end
        // (DownOut) only leftward motion, so the list can still be scrolled back in.
        if (t_outStatus != EndlessListItem.OutStatus.None)
        {

            if (t_outStatus == EndlessListItem.OutStatus.UpOut)
            {
                if (moveDis > 0)
                {
                    moveDis = 0;
                    nowInertia = 0;
                }
            }
            else if (t_outStatus == EndlessListItem.OutStatus.DownOut)
            {
                if (moveDis < 0)
                {
                    moveDis = 0;
                    nowInertia = 0;
                }
            }
        }

		// The scrollbar follows the motion only while it is shown.
		if (moveDis != 0) {
			for (int i = 0; i < items.Count; i++) {
				items [i].PBLIUpdate (moveDis, viewportWidth, onePageCount, datas);
			}

			if (scrollbar != null && scrollbar.gameObject.activeSelf) {
				UpdateBarPos (moveDis);
			}
		}
	}

	//跳ね返り処理
	protected virtual void ReboundUpdate(EndlessListItem.OutStatus os){

		// Each call moves the views by Rebound: left after UpOut, right otherwise.
		nowInertia = 0f;

		if (os == EndlessListItem.OutStatus.UpOut) {

			for (int i = 0; i < items.Count; i++) {
				items [i].PBLIUpdate (-Rebound, viewportWidth, onePageCount, datas);
			}

			UpdateBarPos (-Rebound);

		} else {

			for (int i = 0; i < items.Count; i++) {
				items [i].PBLIUpdate (Rebound, viewportWidth, onePageCount, datas);	
			}

			UpdateBarPos (Rebound);

		}
	}

	/// <summary>
	/// Shifts every view one full page left through UpdatePage, which wraps the views and re-binds
	/// their data. nowDis and the scrollbar are not updated.
	/// </summary>
	public virtual void UpOnePage(){
		for (int i = 0; i < items.Count; i++) {
			items [i].UpdatePage(-viewportWidth, viewportWidth, onePageCount, datas);	
		}
	}

	public virtual void DownOnePage(){
		for (int i = 0; i < items.Count; i++) {
			items [i].UpdatePage(viewportWidth, viewportWidth, onePageCount, datas);

		}
	}

	protected virtual EndlessListItem.OutStatus CheckOut(float outLimitDis){
		EndlessListItem.OutStatus t_outStatus = EndlessListItem.OutStatus.None;

		// With fewer entries than onePageCount + 1, the end limits come from the data count;
		// otherwise they come from whether a view has data to wrap to. The first view that reports
		// a status decides the result.
		if (datas.Count < this.onePageCount + 1) {
			for (int i = 0; i < items.Count; i++) {
				t_outStatus = items [i].IsOut_ItemLessThenOnePage (outLimitDis, viewportWidth, datas.Count, itemWidth);
				if (t_outStatus != EndlessListItem.OutStatus.None) {
					break;
				}
			}
		} else {
			for (int i = 0; i < items.Count; i++) {
				t_outStatus = items [i].IsOut (outLimitDis, viewportWidth, onePageCount, datas.Count);
				if (t_outStatus != EndlessListItem.OutStatus.None) {
					break;
				}
			}
		}

		return t_outStatus;
	}

	protected Vector2 startPos = Vector2.zero;
	protected Vector2 lastPos = Vector2.zero;

	#region IBeginDragHandler implementation
	/// <summary>
	/// startPos gives the snap direction in AdjustmentItemCenterPosition, and lastPos is the
	/// reference for OnDrag deltas.
	/// </summary>
	public void OnBeginDrag (PointerEventData eventData)
	{
		startPos = eventData.position;
		lastPos = eventData.position;
		isInDrag = true;
	}
	#endregion

	#region IEndDragHandler implementation
	public void OnEndDrag (PointerEventData eventData)
	{
		// The snap called below zeroes nowInertia whenever the pointer ends at a different x than
		// it started, so this clamp only matters when the pointer ends at its start x.
		if (nowInertia > MaxInertia) {
			nowInertia = MaxInertia;
		}

		if (nowInertia < -MaxInertia) {
			nowInertia = -MaxInertia;
		}

		isInDrag = false;
        AdjustmentItemCenterPosition(eventData);
	}
	#endregion

	#region IDragHandler implementation
	private float downTime = 0f;
	protected bool isInDrag = false;
	public virtual void OnDrag (PointerEventData eventData)
	{
		// Dividing and then multiplying by Screen.width cancels out, leaving the pointer's x
		// movement since the last event times ScrollSensitivity: 5 units × 80 gives 400, then
		// clamped to ±MaxInertia. Update applies this value as a speed per second.
		nowInertia = (eventData.position.x - lastPos.x) / (float)Screen.width;
		nowInertia *= Screen.width;
		nowInertia *= ScrollSensitivity;
        
		if (nowInertia > MaxInertia) {
			nowInertia = MaxInertia;
		}

		if (nowInertia < -MaxInertia) {
			nowInertia = -MaxInertia;
		}

		lastPos = eventData.position;
	}
	#endregion


	#region IPointerDownHandler implementation
	public void OnPointerDown (PointerEventData eventData)
	{	
        //慣性があった場合の初期化
		nowInertia = 0f;
	}
	#endregion

	public virtual void AdjustmentItemCenterPosition(PointerEventData endPoint)
	{
		if (items == null)
        {
			return;
		}
		// With no net horizontal movement there is no snap, and the inertia is left as it is.
		if (endPoint.position.x == startPos.x)
        {
			return;
		}

		// 右から左／左から右なら移動
		bool move_left = endPoint.position.x < startPos.x;
		float now = 0f;
		int index = 0;
		bool flag = true;
		for (int i = 0; i < items.Count; i++)
        {
			float anchoredPositionX = items[i].RectTransform.anchoredPosition.x;
			// 現在の右から左へのドラッグ中なので左寄りのアイテムしか取得できないように
			if (move_left && anchoredPositionX < 0f)
            {
				continue;
			}
			// 現在の左から右へのドラッグ中なので右寄りのアイテムしか取得できないように
			if (!move_left && anchoredPositionX > 0f)
            {
				continue;
			}
			// アイテムの座標を取得
			if (flag)
			{
				now = anchoredPositionX;
				index = items[i].DataIndex;
				flag = false;
			}
			else
			{
				if ((move_left && now > anchoredPositionX) || (!move_left && now < anchoredPositionX))
				{
					now = anchoredPositionX;
					index = items[i].DataIndex;
				}
			}
		}

        // If no view was found, the pick is already at 0, or the pick is more than two thirds of
        // the viewport away, the view closest to 0 on either side is used instead. With a viewport
        // of 600 that limit is 400.
        if(now == 0f || Mathf.Abs(now) > (viewportWidth * 2f / 3f))
        {
            now = items[0].RectTransform.anchoredPosition.x;
            index = items[0].DataIndex;
            for (int i = 1; i < items.Count; i++)
            {
                float nowItemPosAbs = Mathf.Abs(now);
                float anchoredPositionXAbs = Mathf.Abs(items[i].RectTransform.anchoredPosition.x);
                if (anchoredPositionXAbs < nowItemPosAbs)
                {
                    now = items[i].RectTransform.anchoredPosition.x;
                    index = items[i].DataIndex;
                }
            }
        }

		// Shifting every view by -now brings the chosen view to x = 0. For example, after a left
		// drag with views at -30, 70 and 170, the view at 70 is picked and all views move 70 left.
		for (int i = 0; i < items.Count; i++) {
			items [i].PBLIUpdate (-now, viewportWidth, onePageCount, datas);	
		}
        
		UpdateBarPos (-now);

		nowInertia = 0f;
	}

	/// <summary>
	/// Returns zero for zero, so a zero inertia stays zero in Update.
	/// </summary>
	protected float GetSign(float f){
		if (f > 0) {
			return 1f;
		} else if(f < 0){
			return -1f;
		} else {
			return 0f;
		}
	}

	//全てのアイテムのpos位置をDataの位置に合わせる
	//例：　Dataの0番目を一番左にいるItemのpos、
	//　　　Dataの1番目を左から２番目にいるItemのpos...
	public virtual void ResetAllItemPosAndData() {
		nowInertia = 0f;
		// Expects items.Count not to exceed datas.Count; both callers only reach this when that
		// holds.
		for (int i = 0; i < items.Count; i++) {
			items [i].SetData(datas [i],i);
			// Items are laid out rightward at i * itemWidth, matching CreateItem.
			items [i].RectTransform.anchoredPosition = new Vector2(i * itemWidth, items[i].RectTransform.anchoredPosition.y);
		}

		ResetScrollbarWhenDataCountChange (datas.Count);
	}

	public void ClearAllItem()
	{
		for(int i =0;i<items.Count;i++){
			if (items [i] != null) {
				Destroy (items [i].gameObject);
				items [i] = null;
			}
		}
		datas.Clear();
		items.Clear();
		if (scrollbar != null) {
			scrollbar.gameObject.SetActive (false);
		}
	}

	/// <summary>
	/// Sorts a copy of Items by world x position, rightmost first. The difference is cast to int,
	/// so views less than one unit apart compare as equal.
	/// </summary>
	public List<HorizonEndlessListItem> GetItemsSortByY(){

		List<HorizonEndlessListItem> t_returnList = new List<HorizonEndlessListItem> (Items);
		t_returnList.Sort (new HorizonEndlessListItemSort ());

		return t_returnList;
	}

	private class HorizonEndlessListItemSort: IComparer<HorizonEndlessListItem>
	{

		public HorizonEndlessListItemSort(){}

		public int Compare (HorizonEndlessListItem x, HorizonEndlessListItem y){
			return (int)(y.transform.position.x - x.transform.position.x);
		}

	}

	protected float nowDis = 0f;

	protected void ResetScrollbarWhenDataCountChange(int dataCount){
		
		if (scrollbar == null) {
			return;
		}

		// With no more entries than one page there is nothing to scroll, so the bar is hidden.
		if (dataCount <= onePageCount) {
			scrollbar.gameObject.SetActive (false);
			return;
		} 

		// The handle shrinks as the count grows: 12 entries with minSizeBarToItemCount 30 give 1 -
		// 0.4 = 0.6, and 30 or more entries give BarMinSize.
		float sub = (float)datas.Count / (float)minSizeBarToItemCount;

		scrollbar.size = Mathf.Clamp (1 - sub, BarMinSize, BarMaxSize);

		scrollbar.gameObject.SetActive (true);
		// The value and nowDis restart at 0 together.
		scrollbar.value = 0f;
		nowDis = 0f;
	}

	protected virtual void UpdateBarPos(float moveDis){
		// The scrollable distance is the width of the entries beyond one page. With 12 entries, 6
		// per page and a width of 100 that is 600, so a nowDis of 300 sets the value to 0.5.
		// nowDis accumulates even when there is no scrollbar.
		float tmp = (datas.Count - onePageCount) * itemWidth;
		nowDis += moveDis;

		if (scrollbar == null) {
			return;
		}

		scrollbar.value = nowDis / tmp;
	}

    //最新データを表示する処理
    /// <summary>
    /// 最新データを表示する処理
    /// </summary>
    public void DisplayLastItem()
    {
        // Data index for the first view such that the last entry ends up in the last view: 20
        // entries with 6 per page give 13, binding the views to entries 13 through 19.
        int indexLatest = datas.Count - (onePageCount + 1);
        if (indexLatest < 0)
        {
            return;
        }

        for (int i = 0; i < items.Count; i++)
        {
            // View i goes to -(itemWidth × (onePageCount - i)), so with a width of 100 the first
            // view is at -600 and the last at 0.
            items[i].RectTransform.anchoredPosition = new Vector2(-(itemWidth * (onePageCount - i)), items[i].RectTransform.anchoredPosition.y);
            items[i].UpdateData(datas, indexLatest);
            indexLatest++;
        }
    }

}
