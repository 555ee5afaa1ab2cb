/// <summary>
/// コールバックが張った対象のPopupWebWindow
/// OnCloseAnimationEnd時にコールバック関数が呼ぶ
/// </summary>
public class PopupWithOnCloseCallback : PopupWindowBase/*基本構造*/
{
    protected NoParameterDel OnCloseCallback;

    /// <summary>
    /// OnCloseCallbackを追加する.
    /// </summary>
    public void SetOnClose(NoParameterDel callback)
    {
        // Holds a single callback. A later call replaces the earlier one instead of adding to it.
        OnCloseCallback = callback;
    }
    /// <summary>
    /// CallCallbackを呼び出す.
    /// </summary>
    protected override void OnCloseAnimationEnd()
    {
        base.OnCloseAnimationEnd();

        // Base close handling finishes first, and a null callback is skipped.
        if (OnCloseCallback != null)
        {
            OnCloseCallback();
        }
    }
}
