/*
 * A pot button component that stores the slot index FlowerPotWindow gives it through Init and
 * exposes it read-only as PotIndex.
 */
using UnityEngine;
using UnityEngine.UI;

public class FlowerPotNode : MonoBehaviour
{
    //──────────────────────────────────
    // Private Data
    //──────────────────────────────────

    int m_PotIndex;

    //──────────────────────────────────
    // Accessor
    //──────────────────────────────────
    public int PotIndex
    {
        get { return m_PotIndex; }
    }

    //──────────────────────────────────
    // Function
    //──────────────────────────────────
    public void Init(int index)
    {
        m_PotIndex = index;
    }
}
