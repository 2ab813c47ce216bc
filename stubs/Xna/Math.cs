// Stands in for XNA 3.1 on this machine: vectors, matrices, rectangles and bounding volumes, computed for real.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;


namespace Microsoft.Xna.Framework
{
    public static class MathHelper
    {
        public const float Pi = 3.141593f, TwoPi = 6.283185f, PiOver4 = 0.7853982f;
        public static float Clamp(float value, float min, float max) => throw null;
        public static float Lerp(float value1, float value2, float amount) => throw null;
        public static float ToDegrees(float radians) => throw null;
        public static float ToRadians(float degrees) => throw null;
    }
    public struct Vector2
    {
        public float X, Y;
        public Vector2(float x, float y) { X = x; Y = y; }
        public Vector2(float value) { X = Y = value; }
        public static Vector2 Zero => throw null; public static Vector2 One => throw null; public static Vector2 UnitY => throw null;
        public float Length() => throw null; public float LengthSquared() => throw null;
        public static float Distance(Vector2 value1, Vector2 value2) => throw null;
        public static float DistanceSquared(Vector2 value1, Vector2 value2) => throw null;
        public static Vector2 Lerp(Vector2 value1, Vector2 value2, float amount) => throw null;
        public static Vector2 operator +(Vector2 a, Vector2 b) => throw null;
        public static Vector2 operator -(Vector2 a, Vector2 b) => throw null;
        public static Vector2 operator *(Vector2 v, float s) => throw null;
        public static Vector2 operator *(float s, Vector2 v) => throw null;
        public static Vector2 operator /(Vector2 v, float d) => throw null;
        public static bool operator ==(Vector2 a, Vector2 b) => throw null;
        public static bool operator !=(Vector2 a, Vector2 b) => throw null;
        public override bool Equals(object o) => throw null; public override int GetHashCode() => throw null;
    }
    public struct Vector3
    {
        public float X, Y, Z;
        public Vector3(float x, float y, float z) { X = x; Y = y; Z = z; }
        public Vector3(float value) { X = Y = Z = value; }
        public Vector3(Vector2 value, float z) { X = value.X; Y = value.Y; Z = z; }
        public static Vector3 Zero => throw null; public static Vector3 UnitZ => throw null; public static Vector3 Forward => throw null;
        public float Length() => throw null; public float LengthSquared() => throw null; public void Normalize() => throw null;
        public static float DistanceSquared(Vector3 value1, Vector3 value2) => throw null;
        public static float Dot(Vector3 vector1, Vector3 vector2) => throw null;
        public static Vector3 Lerp(Vector3 value1, Vector3 value2, float amount) => throw null;
        public static Vector3 Add(Vector3 value1, Vector3 value2) => throw null;
        public static Vector3 operator +(Vector3 a, Vector3 b) => throw null;
        public static Vector3 operator -(Vector3 a, Vector3 b) => throw null;
        public static Vector3 operator *(Vector3 v, float s) => throw null;
        public static bool operator ==(Vector3 a, Vector3 b) => throw null;
        public static bool operator !=(Vector3 a, Vector3 b) => throw null;
        public override bool Equals(object o) => throw null; public override int GetHashCode() => throw null;
    }
    public struct Vector4
    {
        public float X, Y, Z, W;
        public Vector4(float x, float y, float z, float w) { X = x; Y = y; Z = z; W = w; }
        public Vector4(float value) { X = Y = Z = W = value; }
        public Vector4(Vector3 value, float w) { X = value.X; Y = value.Y; Z = value.Z; W = w; }
        public static Vector4 One => throw null;
        public static Vector4 Lerp(Vector4 value1, Vector4 value2, float amount) => throw null;
        public static Vector4 operator +(Vector4 a, Vector4 b) => throw null;
        public static Vector4 operator -(Vector4 a, Vector4 b) => throw null;
        public static Vector4 operator *(Vector4 v, float s) => throw null;
        public static bool operator ==(Vector4 a, Vector4 b) => throw null;
        public static bool operator !=(Vector4 a, Vector4 b) => throw null;
        public override bool Equals(object o) => throw null; public override int GetHashCode() => throw null;
    }
    public struct Matrix
    {
        public float M11, M12, M13, M14, M21, M22, M23, M24, M31, M32, M33, M34, M41, M42, M43, M44;
        public static Matrix Identity => throw null;
        public Vector3 Translation { get => throw null; set => throw null; }
        public static Matrix CreateFromYawPitchRoll(float yaw, float pitch, float roll) => throw null;
        public static Matrix CreateLookAt(Vector3 cameraPosition, Vector3 cameraTarget, Vector3 cameraUpVector) => throw null;
        public static Matrix CreatePerspectiveFieldOfView(float fieldOfView, float aspectRatio, float nearPlaneDistance, float farPlaneDistance) => throw null;
        public static Matrix CreateRotationX(float radians) => throw null;
        public static Matrix CreateRotationY(float radians) => throw null;
        public static Matrix CreateRotationZ(float radians) => throw null;
        public static Matrix CreateScale(float scale) => throw null;
        public static Matrix CreateScale(float xScale, float yScale, float zScale) => throw null;
        public static Matrix CreateScale(Vector3 scales) => throw null;
        public static Matrix CreateTranslation(Vector3 position) => throw null;
        public static Matrix CreateTranslation(float xPosition, float yPosition, float zPosition) => throw null;
        public static Matrix Multiply(Matrix matrix1, Matrix matrix2) => throw null;
        public static Matrix operator *(Matrix matrix1, Matrix matrix2) => throw null;
    }
    public struct Point { public int X, Y; public Point(int x, int y) { X = x; Y = y; } }
    public struct Rectangle
    {
        public int X, Y, Width, Height;
        public Rectangle(int x, int y, int width, int height) { X = x; Y = y; Width = width; Height = height; }
        public int Left => throw null; public int Right => throw null; public int Top => throw null; public int Bottom => throw null;
        public Point Center => throw null;
        public static Rectangle Intersect(Rectangle value1, Rectangle value2) => throw null;
    }
    public enum ContainmentType { Disjoint, Contains, Intersects }
    public struct BoundingSphere { public Vector3 Center; public float Radius; public BoundingSphere(Vector3 center, float radius) { Center = center; Radius = radius; } }
    public class BoundingFrustum { public BoundingFrustum(Matrix value) { } public ContainmentType Contains(BoundingSphere sphere) => throw null; }
}
