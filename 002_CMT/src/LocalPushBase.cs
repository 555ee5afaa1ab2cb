/*
 * Supplies the default notification content and schedule that push types override. The content
 * uses the product name as title, an empty message, white, and sound, vibration and light on; the
 * schedule is immediate and non-repeating. Both parameter dictionaries are ignored.
 */
using System.Collections.Generic;

/// <summary>
/// ローカルプッシュクラス基底クラス
/// </summary>
public class LocalPushBase
{
	public LocalPushBase()
	{
	}
	
	public virtual LocalNotificationInfo MakeInfo(Dictionary<object, object> param)
	{
		return new LocalNotificationInfo()
		{
			title = UnityEngine.Application.productName,
			message = string.Empty,
			color = new UnityEngine.Color32(255, 255, 255, 255),
			sound = true,
			vibrate = true,
			light = true,
			licon = "notify_icon_large",
		};
	}
	
	public virtual LocalNotificationSetting MakeSetting(Dictionary<object, object> param)
	{	
		return new LocalNotificationSetting()
		{
			delaySecond = 0,
			timeoutSecond = 0,
			repeat = false,
		};
	}
}
