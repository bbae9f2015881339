// Stands in for the missing art and the content pipeline that built it: placeholder XNAnimation
// SkinnedModels, a box on a small skeleton with named bones and clips.
using System;
using System.Globalization;
using System.IO;
using Microsoft.Xna.Framework;

namespace ContentGenerator
{
    static class Skinned
    {
        /// <summary>
        /// A SkinnedModel (layout in stubs/XNAnimation/Content/SkinnedModelReader.cs): bone 0 "Root" at
        /// the origin carries the whole box; each of bones ("Name" or "Name:x:y:z", its offset from the
        /// root) is a child of it. Every clip lasts one second with two rest keyframes on the root.
        /// </summary>
        public static byte[] Model((Vector3 Min, Vector3 Max) box, string[] bones, string[] clips)
        {
            Xnb x = new Xnb();
            BinaryWriter w = x.W;
            x.Type("XNAnimation.Content.SkinnedModelReader, XNAnimation");
            w.Write(bones.Length + 1);
            w.Write("Root");
            w.Write(-1);
            Pose(x, Vector3.Zero);
            foreach (string bone in bones)
            {
                string[] parts = bone.Split(':');
                w.Write(parts[0]);
                w.Write(0);
                Pose(x, parts.Length < 4 ? Vector3.Zero : new Vector3(
                    float.Parse(parts[1], CultureInfo.InvariantCulture),
                    float.Parse(parts[2], CultureInfo.InvariantCulture),
                    float.Parse(parts[3], CultureInfo.InvariantCulture)));
            }

            w.Write(24);
            foreach (var f in Models.Faces)
            {
                for (int k = 0; k < 4; k++)
                {
                    x.Vector3(Models.Corner(box.Min, box.Max, f, k, out Vector2 uv));
                    x.Vector3(f.N);
                    w.Write(uv.X);
                    w.Write(uv.Y);
                    w.Write(0);
                    w.Write(1f);
                    w.Write(0f);
                    w.Write(0f);
                    w.Write(0f);
                }
            }
            w.Write(Models.BoxIndices.Length);
            foreach (ushort index in Models.BoxIndices)
            {
                w.Write(index);
            }

            w.Write(clips.Length);
            foreach (string clip in clips)
            {
                w.Write(clip);
                w.Write(TimeSpan.TicksPerSecond);
                w.Write(1);
                w.Write(0);
                w.Write(2);
                foreach (long t in new[] { 0, TimeSpan.TicksPerSecond })
                {
                    w.Write(t);
                    Pose(x, Vector3.Zero);
                }
            }
            return x.Bytes();
        }

        /// <summary>A pose: translation, identity rotation, unit scale.</summary>
        static void Pose(Xnb x, Vector3 translation)
        {
            x.Vector3(translation);
            x.Vector3(Vector3.Zero);
            x.W.Write(1f);
            x.Vector3(Vector3.One);
        }
    }
}
