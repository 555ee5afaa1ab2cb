/*
 * Keeps a static list of timed debug messages. Add inserts a message at the front, Update counts
 * each one down and drops expired ones, and OnGUI draws the list downward from a start y. Nothing
 * here runs by itself: Update and OnGUI must both be called from outside every frame.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 画面に一定時間だけ出すデバッグ用メッセージ（IPMapDebug が毎フレーム Update と OnGUI を呼ぶ）
/// </summary>
public static class ShowMessage
{
	private const float DEFAULT_LIFE_TIME = 3f;

	private class Message
	{
		public string Text;
		public float RemainTime;
	}

	/// <summary>行の間隔（ピクセル）</summary>
	public static float IntervalSize = 20f;
	public static GUIStyle style = null;
	/// <summary>1行目の矩形（y は OnGUI の startY で置き換える）</summary>
	public static Rect rect = new Rect(0f, 0f, 600f, 20f);

	private static readonly List<Message> s_Messages = new List<Message>();

	/// <summary>メッセージを追加する（新しいものが上に並ぶ）</summary>
	public static void Add(string text, float lifeTime = DEFAULT_LIFE_TIME)
	{
		s_Messages.Insert(0, new Message() { Text = text, RemainTime = lifeTime });
	}

	/// <summary>表示時間を減らし、切れたものを消す</summary>
	public static void Update()
	{
		// The loop runs backward so RemoveAt does not shift entries it has not visited yet.
		// Unscaled time keeps messages expiring while the game is paused or slowed.
		for (int i = s_Messages.Count - 1; i >= 0; --i)
		{
			s_Messages[i].RemainTime -= Time.unscaledDeltaTime;
			if (s_Messages[i].RemainTime <= 0f)
			{
				s_Messages.RemoveAt(i);
			}
		}
	}

	/// <summary>startY から IntervalSize 間隔で1行ずつ描く</summary>
	public static void OnGUI(float startY)
	{
		for (int i = 0; i < s_Messages.Count; ++i)
		{
			// Row i is drawn at startY + IntervalSize * i. With the defaults, the third message (i
			// = 2) sits 40 pixels below startY.
			Rect r = new Rect(rect.x, startY + IntervalSize * i, rect.width, rect.height);
			// A null style falls back to the default GUI skin.
			if (style != null)
			{
				GUI.Label(r, s_Messages[i].Text, style);
			}
			else
			{
				GUI.Label(r, s_Messages[i].Text);
			}
		}
	}
}
