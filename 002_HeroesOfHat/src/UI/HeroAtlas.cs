using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using HeroesOfHat.UI.Billboarding;

namespace  HeroesOfHat.UI
{
    public class HeroAtlas : BillboardAtlas
    {
        /// <summary>
        /// Sized to hold every HeroAtlasRegion index written below; adding a region needs this
        /// count raised or the assignment throws.
        /// </summary>
        private static readonly int heroAtlasCount = 31;

        public HeroAtlas(ContentManager content):
            base(content, @"UI/heroAtlas", heroAtlasCount)
        { }

        /// <summary>
        /// Regions are laid out in columns; within a column each y equals the previous y plus its
        /// height, so changing one height shifts every region below it.
        /// </summary>
        protected override void generateRegions()
        {
            textureRegionCollection[(int)HeroAtlasRegion.BNB_INVERT_ARROW] = new UVTextureRegion(Atlas, 0, 0,    117, 34,  3.0f);
            // y 34 follows the 34-pixel inverted arrow above it, and PAPER starts at 68 = 34 + 34.
            textureRegionCollection[(int)HeroAtlasRegion.BNB_ARROW] = new UVTextureRegion(Atlas, 0, 34,   117, 34,  3.0f);
            textureRegionCollection[(int)HeroAtlasRegion.GO_B] = new UVTextureRegion(Atlas, 117, 00, 125, 138, 6.0f);
            // Same size as GO_B, stacked at 138, with a slightly different final float.
            textureRegionCollection[(int)HeroAtlasRegion.GO_NB] = new UVTextureRegion(Atlas, 117, 138, 125, 138, 6.2f);
            textureRegionCollection[(int)HeroAtlasRegion.PAPER] = new UVTextureRegion(Atlas, 00, 68, 104, 69, 3.0f);
            // The column at x 242 begins after GO_B's 117 + 125; the four inverted numerals and
            // the four small numerals are 50 pixels tall, running y 0 to 400.
            textureRegionCollection[(int)HeroAtlasRegion.INVERT_NUMERAL_FOUR] = new UVTextureRegion(Atlas, 242, 00, 132, 50, 3.0f);
            textureRegionCollection[(int)HeroAtlasRegion.INVERT_NUMERAL_ONE] = new UVTextureRegion(Atlas, 242, 50, 132, 50, 3.0f);
            textureRegionCollection[(int)HeroAtlasRegion.INVERT_NUMERAL_THREE] = new UVTextureRegion(Atlas, 242, 100, 132, 50, 3.0f);
            textureRegionCollection[(int)HeroAtlasRegion.INVERT_NUMERAL_TWO] = new UVTextureRegion(Atlas, 242, 150, 132, 50, 3.0f);
            // The PEOPLE and PG columns start at x 374 = 242 + 132; the PEOPLE arm, back and
            // finger regions run across at 207-pixel steps, 374, 581, 788.
            textureRegionCollection[(int)HeroAtlasRegion.PEOPLE_ARM] = new UVTextureRegion(Atlas, 374, 0, 207, 86, 4.0f);
            textureRegionCollection[(int)HeroAtlasRegion.PEOPLE_BACK] = new UVTextureRegion(Atlas, 581, 0, 207, 86, 4.0f);
            textureRegionCollection[(int)HeroAtlasRegion.PEOPLE_FINGER] = new UVTextureRegion(Atlas, 788, 0, 207, 86, 4.0f);
            textureRegionCollection[(int)HeroAtlasRegion.PEOPLE_HEAD] = new UVTextureRegion(Atlas, 374, 86, 207, 86, 4.0f);
            // The PG_*_B rows start at 172 = 86 + 86, below PEOPLE_HEAD, and step by 52.
            textureRegionCollection[(int)HeroAtlasRegion.PG_2_B] = new UVTextureRegion(Atlas, 374, 172, 200, 52, 5.0f);
            textureRegionCollection[(int)HeroAtlasRegion.PG_3_B] = new UVTextureRegion(Atlas, 374, 224, 200, 52, 5.0f);
            textureRegionCollection[(int)HeroAtlasRegion.PG_4_B] = new UVTextureRegion(Atlas, 374, 276, 200, 52, 5.0f);
            textureRegionCollection[(int)HeroAtlasRegion.PG_5_B] = new UVTextureRegion(Atlas, 374, 328, 200, 52, 5.0f);
            // The PG_*_NB rows continue from 380 = 328 + 52 and step by 58.
            textureRegionCollection[(int)HeroAtlasRegion.PG_4_NB] = new UVTextureRegion(Atlas, 374, 380, 190, 58, 4.0f);
            textureRegionCollection[(int)HeroAtlasRegion.PG_5_NB] = new UVTextureRegion(Atlas, 374, 438, 190, 58, 4.0f);
            textureRegionCollection[(int)HeroAtlasRegion.PG_6_NB] = new UVTextureRegion(Atlas, 374, 496, 190, 58, 4.0f);
            // Moves to the x 581 column, under PEOPLE_BACK at y 86.
            textureRegionCollection[(int)HeroAtlasRegion.PG_7_NB] = new UVTextureRegion(Atlas, 581, 86, 190, 58, 4.0f);
            textureRegionCollection[(int)HeroAtlasRegion.SMALL_NUMERAL_FOUR] = new UVTextureRegion(Atlas, 242, 200, 130, 50, 3.0f);
            textureRegionCollection[(int)HeroAtlasRegion.SMALL_NUMERAL_ONE] = new UVTextureRegion(Atlas, 242, 250, 130, 50, 3.0f);
            textureRegionCollection[(int)HeroAtlasRegion.SMALL_NUMERAL_THREE] = new UVTextureRegion(Atlas, 242, 300, 130, 50, 3.0f);
            textureRegionCollection[(int)HeroAtlasRegion.SMALL_NUMERAL_TWO] = new UVTextureRegion(Atlas, 242, 350, 130, 50, 3.0f);
            // Sits to the right of PG_7_NB, at 771 = 581 + 190.
            textureRegionCollection[(int)HeroAtlasRegion.SPEED_UP] = new UVTextureRegion(Atlas, 771, 86, 196, 47, 4.0f);
            // Starts at 144 = 86 + 58, below PG_7_NB; the WAND back, finger and head regions then
            // stack at 103-pixel steps from 194.
            textureRegionCollection[(int)HeroAtlasRegion.WAND_ARM] = new UVTextureRegion(Atlas, 581, 144, 242, 50, 5.0f);
            textureRegionCollection[(int)HeroAtlasRegion.WAND_BACK] = new UVTextureRegion(Atlas, 581, 194, 277, 103, 5.0f);
            textureRegionCollection[(int)HeroAtlasRegion.WAND_FINGER] = new UVTextureRegion(Atlas, 581, 297, 277, 103, 5.0f);
            textureRegionCollection[(int)HeroAtlasRegion.WAND_HEAD] = new UVTextureRegion(Atlas, 581, 400, 277, 103, 5.0f);
            
            // The full-texture region is kept as its own entry, like in the swamp atlas.
            textureRegionCollection[(int)HeroAtlasRegion.Atlas] = new UVTextureRegion(Atlas);
        }

        /// <summary>
        /// Typed overload so callers pass a HeroAtlasRegion instead of a raw index; it hides the
        /// base GetRegion(int) rather than overriding it.
        /// </summary>
        public UVTextureRegion GetRegion(HeroAtlasRegion region)
        {
            return textureRegionCollection[(int)region];
        }
    }
}
