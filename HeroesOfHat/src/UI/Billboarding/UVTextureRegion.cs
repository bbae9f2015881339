using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace HeroesOfHat.UI.Billboarding
{
    /// <summary>
    /// Describes one sub-rectangle of a texture atlas as UV corners for a billboard quad.
    /// </summary>
    public struct UVTextureRegion
    {
        /// <summary>
        /// Holds the offsets for the quad
        /// </summary>
        public Vector3[] TextureOffsets;

        /// <summary>
        /// Holds the height to width ratio
        /// </summary>
        public Vector2 Ratio;

        /// <summary>
        /// Holds the initial scale of a region
        /// </summary>
        public float DefaultScale;
        
        /// <summary>
        /// Initializes a new UVTextureRegion to the entire texture
        /// </summary>
        public UVTextureRegion(Texture2D atlas)
        {
            // Shares the Billboard default offsets array rather than copying it, so writing
            // through TextureOffsets changes it for every region made this way.
            TextureOffsets = Billboard.DEFAULT_TEXTURE_OFFSETS;
            // A zero ratio and zero scale mark a region made from the whole texture; the atlas
            // argument is not read.
            Ratio = Vector2.Zero;
            DefaultScale = 0;
        }

        /// <summary>
        /// Initializes a new UVTextureRegion based off a rectangle
        /// on a texture atlas
        /// </summary>
        /// <param name="atlas">The texture atlas to get a UVTexture from</param>
        /// <param name="x">The top left corner x of the rectangle on the atlas</param>
        /// <param name="y">The top left corner y of the rectangle on the atlas</param>
        /// <param name="width">The width of the reginon</param>
        /// <param name="height">The height of the region</param>
        /// <param name="scale">The default scale for the region</param>
        public UVTextureRegion(Texture2D atlas, float x, float y, float width, float height, float scale)
        {
            TextureOffsets = new Vector3[4];
            // The corners go top-left, bottom-left, bottom-right, top-right in UV space (0..1),
            // and the z component stores the corner index. For example, x=64, width=32 on a
            // 256-wide atlas gives u from 0.25 to 0.375.
            TextureOffsets[0] = new Vector3(x / atlas.Width, y / atlas.Height, 0);
            TextureOffsets[1] = new Vector3(x / atlas.Width, y / atlas.Height + height / atlas.Height, 1);
            TextureOffsets[2] = new Vector3(x / atlas.Width + width / atlas.Width, y / atlas.Height + height / atlas.Height, 2);
            TextureOffsets[3] = new Vector3(x / atlas.Width + width / atlas.Width, y / atlas.Height, 3);

            // Normalized to unit length, so only the proportion remains: a 32x64 region gives
            // roughly (0.447, 0.894). A zero-size region cannot be normalized meaningfully.
            Ratio = new Vector2(width, height);
            Ratio.Normalize();

            DefaultScale = scale;
        }
    }
}
