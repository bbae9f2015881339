using System;
using Microsoft.Xna.Framework.Content;
using HeroesOfHat.UI.Billboarding;

namespace HeroesOfHat.UI.Atlas
{
    /// <summary>
    /// Atlas for Cave level billboard decorations
    /// </summary>
    class CaveAtlas : BillboardAtlas
    {
        /// <summary>
        /// The atlas is created with 4 slots, and generateRegions fills the first three.
        /// </summary>
        private static readonly int caveRegionCount = 4;

        public CaveAtlas(ContentManager content)
            : base(content, "UI/Levels/caveAtlas", caveRegionCount)
        {
        }

        /// <summary>
        /// The regions are stacked down the texture: rows 0 to 116, 116 to 250 and 250 to 447, each
        /// starting at x = 0.
        /// </summary>
        protected override void generateRegions()
        {
            // Slots are indexed by the CaveRegion values, so the enum order must match these
            // assignments.
            textureRegionCollection[(int)CaveRegion.DragonGlide] = new UVTextureRegion(
                    this.Atlas,
                    0,
                    0,
                    364,
                    116,
                    12f
                );

            textureRegionCollection[(int)CaveRegion.Key_Platform] = new UVTextureRegion(
                    this.Atlas,
                    0,
                    116,
                    448,
                    134,
                    12f
                );

            textureRegionCollection[(int)CaveRegion.Key_Bomb] = new UVTextureRegion(
                    this.Atlas,
                    0,
                    250,
                    383,
                    197,
                    12f
                );
        }

        /// <param name="region"> Type of decoration to use for a specific level </param>
        /// <returns> The texture region </returns>
        public UVTextureRegion GetRegion(CaveRegion region)
        {
            // Returns the same region object on every call, so callers share it.
            return textureRegionCollection[(int)region];
        }
    }
}
