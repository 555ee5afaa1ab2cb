/*
 * A button whose handler returns the app to the title scene.
 */
using UnityEngine;

public class HomeButton : ExclusionButton
{
	public void OnReturnHome()
	{
		TitleSceneUtils.ReturnTitle();
	}
}
