/*
 * A timer that remembers a piece index and a callback, and passes the index to that callback when
 * it stops. The wrapping-bomb animator uses it to stagger damage to pieces.
 */
using UnityEngine;

/// <summary>
/// 爆弾が連鎖するときのタイマー.
/// </summary>
public class BombDelayTimer : SimpleTimer
{
    /// <summary>遅延が終了したコールバック.</summary>
    private System.Action<int> m_DelayEndEvent;
    /// <summary>ピースID.</summary>
    private int m_DelayId = -1;

    /// <summary>
    /// 再生.
    /// </summary>
    /// <param name="seconds">再生時間.</param>
    public void Play(int delayId, float seconds, System.Action<int> onDelayEnd)
    {
        m_DelayId = delayId;
        m_DelayEndEvent = onDelayEnd;
        this.Play(seconds);
    }

    /// <summary>
    /// 終了.
    /// </summary>
    public override void Stop()
    {
        base.Stop();

        if (m_DelayEndEvent != null)
        {
            m_DelayEndEvent(m_DelayId);
        }
        // Clearing the callback makes a second Stop call report nothing.
        m_DelayEndEvent = null;
    }

    /// <summary>
    /// キャッシュに戻される.
    /// </summary>
    protected override void Delete()
    {
        base.Delete();
        // Reset on return to the cache, so a reused timer holds no old index or callback.
        m_DelayId = -1;
        m_DelayEndEvent = null;
    }

}
