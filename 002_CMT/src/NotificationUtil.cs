/*
 * Writes notifications to the Unity console as orange rich-text log lines, whatever view is
 * requested.
 */
using UnityEngine;

/// <summary>
/// 通知をログに出力する機能.
/// </summary>
public class NotificationUtil 
{
	public enum NotificationView {
		GAME,
		SCENE,
		CONSOLE
	}

	private static  string[] views = {
		"UnityEditor.GameView",
		"UnityEditor.SceneView",
		"UnityEditor.ConsoleWindow"
	};
	public static void ShowNotification(string message, NotificationView view) {
		Debug.Log ("<color=orange>Notification:" + message+"</color>");
	}
}
