/*
 * Deactivates its own GameObject on Awake, leaving it inactive until re-enabled.
 */
using UnityEngine;

public class EffectCameraManager : MonoBehaviour
{
    void Awake()
    {
        // Start and Update cannot run until something reactivates this object.
        gameObject.SetActive(false);
    }

    void Start()
    {
        
    }

    void Update()
    {
       
    }
}
