/*
 * Adds nothing to MecanimAnimation; all behaviour comes from the base class.
 */
using UnityEngine;

public class AdvClearPlateAnimation : MecanimAnimation
{
}
