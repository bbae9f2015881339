/*
 * A value type that pairs an atlas texture with a source rectangle, so one sprite can be drawn
 * from a shared sheet. Every Draw overload passes this region as the SpriteBatch source, with
 * origin at the top-left, layer depth 0 and a uniform scale where one is given. Calls must fall
 * between SpriteBatch.Begin and End.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using static HeroesOfHat.Utility.HoHConstants;

namespace HeroesOfHat.UI
{
    public struct TextureRegion
    {

        private Texture2D textureAtlas;
        private Rectangle atlasRegion;

        public TextureRegion(Texture2D atlas, int x, int y, int width, int height)
        {
            this.textureAtlas = atlas;
            this.atlasRegion = new Rectangle(x, y, width, height);
        }

        public void DrawOverScreen(SpriteBatch spriteBatch, Color color)
        {
            // Stretches the region over a rectangle from (0,0) sized by the screen constants,
            // ignoring the region's own aspect ratio.
            spriteBatch.Draw(textureAtlas, new Rectangle(0,0,DisplayConstants.SCREEN_WIDTH,DisplayConstants.SCREEN_HEIGHT), atlasRegion, color);
        }

        public void Draw(SpriteBatch spriteBatch, Vector2 locationToDraw)
        {
            spriteBatch.Draw(textureAtlas, locationToDraw, atlasRegion, Color.White);
        }

        public void Draw(SpriteBatch spriteBatch, Vector2 locationToDraw, Color tintColor)
        {
            spriteBatch.Draw(textureAtlas, locationToDraw, atlasRegion, tintColor);
        }

        public void Draw(SpriteBatch spriteBatch, Vector2 locationToDraw, float scale)
        {
            // A scale of 2 on a 64×32 region covers 128×64 pixels, growing right and down from
            // locationToDraw because the origin is zero.
            spriteBatch.Draw(textureAtlas,
                locationToDraw,
                this.atlasRegion,
                Color.White,
                0,
                Vector2.Zero,
                scale,
                SpriteEffects.None,
                0);
        }

        public void Draw(SpriteBatch spriteBatch, Vector2 locationToDraw, float scale, float alpha)
        {
            // Color.White * alpha scales all four channels, so 0.5 gives roughly half on each,
            // which suits premultiplied-alpha blending.
            spriteBatch.Draw(
            textureAtlas,
            locationToDraw,
                this.atlasRegion,
            Color.White * alpha,
            0,
            Vector2.Zero,
            scale,
            SpriteEffects.None,
            0);
        }

        public void Draw(SpriteBatch spriteBatch, Vector2 locationToDraw, float scale, Color tintColor)
        {
            spriteBatch.Draw(textureAtlas,
                locationToDraw,
                this.atlasRegion,
                tintColor,
                0,
                Vector2.Zero,
                scale,
                SpriteEffects.None,
                0);
        }

        public void Draw(SpriteBatch spriteBatch, Vector2 locationToDraw, float scale, Color tintColor, SpriteEffects effect, float rotation)
        {
            // Rotation is in radians about the top-left corner, since the origin is zero.
            spriteBatch.Draw(textureAtlas,
                locationToDraw,
                this.atlasRegion,
                tintColor,
                rotation,
                Vector2.Zero,
                scale,
                effect,
                0);
        }

        /// <summary>
        /// Size of the source region in texels, unaffected by any scale passed to Draw.
        /// </summary>
        public int Width { get { return this.atlasRegion.Width; } }
        public int Height { get { return this.atlasRegion.Height; } }
    }
}
