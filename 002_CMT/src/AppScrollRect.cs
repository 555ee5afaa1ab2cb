/*
 * Keeps a scroll view's position and a pair of node indices (m_IndexH, m_IndexV) in step, using
 * node counts on each axis that grow and shrink as nodes are added or removed. Each count setter
 * recomputes the fraction of the normalized scroll range that one node spans. Every onValueChanged
 * event turns the position back into indices and reports them through the value callback, unless
 * the auto-scroll lock is set, in which case the view is pulled back to the current page top
 * instead. With IsSnap on, the end of a drag picks a page from the drag direction, and Update
 * eases toward it, settles, refreshes the indices and fires the snap-end callback.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// アプリ使用のスクロールレクト
/// </summary>
public class AppScrollRect : TouchScrollRect
{
    /// <summary>開始表示ノード(ページ送り時などの中心となる管理可能なノード※検索情報一覧以外)</summary>
    public int m_IndexH = 0;
    /// <summary>開始表示ノード(ページ送り時などの中心となる管理可能なノード※検索情報一覧以外)</summary>
    public int m_IndexV = 0;

    /// <summary>横方向一覧最大ノード数</summary>
    private int m_HorizontalNodes = 0;
    /// <summary>縦方向一覧最大ノード数</summary>
    private int m_VerticalNodes = 0;
    /// <summary>スクロール位置を自動で戻すかどうかのロックフラグ</summary>
    private bool m_IsAutoScrollLock = false;
    /// <summary>値が変化したコールバック</summary>
    private System.Action<int, int> m_OnChangeScrollValueCallBack;
    
    /// <summary>スナップ表示を利用するかどうか</summary>
    public bool IsSnap = false;
    /// <summary>スナップ表示のオートスクロールしているかどうか</summary>
    private bool m_IsSnapAutoScroll = false;
    /// <summary>スナップ表示目標位置</summary>
    private Vector2 m_SnapTargetPosition;
    /// <summary>スナップオートスクロールが終わった際のコールバック</summary>
    private System.Action<int, int> m_OnChangeSnapScrollEndCallBack;
    /// <summary>ドラッグした場所</summary>
    protected Vector2 m_DragStartNormalizePosition;
    /// <summary>スナップスクロールした際のチェック倍率</summary>
    private const float CHECK_SNAP_RATE = 0.3f;
    /// <summary>1ページあたりの表示個数(横方向ページ数)</summary>
    public float m_NodeInPageH = 3.5f;
    /// <summary>1ページあたりの表示個数(縦方向ページ数)</summary>
    public float m_NodeInPageV = 3.5f;
    /// <summary>横方向1ノードの割合</summary>
    private float m_HorizontalPer = 1.0f;
    /// <summary>縦方向1ノードの割合</summary>
    private float m_VerticalPer = 1.0f;
    /// <summary>自動スクロール時の速度</summary>
    public float m_SnapSmooth = 10.0f;

    #region プロパティ
    /// <summary>横方向に表示できる個数</summary>
    public int HorizontalNodes
    {
        get { return m_HorizontalNodes; }
        set
        {
            // Negative counts are ignored, so the decrement in RemoveNode cannot push the count
            // below zero.
            if (value < 0) { return; }
            m_HorizontalNodes = value;
            // The 1 is kept whenever the axis cannot scroll, and UpdatePageIndex treats a fraction
            // of 1 or more as "leave the index alone".
            m_HorizontalPer = 1.0f;
            // Example: 10 nodes with m_NodeInPageH 3.5 gives a length of 6.5, so one node spans
            // about 0.1538 of the normalized range.
            if (this.HorizontalLength > 0f) { m_HorizontalPer = 1f / this.HorizontalLength; }
        }
    }
    /// <summary>横方向の残り長さ</summary>
    /// <remarks>スクロールゲージのサイズの分を除いた長さ</remarks>
    private float HorizontalLength
    {
        // Counts the nodes that lie beyond one page's width, which is the part that actually
        // scrolls; it is zero when the axis is off or the nodes fit.
        get { return IsHorizontal ? ((float)m_HorizontalNodes - m_NodeInPageH) : 0f; }
    }
    /// <summary>横方向のスクロールを行うかどうか</summary>
    private bool IsHorizontal
    {
        // The page size is truncated before the comparison. With 3.5 per page, 4 nodes already
        // count as scrollable (length 0.5), which makes the fraction 2.
        get { return this.horizontal && (this.HorizontalNodes > (int)m_NodeInPageH); }
    }
    /// <summary>縦方向にスクロールできる個数</summary>
    public int VerticalNodes
    {
        get { return m_VerticalNodes; }
        set
        {
            if (value < 0) { return; }
            m_VerticalNodes = value;
            m_VerticalPer = 1.0f;
            // Same rule as the horizontal axis. For example, 8 nodes with 3.5 per page give a
            // length of 4.5 and a fraction of about 0.222.
            if (this.VerticalLength > 0f) { m_VerticalPer = 1.0f / this.VerticalLength; }
        }
    }
    /// <summary>縦方向の残り長さ</summary>
    /// <remarks>スクロールゲージのサイズの分を除いた長さ</remarks>
    private float VerticalLength
    {
        get { return IsVertical ? ((float)m_VerticalNodes - m_NodeInPageV) : 0f; }
    }
    /// <summary>縦方向にスクロールを行うかどうか</summary>
    private bool IsVertical
    {
        get { return this.vertical && (this.VerticalNodes > (int)m_NodeInPageV); }
    }
    /// <summary>自動スクロールを行わないかどうか</summary>
    /// <remarks>スクロール操作している際に一定数離して表示している場合に隅に戻す挙動を取る</remarks>
    public bool IsAutoScrollLock
    {
        get { return m_IsAutoScrollLock; }
        set { m_IsAutoScrollLock = value; }
    }
    /// <summary>スナップ表示のオートスクロールしているかどうか</summary>
    /// <returns>オートスクロール中かどうか</returns>
    public bool IsSnapAutoScrolling
    {
        get { return m_IsSnapAutoScroll; }
    }
    #endregion プロパティ

    #region プロセス
    /// <summary>
    /// 初期化を行います。
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        // The listener is removed again in OnDestroy, so every value change goes through
        // OnChangeScrollValue for as long as the component exists.
        this.onValueChanged.AddListener(this.OnChangeScrollValue);
    }

    /// <summary>
    /// 開始時処理を行います。
    /// </summary>
    protected override void Start()
    {
        base.Start();
        // Jumps straight to the page top for the starting indices, with no animation.
        this.SnapScrollPosition(false);
    }

    /// <summary>
    /// 破棄を行います。
    /// </summary>
    protected override void OnDestroy()
    {
        this.onValueChanged.RemoveListener(this.OnChangeScrollValue);
        base.OnDestroy();
    }
    
    /// <summary>
    /// 更新処理を行います
    /// </summary>
    protected override void Update()
    {
        base.Update();
        // スナップオートスクロール
        if (!this.IsDragging && m_IsSnapAutoScroll)
        {
            // Moves a fixed share of the remaining gap each frame. At m_SnapSmooth 10 and 60 fps,
            // that is about 0.167 of the distance per frame.
            this.normalizedPosition = Vector2.Lerp(this.normalizedPosition, m_SnapTargetPosition,
                m_SnapSmooth * Time.deltaTime);
            // The snap counts as finished once the x gap is 0.1 or less; the y gap is not part of
            // this test.
            m_IsSnapAutoScroll = Mathf.Abs(this.normalizedPosition.x - m_SnapTargetPosition.x) > 0.1f;

            // スナップ終了
            if (!this.m_IsSnapAutoScroll)
            {
                // 終了位置を調節
                this.normalizedPosition = m_SnapTargetPosition;
                // ページを更新
                this.UpdatePageIndex(m_SnapTargetPosition);
                
                // コールバック処理
                if (m_OnChangeSnapScrollEndCallBack != null)
                {
                    // Receives the indices as UpdatePageIndex has just set them from the target.
                    m_OnChangeSnapScrollEndCallBack(m_IndexH, m_IndexV);
                }
            }
        }
    }
#endregion プロセス
    #region イベント管理
	/// <summary>
	/// ノードを追加します。
	/// </summary>
	public override bool AddNode(GameObject obj)
	{
		bool result = base.AddNode(obj);
		if (result)
		{
		    // When both axes are enabled, only the vertical count changes. The count goes through
		    // the property setter so that the per-node fraction is recomputed.
		    if (this.vertical)
		    {
		        this.VerticalNodes++;
		    }
		    else if (this.horizontal)
		    {
		        this.HorizontalNodes++;
            }
        }
		return result;
	}
	
	/// <summary>
	/// ノードを削除します。
	/// </summary>
	public override bool RemoveNode(GameObject obj, Transform parent = null)
	{
		bool result = base.RemoveNode(obj, parent);
		if (result)
		{
		    // Mirrors AddNode: a vertical view takes precedence, and the setter ignores a result
		    // below zero.
		    if (this.vertical)
		    {
		        this.VerticalNodes--;
		    }
		    else if(this.horizontal)
            {
		        this.HorizontalNodes--;
		    }
        }
		return result;
	}

	/// <summary>
	/// オブジェクトをすべて削除します。
	/// </summary>
	public override void ClearAll(bool isDestroy)
	{
	    // With no content, or content that has no children, this returns early and both counts
	    // keep their values.
	    if (this.content == null) { return; }
	    if (this.content.childCount <= 0) { return; }
		base.ClearAll(isDestroy);
	    // Resetting through the setters also puts both per-node fractions back to 1.
	    this.VerticalNodes = 0;
	    this.HorizontalNodes = 0;
	}
    /// <summary>
    /// ページ最上部の表示座標を取得
    /// </summary>
    private Vector2 GetPageTopPosition()
    {
        // Example: m_IndexH 2 with a fraction of 0.1538 gives x 0.3077. An axis that cannot scroll
        // keeps its current coordinate.
        float x = this.IsHorizontal ? Mathf.Clamp01(m_IndexH * m_HorizontalPer) : this.normalizedPosition.x;
        // Normalized y is 1 at the top, so the index is subtracted. Example: index 2 with a
        // fraction of 0.25 gives y 0.5.
        float y = this.IsVertical ? Mathf.Clamp01(1f - m_IndexV * m_VerticalPer) : this.normalizedPosition.y;
        return new Vector2(x, y);
    }
    /// <summary>
    /// スナップスクロールさせる
    /// </summary>
    /// <param name="isSnapScroll">スナップスクロールさせるかどうか</param>
    private void SnapScrollPosition(bool isSnapScroll)
    {
        // The animation runs only when IsSnap is on and the caller asked for it; otherwise the
        // view jumps to the page top at once.
        m_IsSnapAutoScroll = IsSnap && isSnapScroll;
        if (!m_IsSnapAutoScroll)
        {
            this.normalizedPosition = this.GetPageTopPosition();
        }
        
        // The target is stored in both cases, but Update only moves toward it while
        // m_IsSnapAutoScroll is true.
        m_SnapTargetPosition = this.GetPageTopPosition();
    }
    /// <summary>
    /// 開始ノードページ番号を指定
    /// </summary>
    /// <param name="page">ページ番号</param>
    public void SetViewPage(int page, bool isSnapScroll = false)
    {
        // 下限チェック
        if(page < 0) { page = 0; }
        // 現在のスクロールページを設定して一旦ページをそこまで戻す
        if (this.IsHorizontal)
        {
            // 上限チェック
            if (page >= this.HorizontalNodes) { page = this.HorizontalNodes - 1; }
            // 値設定
            m_IndexH = page;
        }
        else if (this.IsVertical)
        {
            // 上限チェック
            if (page >= this.VerticalNodes) { page = this.VerticalNodes - 1; }
            // 値設定
            m_IndexV = page;
        }
        // スクロールを早送り
        SnapScrollPosition(isSnapScroll);

    }
    /// <summary>
    /// Turns a normalized position into node indices by dividing by the per-node fraction and
    /// truncating. An axis whose fraction is not strictly between 0 and 1 keeps its index.
    /// </summary>
    private void UpdatePageIndex(Vector2 pos)
    {
        // 表示座標の修正
        pos.y = 1 - pos.y;
        // 現在表示している位置の取得
        // 前の項目のヘッダ開始位置がスクロール位置の前半であり、
        // 次の項目のヘッダが表示開始位置から各項目の終了位置の50%表示された位置になったら切り替え
        if (m_HorizontalPer > 0f && m_HorizontalPer < 1f)
        {
            // Example: x 0.5 with a fraction of 0.1538 gives 3.25, which truncates to index 3.
            m_IndexH = (int)(pos.x / m_HorizontalPer);
        }
        if (m_VerticalPer > 0f && m_VerticalPer < 1f)
        {
            m_IndexV = (int)(pos.y / m_VerticalPer);
        }
        // コールバックが使用可能なら切り替わったことを通知
        if (m_OnChangeScrollValueCallBack != null)
        {
            // Fires on every call, even when neither index has changed.
            m_OnChangeScrollValueCallBack(m_IndexH, m_IndexV);
        }
    }
    /// <summary>
    /// ドラッグ開始時のイベント
    /// </summary>
    /// <param name="eventData">イベント情報</param>
    public override void OnBeginDrag(UnityEngine.EventSystems.PointerEventData eventData)
    {
        base.OnBeginDrag(eventData);
        if (this.IsSnap)
        {
            // Stored only when IsSnap is on, because only the snap branch of OnEndDrag reads it.
            m_DragStartNormalizePosition = this.normalizedPosition;
        }
    }
    /// <summary>
    /// ドラッグが終了した際のイベント
    /// </summary>
    /// <param name="eventData">イベント情報</param>
    public override void OnEndDrag(UnityEngine.EventSystems.PointerEventData eventData)
    {
        // An end-drag that arrives while the base class's m_UserDragging flag is not set is
        // ignored entirely.
        if (!m_UserDragging) { return; }
        base.OnEndDrag(eventData);

        if (!this.IsSnap) { return; }
        // ドラッグさせた方向を取得
        Vector2 dirVec = this.normalizedPosition - m_DragStartNormalizePosition;
        // Holds the fractional node position under the view; the threshold below decides which way
        // it rounds.
        float index = 0.0f;
        // 方向に合わせて切り替わる割合を調節して回転
        if (this.IsHorizontal)
        {
            index = this.normalizedPosition.x / m_HorizontalPer;
            if (dirVec.x < 0f)
            {
                // When x moved down, the view snaps up to the next node only if it is within 0.3
                // of it. Example: 2.7 becomes 3, and 2.6 stays 2.
                this.SetViewPage((int)(index + CHECK_SNAP_RATE), true);
            }
            else if (dirVec.x > 0)
            {
                // When x moved up, 30% past a node is enough to advance. Example: 2.3 becomes 3,
                // and 2.2 stays 2. With no movement at all, no snap starts.
                this.SetViewPage((int)(index + (1f - CHECK_SNAP_RATE)), true);
            }
        }
        else if (this.IsVertical)
        {
            // The vertical index is taken from flipped normalized y here, like
            // UpdatePageIndex.
            index = (1f - this.normalizedPosition.y) / m_VerticalPer;
            if (dirVec.y > 0f)
            {
                // Because of the flip, an increase in y means moving toward lower indices, so the
                // same thresholds apply with the signs reversed.
                this.SetViewPage((int)(index + CHECK_SNAP_RATE), true);
            }
            else if (dirVec.y < 0)
            {
                this.SetViewPage((int)(index + (1f - CHECK_SNAP_RATE)), true);
            }
        }
    }
    /// <summary>
    /// 座標が変化した際のイベント
    /// </summary>
    private void OnChangeScrollValue(Vector2 pos)
    {
        // 自動スクロールロックがかかっている状態ならスクロールを正しい位置に戻させる
        if (this.IsAutoScrollLock)
        {
            // While the lock is set, each change sends the view back to the page top of the
            // current indices, and the indices are not recalculated.
            SnapScrollPosition(false);
            return;
        }
        UpdatePageIndex(pos);
    }

    /// <summary>
    /// スクロール値が切り替わった際の値を通知するコールバックを登録する
    /// </summary>
    /// <param name="callback">値が切り替わったことを通知するコールバック関数</param>
    public void AddChangeScrollValueEvent(System.Action<int, int> callback)
    {
        // Assigning replaces any earlier callback, so only one listener is kept; passing null
        // turns notification off.
        m_OnChangeScrollValueCallBack = callback;
    }
    /// <summary>
    /// スナップのオートスクロールが終了した際の通知を行うコールバックを登録する
    /// </summary>
    /// <param name="callback">スナップが終了した際の通知を行うコールバック関数</param>
    public void AddSnapScrollEndEvent(System.Action<int, int> callback)
    {
        // As with the value callback, the last assignment wins.
        m_OnChangeSnapScrollEndCallBack = callback;
    }
    #endregion イベント管理
}
