// Stands in for the missing content pipeline's packing step: content.pak in the layout that
// stubs/EasyPak/PakContentManager.cs documents and reads.
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace ContentGenerator
{
    static class Pak
    {
        /// <summary>"EPAK", the entry count, each entry's name, offset and length, then the XNB bytes.</summary>
        public static byte[] Build(IDictionary<string, byte[]> assets)
        {
            int offset = 8;
            foreach (string name in assets.Keys)
            {
                int n = Encoding.UTF8.GetByteCount(name);
                offset += (n < 128 ? 1 : 2) + n + 8;
            }
            MemoryStream m = new MemoryStream();
            BinaryWriter w = new BinaryWriter(m);
            w.Write(Encoding.ASCII.GetBytes("EPAK"));
            w.Write(assets.Count);
            foreach (KeyValuePair<string, byte[]> a in assets)
            {
                w.Write(a.Key);
                w.Write(offset);
                w.Write(a.Value.Length);
                offset += a.Value.Length;
            }
            foreach (byte[] data in assets.Values)
            {
                w.Write(data);
            }
            return m.ToArray();
        }
    }
}
