// Stands in for the XNAnimation library's skeleton and clip types: SkinnedModelBoneCollection,
// AnimationClipDictionary and AnimationClip, plus the bone pose and keyframe they are built from.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace XNAnimation
{
    /// <summary>
    /// A bone's transform relative to its parent, as translation, rotation and scale.
    /// </summary>
    internal struct BonePose
    {
        public Vector3 Translation;
        public Quaternion Rotation;
        public Vector3 Scale;

        public Matrix ToMatrix()
        {
            return Matrix.CreateScale(Scale) * Matrix.CreateFromQuaternion(Rotation) * Matrix.CreateTranslation(Translation);
        }

        public static BonePose Lerp(BonePose from, BonePose to, float amount)
        {
            return new BonePose
            {
                Translation = Vector3.Lerp(from.Translation, to.Translation, amount),
                Rotation = Quaternion.Slerp(from.Rotation, to.Rotation, amount),
                Scale = Vector3.Lerp(from.Scale, to.Scale, amount)
            };
        }

        /// <summary>
        /// The pose at the given time, interpolated between the two keyframes around it and held at
        /// the first and last keyframe outside them.
        /// </summary>
        public static BonePose Sample(Keyframe[] keyframes, TimeSpan time)
        {
            int i = 0;
            while (i < keyframes.Length - 1 && keyframes[i + 1].Time <= time)
            {
                i++;
            }

            Keyframe from = keyframes[i];
            Keyframe to = keyframes[Math.Min(i + 1, keyframes.Length - 1)];
            if (to.Time <= from.Time)
            {
                return from.Pose;
            }

            float amount = (float)((time - from.Time).Ticks / (double)(to.Time - from.Time).Ticks);
            return Lerp(from.Pose, to.Pose, MathHelper.Clamp(amount, 0f, 1f));
        }
    }

    /// <summary>
    /// One bone's local pose at one time of a clip.
    /// </summary>
    internal struct Keyframe
    {
        public TimeSpan Time;
        public BonePose Pose;
    }

    /// <summary>
    /// The skeleton: named bones with their parent and bind pose, parents before children.
    /// </summary>
    public class SkinnedModelBoneCollection
    {
        private readonly Dictionary<string, int> indices = new Dictionary<string, int>();

        internal readonly int[] Parents;
        internal readonly BonePose[] BindPose;

        /// <summary>
        /// Per bone, the inverse of its absolute (model space) bind transform.
        /// </summary>
        internal readonly Matrix[] InverseBindPose;

        internal SkinnedModelBoneCollection(string[] names, int[] parents, BonePose[] bindPose)
        {
            Parents = parents;
            BindPose = bindPose;
            InverseBindPose = new Matrix[names.Length];

            Matrix[] absolute = new Matrix[names.Length];
            for (int i = 0; i < names.Length; i++)
            {
                indices.Add(names[i], i);
                absolute[i] = bindPose[i].ToMatrix() * (parents[i] < 0 ? Matrix.Identity : absolute[parents[i]]);
                InverseBindPose[i] = Matrix.Invert(absolute[i]);
            }
        }

        public int Count
        {
            get { return Parents.Length; }
        }

        /// <summary>
        /// The index of the named bone; throws KeyNotFoundException for an unknown name.
        /// </summary>
        internal int IndexOf(string name)
        {
            return indices[name];
        }
    }

    /// <summary>
    /// A named animation: per bone, keyframes in time order (null for a bone the clip does not move).
    /// </summary>
    public class AnimationClip
    {
        internal readonly Keyframe[][] Tracks;

        internal AnimationClip(TimeSpan duration, Keyframe[][] tracks)
        {
            Duration = duration;
            Tracks = tracks;
        }

        public TimeSpan Duration { get; private set; }
    }

    /// <summary>
    /// The model's clips by name.
    /// </summary>
    public class AnimationClipDictionary
    {
        private readonly Dictionary<string, AnimationClip> clips;

        internal AnimationClipDictionary(Dictionary<string, AnimationClip> clips)
        {
            this.clips = clips;
        }

        /// <summary>
        /// The named clip; throws KeyNotFoundException for an unknown name.
        /// </summary>
        public AnimationClip this[string name]
        {
            get { return clips[name]; }
        }
    }
}
