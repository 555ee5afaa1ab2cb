/*
 * Button whose PrepareTransition returns 56, the ID that TransitionButton opens or changes to
 * according to m_TransitionType.
 */
using UnityEngine;

/// <summary>
/// サポート
/// </summary>
public class SupportButton : TransitionButton
{
    // --------------------------------------------------------------------------------------.
    // Override: TransitionButton
    // --------------------------------------------------------------------------------------.
    /// <summary>
    /// 遷移待機
    /// </summary>
    protected override int PrepareTransition()
    {
        return 56;
    }
}
