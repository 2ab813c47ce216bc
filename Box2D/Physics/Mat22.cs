/*
 * Two-by-two matrix stored as two column vectors, used for 2D rotation. The angle constructor
 * builds a rotation: for angle π/2, col1 is (0, 1) and col2 is (-1, 0), so multiplying by (1, 0)
 * gives (0, 1). Transpose swaps rows and columns, Invert uses the determinant formula, and the
 * matrix product multiplies A by each column of B.
 */
using System;
using Microsoft.Xna.Framework;

namespace Box2D.Physics
{
    public struct Mat22
    {
        public Vector2 col1, col2;

        /// <summary>
        /// Builds a counter-clockwise rotation for an angle in radians; at pi/2 the columns are
        /// (0,1) and (-1,0), so (1,0) maps to (0,1).
        /// </summary>
        public Mat22(float angle)
        {
            float c = (float)Math.Cos(angle), s = (float)Math.Sin(angle);
            this.col1.X = c; this.col2.X = -s;
            this.col1.Y = s; this.col2.Y = c;
        }

        public Mat22(Vector2 c1, Vector2 c2)
        {
            this.col1 = c1;
            this.col2 = c2;
        }

        /// <summary>
        /// For a rotation matrix the transpose equals the inverse.
        /// </summary>
        public Mat22 Transpose()
        {
            return new Mat22(new Vector2(this.col1.X, this.col2.X), new Vector2(this.col1.Y, this.col2.Y));
        }

        public Mat22 Invert()
        {
            float a = this.col1.X, b = this.col2.X, c = this.col1.Y, d = this.col2.Y;
            Mat22 B;
            float det = a * d - b * c;
            // A singular matrix returns itself unchanged rather than an inverse.
            if (det == 0.0f) return this;
            det = 1.0f / det;
            B.col1.X = det * d; B.col2.X = -det * b;
            B.col1.Y = -det * c; B.col2.Y = det * a;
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
            return new Vector2(A.col1.X*v.X + A.col2.X*v.Y, A.col1.Y*v.X + A.col2.Y*v.Y);
        }
    }
}
