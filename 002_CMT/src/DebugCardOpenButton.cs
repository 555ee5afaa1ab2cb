/*
 * Button that destroys its own GameObject on Awake; its click handler is empty.
 */
using UnityEngine;

public class DebugCardOpenButton : ExclusionButton 
{
    protected override void Awake()
    {
        Destroy(gameObject);
    }

    public void OnClick()
    {
    }
}
