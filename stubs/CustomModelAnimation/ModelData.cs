// Stands in for the CustomModelAnimation library's ModelData (the Tag of a rigid-animated Model) and
// ModelAnimationClip, plus the per-bone keyframe tracks a clip is made of.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace CustomModelAnimation
{
    /// <summary>
    /// The animation clips of a rigid-animated model, by name, read by <see cref="ModelDataReader"/>.
    /// Its entries are the model's other Tag data (such as "BoundingBox"), which the game reads from
    /// the Tag of any model with a "Collision" mesh, animated or not.
    /// </summary>
    public class ModelData : Dictionary<string, object>
    {
        internal ModelData(Dictionary<string, ModelAnimationClip> modelAnimationClips,
            Dictionary<string, ModelAnimationClip> rootAnimationClips)
        {
            ModelAnimationClips = modelAnimationClips;
            RootAnimationClips = rootAnimationClips;
        }

        /// <summary>
        /// Clips that move the model's bones, played by <see cref="RigidAnimationPlayer"/>.
        /// </summary>
        public Dictionary<string, ModelAnimationClip> ModelAnimationClips { get; private set; }

        /// <summary>
        /// Clips that move the whole model, played by <see cref="RootAnimationPlayer"/>.
        /// </summary>
        public Dictionary<string, ModelAnimationClip> RootAnimationClips { get; private set; }
    }

    /// <summary>
    /// A clip: its duration and, per animated bone, keyframes in time order.
    /// </summary>
    public class ModelAnimationClip
    {
        internal readonly TimeSpan Duration;
        internal readonly ModelBoneTrack[] Tracks;

        internal ModelAnimationClip(TimeSpan duration, ModelBoneTrack[] tracks)
        {
            Duration = duration;
            Tracks = tracks;
        }
    }

    /// <summary>
    /// One bone's absolute (model space) transform at one time of a clip.
    /// </summary>
    internal struct ModelKeyframe
    {
        public TimeSpan Time;
        public Vector3 Translation;
        public Quaternion Rotation;
        public Vector3 Scale;
    }

    /// <summary>
    /// One bone's keyframes, in time order.
    /// </summary>
    internal class ModelBoneTrack
    {
        public int Bone;
        public ModelKeyframe[] Keyframes;

        /// <summary>
        /// The transform at the given time, interpolated between the two keyframes around it and held
        /// at the first and last keyframe outside them.
        /// </summary>
        public Matrix Sample(TimeSpan time)
        {
            int i = 0;
            while (i < Keyframes.Length - 1 && Keyframes[i + 1].Time <= time)
            {
                i++;
            }

            ModelKeyframe from = Keyframes[i];
            ModelKeyframe to = Keyframes[Math.Min(i + 1, Keyframes.Length - 1)];
            float amount = 0f;
            if (to.Time > from.Time)
            {
                amount = MathHelper.Clamp((float)((time - from.Time).Ticks / (double)(to.Time - from.Time).Ticks), 0f, 1f);
            }

            return Matrix.CreateScale(Vector3.Lerp(from.Scale, to.Scale, amount)) *
                Matrix.CreateFromQuaternion(Quaternion.Slerp(from.Rotation, to.Rotation, amount)) *
                Matrix.CreateTranslation(Vector3.Lerp(from.Translation, to.Translation, amount));
        }
    }
}
