/*
 * Debug panel toggle that shows or hides a parent transform by switching its scale between one and
 * zero on each call; Awake destroys the object as soon as it loads.
 */
using UnityEngine;

public class MapDebugManager : MonoBehaviour
{
    [SerializeField]
    private Transform m_ParentTransform;

    private bool m_IsOpen = false;

    private void Awake()
    {
        Destroy(this.gameObject);
    }


    #region UIEventCallback

    public void OnOpenOrClose()
    {
        if (this.m_ParentTransform == null)
        {
            return;
        }

        this.m_IsOpen = !this.m_IsOpen;
        if (this.m_IsOpen)
        {
            this.m_ParentTransform.localScale = Vector3.one;
        }
        else
        {
            this.m_ParentTransform.localScale = Vector3.zero;
        }
    }

    #endregion
}
