/*
 * Gives the area-delete base a range of 2, two cells each side.
 */
using UnityEngine;

/// <summary>
/// 5x5消しエリア型
/// </summary>
public class AreaLargePieceAnimator : AreaPieceDeleteAnimator
{
    protected override int GetAreaRange
    {
        get
        {
            return 2;
        }
    }
}
