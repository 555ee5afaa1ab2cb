using UnityEngine;

/// <summary>
/// コールバック付き自動消滅ウィンドウ
/// 
///		ポップウィンドウが表示された状態
///		↓
///		一定の時間経過していたら
///		↓
///		自動でウィンドウが消滅する
/// </summary>
public class AutoCloseWindowBase : AnimationEndCallBackWindowBase
{
	/// <summary>
	/// タイマー
	/// </summary>
	private SimpleTimer m_CloseTimer;

    /// <summary>
    /// 自動で閉じるまでの時間
    /// </summary>
    [SerializeField]
    private float m_AutoCloseTime = 1.0f;

    #region end-call
    /// <summary>
    /// 開くモーション終了時
    /// </summary>
    protected override void OnOpenAnimationEnd()
    {
        base.OnOpenAnimationEnd();

		// タイマーの開始
		if (m_CloseTimer == null)
		{
			m_CloseTimer = new SimpleTimer();
			m_CloseTimer.OnStopEvent = OnStageStart;
            m_CloseTimer.Play(m_AutoCloseTime);
		}
	}

    /// <summary>
    /// 自動で閉じるまでの時間
    /// </summary>
	protected void SetAutoCloseSec(float sec)
	{
		// Takes effect only if called before the first open animation ends.
		m_AutoCloseTime = sec;
	}

	/// <summary>
	/// ステージスタートでウィンドウクローズ
	/// </summary>
	private void OnStageStart()
	{
		if (SingletonMonoBehaviour<PopupWindowManager>.IsExist)
		{
			// Closes whichever window the manager targets, which is not necessarily this one.
			SingletonMonoBehaviour<PopupWindowManager>.GetInstance().CloseWindow();
		}
	}
	#endregion
}
