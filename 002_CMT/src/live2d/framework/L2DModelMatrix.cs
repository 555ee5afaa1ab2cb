/*
 * Extends L2DMatrix44 with the model's unscaled width and height. Positioning methods use them to
 * offset by the model's scaled size, and sizing methods derive a scale from a target size.
 */
using UnityEngine;

namespace live2d.framework
{
	public class L2DModelMatrix : L2DMatrix44
	{
		private float width;
		
		private float height;

		public L2DModelMatrix(float w, float h)
		{
		width = w;
		height = h;
		}

		//----  移動----//
		
		public void  setPosition(float x, float y)
		{
		translate(x,y);
		}
		
		public void  setCenterPosition(float x, float y)
		{
			// Example: width 2 at scale 1.5 is 3 wide, so centring at x 0 passes -1.5.
			float w = width * getScaleX();
			float h = height * getScaleY();
			translate(x - w / 2, y - h / 2);
		}
		
		public void  top(float y)
		{
		setY(y);
		}
		
		public void  bottom(float y)
		{
			float h = height * getScaleY();
			translateY(y-h);
		}
		
		public void  left(float x)
		{
		setX(x);
		}
		
		public void  right(float x)
		{
			float w = width * getScaleX();
			translateX(x-w);
		}
		
		public void  centerX(float x)
		{
			float w = width * getScaleX();
			translateX(x-(w / 2));
		}
		
		public void  centerY(float y)
		{
			float h = height * getScaleY();
			translateY(y - (h / 2));
		}
		
		public void  setX(float x)
		{
		translateX(x);
		}
		
		public void  setY(float y)
		{
		translateY(y);
		}
		
		//----  拡大----//
		
		public void  setHeight(float h)
		{
			// Height 4 set to 2 gives scale(0.5, -0.5). Y is always negated, and a zero stored
			// height makes the division infinite or NaN without throwing.
			float scaleX = h / height;
			float scaleY = -scaleX;
			
			scale(scaleX, scaleY);
		}
		
		public void  setWidth(float w)
		{
			float scaleX = w / width;
			float scaleY = -scaleX;
			
			scale(scaleX, scaleY);
		}
	}
}
