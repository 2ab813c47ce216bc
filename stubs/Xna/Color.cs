// Stands in for XNA 3.1 on this machine: the 3.1 packed colour, in the Graphics namespace.


namespace Microsoft.Xna.Framework.Graphics
{
    public struct Color
    {
        byte r, g, b, a;

        public Color(byte r, byte g, byte b)
        {
            this.r = r; this.g = g; this.b = b; this.a = 255;
        }

        public Color(byte r, byte g, byte b, byte a)
        {
            this.r = r; this.g = g; this.b = b; this.a = a;
        }

        public Color(float r, float g, float b, float a)
        {
            this.r = ToByte(r); this.g = ToByte(g); this.b = ToByte(b); this.a = ToByte(a);
        }

        public Color(Vector3 vector) : this(vector.X, vector.Y, vector.Z, 1f) { }

        public Color(Vector4 vector) : this(vector.X, vector.Y, vector.Z, vector.W) { }

        public Color(Color rgb, byte a)
        {
            this.r = rgb.r; this.g = rgb.g; this.b = rgb.b; this.a = a;
        }

        public Color(Color rgb, float a) : this(rgb, ToByte(a)) { }

        // Clamps to [0, 1] and rounds to the nearest of 256 steps.
        static byte ToByte(float value)
        {
            value = (value > 1f) ? 1f : value;
            value = (value < 0f) ? 0f : value;
            return (byte)(value * 255f + 0.5f);
        }

        public byte R { get { return r; } set { r = value; } }
        public byte G { get { return g; } set { g = value; } }
        public byte B { get { return b; } set { b = value; } }
        public byte A { get { return a; } set { a = value; } }

        public Vector3 ToVector3() => new Vector3(r / 255f, g / 255f, b / 255f);
        public Vector4 ToVector4() => new Vector4(r / 255f, g / 255f, b / 255f, a / 255f);

        /// <summary>
        /// These are the only named colours in this stub, while XNA defines the full set of web
        /// colour names with the same values.
        /// </summary>
        public static Color Black => new Color(0, 0, 0);
        public static Color Blue => new Color(0, 0, 255);
        public static Color CornflowerBlue => new Color(100, 149, 237);
        public static Color DarkGray => new Color(169, 169, 169);
        public static Color Gainsboro => new Color(220, 220, 220);
        public static Color Gray => new Color(128, 128, 128);
        public static Color LightGray => new Color(211, 211, 211);
        public static Color Red => new Color(255, 0, 0);
        public static Color Salmon => new Color(250, 128, 114);
        public static Color White => new Color(255, 255, 255);
        public static Color Yellow => new Color(255, 255, 0);

        /// <summary>
        /// This is private here, while XNA makes PackedValue public, so it serves only equality and
        /// hashing.
        /// </summary>
        uint PackedValue => (uint)(a << 24 | r << 16 | g << 8 | b);

        public static bool operator ==(Color a, Color b) => a.PackedValue == b.PackedValue;
        public static bool operator !=(Color a, Color b) => a.PackedValue != b.PackedValue;
        public override bool Equals(object o) => o is Color c && this == c;
        public override int GetHashCode() => PackedValue.GetHashCode();
    }
}
