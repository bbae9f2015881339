/*
 * Base for texture atlases. The constructor loads the texture, allocates the region array, then
 * calls the virtual generateRegions, so subclasses fill the slots before construction finishes.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using HeroesOfHat.UI.Billboarding;

namespace  HeroesOfHat.UI
{
    public abstract class BillboardAtlas
    {
        public Texture2D Atlas;

        protected UVTextureRegion[] textureRegionCollection;

        public BillboardAtlas(ContentManager content, string texturePath, int subregionCount)
        {
            Atlas = content.Load<Texture2D>(texturePath);
            textureRegionCollection = new UVTextureRegion[subregionCount];
            generateRegions();
        }

        protected virtual void generateRegions()
        { }
       
        public UVTextureRegion GetRegion(int region)
        {
            // A slot that generateRegions did not fill returns null.
            return textureRegionCollection[region];
        }
    }
}
