/*
 * Describes a swamp level atlas. The base constructor loads the texture, sizes a five-slot array
 * and calls generateRegions, which fills each SwampOneRegion slot with a pixel rectangle and a
 * float.
 */
using Microsoft.Xna.Framework.Content;
using HeroesOfHat.UI.Billboarding;

namespace  HeroesOfHat.UI.Atlas
{
    class SwampOneAtlas : BillboardAtlas
    {
        /// <summary>
        /// Must exceed the highest SwampOneRegion index used below, or filling the array throws.
        /// </summary>
        private static readonly int swampRegionCount = 5;

        public SwampOneAtlas(ContentManager content):
            base(content, @"UI/Levels/swampOneAtlas", swampRegionCount)
        { }

        protected override void generateRegions()
        {
            // The Jester strips stack down the x 0 column, each starting where the last ends: 0,
            // 137, 306, 457.
            textureRegionCollection[(int)SwampOneRegion.Jester_Archer] = new UVTextureRegion(Atlas, 0, 00, 369, 137, 10.0f);
            textureRegionCollection[(int)SwampOneRegion.Jester_Jump] = new UVTextureRegion(Atlas, 0, 137, 441, 169, 12.0f);
            textureRegionCollection[(int)SwampOneRegion.Jester_Throw] = new UVTextureRegion(Atlas, 0, 306, 364, 151, 12.0f);
            // Starts at 457, the sum 306 + 151, so it sits directly under the Jester_Throw strip.
            textureRegionCollection[(int)SwampOneRegion.Jester_Detonate] = new UVTextureRegion(Atlas, 00, 457, 362, 116, 10.0f);
            textureRegionCollection[(int)SwampOneRegion.None] = new UVTextureRegion(Atlas);
        }
    } 
}
