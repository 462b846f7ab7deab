// Stand-in for XNA 4.0 (Microsoft.Xna.Framework.Color): packed RGBA colour; multiplication by a colour tints as XNA does.
using System;

namespace Microsoft.Xna.Framework
{
    [Serializable]
    public struct Color : IEquatable<Color>
    {
        public byte R;
        public byte G;
        public byte B;
        public byte A;

        public Color(int r, int g, int b) : this(r, g, b, 255) { }
        public Color(int r, int g, int b, int a)
        {
            R = Clamp(r); G = Clamp(g); B = Clamp(b); A = Clamp(a);
        }
        public Color(float r, float g, float b) : this(r, g, b, 1f) { }
        public Color(float r, float g, float b, float a)
            : this((int)Math.Round(r * 255), (int)Math.Round(g * 255), (int)Math.Round(b * 255), (int)Math.Round(a * 255)) { }

        public Color(Vector3 vector) : this(vector.X, vector.Y, vector.Z) { }

        private static byte Clamp(int v) => (byte)(v < 0 ? 0 : v > 255 ? 255 : v);

        public uint PackedValue
        {
            get { return (uint)(R | (G << 8) | (B << 16) | (A << 24)); }
            set { R = (byte)value; G = (byte)(value >> 8); B = (byte)(value >> 16); A = (byte)(value >> 24); }
        }

        public static Color Transparent => new Color(0, 0, 0, 0);
        public static Color White => new Color(255, 255, 255, 255);
        public static Color Black => new Color(0, 0, 0, 255);
        public static Color Red => new Color(255, 0, 0, 255);
        public static Color Green => new Color(0, 128, 0, 255);
        public static Color Blue => new Color(0, 0, 255, 255);
        public static Color Yellow => new Color(255, 255, 0, 255);
        public static Color LightGray => new Color(211, 211, 211, 255);
        public static Color LightGreen => new Color(144, 238, 144, 255);
        public static Color LightCoral => new Color(240, 128, 128, 255);
        public static Color LightBlue => new Color(173, 216, 230, 255);
        public static Color LightSeaGreen => new Color(32, 178, 170, 255);
        public static Color Gold => new Color(255, 215, 0, 255);
        public static Color ForestGreen => new Color(34, 139, 34, 255);
        public static Color CornflowerBlue => new Color(100, 149, 237, 255);
        public static Color Aqua => new Color(0, 255, 255, 255);

        public Vector3 ToVector3() => new Vector3(R / 255f, G / 255f, B / 255f);

        public static Color operator *(Color c, float s) =>
            new Color((int)(c.R * s), (int)(c.G * s), (int)(c.B * s), (int)(c.A * s));

        public static bool operator ==(Color a, Color b) => a.PackedValue == b.PackedValue;
        public static bool operator !=(Color a, Color b) => a.PackedValue != b.PackedValue;

        public bool Equals(Color other) => this == other;
        public override bool Equals(object obj) => obj is Color c && this == c;
        public override int GetHashCode() => (int)PackedValue;
        public override string ToString() => "{R:" + R + " G:" + G + " B:" + B + " A:" + A + "}";
    }
}
