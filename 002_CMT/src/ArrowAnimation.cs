/*
 * Declares an animation component that adds nothing to the MecanimAnimation base it inherits.
 */
using UnityEngine;

public class ArrowAnimation : MecanimAnimation {
}
