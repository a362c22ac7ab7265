// Stand-in for the Unity engine's Color (RGBA floats in 0..1) and ColorUtility.
using System;

namespace UnityEngine
{
    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a = 1f) { this.r = r; this.g = g; this.b = b; this.a = a; }

        public static Color white => new Color(1, 1, 1);
        public static Color green => new Color(0, 1, 0);
        public static Color yellow => new Color(1, 0.92156863f, 0.015686275f);
    }

    public static class ColorUtility
    {
        /// <summary>"RRGGBB" hexadecimal of the colour's channels.</summary>
        public static string ToHtmlStringRGB(Color c) => $"{Byte(c.r):X2}{Byte(c.g):X2}{Byte(c.b):X2}";

        static int Byte(float v) => (int)MathF.Round(Math.Clamp(v, 0f, 1f) * 255);
    }
}
