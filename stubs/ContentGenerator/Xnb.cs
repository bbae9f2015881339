// Stands in for the missing art and the content pipeline that built it: writes one XNB file as
// MonoGame 3.8.1's ContentManager reads it (platform 'd', version 5, uncompressed).
using System;
using System.Collections.Generic;
using System.IO;

namespace ContentGenerator
{
    /// <summary>
    /// One XNB asset: the type readers it names, the primary object and the shared resources.
    /// Readers are registered as they are first written, so the body is buffered until Bytes().
    /// </summary>
    sealed class Xnb
    {
        public const string Ns = "Microsoft.Xna.Framework.Content.";
        public const string Xna = "Microsoft.Xna.Framework";

        readonly List<string> readers = new List<string>();
        readonly List<Action<Xnb>> shared = new List<Action<Xnb>>();
        readonly MemoryStream body = new MemoryStream();

        /// <summary>The body: the primary object, then each shared resource.</summary>
        public readonly BinaryWriter W;

        public Xnb()
        {
            W = new BinaryWriter(body);
        }

        /// <summary>The 1-based index of a type reader, added to the list on first use.</summary>
        public int Reader(string name)
        {
            int i = readers.IndexOf(name);
            if (i < 0)
            {
                readers.Add(name);
                i = readers.Count - 1;
            }
            return i + 1;
        }

        /// <summary>Writes the type-reader index that precedes an object read with ReadObject.</summary>
        public void Type(string reader)
        {
            W.Write7BitEncodedInt(Reader(reader));
        }

        /// <summary>Writes a string read with ReadObject&lt;string&gt;.</summary>
        public void String(string s)
        {
            Type(Ns + "StringReader");
            W.Write(s);
        }

        public void Vector3(Microsoft.Xna.Framework.Vector3 v)
        {
            W.Write(v.X);
            W.Write(v.Y);
            W.Write(v.Z);
        }

        public void Matrix(Microsoft.Xna.Framework.Matrix m)
        {
            float[] f = Microsoft.Xna.Framework.Matrix.ToFloatArray(m);
            foreach (float x in f)
            {
                W.Write(x);
            }
        }

        /// <summary>
        /// Queues a shared resource (written, type index first, after the primary object) and
        /// returns its 1-based reference, which each user of it writes as a 7-bit int.
        /// </summary>
        public int Shared(Action<Xnb> write)
        {
            shared.Add(write);
            return shared.Count;
        }

        /// <summary>The whole file.</summary>
        public byte[] Bytes()
        {
            foreach (Action<Xnb> write in shared)
            {
                write(this);
            }
            MemoryStream head = new MemoryStream();
            BinaryWriter h = new BinaryWriter(head);
            h.Write7BitEncodedInt(readers.Count);
            foreach (string r in readers)
            {
                h.Write(r);
                h.Write(0);
            }
            h.Write7BitEncodedInt(shared.Count);
            h.Write(body.ToArray());
            byte[] content = head.ToArray();

            MemoryStream file = new MemoryStream();
            BinaryWriter f = new BinaryWriter(file);
            f.Write(new[] { (byte)'X', (byte)'N', (byte)'B', (byte)'d', (byte)5, (byte)0 });
            f.Write(10 + content.Length);
            f.Write(content);
            return file.ToArray();
        }
    }
}
