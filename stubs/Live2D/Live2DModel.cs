// Stand-in for the Live2D Cubism 2 SDK for Unity core library (namespace live2d): Live2D,
// ALive2DModel and Live2DModelUnity. Written from the game's callers (Live2DModelActor,
// live2d/framework). The .moc binary is not read: a model keeps its textures, matrix, render mode
// and the parameter values that motions write, and draw() shows nothing. The canvas size comes
// from DefaultCanvasWidth/Height, which the start or a test may set.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace live2d
{
	public static class Live2D
	{
		private static bool s_Initialized;

		public static void init()
		{
			s_Initialized = true;
		}

		internal static bool IsInitialized { get { return s_Initialized; } }
	}

	/// <summary>モデルの共通部分: パラメータ値の表。</summary>
	public abstract class ALive2DModel
	{
		private readonly Dictionary<string, float> m_Params = new Dictionary<string, float>();

		internal float GetParam(string id, float defaultValue)
		{
			float v;
			return m_Params.TryGetValue(id, out v) ? v : defaultValue;
		}

		internal void SetParam(string id, float value)
		{
			m_Params[id] = value;
		}
	}

	public class Live2DModelUnity : ALive2DModel
	{
		/// <summary>loadModel で作るモデルのキャンバスの大きさ。</summary>
		public static float DefaultCanvasWidth = 1024f;
		public static float DefaultCanvasHeight = 1024f;

		private readonly float m_CanvasWidth;
		private readonly float m_CanvasHeight;
		private readonly Dictionary<int, Texture2D> m_Textures = new Dictionary<int, Texture2D>();
		private Matrix4x4 m_Matrix = Matrix4x4.identity;
		private int m_RenderMode;
		private bool m_Released;
		private int m_UpdateCount;
		private int m_DrawCount;

		private Live2DModelUnity(float canvasWidth, float canvasHeight)
		{
			m_CanvasWidth = canvasWidth;
			m_CanvasHeight = canvasHeight;
		}

		public static Live2DModelUnity loadModel(byte[] buf)
		{
			if (buf == null || buf.Length == 0)
			{
				throw new ArgumentException("Live2DModelUnity.loadModel: no moc data");
			}
			return new Live2DModelUnity(DefaultCanvasWidth, DefaultCanvasHeight);
		}

		public float getCanvasWidth() { return m_CanvasWidth; }
		public float getCanvasHeight() { return m_CanvasHeight; }

		public void setRenderMode(int mode) { m_RenderMode = mode; }
		public int getRenderMode() { return m_RenderMode; }

		public void setTexture(int no, Texture2D texture)
		{
			m_Textures[no] = texture;
		}

		public void setMatrix(Matrix4x4 matrix)
		{
			m_Matrix = matrix;
		}

		/// <summary>パラメータを描画用に確定する(ここでは数えるだけ)。</summary>
		public void update()
		{
			if (m_Released) return;
			m_UpdateCount++;
		}

		/// <summary>描画: 何も見えない。</summary>
		public void draw()
		{
			if (m_Released) return;
			m_DrawCount++;
		}

		public void releaseModel()
		{
			m_Released = true;
			m_Textures.Clear();
		}
	}
}
