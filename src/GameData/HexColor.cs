/*
 * Colour helpers for the blocks: "RRGGBBAA" (or "RRGGBB") hex to Color, and an HSB colour.
 */
using System.Globalization;
using UnityEngine;

namespace GameData
{
    public static class HexColor
    {
        public static Color HexToColor(string hex)
        {
            // "#FF8000" gives r 255, g 128, b 0, and a 255 by default. Fewer than six digits makes
            // Substring throw, and non-hex digits make Parse throw.
            hex = hex.TrimStart('#');
            byte r = byte.Parse(hex.Substring(0, 2), NumberStyles.HexNumber);
            byte g = byte.Parse(hex.Substring(2, 2), NumberStyles.HexNumber);
            byte b = byte.Parse(hex.Substring(4, 2), NumberStyles.HexNumber);
            // Seven characters still count as no alpha; only eight or more read it.
            byte a = hex.Length >= 8 ? byte.Parse(hex.Substring(6, 2), NumberStyles.HexNumber) : (byte)255;
            // Color32 converts to Color by dividing each byte by 255.
            return new Color32(r, g, b, a);
        }
    }

    /// <summary>
    /// 色相、饱和度、亮度（都在 0..1）
    /// </summary>
    public struct HSBColor
    {
        public float h;
        public float s;
        public float b;
        public float a;

        public HSBColor(float h, float s, float b)
        {
            this.h = h;
            this.s = s;
            this.b = b;
            this.a = 1f;
        }

        /// <summary>
        /// Standard HSV-to-RGB: h 0.5, s 1, b 1 gives sector 3 with f 0, so p 0 and q 1, which is
        /// cyan (0, 1, 1).
        /// </summary>
        public Color ToColor()
        {
            float v = Mathf.Clamp01(this.b);
            float sat = Mathf.Clamp01(this.s);
            // No saturation means a grey of brightness v, with hue ignored.
            if (sat <= 0f)
                return new Color(v, v, v, this.a);
            // Only the fractional part of h counts, so 1.25 becomes 0.25 and -0.25 becomes 0.75.
            float hue = (this.h - Mathf.Floor(this.h)) * 6f;
            int sector = (int)hue;
            float f = hue - sector;
            float p = v * (1f - sat);
            float q = v * (1f - sat * f);
            float t = v * (1f - sat * (1f - f));
            switch (sector)
            {
                case 0: return new Color(v, t, p, this.a);
                case 1: return new Color(q, v, p, this.a);
                case 2: return new Color(p, v, t, this.a);
                case 3: return new Color(p, q, v, this.a);
                case 4: return new Color(t, p, v, this.a);
                // Covers sector 5, and also a 6 that float rounding can give when h is just under
                // a whole number.
                default: return new Color(v, p, q, this.a);
            }
        }
    }
}
