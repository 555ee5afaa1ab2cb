/*
 * Button whose PrepareTransition returns 44, the ID that TransitionButton opens or changes to
 * according to m_TransitionType.
 */
using UnityEngine;

/// <summary>
/// プロフィールポタン。
/// </summary>
public class ProfileButton : TransitionButton
{
    // --------------------------------------------------------------------------------------.
    // Override: TransitionButton
    // --------------------------------------------------------------------------------------.
    /// <summary>
    /// 遷移待機
    /// </summary>
    protected override int PrepareTransition()
    {
        return 44;
    }
}
