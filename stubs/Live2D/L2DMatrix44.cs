// Stand-in for the Live2D Cubism 2 SDK sample framework's L2DMatrix44 (namespace live2d.framework),
// the base class of the project's L2DModelMatrix and the result of L2DColorConvertUtil. Written from
// those callers: a 4x4 float matrix kept column by column (m[col*4+row], translation in m[12..14]).
// translate/scale set entries; the mult* operations multiply on the right (M = M * X), so the last
// one written acts first on a vector.
using System;
using UnityEngine;

namespace live2d.framework
{
	public class L2DMatrix44
	{
		protected float[] tr = new float[16];

		public L2DMatrix44()
		{
			identity();
		}

		private void identity()
		{
			for (int i = 0; i < 16; i++) tr[i] = (i % 5 == 0) ? 1f : 0f;
		}

		/// <summary>列ごとに並んだ 16 個の値(そのままの配列)。</summary>
		public float[] getArray()
		{
			return tr;
		}

		public float getScaleX() { return tr[0]; }
		public float getScaleY() { return tr[5]; }

		public void translate(float x, float y) { tr[12] = x; tr[13] = y; }
		public void translateX(float x) { tr[12] = x; }
		public void translateY(float y) { tr[13] = y; }
		public void scale(float scaleX, float scaleY) { tr[0] = scaleX; tr[5] = scaleY; }

		/// <summary>M = M * T(x, y, z)</summary>
		public void multTranslate(float x, float y, float z)
		{
			for (int row = 0; row < 4; row++)
			{
				tr[12 + row] += tr[row] * x + tr[4 + row] * y + tr[8 + row] * z;
			}
		}

		/// <summary>M = M * S(x, y, z)</summary>
		public void multScale(float x, float y, float z)
		{
			for (int row = 0; row < 4; row++)
			{
				tr[row] *= x;
				tr[4 + row] *= y;
				tr[8 + row] *= z;
			}
		}

		/// <summary>M = M * R: axis まわりに degrees 度(右手系)。長さ 0 の軸では何もしない。</summary>
		public void multRotate(float degrees, Vector3 axis)
		{
			double len = Math.Sqrt((double)axis.x * axis.x + (double)axis.y * axis.y + (double)axis.z * axis.z);
			if (len < 1e-12) return;
			double x = axis.x / len, y = axis.y / len, z = axis.z / len;
			double rad = degrees * Math.PI / 180.0;
			double c = Math.Cos(rad), s = Math.Sin(rad), t = 1.0 - c;

			// r[col*4+row]
			var r = new float[16];
			r[0] = (float)(t * x * x + c);     r[4] = (float)(t * x * y - s * z); r[8] = (float)(t * x * z + s * y);
			r[1] = (float)(t * x * y + s * z); r[5] = (float)(t * y * y + c);     r[9] = (float)(t * y * z - s * x);
			r[2] = (float)(t * x * z - s * y); r[6] = (float)(t * y * z + s * x); r[10] = (float)(t * z * z + c);
			r[15] = 1f;
			mult(r);
		}

		/// <summary>M = M * B (B も列ごとの 16 個)。</summary>
		protected void mult(float[] b)
		{
			var dst = new float[16];
			for (int col = 0; col < 4; col++)
			{
				for (int row = 0; row < 4; row++)
				{
					float sum = 0f;
					for (int k = 0; k < 4; k++) sum += tr[k * 4 + row] * b[col * 4 + k];
					dst[col * 4 + row] = sum;
				}
			}
			Array.Copy(dst, tr, 16);
		}
	}
}
