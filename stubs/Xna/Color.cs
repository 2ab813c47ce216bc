// Stands in for XNA 3.1 on this machine: the 3.1 packed colour, in the Graphics namespace.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;


namespace Microsoft.Xna.Framework.Graphics
{
    public struct Color
    {
        public Color(byte r, byte g, byte b) => throw null;
        public Color(byte r, byte g, byte b, byte a) => throw null;
        public Color(float r, float g, float b, float a) => throw null;
        public Color(Vector3 vector) => throw null;
        public Color(Vector4 vector) => throw null;
        public Color(Color rgb, byte a) => throw null;
        public Color(Color rgb, float a) => throw null;
        public byte R { get => throw null; set => throw null; }
        public byte G { get => throw null; set => throw null; }
        public byte B { get => throw null; set => throw null; }
        public byte A { get => throw null; set => throw null; }
        public Vector3 ToVector3() => throw null;
        public Vector4 ToVector4() => throw null;
        public static Color Black => throw null; public static Color Blue => throw null; public static Color CornflowerBlue => throw null;
        public static Color DarkGray => throw null; public static Color Gainsboro => throw null; public static Color Gray => throw null;
        public static Color LightGray => throw null; public static Color Red => throw null; public static Color Salmon => throw null;
        public static Color White => throw null; public static Color Yellow => throw null;
        public static bool operator ==(Color a, Color b) => throw null;
        public static bool operator !=(Color a, Color b) => throw null;
        public override bool Equals(object o) => throw null; public override int GetHashCode() => throw null;
    }
}
