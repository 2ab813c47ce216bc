/*
 * Provides a 2x2 matrix stored as two column vectors, plus scalar and vector helpers for 2D
 * physics. A matrix-vector product sums the columns weighted by the vector's components, and a
 * matrix product applies that column by column. The cross helpers give either the scalar 2D cross
 * product or a perpendicular vector scaled by s.
 */
using Microsoft.Xna.Framework;

namespace Box2D.Physics
{
    public struct Mat22
    {
        /// <summary>
        /// Column1
        /// </summary>
        public Vector2 col1;
        ///<summary>
        ///Column 2
        ///</summary>
        public Vector2 col2;

        /// <summary>
        /// Builds a counter-clockwise rotation for an angle in radians; at pi/2 the columns are
        /// (0,1) and (-1,0), so (1,0) maps to (0,1).
        /// </summary>
        public Mat22(float angle)
        {
            float c = (float)System.Math.Cos(angle), s = (float)System.Math.Sin(angle);
            col1 = new Vector2(c, s);
            col2 = new Vector2(-s, c);
        }

        public Mat22(Vector2 c1, Vector2 c2)
        {
            col1 = c1;
            col2 = c2;
        }

        /// <summary>
        /// For a rotation matrix the transpose equals the inverse.
        /// </summary>
        public Mat22 Transpose()
        {
            return new Mat22(new Vector2(col1.X, col2.X), new Vector2(col1.Y, col2.Y));
        }

        public Mat22 Invert()
        {
            float a = col1.X, b = col2.X, c = col1.Y, d = col2.Y;
            Mat22 B;
            float det = a * d - b * c;
            // A singular matrix comes back unchanged. Otherwise [[a b][c d]] becomes [[d -b][-c
            // a]] divided by det; with a=2, b=c=0 and d=4, det is 8 and the diagonal becomes 0.5
            // and 0.25.
            if (det == 0.0f)
                return this;
            det = 1.0f / det;
            B.col1 = new Vector2(det * d, -det * c);
            B.col2 = new Vector2(-det * b, det * a);
            return B;

        }

        public static Mat22 operator +(Mat22 A, Mat22 B)
        {
            return new Mat22(A.col1 + B.col1, A.col2 + B.col2);
        }

        public static Mat22 operator *(Mat22 A, Mat22 B)
        {
            return new Mat22(A * B.col1, A * B.col2);
        }

        public static Vector2 operator *(Mat22 A, Vector2 v)
        {
            return new Vector2(A.col1.X * v.X + A.col2.X * v.Y,
                         A.col1.Y * v.X + A.col2.Y * v.Y);
        }
    }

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
