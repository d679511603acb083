/*
 * Rotates points about a centre by an angle in degrees. Set stores the centre and computes the
 * cosine and sine once, and both RotateWorldCoordinates overloads reuse them for each point, so
 * Set must be called first. Until then both factors are zero and every point maps to (0, 0).
 * RotatePoint is a static one-off version that computes its own factors on each call.
 */
using System;
using System.Runtime.InteropServices;

using Base.Drawing;

namespace Base
{


        [ComVisible(false)]
    public class RotationManager
    {
        private double centreX, centreY, cosTheta, sinTheta;
        private double angleInRadians;
        /// <summary>
        /// Angle to rotate by
        /// </summary>
        public float AngleInDegrees = 0;



        public RotationManager()
        {

        }

        public static Base.Drawing.PointF RotatePoint(Base.Drawing.PointF pointToRotate, Base.Drawing.PointF centerPoint, double angleInDegrees)
        {
            // Standard rotation about the centre. For example, point (2, 1) about (1, 1) at 90
            // degrees gives cos 0 and sin 1, so X = 0*1 - 1*0 + 1 = 1 and Y = 1*1 + 0*0 + 1 = 2,
            // giving (1, 2).
            double angleInRadians = angleInDegrees * (Math.PI / 180);
            double cosTheta = Math.Cos(angleInRadians);
            double sinTheta = Math.Sin(angleInRadians);
            return new Base.Drawing.PointF
            {
                X =
                    (float)
                    (cosTheta * (pointToRotate.X - centerPoint.X) -
                    sinTheta * (pointToRotate.Y - centerPoint.Y) + centerPoint.X),
                Y =
                    (float)(sinTheta * (pointToRotate.X - centerPoint.X) + cosTheta * (pointToRotate.Y - centerPoint.Y) +
                    centerPoint.Y)
            };
        }

        public void RotateWorldCoordinates(ref double x, ref double y)
        {
            // The result is narrowed to float before it is stored back into the doubles, so the
            // coordinates keep only single precision.
            float newX = (float)
                    (
                    cosTheta * (x - centreX) -
                sinTheta * (y - centreY) + centreX);
            float newY =
                (float)(
                    sinTheta * (x - centreX) + cosTheta * (y - centreY) +
                centreY);


            x = newX;
            y = newY;
        }

        public void RotateWorldCoordinates(ref int x, ref int y)
        {

            // The cast to int truncates toward zero instead of rounding, so 2.9 becomes 2 and -2.9
            // becomes -2.
            int newX = (int)(
                    cosTheta * (x - centreX) -
                sinTheta * (y - centreY) + centreX);

            int newY =
                (int)(
                    sinTheta * (x - centreX) + cosTheta * (y - centreY) +
                centreY);
            x = newX;
            y = newY;
        }


        public virtual void Set(double centreXin, double centreYin, float angleInDegrees)
        {
           Set(centreXin, centreYin, angleInDegrees, false);
        }

        public virtual void Set(double centreXin, double centreYin, float angleInDegrees, bool reverse)
        {

            // Passing reverse negates the angle, which gives the inverse of the same rotation made
            // without it.
            AngleInDegrees = (reverse == true) ? angleInDegrees*-1f : angleInDegrees;
            centreX = centreXin;
            centreY = centreYin;
            while (AngleInDegrees > 360) AngleInDegrees -= 360;
            while (AngleInDegrees < -360) AngleInDegrees += 360;
            // The loops above keep the stored angle within -360 to 360 inclusive, so 450 becomes
            // 90; the radians and both cached factors are derived from this stored value.
            angleInRadians = AngleInDegrees * (Math.PI / 180);
            cosTheta = Math.Cos(angleInRadians);
            sinTheta = Math.Sin(angleInRadians);
        }

    }
}
