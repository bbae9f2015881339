// Stands in for the CustomModelAnimation library's content reader: reads the ModelData that a
// rigid-animated Model carries as its Tag.
//
// XNB reader table entry (the exact type name the Model's XNB must carry, besides the readers the
// model itself needs):
//     "CustomModelAnimation.ModelDataReader, CustomModelAnimation"   (type reader version 0)
// MonoGame's ModelReader reads the Tag last, with ReadObject<object>(): a 7-bit-encoded reader index
// (1-based into the XNB's reader table; 0 means a null Tag) naming this reader, then the body below.
//
// Body, little-endian; "string" is .NET BinaryWriter.Write(string): 7-bit-encoded byte length + UTF-8.
//     int32   modelClipCount            then modelClipCount times: string name, clip   -> ModelAnimationClips
//     int32   rootClipCount             then rootClipCount times:  string name, clip   -> RootAnimationClips
//     int32   entryCount                then entryCount times: string key, ReadObject<object>() value
//                                       -> the ModelData's own entries (e.g. "BoundingBox")
// clip:
//     int64   duration in TimeSpan ticks (100 ns)
//     int32   trackCount
//     trackCount times:
//         int32   boneIndex             (the Model's bone index; each bone at most once per clip)
//         int32   keyframeCount         (at least 1)
//         keyframeCount times, in ascending time:
//             int64   time in TimeSpan ticks
//             float x3 translation, float x4 rotation quaternion X Y Z W, float x3 scale
//
// A keyframe is the bone's absolute (model space) transform, what Model.CopyAbsoluteBoneTransformsTo
// would give, because the game draws each mesh with GetBoneTransforms()[mesh.ParentBone.Index] * world.
// Bones without a track get Identity, so give every bone that carries a mesh a track. A root clip holds
// one track, for bone index 0: the whole model's transform. Frame numbers passed to StartClip are clip
// time * RigidAnimationPlayer.FramesPerSecond (30), so a clip that the game plays up to frame 453 is
// 453 / 30 = 15.1 s long.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Content;

namespace CustomModelAnimation
{
    /// <summary>
    /// Reads a <see cref="ModelData"/> in the layout described at the top of this file.
    /// </summary>
    public class ModelDataReader : ContentTypeReader<ModelData>
    {
        protected override ModelData Read(ContentReader input, ModelData existingInstance)
        {
            Dictionary<string, ModelAnimationClip> modelClips = ReadClips(input);
            Dictionary<string, ModelAnimationClip> rootClips = ReadClips(input);
            ModelData data = new ModelData(modelClips, rootClips);
            int entryCount = input.ReadInt32();
            for (int e = 0; e < entryCount; e++)
            {
                string key = input.ReadString();
                data[key] = input.ReadObject<object>();
            }

            return data;
        }

        private static Dictionary<string, ModelAnimationClip> ReadClips(ContentReader input)
        {
            Dictionary<string, ModelAnimationClip> clips = new Dictionary<string, ModelAnimationClip>();
            int clipCount = input.ReadInt32();
            for (int c = 0; c < clipCount; c++)
            {
                string name = input.ReadString();
                TimeSpan duration = TimeSpan.FromTicks(input.ReadInt64());
                ModelBoneTrack[] tracks = new ModelBoneTrack[input.ReadInt32()];
                for (int t = 0; t < tracks.Length; t++)
                {
                    tracks[t] = new ModelBoneTrack { Bone = input.ReadInt32() };
                    tracks[t].Keyframes = new ModelKeyframe[input.ReadInt32()];
                    for (int k = 0; k < tracks[t].Keyframes.Length; k++)
                    {
                        tracks[t].Keyframes[k] = new ModelKeyframe
                        {
                            Time = TimeSpan.FromTicks(input.ReadInt64()),
                            Translation = input.ReadVector3(),
                            Rotation = input.ReadQuaternion(),
                            Scale = input.ReadVector3()
                        };
                    }
                }

                clips.Add(name, new ModelAnimationClip(duration, tracks));
            }

            return clips;
        }
    }
}
