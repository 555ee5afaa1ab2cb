/*
 * Stores a canvas kind and an order from the Inspector, and disables its own updates at Start.
 */
using UnityEngine;

public class SortingLayerSetter : MonoBehaviour
{
    [SerializeField]
    private CanvasOrderList.CanvasKind m_Kind = CanvasOrderList.CanvasKind.Back;

    [SerializeField]
    private int m_Order = 0;

    void Start ()
    {
        //SortingLayerはStartで基本決定になるのでこれ以降はupdate不要
        this.enabled = false;
    }
}
