// Stands in for the missing art and the content pipeline that built it: flat-colour textures and
// the Texture2D content of fonts and labels.
using System.IO;

namespace ContentGenerator
{
    static class Textures
    {
        /// <summary>An XNB holding one Texture2D of a single colour.</summary>
        public static byte[] Flat(int width, int height, uint rgba)
        {
            Xnb x = new Xnb();
            Write(x, width, height, Fill(width, height, rgba));
            return x.Bytes();
        }

        /// <summary>RGBA bytes of one colour, given as 0xRRGGBBAA.</summary>
        public static byte[] Fill(int width, int height, uint rgba)
        {
            byte[] p = new byte[width * height * 4];
            for (int i = 0; i < p.Length; i += 4)
            {
                p[i] = (byte)(rgba >> 24);
                p[i + 1] = (byte)(rgba >> 16);
                p[i + 2] = (byte)(rgba >> 8);
                p[i + 3] = (byte)rgba;
            }
            return p;
        }

        /// <summary>Texture2DReader's object: SurfaceFormat.Color, one mip level.</summary>
        public static void Write(Xnb x, int width, int height, byte[] rgba)
        {
            x.Type(Xnb.Ns + "Texture2DReader");
            BinaryWriter w = x.W;
            w.Write(0);
            w.Write(width);
            w.Write(height);
            w.Write(1);
            w.Write(rgba.Length);
            w.Write(rgba);
        }
    }
}
