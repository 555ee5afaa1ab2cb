/*
 * Keeps the InfinityPuzzleTop setup unchanged; the override only forwards to the base coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ApiDefine = AppDefine.ApiDefine;

public class InfinityPuzzleTopEvent : InfinityPuzzleTop
{
    protected override IEnumerator OpSetup()
    {
        return base.OpSetup();
    }
}
