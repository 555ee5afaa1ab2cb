/*
 * Button whose IsActive override returns the base value unchanged.
 */
using UnityEngine;

public class PuzzleOptionButton : ExclusionButton
{
    //--------------------------------------------------
    // Convenience
    //--------------------------------------------------
    public override bool IsActive
    {
        get
        {
            return base.IsActive;
        }
    }
}
