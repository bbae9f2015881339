using System.Linq;
using System.Reflection;
using HeroesOfHat.Entity;
using HeroesOfHat.Entity.Characters;
using HeroesOfHat.Entity.Characters.Enemies;
using HeroesOfHat.Entity.Hats;
using HeroesOfHat.Entity.Misc;
using HeroesOfHat.Entity.Projectiles;
using HeroesOfHat.Entity.Triggers;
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

        /// <summary>
        /// In Cave the jester hat's bomb, placed by the key, goes off and launches the key up into
        /// its zone, which draws it to the lock at the door: the door opens and stops blocking.
        /// </summary>
        [Fact]
        public void CavesKeyBombedIntoItsZoneOpensTheDoor()
        {
            Hero hero = Start(out Cave level, typeof(ArcherHat), typeof(JesterHat), typeof(DragonHat));
            SkeletonKey key = Entities<SkeletonKey>(level).Single();
            LockedDoor door = Entities<LockedDoor>(level).Single();
            level.WorldManager.moveEntity(hero, key.Position + new Vector3(-1, 1, 0));
            Assert.True(game.StepUntil(() => hero.IsGrounded && level.Camera.UpdateBox.Contains(hero.AABB) == ContainmentType.Contains, 600));
            hero.Facing = FacingDirection.Right;
            typeof(JesterHat).GetMethod("placeBomb", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(hero.hatCollection[1], new object[] { new GameTime() });
            Assert.True(game.StepUntil(() => door.physicsGroup == PhysicsGroup.Free, 600));
            Assert.True(Entities<KeyZoneTrigger>(level).Single().Unlocked);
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
