/// <summary>
/// TouchScrollRect の中で、スクロールとタップを分けて受け取る部品 (ScrollButton, ScrollToggle)。
/// </summary>
public interface IScrollTouchObject
{
	void SetTouchScrollRect(TouchScrollRect rect);
	/// <summary>スクロールせずに離したとき</summary>
	void OnClickFromScrollRect();
	/// <summary>ドラッグがスクロールに変わったとき</summary>
	void OnDragFromScrollRect();
}
