/*
 * Uses the base action behaviour with no changes.
 */
using UnityEngine;

public class MapCharacterActionWait : MapCharacterAction
{
	public MapCharacterActionWait()
	{
	}
}
