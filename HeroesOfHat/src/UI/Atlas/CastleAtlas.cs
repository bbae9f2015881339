/*
 * Wraps the castle level's billboard texture atlas, whose one filled region spans the whole
 * texture with a default scale of 10. GetRegion finds a region by casting the given enum to a slot
 * index.
 */
using HeroesOfHat.UI.Billboarding;
using Microsoft.Xna.Framework.Content;

namespace HeroesOfHat.UI.Atlas
{
    class CastleAtlas : BillboardAtlas
    {
        public CastleAtlas(ContentManager content)
            : base(content, "UI/Levels/castleAtlas", castleRegionCount)
        {
        }

        protected override void generateRegions()
        {
            textureRegionCollection[0] = new UVTextureRegion(Atlas, 0, 0, Atlas.Width, Atlas.Height, 10f);
        }

        public UVTextureRegion GetRegion(ForestOneRegion region)
        {
            return textureRegionCollection[(int)region];
        }

        /// <summary>
        /// Passed to the base constructor as the number of region slots.
        /// </summary>
        private static readonly int castleRegionCount = 2;
    }
}
