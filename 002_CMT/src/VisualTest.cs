/*
 * Collects debug shapes in a static list, so any code can add them without a scene reference. The
 * shapes are lines, wire spheres and text entries, and each carries a colour and a live time. The
 * Add methods give each shape a rising ID and return it, or return 0 while Active is false. Delete
 * and ClearAll take shapes off the list. Each shape draws through Unity Gizmos in OnDraw.
 */
using System.Collections.Generic;
using UnityEngine;

public class VisualTest : MonoBehaviour {

	private static List<VisualObject> objects = new List<VisualObject>();
	/// <summary>
	/// The counter is increased before use, so the first ID is 1 and 0 can mean "not added".
	/// </summary>
	private static long id = 0;

	public static bool Active = true;

	private class VisualObject {
		public VisualObject(long ID, float liveTime, Color color) {
			Color = color;
			this.ID = ID;
			LiveTime = liveTime;
		}

		public long ID { private set; get; }
		public float LiveTime { private set; get; }
		public Color Color { private set; get; }
		public bool IsDisplayed { private set; get; }

		public void Update() {
			// The time counts down by the frame delta only while it is not negative, so it stops
			// soon after going below zero.
			if (LiveTime >= 0) {
				LiveTime -= Time.deltaTime;
			}
		}

		public virtual void OnDraw() {
			Gizmos.color = Color;
			// IsDisplayed records that the shape has been drawn at least once.
			IsDisplayed = true;
		}
	}

	private class Line : VisualObject {

		Vector3 start;
		Vector3 end;

		public Line(long ID, float liveTime, Color color, Vector3 start, Vector3 end) : base(ID, liveTime, color) {
			this.start = start;
			this.end = end;
		}

		public override void OnDraw() {
			base.OnDraw();
			Gizmos.DrawLine(start, end);
		}
	}

	private class WireSphere : VisualObject {
		Vector3 pos;
		float radius;

		public WireSphere(long ID, float liveTime, Color color, Vector3 pos, float radius) : base(ID, liveTime, color) {
			this.pos = pos;
			this.radius = radius;
		}

		public override void OnDraw() {
			base.OnDraw();
			Gizmos.DrawWireSphere(pos, radius);
		}
	}

	private class EditorSceneText : VisualObject {
		string text;
		Vector3 pos;
		int size;
		GUIStyle style;
		TextAnchor textAnchor;
		FontStyle fontStyle;

		public EditorSceneText(long ID, string text, float liveTime, Vector3 pos, int size, TextAnchor textAnchor, FontStyle fontStyle, Color color) : base(ID, liveTime, color) {
			this.text = text;
			this.pos = pos;
			this.size = size;
			this.textAnchor = textAnchor;
			this.fontStyle = fontStyle;
		}

		public override void OnDraw() {
			base.OnDraw();
		}
	}

	#region 公開API

	public static long AddLine(Vector3 start, Vector3 end, float liveTime, Color color) {
		if (!Active) {
			return 0;
		}

		id++;
		objects.Add(new Line(id, liveTime, color, start, end));
		return id;
	}

	public static long AddWireSphere(Vector3 pos, float radius, float liveTime, Color color) {
		if (!Active) {
			return 0;
		}

		id++;
		objects.Add(new WireSphere(id, liveTime, color, pos, radius));
		return id;
	}

	public static void AddRectXY(Rect rect, float liveTime, Color color) {
		AddRectXY(rect, liveTime, 1f, color);
	}

	public static void AddRectXY(Rect rect, float liveTime, float centerRadius, Color color) {
		if (!Active) {
			return;
		}

		// rect.position is used as the centre, not the corner. For a rect at (0,0) of size 4×2,
		// the corners are (±2, ±1).
		var halfX = rect.width * 0.5f;
		var halfY = rect.height * 0.5f;
		var leftBottom = new Vector3(rect.position.x - halfX, rect.position.y - halfY, 0);
		var rightBottom = new Vector3(rect.position.x + halfX, rect.position.y - halfY, 0);
		var leftTop = new Vector3(rect.position.x - halfX, rect.position.y + halfY, 0);
		var rightTop = new Vector3(rect.position.x + halfX, rect.position.y + halfY, 0);

		// These repeat the corner points and form the left and right edges. The two lines before
		// them are the bottom and top edges.
		var line1 = new Vector3(rect.position.x - halfX, rect.position.y - halfY, 0);
		var line2 = new Vector3(rect.position.x - halfX, rect.position.y + halfY, 0);
		var line3 = new Vector3(rect.position.x + halfX, rect.position.y - halfY, 0);
		var line4 = new Vector3(rect.position.x + halfX, rect.position.y + halfY, 0);

		// A wire sphere marks the centre. Its radius is 1 in the shorter overload.
		AddWireSphere(rect.position, centerRadius, liveTime, color);
		AddLine(leftBottom, rightBottom, liveTime, color);
		AddLine(leftTop, rightTop, liveTime, color);
		AddLine(line1, line2, liveTime, color);
		AddLine(line3, line4, liveTime, color);
	}

	/// <summary>
	/// 特定の座標にテキストを表示させる
	/// </summary>
	/// <param name="pos">位置</param>
	/// <param name="text">テキスト</param>
	/// <param name="liveTime">滞在時間</param>
	/// <param name="size">文字サイズ</param>
	public static long AddText(Vector3 pos, string text, float liveTime, Color color, FontStyle fontStyle, TextAnchor anchor = TextAnchor.UpperLeft, int size = 10) {
		if (!Active) {
			return 0;
		}

		return 0;
	}

	/// <summary>
	/// 特定の座標にテキストを表示させる
	/// </summary>
	/// <param name="pos">位置</param>
	/// <param name="text">テキスト</param>
	/// <param name="liveTime">滞在時間</param>
	/// <param name="size">文字サイズ</param>
	public static long AddText(Vector3 pos, string text, float liveTime, Color color, int size = 10) {
		if (!Active) {
			return 0;
		}

		return 0;
	}

	/// <summary>
	/// オブジェクトの削除
	/// </summary>
	public static void ClearAll() {
		objects.Clear();
	}

	/// <summary>
	/// IDで指定したオブジェクトを削除
	/// </summary>
	public static void Delete(int id) {
		if (!Active) {
			return;
		}

		// The index is stepped back after a removal, so the element that shifts into slot i is
		// checked too. This removes every shape with that ID.
		for (int i = 0; i < objects.Count; i++) {
			if (objects[i].ID == id) {
				objects.RemoveAt(i);
				i--;
			}
		}
	}

	#endregion
}
