/*
 * Gives this object's canvas the main camera if it lacks one, and only then removes itself.
 */
using UnityEngine;

public class CanvasSearchCamera : MonoBehaviour
{
    void Start()
    {
        Canvas c = this.gameObject.GetComponent<Canvas>();
        if (c == null) { return; }
        if (c.worldCamera != null) { return; }
        c.worldCamera = Camera.main;
        Destroy(this);
    }
}
