/*
 * Angle helpers in degrees: FindAngle gives the direction from origin to target, and
 * NormaliseAngle folds any angle into 0 to 360.
 */
using Microsoft.Xna.Framework;
using Box2D.Physics;

namespace DrasaZo
{

    public class PooMath
    {
        public static float FindAngle (Vector2 origin, Vector2 target)
        {
            float angle = MathHelper.ToDegrees((float)System.Math.Atan((target.X - origin.X) / (origin.Y - target.Y)));

            if (origin.Y >= target.Y)
                angle -= 180.0f;

            return angle;
        }

        /// <summary>
        /// Example: -30 becomes 330, while exactly 360 is left as is.
        /// </summary>
        public static float NormaliseAngle(float angle)
        {
            while (angle < 0)
                angle += 360;

            while (angle > 360)
                angle -= 360;

            return angle;
        }
    }
}
