using HeroesOfHat.Entity.Characters;
using HeroesOfHat.Entity.Characters.Enemies;
using HeroesOfHat.Entity.Hats;
using HeroesOfHat.Entity.Projectiles;
using HeroesOfHat.Scenes;
using HeroesOfHat.Scenes.Levels;
using HeroesOfHat.Users;
using Microsoft.Xna.Framework;
using Xunit;

namespace HeroesOfHat.Tests
{
    public partial class LevelTests
    {
        [Fact]
        public void NewSwampOnePlaysToTheFinish()
        {
            PlaysToTheFinish<NewSwampOne>(typeof(ArcherHat), typeof(JesterHat), null);
        }

        [Fact]
        public void SwampTwoPlaysToTheFinish()
        {
            PlaysToTheFinish<SwampTwo>(typeof(ArcherHat), typeof(JesterHat), null);
        }

        [Fact]
        public void CavePlaysToTheFinish()
        {
            PlaysToTheFinish<Cave>(typeof(ArcherHat), typeof(JesterHat), typeof(DragonHat));
        }

        [Fact]
        public void CastlePlaysToTheFinish()
        {
            PlaysToTheFinish<Castle>(typeof(ArcherHat), typeof(JesterHat), typeof(DragonHat));
        }

        /// <summary>
        /// The hero leaves the start and the dragon's fight begins; an arrow through each
        /// chandelier's rope, as the archer hat shoots it, drops the chandelier that stuns the
        /// dragon. After the second stun the dragon wears out and dies, and the fight's own finish
        /// at the origin ends the level, with no pages to record.
        /// </summary>
        [Fact]
        public void BossLevelEndsInTheFinishTheDragonFightLeaves()
        {
            Hero hero = Start(out BossLevel level, typeof(ArcherHat), typeof(JesterHat), typeof(DragonHat));
            Dragon dragon = level.Drag;
            level.WorldManager.moveEntity(hero, new Vector3(-10, 0, 0));
            Assert.True(game.StepUntil(() => dragon.CurrentPhase == FightPhaseState.FirstAir && dragon.StartFight, 3600));
            ShootFrom(level, hero, -72, 1);
            Assert.True(game.StepUntil(() => dragon.CurrentPhase == FightPhaseState.FirstStunned, 240));
            Assert.True(game.StepUntil(() => dragon.CurrentPhase == FightPhaseState.SecondGround, 2400));
            ShootFrom(level, hero, 72, -1);
            Assert.True(game.StepUntil(() => dragon.CurrentPhase == FightPhaseState.SecondStunned, 240));
            Assert.True(game.StepUntil(() => dragon.CurrentPhase == FightPhaseState.Dead, 3600));
            Assert.Equal(0, Finish(level, hero).Count);
        }

        /// <summary>
        /// The hero goes to x, and once the camera has followed, shoots an arrow as the archer hat does.
        /// </summary>
        void ShootFrom(GamePlayScene level, Hero hero, float x, float direction)
        {
            level.WorldManager.moveEntity(hero, new Vector3(x, 0, 0));
            Assert.True(game.StepUntil(() => level.Camera.UpdateBox.Contains(hero.AABB) == ContainmentType.Contains, 600));
            Arrow arrow = (Arrow)level.WorldManager.ArrowPool.Acquire(hero.Position, Quaternion.Identity, Vector3.One * 5, hero,
                Vector3.UnitX * direction, Arrow.ARROW_LIFETIME, new GameTime());
            arrow.SetValues(5, Vector3.UnitX * direction * 24);
            level.WorldManager.AddEntity(arrow);
        }
    }
}
