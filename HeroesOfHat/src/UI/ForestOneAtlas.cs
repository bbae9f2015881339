using System.Linq;
using Microsoft.Xna.Framework.Content;
using HeroesOfHat.UI.Billboarding;

namespace HeroesOfHat.UI
{
    /// <summary>
    /// A class to house the billboarding atlas for a level.
    /// </summary>
    public class ForestOneAtlas : BillboardAtlas
    {
        private static readonly int forestOneRegionCount = 18;

        /// <summary>
        /// Constructor for a new atlas, this function loads the atlas itself, and then
        /// it will initalize the billboard regions.
        /// </summary>
        /// <param name="content">The content manager.</param>
        public ForestOneAtlas(ContentManager content)
            : base(content, "UI/Levels/forestOneAtlas", forestOneRegionCount)
        {

        }

        /// <summary>
        /// This will actually declare the textures within the atlas, this is not done in the constructor
        /// since our constructor should complete fast for our loading screens.
        /// </summary>
        protected override void generateRegions()
        {
            this.textureRegionCollection[0] = new UVTextureRegion(Atlas, 0, 0, 411, 128,
                10.0f);
            this.textureRegionCollection[1] = new UVTextureRegion(Atlas, 411, 0, 337, 117,
                10.0f);
            this.textureRegionCollection[2] = new UVTextureRegion(Atlas, 0, 128, 415, 219,
                12.0f);
            this.textureRegionCollection[3] = new UVTextureRegion(Atlas, 415, 128, 343, 105,
                10.0f);
            this.textureRegionCollection[4] = new UVTextureRegion(Atlas, 0, 347, 399, 104,
                10.0f);
            this.textureRegionCollection[5] = new UVTextureRegion(Atlas, 0, 451, 329, 153,
                11.0f);
            this.textureRegionCollection[6] = new UVTextureRegion(Atlas, 329, 451, 280, 126,
                9.0f);
            // Slots are filled out of order; every index from 0 to 17 is set once, and each index
            // matches a ForestOneRegion value.
            this.textureRegionCollection[15] = new UVTextureRegion(Atlas, 415, 233, 297, 102,
                8.0f);
            this.textureRegionCollection[7] = new UVTextureRegion(Atlas, 0, 604, 384, 163,
                10.0f);
            this.textureRegionCollection[8] = new UVTextureRegion(Atlas, 609, 451, 388, 141,
                11.0f);
            this.textureRegionCollection[9] = new UVTextureRegion(Atlas, 384, 604, 430, 180,
                12.0f);
            this.textureRegionCollection[10] = new UVTextureRegion(Atlas, 384, 784, 410, 164,
                12.0f);
            this.textureRegionCollection[16] = new UVTextureRegion(Atlas, 0, 767, 356, 115,
                10.0f);
            // Slots 11 and 12 use the same rectangle.
            this.textureRegionCollection[11] = new UVTextureRegion(Atlas, 0, 882, 379, 129,
                11.0f);
            this.textureRegionCollection[12] = new UVTextureRegion(Atlas, 0, 882, 379, 129,
                11.0f);
            this.textureRegionCollection[13] = new UVTextureRegion(Atlas, 748, 0, 243, 82,
                6.0f);
            this.textureRegionCollection[14] = new UVTextureRegion(Atlas, 399, 347, 312, 100,
                10.0f);
            // The last slot is built from the atlas alone, without a rectangle or scale.
            this.textureRegionCollection[17] = new UVTextureRegion(Atlas);
        }

        /// <summary>
        /// Gets the region from the atlas.
        /// </summary>
        /// <param name="region">The value of the enum used to determine which
        /// texture you want.</param>
        /// <returns>The region belonging to that enum from within the atlas.</returns>
        public UVTextureRegion GetRegion(ForestOneRegion region)
        {
            return this.textureRegionCollection[(int)region];
        }
    }
}
