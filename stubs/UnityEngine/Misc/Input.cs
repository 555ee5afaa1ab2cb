// Stand-in for the Unity engine: Input (touches, mouse, keys, gyroscope), Touch, TouchPhase and KeyCode.
// There is no device: the host (Start/ or a test) sets what is held with SetMouse, SetKey and SetTouches, and the
// frame loop turns that into each frame's state (Down/Up on the frame it changes). As on a phone, the first
// touch also drives mouse button 0 and the mouse position.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
	public enum KeyCode { None = 0, Escape = 27, O = 111, U = 117, LeftControl = 306 }

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}

	public class Gyroscope
	{
		internal Gyroscope() { }
		public bool enabled { get; set; }
		/// <summary>The device's attitude (host setting; no device here, so it stays level).</summary>
		public Quaternion attitude { get; set; } = Quaternion.identity;
	}

	public static class Input
	{
		private static readonly HashSet<KeyCode> s_Keys = new HashSet<KeyCode>();
		private static HashSet<KeyCode> s_KeysNow = new HashSet<KeyCode>(), s_KeysBefore = new HashSet<KeyCode>();
		private static readonly bool[] s_Mouse = new bool[3];
		private static bool[] s_MouseNow = new bool[3], s_MouseBefore = new bool[3];
		private static Vector3 s_MousePos, s_MousePosNow;
		private static List<Touch> s_Touches = new List<Touch>();
		private static Touch[] s_TouchesNow = new Touch[0];
		private static Gyroscope s_Gyro = new Gyroscope();

		// ---- host settings: what is held from the next frame on ------------------------------------
		public static void SetMouse(Vector3 position, bool buttonHeld) { s_MousePos = position; s_Mouse[0] = buttonHeld; }
		public static void SetMouseButton(int button, bool held) { s_Mouse[button] = held; }
		public static void SetKey(KeyCode key, bool held) { if (held) s_Keys.Add(key); else s_Keys.Remove(key); }
		/// <summary>The touches of the next frame; after it, Began and Moved touches stay Stationary and Ended ones go.</summary>
		public static void SetTouches(params Touch[] touches) { s_Touches = new List<Touch>(touches ?? new Touch[0]); }

		// ---- what the game reads ---------------------------------------------------------------
		public static Vector3 mousePosition { get { return s_MousePosNow; } }
		public static bool GetMouseButton(int button) { return s_MouseNow[button]; }
		public static bool GetMouseButtonDown(int button) { return s_MouseNow[button] && !s_MouseBefore[button]; }
		public static bool GetMouseButtonUp(int button) { return !s_MouseNow[button] && s_MouseBefore[button]; }
		public static bool GetKey(KeyCode key) { return s_KeysNow.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return s_KeysNow.Contains(key) && !s_KeysBefore.Contains(key); }
		public static int touchCount { get { return s_TouchesNow.Length; } }
		public static Touch[] touches { get { return (Touch[])s_TouchesNow.Clone(); } }
		public static Touch GetTouch(int index)
		{
			if (index < 0 || index >= s_TouchesNow.Length) throw new ArgumentException("Index out of bounds.");
			return s_TouchesNow[index];
		}
		public static Gyroscope gyro { get { return s_Gyro; } }

		internal static void NextFrame()
		{
			s_TouchesNow = s_Touches.ToArray();
			s_Touches.RemoveAll(t => t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled);
			for (int i = 0; i < s_Touches.Count; i++) { Touch t = s_Touches[i]; t.phase = TouchPhase.Stationary; s_Touches[i] = t; }

			s_MouseBefore = s_MouseNow;
			s_MouseNow = (bool[])s_Mouse.Clone();
			s_MousePosNow = s_MousePos;
			if (s_TouchesNow.Length > 0)
			{
				TouchPhase p = s_TouchesNow[0].phase;
				s_MouseNow[0] = p != TouchPhase.Ended && p != TouchPhase.Canceled;
				s_MousePosNow = s_TouchesNow[0].position;
			}
			s_KeysBefore = s_KeysNow;
			s_KeysNow = new HashSet<KeyCode>(s_Keys);
		}

		internal static void ResetState()
		{
			s_Keys.Clear(); s_KeysNow.Clear(); s_KeysBefore.Clear();
			Array.Clear(s_Mouse, 0, 3); s_MouseNow = new bool[3]; s_MouseBefore = new bool[3];
			s_MousePos = s_MousePosNow = Vector3.zero;
			s_Touches.Clear(); s_TouchesNow = new Touch[0];
			s_Gyro = new Gyroscope();
		}
	}
}
