/*
 * Builds a 4x4 colour matrix from hue, saturation and lightness by composing rotations, scales and
 * translations on one L2DMatrix44 in a fixed order.
 */
using UnityEngine;

namespace live2d.framework
{
    public class L2DColorConvertUtil
    {
        public L2DColorConvertUtil()
        {
        }

        //----- set color -----
        public static L2DMatrix44 CreateHslMatrix(float hue, float sat, float light)
        {
            Vector3 gray1 = new Vector3(1f, 1f, 1f);
            Vector3 gray2 = new Vector3(1f, 1f, 1f);
            gray2.Normalize();
            L2DMatrix44 dest = new L2DMatrix44();
            dest.multRotate(hue, gray2);
            Vector3 a = new Vector3(1f, 0f, 0f);
            Vector3 v3 = Vector3.Cross(gray1, a);
            v3.Normalize();
            // Vector3.Angle gives about 54.74 degrees here. Negated, converted to radians and back
            // below, it makes the rotations about -54.74 and 54.74 degrees around the normalized
            // (0,1,-1) axis.
            float f1 = -Vector3.Angle(gray1, a) / 180f * 3.1415927f;
            float num;
            // Either branch gives 1 minus the size of sat over 100, so sat 30 and sat -30 both
            // scale the two non-x axes by 0.7.
            if (sat > 0f)
            {
                num = 1f - 0.01f * sat;
            }
            else
            {
                num = 1f + 0.01f * sat;
            }
            dest.multRotate(f1 * 180f / 3.1415927f, v3);
            dest.multScale(1f, num, num);
            dest.multRotate(-f1 * 180f / 3.1415927f, v3);
            float num2 = light * 0.01f;
            // Light 20 gives a scale of 0.8 wrapped in translations by (1,1,1) and back; light -20
            // also gives 0.8, with no translation.
            if (num2 > 0f)
            {
                float f2 = 1f - num2;
                dest.multTranslate(1f, 1f, 1f);
                dest.multScale(f2, f2, f2);
                dest.multTranslate(-1f, -1f, -1f);
            }
            else
            {
                float f2 = 1f + num2;
                dest.multScale(f2, f2, f2);
            }
            return dest;
        }
    }
}
