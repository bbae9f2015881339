// Stands in for the XNAnimation library's AnimationController and PlaybackMode: plays one clip of a
// SkinnedModel's skeleton, cross-fading from the pose it had when the clip was started.
using System;
using Microsoft.Xna.Framework;

namespace XNAnimation.Controllers
{
    public enum PlaybackMode
    {
        Forward,
        Backward
    }

    /// <summary>
    /// Plays an AnimationClip on a skeleton and gives the resulting bone transforms.
    /// </summary>
    public class AnimationController
    {
        private readonly SkinnedModelBoneCollection bones;
        private readonly BonePose[] pose;
        private readonly BonePose[] fadeFrom;
        private readonly Matrix[] absolute;
        private readonly Matrix[] skinned;
        private AnimationClip clip;
        private TimeSpan fadeTime;
        private TimeSpan fadeElapsed;

        /// <summary>
        /// Starts in the bind pose, with Speed 1, looping, forward.
        /// </summary>
        public AnimationController(SkinnedModelBoneCollection skeleton)
        {
            bones = skeleton;
            pose = (BonePose[])skeleton.BindPose.Clone();
            fadeFrom = new BonePose[skeleton.Count];
            absolute = new Matrix[skeleton.Count];
            skinned = new Matrix[skeleton.Count];
            Speed = 1f;
            LoopEnabled = true;
            UpdateTransforms(Matrix.Identity);
        }

        /// <summary>
        /// Clip seconds played per real second.
        /// </summary>
        public float Speed { get; set; }

        public bool LoopEnabled { get; set; }

        public PlaybackMode PlaybackMode { get; set; }

        /// <summary>
        /// True once a clip that does not loop has reached its end (its start when playing backward).
        /// </summary>
        public bool HasFinished { get; private set; }

        /// <summary>
        /// True from CrossFade until a clip that does not loop finishes.
        /// </summary>
        public bool IsPlaying { get; private set; }

        /// <summary>
        /// The playing clip's time.
        /// </summary>
        public TimeSpan Time { get; private set; }

        /// <summary>
        /// Per bone, inverse bind pose times absolute transform: the skinning matrices.
        /// </summary>
        public Matrix[] SkinnedBoneTransforms
        {
            get { return skinned; }
        }

        /// <summary>
        /// Starts the clip from its beginning (its end when playing backward) and blends from the
        /// current pose into it over fadeTime.
        /// </summary>
        public void CrossFade(AnimationClip clip, TimeSpan fadeTime)
        {
            pose.CopyTo(fadeFrom, 0);
            this.clip = clip;
            this.fadeTime = fadeTime;
            fadeElapsed = TimeSpan.Zero;
            Time = PlaybackMode == PlaybackMode.Forward ? TimeSpan.Zero : clip.Duration;
            HasFinished = false;
            IsPlaying = true;
        }

        /// <summary>
        /// Advances the clip by elapsedTime times Speed and poses the skeleton under parent.
        /// </summary>
        public void Update(TimeSpan elapsedTime, Matrix parent)
        {
            if (clip == null)
            {
                return;
            }

            if (IsPlaying)
            {
                Advance(TimeSpan.FromTicks((long)(elapsedTime.Ticks * Speed)));
            }

            fadeElapsed += elapsedTime;
            float fade = fadeElapsed < fadeTime ? (float)(fadeElapsed.Ticks / (double)fadeTime.Ticks) : 1f;
            for (int i = 0; i < pose.Length; i++)
            {
                BonePose target = clip.Tracks[i] != null ? BonePose.Sample(clip.Tracks[i], Time) : bones.BindPose[i];
                pose[i] = fade < 1f ? BonePose.Lerp(fadeFrom[i], target, fade) : target;
            }

            UpdateTransforms(parent);
        }

        /// <summary>
        /// The named bone's absolute transform (its pose times its parents' and the Update parent).
        /// </summary>
        public Matrix GetBoneAbsoluteTransform(string boneName)
        {
            return absolute[bones.IndexOf(boneName)];
        }

        private void Advance(TimeSpan step)
        {
            bool forward = PlaybackMode == PlaybackMode.Forward;
            Time = forward ? Time + step : Time - step;
            if (forward ? Time < clip.Duration : Time > TimeSpan.Zero)
            {
                return;
            }

            long duration = clip.Duration.Ticks;
            if (LoopEnabled)
            {
                Time = TimeSpan.FromTicks((Time.Ticks % duration + duration) % duration);
            }
            else
            {
                Time = forward ? clip.Duration : TimeSpan.Zero;
                HasFinished = true;
                IsPlaying = false;
            }
        }

        private void UpdateTransforms(Matrix parent)
        {
            for (int i = 0; i < pose.Length; i++)
            {
                int parentIndex = bones.Parents[i];
                absolute[i] = pose[i].ToMatrix() * (parentIndex < 0 ? parent : absolute[parentIndex]);
                skinned[i] = bones.InverseBindPose[i] * absolute[i];
            }
        }
    }
}
