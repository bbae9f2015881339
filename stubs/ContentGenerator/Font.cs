// Stands in for the missing art and the content pipeline that built it: sprite fonts (and text
// labels) rasterised from a TrueType font with StbTrueTypeSharp.
using System;
using System.Collections.Generic;
using System.IO;
using StbTrueTypeSharp;

namespace ContentGenerator
{
    /// <summary>A TrueType font at one pixel height.</summary>
    sealed unsafe class Font
    {
        public const string Folder = "/usr/share/fonts/truetype/dejavu/";

        readonly StbTrueType.stbtt_fontinfo info;
        readonly float scale;

        /// <summary>
        /// Baseline below the top of a line, top of the highest glyph to bottom of the lowest, and the
        /// distance between lines (with a fifth of leading, so that menus stacked by LineSpacing breathe).
        /// </summary>
        public readonly int Ascent, Height, LineSpacing;

        public Font(string ttf, float pixelHeight)
        {
            info = StbTrueType.CreateFont(File.ReadAllBytes(Folder + ttf), 0);
            scale = StbTrueType.stbtt_ScaleForPixelHeight(info, pixelHeight);
            int ascent, descent, gap;
            StbTrueType.stbtt_GetFontVMetrics(info, &ascent, &descent, &gap);
            Ascent = (int)Math.Ceiling(ascent * scale);
            Height = (int)Math.Ceiling((ascent - descent) * scale);
            LineSpacing = (int)Math.Ceiling((ascent - descent + gap) * scale * 1.2f);
        }

        /// <summary>
        /// A glyph's coverage bitmap (w × h), its box relative to the pen on the baseline (x0, y0)
        /// and its advance in pixels.
        /// </summary>
        public byte[] Glyph(char c, out int x0, out int y0, out int w, out int h, out float advance)
        {
            int ax, lsb, x1, y1, bx0, by0;
            StbTrueType.stbtt_GetCodepointHMetrics(info, c, &ax, &lsb);
            StbTrueType.stbtt_GetCodepointBitmapBox(info, c, scale, scale, &bx0, &by0, &x1, &y1);
            x0 = bx0;
            y0 = by0;
            w = x1 - bx0;
            h = y1 - by0;
            advance = ax * scale;
            byte[] bitmap = new byte[Math.Max(w * h, 1)];
            fixed (byte* p = bitmap)
            {
                StbTrueType.stbtt_MakeCodepointBitmap(info, p, w, h, w, scale, scale, c);
            }
            return bitmap;
        }

        /// <summary>
        /// A SpriteFont XNB of characters 32..126 with '?' as DefaultCharacter: white glyphs with
        /// premultiplied alpha in one texture, rows packed left to right.
        /// </summary>
        public static byte[] SpriteFont(string ttf, float pixelHeight)
        {
            Font font = new Font(ttf, pixelHeight);
            const int width = 512;
            var bounds = new List<(int X, int Y, int W, int H)>();
            var glyphs = new List<byte[]>();
            var metrics = new List<(int X0, int Y0, float Advance)>();
            int x = 0, y = 0, rowHeight = 0;
            for (char c = ' '; c <= '~'; c++)
            {
                byte[] g = font.Glyph(c, out int x0, out int y0, out int w, out int h, out float advance);
                if (x + w + 1 > width)
                {
                    x = 0;
                    y += rowHeight + 1;
                    rowHeight = 0;
                }
                bounds.Add((x, y, w, h));
                glyphs.Add(g);
                metrics.Add((x0, y0, advance));
                x += w + 1;
                rowHeight = Math.Max(rowHeight, h);
            }
            int height = y + rowHeight + 1;
            byte[] rgba = new byte[width * height * 4];
            for (int i = 0; i < glyphs.Count; i++)
            {
                var b = bounds[i];
                for (int gy = 0; gy < b.H; gy++)
                {
                    for (int gx = 0; gx < b.W; gx++)
                    {
                        byte a = glyphs[i][gy * b.W + gx];
                        int p = ((b.Y + gy) * width + b.X + gx) * 4;
                        rgba[p] = rgba[p + 1] = rgba[p + 2] = rgba[p + 3] = a;
                    }
                }
            }

            Xnb xnb = new Xnb();
            BinaryWriter wr = xnb.W;
            xnb.Type(Xnb.Ns + "SpriteFontReader");
            Textures.Write(xnb, width, height, rgba);
            string rect = "[[" + Xnb.Xna + ".Rectangle, " + Xnb.Xna + "]]";
            xnb.Type(Xnb.Ns + "ListReader`1" + rect);
            xnb.Reader(Xnb.Ns + "RectangleReader");
            wr.Write(bounds.Count);
            foreach (var b in bounds)
            {
                Rect(wr, b.X, b.Y, b.W, b.H);
            }
            xnb.Type(Xnb.Ns + "ListReader`1" + rect);
            wr.Write(bounds.Count);
            for (int i = 0; i < bounds.Count; i++)
            {
                Rect(wr, 0, font.Ascent + metrics[i].Y0, bounds[i].W, font.LineSpacing);
            }
            xnb.Type(Xnb.Ns + "ListReader`1[[System.Char, mscorlib]]");
            xnb.Reader(Xnb.Ns + "CharReader");
            wr.Write(bounds.Count);
            for (char c = ' '; c <= '~'; c++)
            {
                wr.Write(c);
            }
            wr.Write(font.LineSpacing);
            wr.Write(0f);
            xnb.Type(Xnb.Ns + "ListReader`1[[" + Xnb.Xna + ".Vector3, " + Xnb.Xna + "]]");
            xnb.Reader(Xnb.Ns + "Vector3Reader");
            wr.Write(bounds.Count);
            for (int i = 0; i < bounds.Count; i++)
            {
                // Left bearing, glyph width, right bearing: the pen moves by their sum.
                wr.Write((float)metrics[i].X0);
                wr.Write((float)bounds[i].W);
                wr.Write(metrics[i].Advance - metrics[i].X0 - bounds[i].W);
            }
            wr.Write(true);
            wr.Write('?');
            return xnb.Bytes();
        }

        static void Rect(BinaryWriter w, int x, int y, int width, int height)
        {
            w.Write(x);
            w.Write(y);
            w.Write(width);
            w.Write(height);
        }

        /// <summary>RGBA bytes of a width × height background with the text centred on it in ink.</summary>
        public byte[] Label(string text, int width, int height, uint background, uint ink)
        {
            byte[] rgba = Textures.Fill(width, height, background);
            float pen = 0;
            foreach (char c in text)
            {
                Glyph(c, out int _, out int _, out int _, out int _, out float advance);
                pen += advance;
            }
            pen = (width - pen) / 2;
            int baseline = (height - Height) / 2 + Ascent;
            foreach (char c in text)
            {
                byte[] g = Glyph(c, out int x0, out int y0, out int w, out int h, out float advance);
                for (int gy = 0; gy < h; gy++)
                {
                    for (int gx = 0; gx < w; gx++)
                    {
                        int px = (int)pen + x0 + gx, py = baseline + y0 + gy;
                        if (px < 0 || py < 0 || px >= width || py >= height)
                        {
                            continue;
                        }
                        float a = g[gy * w + gx] / 255f;
                        int p = (py * width + px) * 4;
                        for (int k = 0; k < 3; k++)
                        {
                            byte inkK = (byte)(ink >> (24 - 8 * k));
                            rgba[p + k] = (byte)(rgba[p + k] * (1 - a) + inkK * a);
                        }
                    }
                }
                pen += advance;
            }
            return rgba;
        }
    }
}
