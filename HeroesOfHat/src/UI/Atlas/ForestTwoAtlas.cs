using System.Linq;
using Microsoft.Xna.Framework.Content;
using HeroesOfHat.UI.Billboarding;

namespace HeroesOfHat.UI.Atlas
{
    /// <summary>
    /// A class to house the billboarding atlas for a level.
    /// </summary>
    class ForestTwoAtlas : BillboardAtlas
    {
        /// <summary>
        /// Only slot 0 is filled; index 1 stays unset.
        /// </summary>
        private static readonly int forestTwoRegionCount = 2;

        /// <summary>
        /// Constructor for a new atlas, this function loads the atlas itself, and then
        /// it will initalize the billboard regions.
        /// </summary>
        /// <param name="content">The content manager.</param>
        public ForestTwoAtlas(ContentManager content)
            : base(content, "UI/Levels/forestTwoAtlas", forestTwoRegionCount)
        {

        }

        /// <summary>
        /// This will actually declare the textures within the atlas, this is not done in the constructor
        /// since our constructor should complete fast for our loading screens.
        /// </summary>
        protected override void generateRegions()
        {
            textureRegionCollection[0] = new UVTextureRegion(Atlas, 0, 0, Atlas.Width, Atlas.Height, 6.0f);
        }

        /// <summary>
        /// Gets the region from the atlas.
        /// </summary>
        /// <param name="region">The value of the enum used to determine which
        /// texture you want.</param>
        /// <returns>The region belonging to that enum from within the atlas.</returns>
        public UVTextureRegion GetRegion(ForestOneRegion region)
        {
            return textureRegionCollection[(int)region];
        }
    }
}
