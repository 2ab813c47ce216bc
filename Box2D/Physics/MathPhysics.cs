/*
 * Provides scalar and vector helpers for 2D physics beside Mat22. The cross helpers give either the
 * scalar 2D cross product or a perpendicular vector scaled by s.
 */
using Microsoft.Xna.Framework;

namespace Box2D.Physics
{
    public struct MathPhysics
    {
        public static float Dot(Vector2 a, Vector2 b)
        {
            return a.X * b.X + a.Y * b.Y;
        }

        public static float Cross(Vector2 a, Vector2 b)
        {
            return (a.X * b.Y) - (a.Y * b.X);
        }

        /// <summary>
        /// Turns a clockwise by 90 degrees and scales it by s; the overload below, with s first,
        /// turns it counter-clockwise instead.
        /// </summary>
        public static Vector2 Cross(Vector2 a, float s)
        {
            return new Vector2(s * a.Y, -s * a.X);
        }

        public static Vector2 Cross(float s, Vector2 a)
        {
            return new Vector2(-s * a.Y, s * a.X);
        }

        public static float Abs(float a)
        {
            return (a > 0.0f) ? a : -a;
        }

        public static Vector2 Abs(Vector2 a)
        {
            return new Vector2(System.Math.Abs(a.X), System.Math.Abs(a.Y));
        }

        public static Mat22 Abs(Mat22 A)
        {
            return new Mat22(MathPhysics.Abs(A.col1), MathPhysics.Abs(A.col2));
        }

        public static float Sign(float X)
        {
            // Zero counts as positive and gives 1.
            return (X < 0.0f) ? -1.0f : 1.0f;
        }

        public static float Min(float a, float b)
        {
            return (a < b) ? a : b;
        }

        public static float Max(float a, float b)
        {
            return (a > b) ? a : b;
        }

        public static float Clamp(float a, float low, float high)
        {
            // If low exceeds high the result is low; Clamp(5,0,3) gives Max(0,3) = 3.
            return MathPhysics.Max(low, MathPhysics.Min(a, high));
        }
    }
}
