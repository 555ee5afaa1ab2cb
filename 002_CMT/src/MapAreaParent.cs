/*
 * Holds a transform and a world id as plain public fields for other code to read.
 */
using UnityEngine;

public class MapAreaParent : MonoBehaviour
{
    public Transform parent;
    public int worldId;
}
