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
            textureRegionCollection[(int)HeroAtlasRegion.Arrow_Left] = new UVTextureRegion(Atlas, 0, 0,    117, 34,  3.0f);
            // y 34 follows the 34-pixel left arrow above it, and Check starts at 68 = 34 + 34.
            textureRegionCollection[(int)HeroAtlasRegion.Arrow_Right] = new UVTextureRegion(Atlas, 0, 34,   117, 34,  3.0f);
            textureRegionCollection[(int)HeroAtlasRegion.Charge_Tick] = new UVTextureRegion(Atlas, 117, 00, 125, 138, 6.0f);
            // Same size as Charge_Tick, stacked at 138, with a slightly different final float.
            textureRegionCollection[(int)HeroAtlasRegion.Charge_Tock] = new UVTextureRegion(Atlas, 117, 138, 125, 138, 6.2f);
            textureRegionCollection[(int)HeroAtlasRegion.Check] = new UVTextureRegion(Atlas, 00, 68, 104, 69, 3.0f);
            // The column at x 242 begins after Charge_Tick's 117 + 125; the four unlock regions and
            // the four player icons are 50 pixels tall, running y 0 to 400.
            textureRegionCollection[(int)HeroAtlasRegion.Unlock_Archer] = new UVTextureRegion(Atlas, 242, 00, 132, 50, 3.0f);
            textureRegionCollection[(int)HeroAtlasRegion.Unlock_Dragon] = new UVTextureRegion(Atlas, 242, 50, 132, 50, 3.0f);
            textureRegionCollection[(int)HeroAtlasRegion.Unlock_Jester] = new UVTextureRegion(Atlas, 242, 100, 132, 50, 3.0f);
            textureRegionCollection[(int)HeroAtlasRegion.Tap_Y_Again] = new UVTextureRegion(Atlas, 242, 150, 132, 50, 3.0f);
            // The Release and Hold columns start at x 374 = 242 + 132; Release_A, Release_X and
            // Release_Y run across at 207-pixel steps, 374, 581, 788.
            textureRegionCollection[(int)HeroAtlasRegion.Release_A] = new UVTextureRegion(Atlas, 374, 0, 207, 86, 4.0f);
            textureRegionCollection[(int)HeroAtlasRegion.Release_X] = new UVTextureRegion(Atlas, 581, 0, 207, 86, 4.0f);
            textureRegionCollection[(int)HeroAtlasRegion.Release_Y] = new UVTextureRegion(Atlas, 788, 0, 207, 86, 4.0f);
            textureRegionCollection[(int)HeroAtlasRegion.Release_B] = new UVTextureRegion(Atlas, 374, 86, 207, 86, 4.0f);
            // The KeepHolding rows start at 172 = 86 + 86, below Release_B, and step by 52.
            textureRegionCollection[(int)HeroAtlasRegion.KeepHolding_A] = new UVTextureRegion(Atlas, 374, 172, 200, 52, 5.0f);
            textureRegionCollection[(int)HeroAtlasRegion.KeepHolding_X] = new UVTextureRegion(Atlas, 374, 224, 200, 52, 5.0f);
            textureRegionCollection[(int)HeroAtlasRegion.KeepHolding_Y] = new UVTextureRegion(Atlas, 374, 276, 200, 52, 5.0f);
            textureRegionCollection[(int)HeroAtlasRegion.KeepHolding_B] = new UVTextureRegion(Atlas, 374, 328, 200, 52, 5.0f);
            // The Hold rows continue from 380 = 328 + 52 and step by 58.
            textureRegionCollection[(int)HeroAtlasRegion.Hold_A] = new UVTextureRegion(Atlas, 374, 380, 190, 58, 4.0f);
            textureRegionCollection[(int)HeroAtlasRegion.Hold_X] = new UVTextureRegion(Atlas, 374, 438, 190, 58, 4.0f);
            textureRegionCollection[(int)HeroAtlasRegion.Hold_Y] = new UVTextureRegion(Atlas, 374, 496, 190, 58, 4.0f);
            // Moves to the x 581 column, under Release_X at y 86.
            textureRegionCollection[(int)HeroAtlasRegion.Hold_B] = new UVTextureRegion(Atlas, 581, 86, 190, 58, 4.0f);
            textureRegionCollection[(int)HeroAtlasRegion.P4_Icon] = new UVTextureRegion(Atlas, 242, 200, 130, 50, 3.0f);
            textureRegionCollection[(int)HeroAtlasRegion.P1_Icon] = new UVTextureRegion(Atlas, 242, 250, 130, 50, 3.0f);
            textureRegionCollection[(int)HeroAtlasRegion.P3_Icon] = new UVTextureRegion(Atlas, 242, 300, 130, 50, 3.0f);
            textureRegionCollection[(int)HeroAtlasRegion.P2_Icon] = new UVTextureRegion(Atlas, 242, 350, 130, 50, 3.0f);
            // Sits to the right of Hold_B, at 771 = 581 + 190.
            textureRegionCollection[(int)HeroAtlasRegion.Tap_LB] = new UVTextureRegion(Atlas, 771, 86, 196, 47, 4.0f);
            // Starts at 144 = 86 + 58, below Hold_B; the Tap_X, Tap_Y and Tap_B regions then
            // stack at 103-pixel steps from 194.
            textureRegionCollection[(int)HeroAtlasRegion.Tap_A] = new UVTextureRegion(Atlas, 581, 144, 242, 50, 5.0f);
            textureRegionCollection[(int)HeroAtlasRegion.Tap_X] = new UVTextureRegion(Atlas, 581, 194, 277, 103, 5.0f);
            textureRegionCollection[(int)HeroAtlasRegion.Tap_Y] = new UVTextureRegion(Atlas, 581, 297, 277, 103, 5.0f);
            textureRegionCollection[(int)HeroAtlasRegion.Tap_B] = new UVTextureRegion(Atlas, 581, 400, 277, 103, 5.0f);
            
            // The full-texture region is kept as its own entry, like in the swamp atlas.
            textureRegionCollection[(int)HeroAtlasRegion.None] = new UVTextureRegion(Atlas);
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
