/*
 * Splits the normalized scroll range into pages, where page i sits at i divided by (pages minus
 * 1). Whenever no drag is active, Update eases the view toward the current page. A drag records
 * the pointer position and the indices; while it lasts, DragUpdate reports the nearest page each
 * time it changes. At release, UpdateIndex rounds to the nearest page and moves one page further
 * on a flick that did not cross a page. It then fires the page-change callback and refreshes the
 * dot indicators and the left/right buttons, both of which follow the horizontal index only.
 * Setting indices or page counts through the properties recomputes the snap target.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using System;
using UnityEngine.Events;

public class SnapScrollRect : TouchScrollRect
{
    #region シリアライズフィールド定義領域
    /// <summary>左ページ送りボタンのゲームオブジェクト</summary>
    [SerializeField] protected GameObject m_LeftButton;
    /// <summary>右ページ送りボタンのゲームオブジェクト</summary>
    [SerializeField] protected GameObject m_RightButton;
    /// <summary>ページ数ビューゲームオブジェクト</summary>
    [SerializeField] protected GameObject m_PageIndexViewer;
    /// <summary>ページ数表示の子オブジェクト</summary>
    [SerializeField] protected GameObject m_PageIndexObjectPrefab;
    /// <summary>ページ数表示を有効化</summary>
    [SerializeField] protected bool m_EnablePageIndex;
    /// <summary>横方向に何ページあるか</summary>
    [SerializeField] protected int m_HorizontalPages = 3;
    /// <summary>縦方向に何ページあるか</summary>
    [SerializeField] protected int m_VerticalPages = 3;
    /// <summary>スクロールの移動補正に掛けるスピード</summary>
    [SerializeField] protected float m_Smooth = 10;
    /// <summary>横方向にフリック（ページめくり）を認識する距離（ピクセル単位）</summary>
    [SerializeField] protected float m_HFlickPix = 30;
    /// <summary>縦方向にフリック（ページめくり）を認識する距離（ピクセル単位）</summary>
    [SerializeField] protected float m_VFlickPix = 30;
    /// <summary>初期化時の現在のスクロールページ位置（横方向）</summary>
    [SerializeField] protected int m_HIndex = 0;
    /// <summary>初期化時の現在のスクロールページ位置（縦方向）</summary>
    [SerializeField] protected int m_VIndex = 0;
    /// <summary>再度更新訂正で補正を行うかどうか</summary>
    [SerializeField] protected bool m_ForcePositionUpdate;
    #endregion シリアライズフィールド定義領域

    #region privateメンバ変数宣言領域
    /// <summary>スクロールの移動先のポジション1</summary>
    protected Vector2 m_TargetPosition;
    /// <summary>1ページの移動する量1（横方向）</summary>
    protected float m_HPerPage;
    /// <summary>1ページの移動する量1（縦方向）</summary>
    protected float m_VPerPage;
    /// <summary>ドラッグ中かどうか</summary>
    protected bool m_IsDragging = false;
    /// <summary>前回の選択インデックス保持（横方向）</summary>
    protected int m_LastHIndex;
    /// <summary>前回の選択インデックス保持（縦方向）</summary>
    protected int m_LastVIndex;
    /// <summary>ドラッグのスタート座標保持</summary>
    protected Vector2 m_TouchBeginPosition;
    /// <summary>ページ数の配列</summary>
    protected List<PageIndexObject> m_PageList;
    #endregion privateメンバ変数宣言領域
    #region publicメンバ変数宣言領域
	/// <summary>ページが変更された際のコールバック</summary>
	public Action<int, int> OnChangePageCallback;
    /// <summary>ページが変更された際のコールバック（ドラッグ中）</summary>
    public Action<int, int> OnChangePageAtDraggingCallback;
    /// <summary>ページ変更開始時のコールバック</summary>
    public Action OnChangePageStartCallback;
    /// <summary>スナップ終了時コールバック(値は指定されたインデックス)</summary>
    public Action<int> OnChangePageEndCallback;
    #endregion publicメンバ変数宣言領域
    #region プロパティ
    /// <summary>ページ表示の有効化</summary>
    public bool EnablePageIndex
    {
        get { return m_EnablePageIndex; }
        set
        {
            // Shows or hides the viewer, then rebuilds the dots; the rebuild does nothing before
            // Start has created the list.
            if (m_PageIndexViewer != null)
            {
                m_PageIndexViewer.SetActive(value);
            }
            m_EnablePageIndex = value;
            UpdatePageIndexList();
        }
    }
    /// <summary>横方向インデックス値</summary>
    public virtual int HorizontalIndex
    {
        get
        {
            return m_HIndex;
        }
        set
        {
            // Example: with 3 pages, setting 5 stores 2. The new target is then approached by
            // SnapUpdate rather than applied at once.
            value = Mathf.Clamp(value, 0, this.HorizontalPages - 1);
            m_HIndex = value;
            m_TargetPosition = this.GetSnapPosition();
            this.UpdatePageIndex();
            UpdateLeftRightButton();
        }
    }
    /// <summary>縦方向インデックス値</summary>
    public virtual int VerticalIndex
    {
        get
        {
            return m_VIndex;
        }
        set
        {
            // Only the target changes here; the dots and buttons track the horizontal index only.
            value = Mathf.Clamp(value, 0, this.VerticalPages - 1);
            m_VIndex = value;
            m_TargetPosition = this.GetSnapPosition();
        }
    }
    /// <summary>横方向ページ数</summary>
    public virtual int HorizontalPages
    {
        get { return m_HorizontalPages; }
        set
        {
            // There is always at least one page.
            m_HorizontalPages = Mathf.Max(value, 1);
            // Example: 5 pages give a step of 0.25, so index 3 snaps to 0.75. With a single page
            // the step is 1 and the index can only be 0.
            m_HPerPage = m_HorizontalPages > 1 ? 1.0f / (m_HorizontalPages - 1) : 1.0f;
            // The current index is clamped to the new count before the target is recomputed.
            m_HIndex = Mathf.Clamp(m_HIndex, 0, m_HorizontalPages - 1);
            m_TargetPosition = this.GetSnapPosition();
            UpdatePageIndexList();
            UpdateLeftRightButton();
        }
    }
    /// <summary>縦方向ページ数</summary>
    public virtual int VerticalPages
    {
        get { return m_VerticalPages; }
        set
        {
            m_VerticalPages = Mathf.Max(value, 1);
            m_VPerPage = m_VerticalPages > 1 ? 1.0f / (m_VerticalPages - 1) : 1.0f;
            m_VIndex = Mathf.Clamp(m_VIndex, 0, m_VerticalPages - 1);
            m_TargetPosition = this.GetSnapPosition();
        }
    }
    /// <summary>スナップスピード</summary>
    public float Smooth { get { return m_Smooth; } set { m_Smooth = value; } }
    #endregion プロパティ
#region プロセス
	/// <summary>
	/// 初期化を行います。
	/// </summary>
	protected override void Awake()
	{
        // Cleans up the serialized counts and derives the page steps directly, without the
        // setters' refresh of dots and buttons.
        m_HorizontalPages = Mathf.Max(m_HorizontalPages, 1);
        m_VerticalPages = Mathf.Max(m_VerticalPages, 1);
        m_HPerPage = this.HorizontalPages > 1 ? 1.0f / (this.HorizontalPages - 1) : 1.0f;
        m_VPerPage = this.VerticalPages > 1 ? 1.0f / (this.VerticalPages - 1) : 1.0f;
	}
	
	/// <summary>
	/// 開始時処理を行います。
	/// </summary>
	protected override void Start()
	{
		base.Start();
        // The first target comes from the serialized m_HIndex and m_VIndex.
        m_TargetPosition = this.GetSnapPosition();
        // The list must exist before UpdatePageIndexList. Before Start the list is null and no
        // dots are built.
        m_PageList = new List<PageIndexObject>();
        this.UpdatePageIndexList();
        this.UpdateLeftRightButton();
    }
	/// <summary>
	/// 更新処理を行います
	/// </summary>
	protected override void Update()
	{
		base.Update();
        // Both updates check m_IsDragging: SnapUpdate only runs between drags and DragUpdate only
        // during one.
        this.SnapUpdate();
        this.DragUpdate();

        // 値の変更が検知された場合ページ位置を再調整
        if (m_ForcePositionUpdate)
        {
            // A one-shot request, such as from the inspector. It is cleared first and the target
            // is re-read once.
            m_ForcePositionUpdate = false;
            m_TargetPosition = this.GetSnapPosition();
        }
    }
	#endregion プロセス

#region スナップ処理
	/// <summary>
	/// スナップ処理の更新処理を行います
	/// </summary>
	protected virtual void SnapUpdate()
	{
		// The view does not move while it is being dragged or once it has reached the target.
		if(m_IsDragging || this.normalizedPosition == m_TargetPosition)
        {
            return;
        }
		// Lerp（線形補完）で滑らかに移動させる
		this.normalizedPosition = Vector2.Lerp(this.normalizedPosition, m_TargetPosition, this.Smooth * Time.deltaTime);

        // Once within 0.0009, the view lands exactly on the target. The test at the top of the
        // method then stops later frames, so the end callback fires once per arrival and carries
        // only the horizontal index.
        if (Vector2.Distance(this.normalizedPosition, m_TargetPosition) < 0.0009f)
        {
            this.normalizedPosition = m_TargetPosition;
            if(this.OnChangePageEndCallback != null)
            {
                this.OnChangePageEndCallback(this.m_HIndex);
            }
        }
    }

    protected virtual void DragUpdate()
    {
        if(!m_IsDragging)
        {
            return;
        }

        // Adds half a step and truncates, which rounds to the nearest page. Example: x 0.6 with a
        // step of 0.25 gives 2.9, so page 2.
        int h = (int)((this.normalizedPosition.x + (m_HPerPage * 0.5)) / m_HPerPage);
        int v = (int)((this.normalizedPosition.y + (m_VPerPage * 0.5)) / m_VPerPage);
        // Clamped because elastic overscroll can push the position past 0 or 1.
        h = Mathf.Clamp(h, 0, this.HorizontalPages - 1);
        v = Mathf.Clamp(v, 0, this.VerticalPages - 1);
        // The callback fires only when the nearest page changes, not on every frame.
        if(h != m_LastHIndex || v != m_LastVIndex)
        {
            m_LastHIndex = h;
            m_LastVIndex = v;
            if(this.OnChangePageAtDraggingCallback != null)
            {
                this.OnChangePageAtDraggingCallback(h, v);
            }
        }
    }

    /// <summary>
    /// ドラッグ開始時に処理を行います
    /// </summary>
    /// <param name="eventData">ポインターイベントデータ</param>
    public override void OnBeginDrag(PointerEventData eventData)
	{
		base.OnBeginDrag(eventData);
		m_IsDragging = true;
		// Screen pixels. UpdateIndex compares these against the flick thresholds.
		m_TouchBeginPosition = Input.mousePosition;
        // Seeding with the current indices means DragUpdate reports only pages that differ from
        // the starting one.
        m_LastHIndex = this.HorizontalIndex;
        m_LastVIndex = this.VerticalIndex;
        if (this.OnChangePageStartCallback != null)
        {
            this.OnChangePageStartCallback();
        }
    }

    /// <summary>
    /// ドラッグ終了時に処理を行います
    /// </summary>
    /// <param name="eventData">ポインターイベントデータ</param>
    public override void OnEndDrag(PointerEventData eventData)
	{
		base.OnEndDrag(eventData);
		// The index is settled before the target is taken and before m_IsDragging is cleared, so
		// SnapUpdate starts easing toward the new page on the next frame.
		this.UpdateIndex();
        this.m_TargetPosition = this.GetSnapPosition();
		m_IsDragging = false;
	}
	
	/// <summary>
	/// インデックスの更新を行います
	/// </summary>
	protected virtual void UpdateIndex()
	{
		int h = -1;
        int v = -1;
		// The old indices are kept so that callbacks and refreshes happen only when a page
		// actually changed.
		int beforeHIndex = m_HIndex;
        int beforeVIndex = m_VIndex;
        // 横方向
        if (this.horizontal && this.HorizontalPages > 0)
		{
            // 現在のページ数取得
            h = (int)((this.normalizedPosition.x + (m_HPerPage * 0.5)) / m_HPerPage);
            // 座標が変わっていなかったらドラッグを行った方向に補完を掛ける
            if (h == m_HIndex)
            {
                // A negative difference means the pointer moved left. Example: on page 1, with the
                // position still rounding to 1, a 40 px leftward move turns h into 2.
                float difference = Input.mousePosition.x - m_TouchBeginPosition.x;
                if (difference <= -m_HFlickPix)
                {
                    h++;
                }
                else if (difference >= m_HFlickPix)
                {
                    h--;
                }
            }
            // ページ数の設定
            h = Mathf.Clamp(h, 0, this.HorizontalPages - 1);
			// The clamp keeps a flick at the first or last page from leaving the range.
			m_HIndex = h;
		}
        // 縦方向
        if (this.vertical && this.VerticalPages > 0)
		{
            // 現在のページ数取得
            v = (int)((this.normalizedPosition.y + (m_VPerPage * 0.5)) / m_VPerPage);
            // 座標が変わっていなかったらドラッグを行った方向に補完を掛ける
            if (v == m_VIndex)
            {
                // Same rule vertically: a pointer that moved down by at least m_VFlickPix raises
                // the index, and one that moved up lowers it.
                float distance = Input.mousePosition.y - m_TouchBeginPosition.y;
                if (distance <= -m_VFlickPix)
                {
                    v++;
                }
                else if (distance >= m_VFlickPix)
                {
                    v--;
                }
            }
            // ページ数の設定
            v = Mathf.Clamp(v, 0, this.VerticalPages - 1);
			m_VIndex = v;
        }
		// ページが変更された場合コールバックの呼び出しとページ番号の更新
		if (m_HIndex != beforeHIndex || m_VIndex != beforeVIndex)
		{
			// The dots and buttons are refreshed only after a change, and the callback receives
			// both indices.
			if (this.OnChangePageCallback != null)
			{
				this.OnChangePageCallback(m_HIndex, m_VIndex);
			}
            this.UpdatePageIndex();
            this.UpdateLeftRightButton();
        }
    }
	
	/// <summary>
	/// スナップするポジションを取得します。
	/// </summary>
	protected virtual Vector2 GetSnapPosition()
	{
		// An axis that is disabled keeps its current coordinate, so the snap does not move it.
		return new Vector2(
            (this.horizontal && this.HorizontalPages > 0) ? (float)m_HIndex * m_HPerPage : this.normalizedPosition.x,
            (this.vertical && this.VerticalPages > 0) ? (float)m_VIndex * m_VPerPage : this.normalizedPosition.y);
	}
    #endregion スナップ処理

    #region ページ数表示
    /// <summary>
    /// ページ数の配列を更新
    /// </summary>
    protected void UpdatePageIndexList()
    {
        // Outside play mode, before Start, or with the dots disabled, nothing is created. The dots
        // only follow HorizontalPages.
        if (!this.EnablePageIndex || m_PageList == null || m_PageIndexObjectPrefab == null || !Application.isPlaying)
        {
            // Outside play mode, before Start, or with no prefab or dots disabled, this returns
            // without changing anything.
            return;
        }

        // ページ数の増加時に値を大きくする
        for (int i = m_PageList.Count; i < HorizontalPages; i++)
        {
            // New dots start unlit and are parented to the viewer without keeping world position;
            // UpdatePageIndex lights the right one afterwards.
            GameObject obj = Instantiate<GameObject>(m_PageIndexObjectPrefab);
            PageIndexObject comp = obj.GetComponent<PageIndexObject>();
            comp.transform.SetParent(m_PageIndexViewer.transform, false);
            comp.SetOnOff(false);
            m_PageList.Add(comp);
        }
        // ページ数の減少時に値を小さくする
        if (m_PageList.Count > this.HorizontalPages)
        {
            // Example: 5 dots with 3 pages give a removeRange of 2, so the dots at indices 3 and 4
            // are destroyed and then removed from the list.
            int removeRange = m_PageList.Count - this.HorizontalPages;
            int index = m_PageList.Count - removeRange;
            for (int i = index; i < m_PageList.Count; i++)
            {
                Destroy(m_PageList[i].gameObject);
            }
            m_PageList.RemoveRange(m_PageList.Count - removeRange, removeRange);
        }

        // ページ点灯状況の更新
        this.UpdatePageIndex();
    }
    /// <summary>
    /// ページ数を更新
    /// </summary>
    protected void UpdatePageIndex()
    {
        if (!this.EnablePageIndex || m_PageList == null) { return; }

        for (int i = 0; i < m_PageList.Count; i++)
        {
            // Exactly one dot is lit, the one whose position matches the horizontal index.
            m_PageList[i].SetOnOff(i == this.HorizontalIndex);
        }
    }

    /// <summary>
    /// ボタンの活性を切り替え
    /// </summary>
    protected void UpdateLeftRightButton()
    {
        // The left button shows only when an earlier page exists. SetActive is called only when
        // the state differs.
        bool isLeft = HorizontalIndex > 0;
        if (m_LeftButton != null && m_LeftButton.activeSelf != isLeft)
        {
            m_LeftButton.SetActive(isLeft);
        }

        // The right button shows only when a later page exists. With a single page, both buttons
        // are hidden.
        bool isRight = HorizontalIndex < HorizontalPages - 1;
        if (m_RightButton != null && m_RightButton.activeSelf != isRight)
        {
            m_RightButton.SetActive(isRight);
        }
    }

    /// <summary>
    /// 左ボタンが押された際の処理
    /// </summary>
    public void OnClickLeft()
    {
        // The setter clamps, so on the first page the index stays at 0, but the start callback
        // still fires.
        this.HorizontalIndex--;
        if(this.OnChangePageStartCallback != null)
        {
            this.OnChangePageStartCallback();
        }
    }

    /// <summary>
    /// 右ボタンが押された際の処理
    /// </summary>
    public void OnClickRight()
    {
        // On the last page the clamp keeps the index where it is, but the start callback still
        // fires.
        this.HorizontalIndex++;
        if (this.OnChangePageStartCallback != null)
        {
            this.OnChangePageStartCallback();
        }
    }
    #endregion ページ数表示
}
