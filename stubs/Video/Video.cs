// Stands in for XNA's Microsoft.Xna.Framework.Media.Video (MonoGame DesktopGL has none): a video's
// length and frame size, with no picture or sound.
using System;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework.Media
{
    /// <summary>
    /// A video loaded through VideoReader.
    /// </summary>
    public sealed class Video
    {
        internal Video(GraphicsDevice graphicsDevice, TimeSpan duration, int width, int height)
        {
            GraphicsDevice = graphicsDevice;
            Duration = duration;
            Width = width;
            Height = height;
        }

        /// <summary>
        /// The device its frames are made on.
        /// </summary>
        internal GraphicsDevice GraphicsDevice { get; }

        internal TimeSpan Duration { get; }

        internal int Width { get; }

        internal int Height { get; }
    }
}
