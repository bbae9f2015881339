// Stands in for the XNAnimation library's content reader: reads a SkinnedModel out of an XNB file.
//
// XNB reader table entry (the exact type name the XNB must carry):
//     "XNAnimation.Content.SkinnedModelReader, XNAnimation"   (type reader version 0)
// A SkinnedModel .xnb is an ordinary uncompressed XNB whose primary object uses this reader: bytes
// 'X' 'N' 'B' 'd' (DesktopGL), byte 5 (version), byte 0 (flags), int32 whole file size, 7-bit-encoded
// reader count 1, the reader name above as a string, int32 0 (reader version), 7-bit shared resource
// count 0, 7-bit reader index 1 (1-based), then the body.
//
// Body, little-endian; "string" is .NET BinaryWriter.Write(string): 7-bit-encoded byte length + UTF-8;
// "pose" is a bone transform relative to its parent as 10 floats: translation X Y Z, rotation
// quaternion X Y Z W, scale X Y Z (applied as scale, then rotation, then translation).
//     int32   boneCount                 (at most 72, SkinnedEffect.MaxBones)
//     boneCount times:
//         string  name                  (unique; the game looks up e.g. "Head", "L_Hand", "R_Hand")
//         int32   parentIndex           (-1 for a root; otherwise lower than this bone's own index)
//         pose    bindPose              (the inverse bind pose is computed from these)
//     int32   vertexCount
//     vertexCount times, 52 bytes:
//         float x3  position, float x3 normal, float x2 texture coordinate,
//         byte x4   bone indices, float x4 bone weights (summing to 1)
//     int32   indexCount                (a multiple of 3: a triangle list)
//     indexCount times: uint16 vertex index   (front faces wound clockwise, as MonoGame culls by default)
//     int32   clipCount
//     clipCount times:
//         string  name                  (e.g. "Idle"; unique)
//         int64   duration in TimeSpan ticks (100 ns; must be above 0)
//         int32   trackCount            (bones without a track keep their bind pose)
//         trackCount times:
//             int32   boneIndex         (each bone at most once per clip)
//             int32   keyframeCount     (at least 1)
//             keyframeCount times, in ascending time:
//                 int64   time in TimeSpan ticks (0 to duration)
//                 pose    the bone's pose at that time
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace XNAnimation.Content
{
    /// <summary>
    /// Reads a <see cref="SkinnedModel"/> in the layout described at the top of this file.
    /// </summary>
    public class SkinnedModelReader : ContentTypeReader<SkinnedModel>
    {
        protected override SkinnedModel Read(ContentReader input, SkinnedModel existingInstance)
        {
            int boneCount = input.ReadInt32();
            string[] names = new string[boneCount];
            int[] parents = new int[boneCount];
            BonePose[] bindPose = new BonePose[boneCount];
            for (int i = 0; i < boneCount; i++)
            {
                names[i] = input.ReadString();
                parents[i] = input.ReadInt32();
                bindPose[i] = ReadPose(input);
            }

            byte[] vertices = input.ReadBytes(input.ReadInt32() * SkinnedModel.VertexStride);
            ushort[] indices = new ushort[input.ReadInt32()];
            for (int i = 0; i < indices.Length; i++)
            {
                indices[i] = input.ReadUInt16();
            }

            Dictionary<string, AnimationClip> clips = new Dictionary<string, AnimationClip>();
            int clipCount = input.ReadInt32();
            for (int c = 0; c < clipCount; c++)
            {
                string name = input.ReadString();
                TimeSpan duration = TimeSpan.FromTicks(input.ReadInt64());
                Keyframe[][] tracks = new Keyframe[boneCount][];
                int trackCount = input.ReadInt32();
                for (int t = 0; t < trackCount; t++)
                {
                    int bone = input.ReadInt32();
                    tracks[bone] = new Keyframe[input.ReadInt32()];
                    for (int k = 0; k < tracks[bone].Length; k++)
                    {
                        tracks[bone][k].Time = TimeSpan.FromTicks(input.ReadInt64());
                        tracks[bone][k].Pose = ReadPose(input);
                    }
                }

                clips.Add(name, new AnimationClip(duration, tracks));
            }

            IGraphicsDeviceService graphics =
                (IGraphicsDeviceService)input.ContentManager.ServiceProvider.GetService(typeof(IGraphicsDeviceService));
            return new SkinnedModel(new SkinnedModelBoneCollection(names, parents, bindPose),
                new AnimationClipDictionary(clips), vertices, indices, graphics);
        }

        private static BonePose ReadPose(ContentReader input)
        {
            return new BonePose
            {
                Translation = input.ReadVector3(),
                Rotation = input.ReadQuaternion(),
                Scale = input.ReadVector3()
            };
        }
    }
}
