// Stands in for the missing sound, music and video and the content pipeline that built them:
// silent SoundEffects, Songs naming a silent Ogg Vorbis file, and the intro Video.
using System.IO;

namespace ContentGenerator
{
    static class Media
    {
        /// <summary>A SoundEffect of 0.1 s of silence: 16-bit mono PCM at 22050 Hz.</summary>
        public static byte[] Sound()
        {
            const int rate = 22050, bytes = rate / 10 * 2;
            Xnb x = new Xnb();
            BinaryWriter w = x.W;
            x.Type(Xnb.Ns + "SoundEffectReader");
            // WAVEFORMATEX: PCM, 1 channel, rate, bytes per second, block align, bits, extra size.
            w.Write(18);
            w.Write((short)1);
            w.Write((short)1);
            w.Write(rate);
            w.Write(rate * 2);
            w.Write((short)2);
            w.Write((short)16);
            w.Write((short)0);
            w.Write(bytes);
            w.Write(new byte[bytes]);
            w.Write(0);
            w.Write(bytes / 2);
            w.Write(100);
            return x.Bytes();
        }

        /// <summary>A Song whose stream is the file beside it (a path relative to the XNB) of the given length.</summary>
        public static byte[] Song(string file, int milliseconds)
        {
            Xnb x = new Xnb();
            x.Type(Xnb.Ns + "SongReader");
            x.W.Write(file);
            x.Type(Xnb.Ns + "Int32Reader");
            x.W.Write(milliseconds);
            return x.Bytes();
        }

        /// <summary>A Video (layout in stubs/Video/VideoReader.cs): frame size and length, no frames.</summary>
        public static byte[] Video(int width, int height, float seconds)
        {
            Xnb x = new Xnb();
            x.Type("Microsoft.Xna.Framework.Media.VideoReader, Video");
            x.W.Write(width);
            x.W.Write(height);
            x.W.Write((int)(seconds * 1000));
            return x.Bytes();
        }
    }
}
