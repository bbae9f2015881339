// Stands in for XNA's content reader for Microsoft.Xna.Framework.Media.Video, reading this
// project's own Video content format below.
//
// Video XNB format (all numbers little-endian):
//   Reader type name, as written in the XNB's reader list:
//     "Microsoft.Xna.Framework.Media.VideoReader, Video"   (reader version Int32 0)
//   File: "XNB", platform byte 'd', version byte 5, flags byte 0 (uncompressed),
//     Int32 total file size in bytes, then
//     7-bit-encoded reader count = 1, the reader type name above (7-bit-length-prefixed UTF-8
//     string), Int32 reader version = 0,
//     7-bit-encoded shared resource count = 0,
//     7-bit-encoded type index of the asset = 1 (the first reader), then the asset's fields:
//   Fields, in order:
//     Int32 Width     frame width in pixels
//     Int32 Height    frame height in pixels
//     Int32 Duration  length in milliseconds
// Example: a 1280x720, 10 s video is the 3 Int32s 1280, 720, 10000 (12 bytes after the index).
using System;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework.Media
{
    public sealed class VideoReader : ContentTypeReader<Video>
    {
        protected override Video Read(ContentReader input, Video existingInstance)
        {
            int width = input.ReadInt32();
            int height = input.ReadInt32();
            TimeSpan duration = TimeSpan.FromMilliseconds(input.ReadInt32());

            // Frames are made on the device of the game that loads the video.
            var graphics = (IGraphicsDeviceService)input.ContentManager.ServiceProvider
                .GetService(typeof(IGraphicsDeviceService));
            return new Video(graphics.GraphicsDevice, duration, width, height);
        }
    }
}
