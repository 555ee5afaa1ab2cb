/*
 * Blinks a gimmick's countdown number by tinting its NumberViewer. Red stays at 255, while green
 * and blue follow the fold of playRate. Play ignores the call while already playing. Stop sets
 * green and blue back to 255.
 */
using UnityEngine;


/// <summary>
/// 爆弾カウントダウンアニメーション
/// </summary>
public class DeadBombLimitAnimation : AppAnimationBase
{
    // ---------------
    // serializeFields
    // ---------------


    // ギミックが持つ数値ビューワー
    [SerializeField]
    private NumberViewer m_NumberViewer = null;


    // ---------------
    // publicメソッド
    // ---------------

    /// <summary>
    /// 再生
    /// </summary>
    public override void Play(float totalTime, float playSpeed = 1.0f, int loopCount = -1, float delayTime = 0f)
    {
        if (m_IsPlay)
        {
            return;
        }

        base.Play(totalTime, playSpeed, loopCount, delayTime);
    }
        
    // ---------------
    // protectedメソッド
    // ---------------
    /// <summary>
    /// アニメーション制御
    /// </summary>
    protected override void UpdateAnimation(float deltaTime, float playRate)
    {
        if (m_NumberViewer == null)
        {
            return;
        }

        // 色を点滅
        float calcColor = playRate;
        // 裏に戻る場合
        if (playRate < 0.5f)
        {
            // Folds the rate into a V shape. playRate 0.2 gives 0.8, 0.5 gives 0.5, and 0.9 gives
            // 0.9. The number is palest at both ends and reddest at the middle, where green and
            // blue are 127.5.
            calcColor = 1.0f - playRate;
        }

        calcColor *= 255f;

        // 数値ビューワーに色を設定
        m_NumberViewer.SetColor(255, calcColor, calcColor);
    }

    /// <summary>
    /// 中断
    /// </summary>
    public override void Stop()
    {
        if (m_IsPlay == false)
        {
            return;
        }

        // 基底
        base.Stop();

        // 再生しないタイプは、再生中断時に停止位置を整えて即終了
        UpdateAnimation(0, 0); 
    }
}
