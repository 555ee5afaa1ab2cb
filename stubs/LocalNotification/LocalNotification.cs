// Stand-in for the local-notification native plug-in: LocalNotificationInfo,
// LocalNotificationSetting and LocalNotificationUtil. Written from the game's callers
// (LocalPushBase, LifeNotification, LocalPushManager). Nothing reaches the OS: a sent notification
// is kept in LocalNotificationUtil.Scheduled (one per ID, a new one with the same ID replaces the
// old) until it is cancelled.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>通知の中身。</summary>
public class LocalNotificationInfo
{
	public string title;
	public string message;
	public Color32 color;
	public bool sound;
	public bool vibrate;
	public bool light;
	public string licon;

	private int m_Id;

	public void SetID(int id)
	{
		m_Id = id;
	}

	internal int ID { get { return m_Id; } }
}

/// <summary>通知の時刻など。</summary>
public class LocalNotificationSetting
{
	public long delaySecond;
	public long timeoutSecond;
	public bool repeat;
}

public static class LocalNotificationUtil
{
	/// <summary>予約中の通知 1 件。</summary>
	public class ScheduledNotification
	{
		public int ID;
		public LocalNotificationInfo Info;
		public LocalNotificationSetting Setting;
		public DateTime FireTimeUtc;
	}

	/// <summary>予約中の通知(送った順)。</summary>
	public static readonly List<ScheduledNotification> Scheduled = new List<ScheduledNotification>();

	/// <summary>delaySecond 秒後の通知を予約し、その ID を返す。</summary>
	public static int SendNotification(LocalNotificationInfo info, LocalNotificationSetting setting)
	{
		if (info == null) throw new ArgumentNullException("info");
		if (setting == null) throw new ArgumentNullException("setting");
		CancelNotification(info.ID);
		Scheduled.Add(new ScheduledNotification
		{
			ID = info.ID,
			Info = info,
			Setting = setting,
			FireTimeUtc = DateTime.UtcNow.AddSeconds(Math.Max(0L, setting.delaySecond)),
		});
		return info.ID;
	}

	public static void CancelNotification(int id)
	{
		Scheduled.RemoveAll(n => n.ID == id);
	}
}
