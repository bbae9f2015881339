/*
 * A hero billboard that also blinks its charge icon. Update flips a flag every 0.1 seconds of game
 * time, and Draw swaps the image between Charge_Tick and Charge_Tock to match the flag. While a
 * charge image is showing, it therefore alternates with a full cycle of 0.2 seconds.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using HeroesOfHat.UI.Billboarding;
using HeroesOfHat.Levels;
using HeroesOfHat.Scenes;
using HeroesOfHat.Entity;
using HeroesOfHat.Entity.Characters;

namespace HeroesOfHat.UI
{
    public class HeroEffectBillboard : HeroBillboard
    {
        private bool chargeFlairTicker;
        private float animationTimer;
        private readonly float ANIMATION_TIME = .1f;

        public HeroEffectBillboard(Hero hero)
            : base(hero, hero.WorldManager.level.SceneManager.GraphicsDevice, hero.WorldManager.level.Content)
        {
            animationTimer = ANIMATION_TIME;
        }

        /// <summary>
        /// Without a time, the timer is set to double.MaxValue. Both overloads rebuild the
        /// billboard at the hero's current position and raise it by 30% of its height.
        /// </summary>
        public override bool SetBillboard(HeroAtlasRegion type)
        {
            GenerateBillboard(type, hero.Position);
            offsetY = Size.Y * 0.3f;
            currentType = type;
            timer = double.MaxValue;
            return true;
        }
        public override bool SetBillboard(HeroAtlasRegion type, double time)
        {
            GenerateBillboard(type, hero.Position);
            offsetY = Size.Y * 0.3f;
            currentType = type;
            timer = time;
            return true;
        }

        public override void Update(GameTime gameTime)
        {
            animationTimer -= (float)gameTime.ElapsedGameTime.TotalSeconds;
            // A frame longer than 0.1 s still flips the flag only once, and the timer resets to
            // full with no carry-over. At 60 frames per second the flag flips about every six
            // frames.
            if (animationTimer <= 0)
            {
                animationTimer = ANIMATION_TIME;
                chargeFlairTicker = !chargeFlairTicker;
            }

            base.Update(gameTime);
        }

        public override void Draw(ref Matrix viewMatrix, ref Matrix projectionMatrix, GameTime gameTime)
        {
            // Only the two charge images are swapped; any other billboard type is left as it is.
            // Each swap rebuilds the billboard at the hero's current position.
            if (chargeFlairTicker && currentType == HeroAtlasRegion.Charge_Tock)
            {
                SetBillboard(HeroAtlasRegion.Charge_Tick);
            }
            else if (!chargeFlairTicker && currentType == HeroAtlasRegion.Charge_Tick)
            {
                SetBillboard(HeroAtlasRegion.Charge_Tock);
            }
            base.Draw(ref viewMatrix, ref projectionMatrix, gameTime);
        }
    }
}
