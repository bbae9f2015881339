// Stands in for XNA's Microsoft.Xna.Framework.Media.VideoPlayer (MonoGame DesktopGL has none):
// a video plays for its length in real time, and each frame is blank black.
using System;
using System.Diagnostics;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework.Media
{
    public sealed class VideoPlayer
    {
        private Video video;
        private readonly Stopwatch clock = new Stopwatch();
        private Texture2D frame;

        /// <summary>
        /// While set, the video plays on past its end. While clear, it is stopped once its length
        /// has passed since Play.
        /// </summary>
        public bool IsLooped { get; set; }

        /// <summary>
        /// Stopped before any Play and after the end; Playing in between. Measured in real time.
        /// </summary>
        public MediaState State
        {
            get
            {
                if (video == null || (!IsLooped && clock.Elapsed >= video.Duration))
                {
                    return MediaState.Stopped;
                }
                return MediaState.Playing;
            }
        }

        /// <summary>
        /// Starts the video from its beginning.
        /// </summary>
        public void Play(Video video)
        {
            this.video = video;
            clock.Restart();
        }

        /// <summary>
        /// Stops playback; State is Stopped until the next Play.
        /// </summary>
        public void Stop()
        {
            video = null;
        }

        /// <summary>
        /// The current frame: black, at the video's size. One texture is kept and reused while the
        /// size stays the same.
        /// </summary>
        public Texture2D GetTexture()
        {
            if (frame == null || frame.Width != video.Width || frame.Height != video.Height)
            {
                frame?.Dispose();
                frame = new Texture2D(video.GraphicsDevice, video.Width, video.Height);
                var black = new Color[video.Width * video.Height];
                Array.Fill(black, Color.Black);
                frame.SetData(black);
            }
            return frame;
        }
    }
}
