// Stands in for the missing art, sound, fonts and video and the content pipeline that built them:
// writes placeholder content for every asset in assets.txt into the Content folder given as argument.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;

namespace ContentGenerator
{
    static class Program
    {
        /// <summary>
        /// Usage: ContentGenerator &lt;Content folder&gt;. Sounds, songs and the video become loose XNB
        /// files under the folder; everything else goes into content.pak.
        /// </summary>
        static int Main(string[] args)
        {
            string root = args[0];
            var pak = new SortedDictionary<string, byte[]>(StringComparer.Ordinal);
            foreach (string line in Resource("assets.txt").Split('\n'))
            {
                string[] cols = line.TrimEnd('\r').Split('\t');
                if (cols.Length < 2 || cols[0].StartsWith("#"))
                {
                    continue;
                }
                string kind = cols[0], name = cols[1];
                Dictionary<string, string> p = (cols.Length > 2 ? cols[2] : "")
                    .Split(' ', StringSplitOptions.RemoveEmptyEntries)
                    .ToDictionary(s => s.Substring(0, s.IndexOf('=')), s => s.Substring(s.IndexOf('=') + 1));
                switch (kind)
                {
                    case "texture":
                        int[] size = Numbers(p["size"], 'x');
                        // Each texture is one flat colour at the listed size, where the pipeline
                        // would import and process an image file.
                        pak[name] = Textures.Flat(size[0], size[1], Colour(p["color"]));
                        break;
                    case "font":
                        pak[name] = Font.SpriteFont(p["ttf"], float.Parse(p["px"], CultureInfo.InvariantCulture));
                        break;
                    case "effect":
                        pak[name] = Effect(p);
                        break;
                    case "model":
                        Model(pak, name, p);
                        break;
                    case "skinned":
                        pak[name] = Skinned.Model(Box(p), p["bones"].Split(','), p["clips"].Split(','));
                        break;
                    case "sound":
                        Write(root, name + ".xnb", Media.Sound());
                        break;
                    case "song":
                        Write(root, name + ".ogg", ResourceBytes("silence.ogg"));
                        // Every song is given a fixed length of 60000 ms, whatever the Ogg file
                        // holds, whereas the MonoGame pipeline takes the duration from the audio
                        // it processes.
                        Write(root, name + ".xnb", Media.Song(Path.GetFileName(name) + ".ogg", 60000));
                        break;
                    case "video":
                        int[] frame = Numbers(p["size"], 'x');
                        Write(root, name + ".xnb", Media.Video(frame[0], frame[1], float.Parse(p["seconds"], CultureInfo.InvariantCulture)));
                        break;
                    default:
                        throw new InvalidDataException("unknown asset kind: " + line);
                }
            }
            Write(root, "content.pak", Pak.Build(pak));
            return 0;
        }

        /// <summary>A box model; with label=Text, also its label texture, named after the model plus "_label".</summary>
        static void Model(IDictionary<string, byte[]> pak, string name, Dictionary<string, string> p)
        {
            (Vector3 min, Vector3 max) = Box(p);
            string label = null;
            if (p.TryGetValue("label", out string text))
            {
                int width = 512, height = (int)(width * (max.Y - min.Y) / (max.X - min.X));
                byte[] rgba = new Font("DejaVuSans-Bold.ttf", height * 0.7f).Label(text, width, height, Colour(p["color"] + "FF"), 0x2A1A0AFF);
                Xnb x = new Xnb();
                Textures.Write(x, width, height, rgba);
                pak[name + "_label"] = x.Bytes();
                label = Path.GetFileName(name) + "_label";
            }
            pak[name] = Models.Box(min, max, p["meshes"].Split(','), p["tag"],
                p.TryGetValue("frames", out string frames) ? int.Parse(frames) : 0,
                p.TryGetValue("root", out string root) && root == "yes",
                p.TryGetValue("lift", out string lift) ? float.Parse(lift, CultureInfo.InvariantCulture) : 0, Rgb(p), label);
        }

        static byte[] Effect(Dictionary<string, string> p)
        {
            byte[] mgfx = EffectWriter.Build(Resource(p["vert"]), Resource(p["frag"]), p["rotation"] == "yes");
            Xnb x = new Xnb();
            x.Type(Xnb.Ns + "EffectReader");
            x.W.Write(mgfx.Length);
            x.W.Write(mgfx);
            return x.Bytes();
        }

        /// <summary>box=minX,minY,minZ,maxX,maxY,maxZ</summary>
        static (Vector3, Vector3) Box(Dictionary<string, string> p)
        {
            float[] b = p["box"].Split(',').Select(s => float.Parse(s, CultureInfo.InvariantCulture)).ToArray();
            return (new Vector3(b[0], b[1], b[2]), new Vector3(b[3], b[4], b[5]));
        }

        static int[] Numbers(string s, char separator)
        {
            return s.Split(separator).Select(int.Parse).ToArray();
        }

        /// <summary>RRGGBB or RRGGBBAA as 0xRRGGBBAA.</summary>
        static uint Colour(string hex)
        {
            return uint.Parse(hex.Length == 6 ? hex + "FF" : hex, NumberStyles.HexNumber);
        }

        static Vector3 Rgb(Dictionary<string, string> p)
        {
            uint c = Colour(p.TryGetValue("color", out string hex) ? hex : "A0A0A0");
            return new Vector3((c >> 24) / 255f, (byte)(c >> 16) / 255f, (byte)(c >> 8) / 255f);
        }

        static void Write(string root, string file, byte[] bytes)
        {
            string path = Path.Combine(root, file);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, bytes);
        }

        static byte[] ResourceBytes(string name)
        {
            using Stream s = typeof(Program).Assembly.GetManifestResourceStream(name);
            MemoryStream m = new MemoryStream();
            s.CopyTo(m);
            return m.ToArray();
        }

        static string Resource(string name)
        {
            return System.Text.Encoding.UTF8.GetString(ResourceBytes(name));
        }
    }
}
