/*
 * Button that opens the main menu popup through MainMenuWindow.Open.
 */
using UnityEngine;

public class MainMenuButton : ExclusionButton
{
    public void OnMainMenu()
    {
        MainMenuWindow.Open();
    }
}
