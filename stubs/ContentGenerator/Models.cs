// Stands in for the missing art and the content pipeline that built it: placeholder models, a box
// drawn with BasicEffect, with the mesh names and Tag the game's code expects.
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Microsoft.Xna.Framework;

namespace ContentGenerator
{
    static class Models
    {
        /// <summary>
        /// A box model: bone 0 "Root", then one bone and one mesh per name in meshes, all meshes
        /// sharing one vertex and index buffer, each with its own BasicEffect. tag: none | box
        /// (Dictionary with "BoundingBox") | triangles (also "Triangles", the box's 12 faces) | anim
        /// (a CustomModelAnimation ModelData whose "Take 001" lasts frames/30 s, with a root clip when
        /// root is set, and whose mesh bones rise by lift halfway through; with a Collision mesh it also
        /// holds "BoundingBox"). With a label, every face shows
        /// labelTexture (an asset beside the model).
        /// </summary>
        public static byte[] Box(Vector3 min, Vector3 max, string[] meshes, string tag, int frames, bool root,
            float lift, Vector3 color, string labelTexture)
        {
            Xnb x = new Xnb();
            BinaryWriter w = x.W;
            x.Type(Xnb.Ns + "ModelReader");

            // Bones (name, transform), then the hierarchy as 1-based byte references: the root has no
            // parent and every mesh bone as a child.
            int bones = meshes.Length + 1;
            w.Write((uint)bones);
            for (int b = 0; b < bones; b++)
            {
                x.String(b == 0 ? "Root" : meshes[b - 1]);
                x.Matrix(Matrix.Identity);
            }
            w.Write((byte)0);
            w.Write((uint)meshes.Length);
            for (int b = 1; b < bones; b++)
            {
                w.Write((byte)(b + 1));
            }
            for (int b = 1; b < bones; b++)
            {
                w.Write((byte)1);
                w.Write(0u);
            }

            // Meshes: name, bone, bounding sphere, no Tag, one part (vertex offset, vertex count, start
            // index, triangles, no Tag) and its shared vertex buffer, index buffer and effect.
            w.Write(meshes.Length);
            int vertices = x.Shared(VertexBuffer(min, max)), indices = x.Shared(IndexBuffer);
            BoundingSphere sphere = BoundingSphere.CreateFromBoundingBox(new BoundingBox(min, max));
            for (int m = 0; m < meshes.Length; m++)
            {
                x.String(meshes[m]);
                w.Write((byte)(m + 2));
                x.Vector3(sphere.Center);
                w.Write(sphere.Radius);
                w.Write7BitEncodedInt(0);
                w.Write(1);
                w.Write(0);
                w.Write(24);
                w.Write(0);
                w.Write(12);
                w.Write7BitEncodedInt(0);
                w.Write7BitEncodedInt(vertices);
                w.Write7BitEncodedInt(indices);
                w.Write7BitEncodedInt(x.Shared(Effect(color, labelTexture)));
            }
            // The root bone, then the model's Tag.
            w.Write((byte)1);
            if (tag == "anim")
            {
                ModelData(x, bones, frames, root, lift);
                // Entries: the BoundingBox that a model with a "Collision" mesh must carry.
                bool collision = meshes.Contains("Collision");
                w.Write(collision ? 1 : 0);
                if (collision)
                {
                    w.Write("BoundingBox");
                    x.Type(Xnb.Ns + "BoundingBoxReader");
                    x.Vector3(min);
                    x.Vector3(max);
                }
            }
            else if (tag == "box" || tag == "triangles")
            {
                x.Type(Xnb.Ns + "DictionaryReader`2[[System.String, mscorlib],[System.Object, mscorlib]]");
                w.Write(tag == "box" ? 1 : 2);
                x.String("BoundingBox");
                x.Type(Xnb.Ns + "BoundingBoxReader");
                x.Vector3(min);
                x.Vector3(max);
                if (tag == "triangles")
                {
                    x.String("Triangles");
                    Triangles(x, min, max);
                }
            }
            else
            {
                w.Write7BitEncodedInt(0);
            }
            return x.Bytes();
        }

        /// <summary>The six faces: outward normal, and the axis a with b = a × normal.</summary>
        internal static readonly (Vector3 N, Vector3 A)[] Faces =
        {
            (Vector3.Up, Vector3.UnitX), (Vector3.Down, Vector3.UnitX),
            (Vector3.UnitZ, Vector3.UnitX), (-Vector3.UnitZ, -Vector3.UnitX),
            (Vector3.UnitX, -Vector3.UnitZ), (-Vector3.UnitX, Vector3.UnitZ),
        };

        /// <summary>
        /// Corner k (0..3) of a face: -a-b, +a-b, +a+b, -a+b. Triangles (0,1,2) and (0,2,3) then have
        /// Cross(two - zero, one - zero) along the outward normal, which is also XNA's clockwise front face.
        /// </summary>
        internal static Vector3 Corner(Vector3 min, Vector3 max, (Vector3 N, Vector3 A) f, int k, out Vector2 uv)
        {
            Vector3 b = Vector3.Cross(f.A, f.N);
            float sa = k == 1 || k == 2 ? 1 : -1, sb = k >= 2 ? 1 : -1;
            uv = new Vector2((sa + 1) / 2, (sb + 1) / 2);
            Vector3 unit = f.N + f.A * sa + b * sb;
            Vector3 centre = (min + max) / 2, half = (max - min) / 2;
            return centre + unit * half;
        }

        static Action<Xnb> VertexBuffer(Vector3 min, Vector3 max)
        {
            return x =>
            {
                BinaryWriter w = x.W;
                x.Type(Xnb.Ns + "VertexBufferReader");
                x.Reader(Xnb.Ns + "VertexDeclarationReader");
                // VertexPositionNormalTexture: POSITION0, NORMAL0, TEXCOORD0.
                w.Write(32);
                w.Write(3);
                foreach ((int Offset, int Format, int Usage) e in new[] { (0, 2, 0), (12, 2, 3), (24, 1, 2) })
                {
                    w.Write(e.Offset);
                    w.Write(e.Format);
                    w.Write(e.Usage);
                    w.Write(0);
                }
                w.Write(24u);
                foreach (var f in Faces)
                {
                    for (int k = 0; k < 4; k++)
                    {
                        x.Vector3(Corner(min, max, f, k, out Vector2 uv));
                        x.Vector3(f.N);
                        w.Write(uv.X);
                        w.Write(uv.Y);
                    }
                }
            };
        }

        /// <summary>The box's triangle list over the 24 face corners: (0,1,2) and (0,2,3) of each face.</summary>
        internal static readonly ushort[] BoxIndices = Enumerable.Range(0, 36)
            .Select(i => (ushort)(i / 6 * 4 + new[] { 0, 1, 2, 0, 2, 3 }[i % 6])).ToArray();

        static void IndexBuffer(Xnb x)
        {
            x.Type(Xnb.Ns + "IndexBufferReader");
            x.W.Write(true);
            x.W.Write(BoxIndices.Length * 2);
            foreach (ushort index in BoxIndices)
            {
                x.W.Write(index);
            }
        }

        static Action<Xnb> Effect(Vector3 color, string texture)
        {
            return x =>
            {
                x.Type(Xnb.Ns + "BasicEffectReader");
                x.W.Write(texture ?? "");
                x.Vector3(texture == null ? color : Vector3.One);
                x.Vector3(Vector3.Zero);
                x.Vector3(Vector3.Zero);
                x.W.Write(16f);
                x.W.Write(1f);
                x.W.Write(false);
            };
        }

        /// <summary>Triangle.Triangle[]: the box's 12 triangles, fields zero, one, two, normal.</summary>
        static void Triangles(Xnb x, Vector3 min, Vector3 max)
        {
            x.Type(Xnb.Ns + "ArrayReader`1[[Triangle.Triangle, Triangle]]");
            x.Reader(Xnb.Ns + "Vector3Reader");
            x.W.Write(12u);
            foreach (var f in Faces)
            {
                Vector3[] c = new Vector3[4];
                for (int k = 0; k < 4; k++)
                {
                    c[k] = Corner(min, max, f, k, out Vector2 _);
                }
                foreach (int[] t in new[] { new[] { 0, 1, 2 }, new[] { 0, 2, 3 } })
                {
                    x.Type(Xnb.Ns + "ReflectiveReader`1[[Triangle.Triangle, Triangle]]");
                    x.Vector3(c[t[0]]);
                    x.Vector3(c[t[1]]);
                    x.Vector3(c[t[2]]);
                    x.Vector3(f.N);
                }
            }
        }

        /// <summary>
        /// CustomModelAnimation.ModelData (layout in stubs/CustomModelAnimation/ModelDataReader.cs):
        /// "Take 001" holds each mesh bone at rest at 0 and frames/30 s, lifted by lift halfway; the root
        /// clip, if any, holds bone 0 at rest.
        /// </summary>
        static void ModelData(Xnb x, int bones, int frames, bool root, float lift)
        {
            BinaryWriter w = x.W;
            x.Type("CustomModelAnimation.ModelDataReader, CustomModelAnimation");
            long duration = frames * TimeSpan.TicksPerSecond / 30;
            w.Write(1);
            Clip(w, duration, 1, bones, lift);
            w.Write(root ? 1 : 0);
            if (root)
            {
                Clip(w, duration, 0, 1, 0);
            }
        }

        static void Clip(BinaryWriter w, long duration, int firstBone, int endBone, float lift)
        {
            w.Write("Take 001");
            w.Write(duration);
            w.Write(endBone - firstBone);
            for (int b = firstBone; b < endBone; b++)
            {
                w.Write(b);
                w.Write(3);
                foreach (long t in new[] { 0, duration / 2, duration })
                {
                    w.Write(t);
                    foreach (float f in new float[] { 0, t == duration / 2 ? lift : 0, 0, 0, 0, 0, 1, 1, 1, 1 })
                    {
                        w.Write(f);
                    }
                }
            }
        }
    }
}
