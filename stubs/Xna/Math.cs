// Stands in for XNA 3.1 on this machine: vectors, matrices, rectangles and bounding volumes, computed for real.
using System;


namespace Microsoft.Xna.Framework
{
    public static class MathHelper
    {
        public const float Pi = (float)Math.PI, TwoPi = (float)(Math.PI * 2.0), PiOver4 = (float)(Math.PI / 4.0);

        public static float Clamp(float value, float min, float max)
        {
            value = (value > max) ? max : value;
            return (value < min) ? min : value;
        }

        public static float Lerp(float value1, float value2, float amount)
        {
            return value1 + (value2 - value1) * amount;
        }

        public static float ToDegrees(float radians)
        {
            return radians * (180f / Pi);
        }

        public static float ToRadians(float degrees)
        {
            return degrees * (Pi / 180f);
        }
    }

    public struct Vector2
    {
        public float X, Y;
        public Vector2(float x, float y) { X = x; Y = y; }
        public Vector2(float value) { X = Y = value; }

        public static Vector2 Zero => new Vector2(0f, 0f);
        public static Vector2 One => new Vector2(1f, 1f);
        public static Vector2 UnitY => new Vector2(0f, 1f);

        public float Length()
        {
            return (float)Math.Sqrt(X * X + Y * Y);
        }

        public float LengthSquared()
        {
            return X * X + Y * Y;
        }

        public static float Distance(Vector2 value1, Vector2 value2)
        {
            return (value1 - value2).Length();
        }

        public static float DistanceSquared(Vector2 value1, Vector2 value2)
        {
            return (value1 - value2).LengthSquared();
        }

        public static Vector2 Lerp(Vector2 value1, Vector2 value2, float amount)
        {
            return new Vector2(MathHelper.Lerp(value1.X, value2.X, amount), MathHelper.Lerp(value1.Y, value2.Y, amount));
        }

        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.X + b.X, a.Y + b.Y);
        public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.X - b.X, a.Y - b.Y);
        public static Vector2 operator *(Vector2 v, float s) => new Vector2(v.X * s, v.Y * s);
        public static Vector2 operator *(float s, Vector2 v) => new Vector2(v.X * s, v.Y * s);
        public static Vector2 operator /(Vector2 v, float d) => new Vector2(v.X / d, v.Y / d);
        public static bool operator ==(Vector2 a, Vector2 b) => a.X == b.X && a.Y == b.Y;
        public static bool operator !=(Vector2 a, Vector2 b) => !(a == b);
        public override bool Equals(object o) => o is Vector2 v && this == v;
        public override int GetHashCode() => X.GetHashCode() ^ (Y.GetHashCode() * 397);
    }

    public struct Vector3
    {
        public float X, Y, Z;
        public Vector3(float x, float y, float z) { X = x; Y = y; Z = z; }
        public Vector3(float value) { X = Y = Z = value; }
        public Vector3(Vector2 value, float z) { X = value.X; Y = value.Y; Z = z; }

        public static Vector3 Zero => new Vector3(0f, 0f, 0f);
        public static Vector3 UnitZ => new Vector3(0f, 0f, 1f);
        public static Vector3 Forward => new Vector3(0f, 0f, -1f);

        public float Length()
        {
            return (float)Math.Sqrt(X * X + Y * Y + Z * Z);
        }

        public float LengthSquared()
        {
            return X * X + Y * Y + Z * Z;
        }

        public void Normalize()
        {
            float inverse = 1f / Length();
            X *= inverse;
            Y *= inverse;
            Z *= inverse;
        }

        public static float DistanceSquared(Vector3 value1, Vector3 value2)
        {
            return (value1 - value2).LengthSquared();
        }

        public static float Dot(Vector3 vector1, Vector3 vector2)
        {
            return vector1.X * vector2.X + vector1.Y * vector2.Y + vector1.Z * vector2.Z;
        }

        /// <summary>
        /// Cross is internal here, while XNA's Vector3.Cross is public.
        /// </summary>
        internal static Vector3 Cross(Vector3 vector1, Vector3 vector2)
        {
            return new Vector3(vector1.Y * vector2.Z - vector1.Z * vector2.Y,
                               vector1.Z * vector2.X - vector1.X * vector2.Z,
                               vector1.X * vector2.Y - vector1.Y * vector2.X);
        }

        public static Vector3 Lerp(Vector3 value1, Vector3 value2, float amount)
        {
            return new Vector3(MathHelper.Lerp(value1.X, value2.X, amount), MathHelper.Lerp(value1.Y, value2.Y, amount),
                               MathHelper.Lerp(value1.Z, value2.Z, amount));
        }

        public static Vector3 Add(Vector3 value1, Vector3 value2)
        {
            return value1 + value2;
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static Vector3 operator *(Vector3 v, float s) => new Vector3(v.X * s, v.Y * s, v.Z * s);
        public static bool operator ==(Vector3 a, Vector3 b) => a.X == b.X && a.Y == b.Y && a.Z == b.Z;
        public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);
        public override bool Equals(object o) => o is Vector3 v && this == v;
        public override int GetHashCode() => X.GetHashCode() ^ (Y.GetHashCode() * 397) ^ (Z.GetHashCode() * 7919);
    }

    public struct Vector4
    {
        public float X, Y, Z, W;
        public Vector4(float x, float y, float z, float w) { X = x; Y = y; Z = z; W = w; }
        public Vector4(float value) { X = Y = Z = W = value; }
        public Vector4(Vector3 value, float w) { X = value.X; Y = value.Y; Z = value.Z; W = w; }

        public static Vector4 One => new Vector4(1f, 1f, 1f, 1f);

        public static Vector4 Lerp(Vector4 value1, Vector4 value2, float amount)
        {
            return new Vector4(MathHelper.Lerp(value1.X, value2.X, amount), MathHelper.Lerp(value1.Y, value2.Y, amount),
                               MathHelper.Lerp(value1.Z, value2.Z, amount), MathHelper.Lerp(value1.W, value2.W, amount));
        }

        public static Vector4 operator +(Vector4 a, Vector4 b) => new Vector4(a.X + b.X, a.Y + b.Y, a.Z + b.Z, a.W + b.W);
        public static Vector4 operator -(Vector4 a, Vector4 b) => new Vector4(a.X - b.X, a.Y - b.Y, a.Z - b.Z, a.W - b.W);
        public static Vector4 operator *(Vector4 v, float s) => new Vector4(v.X * s, v.Y * s, v.Z * s, v.W * s);
        public static bool operator ==(Vector4 a, Vector4 b) => a.X == b.X && a.Y == b.Y && a.Z == b.Z && a.W == b.W;
        public static bool operator !=(Vector4 a, Vector4 b) => !(a == b);
        public override bool Equals(object o) => o is Vector4 v && this == v;
        public override int GetHashCode() => X.GetHashCode() ^ (Y.GetHashCode() * 397) ^ (Z.GetHashCode() * 7919) ^ (W.GetHashCode() * 104729);
    }

    public struct Matrix
    {
        public float M11, M12, M13, M14, M21, M22, M23, M24, M31, M32, M33, M34, M41, M42, M43, M44;

        public static Matrix Identity
        {
            get
            {
                Matrix result = new Matrix();
                result.M11 = result.M22 = result.M33 = result.M44 = 1f;
                return result;
            }
        }

        public Vector3 Translation
        {
            get { return new Vector3(M41, M42, M43); }
            set { M41 = value.X; M42 = value.Y; M43 = value.Z; }
        }

        // Roll about Z first, then pitch about X, then yaw about Y (row vectors: left to right).
        public static Matrix CreateFromYawPitchRoll(float yaw, float pitch, float roll)
        {
            return CreateRotationZ(roll) * CreateRotationX(pitch) * CreateRotationY(yaw);
        }

        public static Matrix CreateLookAt(Vector3 cameraPosition, Vector3 cameraTarget, Vector3 cameraUpVector)
        {
            Vector3 zAxis = cameraPosition - cameraTarget;
            zAxis.Normalize();
            Vector3 xAxis = Vector3.Cross(cameraUpVector, zAxis);
            xAxis.Normalize();
            Vector3 yAxis = Vector3.Cross(zAxis, xAxis);

            Matrix result = new Matrix();
            result.M11 = xAxis.X; result.M12 = yAxis.X; result.M13 = zAxis.X;
            result.M21 = xAxis.Y; result.M22 = yAxis.Y; result.M23 = zAxis.Y;
            result.M31 = xAxis.Z; result.M32 = yAxis.Z; result.M33 = zAxis.Z;
            result.M41 = -Vector3.Dot(xAxis, cameraPosition);
            result.M42 = -Vector3.Dot(yAxis, cameraPosition);
            result.M43 = -Vector3.Dot(zAxis, cameraPosition);
            result.M44 = 1f;
            return result;
        }

        // Right-handed: the camera looks down -Z; depth maps near..far to 0..1.
        public static Matrix CreatePerspectiveFieldOfView(float fieldOfView, float aspectRatio, float nearPlaneDistance, float farPlaneDistance)
        {
            // No argument is checked here, whereas XNA throws ArgumentOutOfRangeException when the
            // field of view is outside 0 to pi, a plane distance is not positive, or near is not
            // less than far; near equal to a nonzero far here gives infinite M33 and M43 instead.
            float yScale = 1f / (float)Math.Tan(fieldOfView * 0.5f);
            Matrix result = new Matrix();
            result.M11 = yScale / aspectRatio;
            result.M22 = yScale;
            result.M33 = farPlaneDistance / (nearPlaneDistance - farPlaneDistance);
            result.M34 = -1f;
            result.M43 = nearPlaneDistance * farPlaneDistance / (nearPlaneDistance - farPlaneDistance);
            return result;
        }

        public static Matrix CreateRotationX(float radians)
        {
            float c = (float)Math.Cos(radians), s = (float)Math.Sin(radians);
            Matrix result = Identity;
            result.M22 = c; result.M23 = s;
            result.M32 = -s; result.M33 = c;
            return result;
        }

        public static Matrix CreateRotationY(float radians)
        {
            float c = (float)Math.Cos(radians), s = (float)Math.Sin(radians);
            Matrix result = Identity;
            result.M11 = c; result.M13 = -s;
            result.M31 = s; result.M33 = c;
            return result;
        }

        public static Matrix CreateRotationZ(float radians)
        {
            float c = (float)Math.Cos(radians), s = (float)Math.Sin(radians);
            Matrix result = Identity;
            result.M11 = c; result.M12 = s;
            result.M21 = -s; result.M22 = c;
            return result;
        }

        public static Matrix CreateScale(float scale)
        {
            return CreateScale(scale, scale, scale);
        }

        public static Matrix CreateScale(float xScale, float yScale, float zScale)
        {
            Matrix result = new Matrix();
            result.M11 = xScale;
            result.M22 = yScale;
            result.M33 = zScale;
            result.M44 = 1f;
            return result;
        }

        public static Matrix CreateScale(Vector3 scales)
        {
            return CreateScale(scales.X, scales.Y, scales.Z);
        }

        public static Matrix CreateTranslation(Vector3 position)
        {
            return CreateTranslation(position.X, position.Y, position.Z);
        }

        public static Matrix CreateTranslation(float xPosition, float yPosition, float zPosition)
        {
            Matrix result = Identity;
            result.M41 = xPosition;
            result.M42 = yPosition;
            result.M43 = zPosition;
            return result;
        }

        public static Matrix Multiply(Matrix matrix1, Matrix matrix2)
        {
            Matrix a = matrix1, b = matrix2, r;
            r.M11 = a.M11 * b.M11 + a.M12 * b.M21 + a.M13 * b.M31 + a.M14 * b.M41;
            r.M12 = a.M11 * b.M12 + a.M12 * b.M22 + a.M13 * b.M32 + a.M14 * b.M42;
            r.M13 = a.M11 * b.M13 + a.M12 * b.M23 + a.M13 * b.M33 + a.M14 * b.M43;
            r.M14 = a.M11 * b.M14 + a.M12 * b.M24 + a.M13 * b.M34 + a.M14 * b.M44;
            r.M21 = a.M21 * b.M11 + a.M22 * b.M21 + a.M23 * b.M31 + a.M24 * b.M41;
            r.M22 = a.M21 * b.M12 + a.M22 * b.M22 + a.M23 * b.M32 + a.M24 * b.M42;
            r.M23 = a.M21 * b.M13 + a.M22 * b.M23 + a.M23 * b.M33 + a.M24 * b.M43;
            r.M24 = a.M21 * b.M14 + a.M22 * b.M24 + a.M23 * b.M34 + a.M24 * b.M44;
            r.M31 = a.M31 * b.M11 + a.M32 * b.M21 + a.M33 * b.M31 + a.M34 * b.M41;
            r.M32 = a.M31 * b.M12 + a.M32 * b.M22 + a.M33 * b.M32 + a.M34 * b.M42;
            r.M33 = a.M31 * b.M13 + a.M32 * b.M23 + a.M33 * b.M33 + a.M34 * b.M43;
            r.M34 = a.M31 * b.M14 + a.M32 * b.M24 + a.M33 * b.M34 + a.M34 * b.M44;
            r.M41 = a.M41 * b.M11 + a.M42 * b.M21 + a.M43 * b.M31 + a.M44 * b.M41;
            r.M42 = a.M41 * b.M12 + a.M42 * b.M22 + a.M43 * b.M32 + a.M44 * b.M42;
            r.M43 = a.M41 * b.M13 + a.M42 * b.M23 + a.M43 * b.M33 + a.M44 * b.M43;
            r.M44 = a.M41 * b.M14 + a.M42 * b.M24 + a.M43 * b.M34 + a.M44 * b.M44;
            return r;
        }

        public static Matrix operator *(Matrix matrix1, Matrix matrix2)
        {
            return Multiply(matrix1, matrix2);
        }
    }

    public struct Point { public int X, Y; public Point(int x, int y) { X = x; Y = y; } }

    public struct Rectangle
    {
        public int X, Y, Width, Height;
        public Rectangle(int x, int y, int width, int height) { X = x; Y = y; Width = width; Height = height; }

        public int Left => X;
        public int Right => X + Width;
        public int Top => Y;
        public int Bottom => Y + Height;
        public Point Center => new Point(X + Width / 2, Y + Height / 2);

        // The overlap of the two, or an empty rectangle at the origin when they do not overlap.
        public static Rectangle Intersect(Rectangle value1, Rectangle value2)
        {
            int left = Math.Max(value1.Left, value2.Left);
            int top = Math.Max(value1.Top, value2.Top);
            int right = Math.Min(value1.Right, value2.Right);
            int bottom = Math.Min(value1.Bottom, value2.Bottom);
            if (right > left && bottom > top)
            {
                return new Rectangle(left, top, right - left, bottom - top);
            }
            return new Rectangle(0, 0, 0, 0);
        }
    }

    public enum ContainmentType { Disjoint, Contains, Intersects }

    public struct BoundingSphere { public Vector3 Center; public float Radius; public BoundingSphere(Vector3 center, float radius) { Center = center; Radius = radius; } }

    public class BoundingFrustum
    {
        // Six planes (a, b, c, d) with unit inward normals: a point p is inside when a*p.X + b*p.Y + c*p.Z + d >= 0.
        readonly Vector4[] planes = new Vector4[6];

        // A point p lies inside when its clip coordinates (x, y, z, w) = p * value satisfy -w <= x <= w, -w <= y <= w, 0 <= z <= w.
        public BoundingFrustum(Matrix value)
        {
            Vector4 x = new Vector4(value.M11, value.M21, value.M31, value.M41);
            Vector4 y = new Vector4(value.M12, value.M22, value.M32, value.M42);
            Vector4 z = new Vector4(value.M13, value.M23, value.M33, value.M43);
            Vector4 w = new Vector4(value.M14, value.M24, value.M34, value.M44);
            planes[0] = w + x;
            planes[1] = w - x;
            planes[2] = w + y;
            planes[3] = w - y;
            planes[4] = z;
            planes[5] = w - z;
            for (int i = 0; i < planes.Length; i++)
            {
                Vector4 p = planes[i];
                float length = (float)Math.Sqrt(p.X * p.X + p.Y * p.Y + p.Z * p.Z);
                planes[i] = p * (1f / length);
            }
        }

        public ContainmentType Contains(BoundingSphere sphere)
        {
            bool intersects = false;
            for (int i = 0; i < planes.Length; i++)
            {
                Vector4 p = planes[i];
                float distance = p.X * sphere.Center.X + p.Y * sphere.Center.Y + p.Z * sphere.Center.Z + p.W;
                if (distance < -sphere.Radius)
                {
                    return ContainmentType.Disjoint;
                }
                if (distance < sphere.Radius)
                {
                    intersects = true;
                }
            }
            return intersects ? ContainmentType.Intersects : ContainmentType.Contains;
        }
    }
}
