/*
 * Tests game code through the shared Game fixture. One test builds a hero from the GreenGoblin
 * model and steps its animation controller in fixed 0.1 s updates, checking the playing and
 * finished flags and the clip time as it cross-fades to Jump and then Run. The other checks that
 * content comes from the pak, that an atlas loads at a minimum size and that a missing asset
 * throws.
 */
using System;
using EasyPak;
using HeroesOfHat.Entity.Characters;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using XNAnimation;
using Xunit;

namespace HeroesOfHat.Tests
{
    [Collection("Game")]
    public class AnimationTests
    {
        readonly GameFixture game;

        public AnimationTests(GameFixture game)
        {
            this.game = game;
        }

        /// <summary>
        /// Each step passes 0.1 s as elapsed time with a zero total, so the number of updates sets
        /// how far a clip advances; 1.5 seconds gives about 15 steps.
        /// </summary>
        static void Play(HeroAnimationController controller, double seconds)
        {
            for (double t = 0; t < seconds; t += 0.1)
            {
                controller.Update(new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(0.1)));
            }
        }

        [Fact]
        public void AHeroCrossFadesIntoAClipThatDoesNotLoopAndFinishesIt()
        {
            ContentManager content = game.Game.Content;
            SkinnedModel model = content.Load<SkinnedModel>("Models/GreenGoblin");
            Hero hero = new Hero(model, Vector3.Zero, null, null, Color.Green, content);
            HeroAnimationController controller = hero.animationController;

            // Idle loops backward at a quarter speed and never finishes.
            Play(controller, 5);
            Assert.True(controller.animationController.IsPlaying);
            Assert.False(controller.animationController.HasFinished);

            // The one-second Jump plays at half speed without looping: two seconds, then it holds.
            controller.crossFadeToClip(HeroAnimationState.Jump);
            Assert.Same(model.AnimationClips["Jump"], controller.currentAnimation);
            Play(controller, 1.5);
            Assert.False(controller.animationController.HasFinished);
            // At half speed, 1.5 s of updates is about 0.75 s of the one-second clip, so it has
            // not reached its end.
            Assert.InRange(controller.animationController.Time.TotalSeconds, 0.7, 0.8);
            Play(controller, 0.6);
            // The 2.1 s in all is about 1.05 clip seconds, past the end, so the clip holds there.
            Assert.True(controller.animationController.HasFinished);
            Assert.False(controller.animationController.IsPlaying);

            controller.crossFadeToClip(HeroAnimationState.Run);
            Play(controller, 3);
            Assert.True(controller.animationController.IsPlaying);
        }

        [Fact]
        public void TheGameLoadsItsAssetsOutOfThePak()
        {
            Assert.IsType<PakContentManager>(game.Game.Content);
            Texture2D atlas = game.Game.Content.Load<Texture2D>("UI/commonMenuAtlas");
            Assert.True(atlas.Width >= 786 && atlas.Height >= 497);
            Assert.Throws<ContentLoadException>(() => game.Game.Content.Load<Texture2D>("UI/NoSuchAtlas"));
        }
    }
}
