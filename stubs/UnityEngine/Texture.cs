// Stand-in for Unity (the host engine, not rebuilt): textures and colours. Texture2D holds real
// pixels, row 0 at the bottom as in Unity, and LoadImage decodes PNG through StbImageSharp.
using System;
using StbImageSharp;

namespace UnityEngine
{
    /// <summary>
    /// Pixels live in a managed array with row 0 at the bottom, so LoadImage flips the decoder's
    /// top-first rows: on a 4-row image, file row 0 lands in array row 3. Colours are four plain
    /// float fields.
    /// </summary>
    public enum TextureWrapMode { Repeat, Clamp }

    public enum FilterMode { Point, Bilinear, Trilinear }

    public class Texture : Object
    {
        public virtual int width { get { return 0; } }
        public virtual int height { get { return 0; } }
    }

    public class Texture2D : Texture
    {
        private int w;
        private int h;
        private Color[] pixels;
        public TextureWrapMode wrapMode = TextureWrapMode.Repeat;
        public FilterMode filterMode = FilterMode.Bilinear;

        public Texture2D(int width, int height)
        {
            w = width;
            h = height;
            pixels = new Color[w * h];
        }

        public override int width { get { return w; } }
        public override int height { get { return h; } }

        /// <summary>Decodes a PNG and takes its size, as Unity does; false when the bytes are no image.</summary>
        public bool LoadImage(byte[] data)
        {
            ImageResult img;
            try
            {
                img = ImageResult.FromMemory(data, ColorComponents.RedGreenBlueAlpha);
            }
            catch (Exception)
            {
                return false;
            }
            w = img.Width;
            h = img.Height;
            pixels = new Color[w * h];
            for (int y = 0; y < h; y++)
            {
                for (int x = 0; x < w; x++)
                {
                    int s = ((h - 1 - y) * w + x) * 4;
                    byte[] d = img.Data;
                    pixels[y * w + x] = new Color(d[s] / 255f, d[s + 1] / 255f, d[s + 2] / 255f, d[s + 3] / 255f);
                }
            }
            return true;
        }

        public Color GetPixel(int x, int y)
        {
            if (wrapMode == TextureWrapMode.Repeat)
            {
                x = ((x % w) + w) % w;
                y = ((y % h) + h) % h;
            }
            else
            {
                x = Math.Clamp(x, 0, w - 1);
                y = Math.Clamp(y, 0, h - 1);
            }
            return pixels[y * w + x];
        }

        public void SetPixel(int x, int y, Color color)
        {
            pixels[y * w + x] = color;
        }

        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            Color[] block = new Color[blockWidth * blockHeight];
            for (int j = 0; j < blockHeight; j++)
            {
                Array.Copy(pixels, (y + j) * w + x, block, j * blockWidth, blockWidth);
            }
            return block;
        }

        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            for (int j = 0; j < blockHeight; j++)
            {
                Array.Copy(colors, j * blockWidth, pixels, (y + j) * w + x, blockWidth);
            }
        }

        /// <summary>
        /// Unity's Apply uploads changed pixels to the graphics card; with no renderer here it does
        /// nothing.
        /// </summary>
        public void Apply()
        {
        }

        /// <summary>Host side: the mean colour, for the start's text picture of the screen.</summary>
        public Color Mean()
        {
            Color sum = new Color(0, 0, 0, 0);
            foreach (Color c in pixels)
            {
                sum = new Color(sum.r + c.r, sum.g + c.g, sum.b + c.b, sum.a + c.a);
            }
            int n = Math.Max(pixels.Length, 1);
            return new Color(sum.r / n, sum.g / n, sum.b / n, sum.a / n);
        }
    }

    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public Color(float r, float g, float b) : this(r, g, b, 1f) { }

        public static Color clear { get { return new Color(0f, 0f, 0f, 0f); } }
        public static Color white { get { return new Color(1f, 1f, 1f, 1f); } }
        public static Color black { get { return new Color(0f, 0f, 0f, 1f); } }

        /// <summary>
        /// Exact float comparison, unlike Unity, whose Color equality lets a tiny difference still
        /// count as equal.
        /// </summary>
        public static bool operator ==(Color x, Color y)
        {
            return x.r == y.r && x.g == y.g && x.b == y.b && x.a == y.a;
        }

        public static bool operator !=(Color x, Color y)
        {
            return !(x == y);
        }

        public override bool Equals(object other)
        {
            return other is Color c && this == c;
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(r, g, b, a);
        }

        public override string ToString()
        {
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, "RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a);
        }
    }
}
