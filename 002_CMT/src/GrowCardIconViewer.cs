/*
 * Card icon viewer whose SetSkillLevel override ignores any level passed.
 */
using UnityEngine;

public class GrowCardIconViewer : CardIconViewer
{
    protected override void SetSkillLevel(int level) { }
}
