/*
 * Loads one sprite sheet of shared menu art and cuts it into named rectangles. The constructor
 * loads the texture, makes one array slot per region and fills each slot by casting a CommonRegion
 * value to an array index. GetRegion is a plain array lookup by the same cast, so a region is
 * available as soon as the constructor returns.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;

namespace HeroesOfHat.UI
{
    /// <summary>
    /// Container object for the sprite sheet texture and associated regions.
    /// </summary>
    public class CommonAtlas
    {
        private Texture2D commonAtlas;
        private TextureRegion[] textureRegionCollection;

        /// <summary>
        /// Sets the array size; 22 regions are assigned below, so every CommonRegion value used
        /// must be below this count.
        /// </summary>
        private static readonly int commonRegionCount = 22;


        /// <summary>
        /// The texture must be loaded and the array allocated before generateRegions runs, since
        /// every region refers to the texture and is stored in the array.
        /// </summary>
        public CommonAtlas(ContentManager content)
        {
            commonAtlas = content.Load<Texture2D>("UI/commonMenuAtlas");
            textureRegionCollection = new TextureRegion[commonRegionCount];
            generateRegions();
        }

        /// <summary>
        /// The numbers line up as x, y, width and height: Yes starts at y 170, just below YesSelect
        /// at 149 with a height of 21.
        /// </summary>
        private void generateRegions()
        {
            textureRegionCollection[(int)CommonRegion.AreYouSure] = new TextureRegion(commonAtlas, 0, 0, 361, 149);
            textureRegionCollection[(int)CommonRegion.Collectable_Full] = new TextureRegion(commonAtlas, 0, 290, 78, 72);
            textureRegionCollection[(int)CommonRegion.Collectable_Empty] = new TextureRegion(commonAtlas, 0, 218, 78, 72);
            // A single pixel region of the sheet.
            textureRegionCollection[(int)CommonRegion.Blank] = new TextureRegion(commonAtlas, 557, 212, 1, 1);
            textureRegionCollection[(int)CommonRegion.Check] = new TextureRegion(commonAtlas, 0, 149, 104, 69);
            textureRegionCollection[(int)CommonRegion.YesSelect] = new TextureRegion(commonAtlas, 104, 149, 40, 21);
            textureRegionCollection[(int)CommonRegion.Yes] = new TextureRegion(commonAtlas, 104, 170, 40, 21);
            textureRegionCollection[(int)CommonRegion.PauseBackboard] = new TextureRegion(commonAtlas, 361, 0, 425, 383);
            textureRegionCollection[(int)CommonRegion.NoSelect] = new TextureRegion(commonAtlas, 144, 149, 55, 24);
            textureRegionCollection[(int)CommonRegion.No] = new TextureRegion(commonAtlas, 144, 173, 55, 24);
            textureRegionCollection[(int)CommonRegion.OptionsOutline] = new TextureRegion(commonAtlas, 78, 218, 100, 100);
            textureRegionCollection[(int)CommonRegion.OptionsGoblin] = new TextureRegion(commonAtlas, 178, 218, 100, 100);
            textureRegionCollection[(int)CommonRegion.ExitOutline] = new TextureRegion(commonAtlas, 78, 318, 100, 100);
            textureRegionCollection[(int)CommonRegion.ExitGoblin] = new TextureRegion(commonAtlas, 178, 318, 100, 100);
            textureRegionCollection[(int)CommonRegion.ResumeP1] = new TextureRegion(commonAtlas, 361, 383, 100, 100);
            textureRegionCollection[(int)CommonRegion.ResumeP2] = new TextureRegion(commonAtlas, 461, 383, 100, 100);
            textureRegionCollection[(int)CommonRegion.ResumeP3] = new TextureRegion(commonAtlas, 561, 383, 100, 100);
            textureRegionCollection[(int)CommonRegion.ResumeP4] = new TextureRegion(commonAtlas, 661, 383, 100, 100);
            // Entries are placed by enum value, so their order here does not matter; the player
            // icons sit in scattered spots on the sheet.
            textureRegionCollection[(int)CommonRegion.P4_Icon] = new TextureRegion(commonAtlas, 0, 362, 78, 79);
            textureRegionCollection[(int)CommonRegion.P3_Icon] = new TextureRegion(commonAtlas, 278, 218, 78, 79);
            textureRegionCollection[(int)CommonRegion.P2_Icon] = new TextureRegion(commonAtlas, 78, 418, 78, 79);
            textureRegionCollection[(int)CommonRegion.P1_Icon] = new TextureRegion(commonAtlas, 278, 318, 78, 79);
        }

        /// <summary>
        /// A value of 22 or more throws IndexOutOfRangeException.
        /// </summary>
        public TextureRegion GetRegion(CommonRegion region)
        {
            return textureRegionCollection[(int)region];
        }
    }
}
