// Stands in for the CustomModelAnimation library's RigidAnimationPlayer and RootAnimationPlayer:
// play a ModelAnimationClip, whole or as a frame range, looping or once, at a rate.
using System;
using Microsoft.Xna.Framework;

namespace CustomModelAnimation
{
    /// <summary>
    /// Plays a clip's per-bone tracks and gives each bone's transform at the current time.
    /// </summary>
    public class RigidAnimationPlayer
    {
        /// <summary>
        /// Frame numbers given to StartClip are clip times at this many frames per second.
        /// </summary>
        public const int FramesPerSecond = 30;

        private readonly Matrix[] boneTransforms;
        private TimeSpan time;
        private TimeSpan start;
        private TimeSpan end;
        private bool loop;
        private float rate;
        private bool playing;

        /// <summary>
        /// Raised when a clip or range that does not loop reaches its end.
        /// </summary>
        public event EventHandler Completed;

        public RigidAnimationPlayer(int boneCount)
        {
            boneTransforms = new Matrix[boneCount];
            for (int i = 0; i < boneCount; i++)
            {
                boneTransforms[i] = Matrix.Identity;
            }
        }

        public ModelAnimationClip CurrentClip { get; private set; }

        /// <summary>
        /// Plays the whole clip once, rate clip seconds per real second, starting startOffset into it.
        /// </summary>
        public void StartClip(ModelAnimationClip clip, float playbackRate, TimeSpan startOffset)
        {
            Play(clip, TimeSpan.Zero, clip.Duration, false, playbackRate, startOffset);
        }

        /// <summary>
        /// Plays frames startFrame to endFrame (at FramesPerSecond) once or looping, rate clip seconds
        /// per real second, starting startOffset into the range.
        /// </summary>
        public void StartClip(ModelAnimationClip clip, int startFrame, int endFrame, bool loop, float playbackRate,
            TimeSpan startOffset)
        {
            Play(clip, FrameTime(startFrame), FrameTime(endFrame), loop, playbackRate, startOffset);
        }

        /// <summary>
        /// Stops the clock where it is; the pose stays until the next StartClip.
        /// </summary>
        public void PauseClip()
        {
            playing = false;
        }

        public void Update(GameTime gameTime)
        {
            if (!playing)
            {
                return;
            }

            time += TimeSpan.FromTicks((long)(gameTime.ElapsedGameTime.Ticks * rate));
            if (time < end)
            {
                return;
            }

            if (loop)
            {
                time = start + TimeSpan.FromTicks((time - start).Ticks % (end - start).Ticks);
                return;
            }

            // State is final before Completed is raised, so a handler may start another clip.
            time = end;
            playing = false;
            Completed?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Each bone's absolute (model space) transform at the current time, by bone index; Identity
        /// for bones the clip does not animate.
        /// </summary>
        public Matrix[] GetBoneTransforms()
        {
            foreach (ModelBoneTrack track in CurrentClip.Tracks)
            {
                boneTransforms[track.Bone] = track.Sample(time);
            }

            return boneTransforms;
        }

        private void Play(ModelAnimationClip clip, TimeSpan start, TimeSpan end, bool loop, float rate, TimeSpan startOffset)
        {
            CurrentClip = clip;
            this.start = start;
            this.end = end;
            this.loop = loop;
            this.rate = rate;
            time = start + startOffset;
            playing = true;
        }

        private static TimeSpan FrameTime(int frame)
        {
            return TimeSpan.FromTicks(frame * TimeSpan.TicksPerSecond / FramesPerSecond);
        }
    }

    /// <summary>
    /// Plays a root clip: a single track, bone index 0, that moves the whole model.
    /// </summary>
    public class RootAnimationPlayer : RigidAnimationPlayer
    {
        public RootAnimationPlayer()
            : base(1)
        {
        }

        /// <summary>
        /// The root transform at the current time.
        /// </summary>
        public Matrix GetCurrentTransform()
        {
            return GetBoneTransforms()[0];
        }
    }
}
