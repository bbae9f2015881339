using System.Linq;
using System.Reflection;
using HeroesOfHat.Entity;
using HeroesOfHat.Entity.Characters;
using HeroesOfHat.Entity.Characters.Enemies;
using HeroesOfHat.Entity.Hats;
using HeroesOfHat.Entity.Characters.Enemies.ScriptedEnemies;
using HeroesOfHat.Entity.Misc;
using HeroesOfHat.Entity.Platforms;
using HeroesOfHat.Entity.Projectiles;
using HeroesOfHat.Entity.Triggers;
using HeroesOfHat.Scenes;
using HeroesOfHat.Scenes.Levels;
using HeroesOfHat.Users;
using HeroesOfHat.Utility;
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

        /// <summary>
        /// In NewSwampOne a hero who walks into the first fly trap, inside the trigger around it, is
        /// bitten and loses a life, but only after staying there for the trap's two second delay.
        /// </summary>
        [Fact]
        public void AFlyTrapBitesAHeroWhoEntersItsTrigger()
        {
            Hero hero = Start(out NewSwampOne level, typeof(ArcherHat), typeof(JesterHat), null);
            VenusFlyTrap trap = Entities<VenusFlyTrap>(level).OrderBy(t => t.Position.X).First();
            int lives = hero.Lives;
            level.WorldManager.moveEntity(hero, trap.Position + new Vector3(-1.5f, 0, 0));
            System.Func<bool> bitten = () => { hero.velocity.X = 4; return hero.Lives < lives; };
            Assert.False(game.StepUntil(bitten, 90));
            Assert.True(game.StepUntil(bitten, 90));
        }

        /// <summary>
        /// NewSwampOne's lily pads: an arrow into the arrow switch lifts the first pad by its increment
        /// and it stops there; a hero in the trigger before the second pad starts it moving.
        /// </summary>
        [Fact]
        public void LilyPadsMoveOnceTheirSwitchesArePressed()
        {
            Hero hero = Start(out NewSwampOne level, typeof(ArcherHat), typeof(JesterHat), null);
            PlatformIncrement lift = Entities<PlatformIncrement>(level).Single();
            PlatformTrigger bob = Entities<PlatformTrigger>(level).Single();
            float liftY = lift.Position.Y, bobY = bob.Position.Y;

            ShootFrom(level, hero, new Vector3(220, 7, 0), -1);
            Assert.True(game.StepUntil(() => lift.velocity == Vector3.Zero && lift.Position.Y > liftY + 2.9f, 180));
            game.StepUntil(() => false, 30);
            Assert.Equal(liftY + 3, lift.Position.Y, 0.2f);

            Assert.Equal(Vector3.Zero, bob.velocity);
            level.WorldManager.moveEntity(hero, new Vector3(234, 7, 0));
            Assert.True(game.StepUntil(() => bob.Position.Y > bobY + 1, 120));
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

        /// <summary>
        /// In Castle the dragon follows the hero to the near end of its flight box, under the first
        /// chandelier. An arrow from the ledge into that chandelier's trigger drops it on the dragon,
        /// three times as each chandelier rises back and the dragon comes round again; the third
        /// kills it, and the finish it lays out ends the level. Heroes who run out of lives while
        /// the dragon is down restart the fight at three hits, each of which still counts.
        /// </summary>
        [Fact]
        public void CastlesChandeliersKillTheDragonAndItsFinishEndsTheLevel()
        {
            Hero hero = Start(out Castle level, typeof(ArcherHat), typeof(JesterHat), typeof(DragonHat));
            SimpleDragon dragon = Entities<SimpleDragon>(level).Single();
            Chandelier first = Entities<Chandelier>(level).OrderBy(c => c.Position.X).First();
            Vector3 hanging = first.Position;
            Assert.Empty(Entities<LevelFinish>(level));
            void DropTheChandelier(int hitsLeft)
            {
                level.WorldManager.moveEntity(hero, new Vector3(76, -10, 0));
                Assert.True(game.StepUntil(() => Vector3.Distance(dragon.Position, new Vector3(98, -10, 0)) < 1
                    && first.physicsGroup == PhysicsGroup.Platform && first.Position.Y >= hanging.Y, 1200));
                ShootFrom(level, hero, new Vector3(76, -10, 0), 1);
                Assert.True(game.StepUntil(() => dragon.hitTimes == hitsLeft, 120));
            }
            DropTheChandelier(2);
            hero.Lives = 0;
            hero.Health = 0;
            Assert.True(game.StepUntil(() => dragon.hitTimes == 3, 120));
            for (int hits = 1; hits <= 3; hits++)
            {
                DropTheChandelier(3 - hits);
            }
            Assert.Equal(0, Finish(level, hero).Count);
        }

        /// <summary>
        /// The hero leaves the start and the dragon's fight begins; killed in its first air phase, the
        /// hero comes back standing on the ledge under the spawn point it moved, unhurt. An arrow through each
        /// chandelier's rope, as the archer hat shoots it, drops the chandelier that stuns the
        /// dragon. After the second stun the dragon wears out and dies, and the fight's own finish
        /// at the origin ends the level, with no pages to record.
        /// </summary>
        [Fact]
        public void BossLevelEndsInTheFinishTheDragonFightLeaves()
        {
            Hero hero = Start(out BossLevel level, typeof(ArcherHat), typeof(JesterHat), typeof(DragonHat));
            Dragon dragon = level.Dragon;
            level.WorldManager.moveEntity(hero, new Vector3(-10, 0, 0));
            Assert.True(game.StepUntil(() => dragon.CurrentPhase == FightPhaseState.FirstAir && dragon.StartFight, 3600));
            int lives = hero.Lives;
            hero.Health = 0;
            Assert.True(game.StepUntil(() => hero.Lives < lives && hero.IsGrounded, 120));
            game.StepUntil(() => false, 60);
            Assert.Equal(-43.5f, hero.Position.X, 0.1f);
            Assert.Equal(3.5f, hero.Position.Y, 0.1f);
            Assert.True(hero.IsGrounded);
            Assert.Equal(HoHConstants.GameConstants.HERO_STARTING_HEALTH, hero.Health);
            ShootFrom(level, hero, new Vector3(-72, 0, 0), 1);
            Assert.True(game.StepUntil(() => dragon.CurrentPhase == FightPhaseState.FirstStunned, 240));
            Assert.True(game.StepUntil(() => dragon.CurrentPhase == FightPhaseState.SecondGround, 2400));
            ShootFrom(level, hero, new Vector3(72, 0, 0), -1);
            Assert.True(game.StepUntil(() => dragon.CurrentPhase == FightPhaseState.SecondStunned, 240));
            Assert.True(game.StepUntil(() => dragon.CurrentPhase == FightPhaseState.Dead, 3600));
            Assert.Equal(0, Finish(level, hero).Count);
        }

        /// <summary>
        /// The hero goes to from, and once the camera has followed, shoots an arrow as the archer hat does.
        /// </summary>
        void ShootFrom(GamePlayScene level, Hero hero, Vector3 from, float direction)
        {
            level.WorldManager.moveEntity(hero, from);
            Assert.True(game.StepUntil(() => level.Camera.UpdateBox.Contains(hero.AABB) == ContainmentType.Contains, 600));
            Arrow arrow = (Arrow)level.WorldManager.ArrowPool.Acquire(hero.Position, Quaternion.Identity, Vector3.One * 5, hero,
                Vector3.UnitX * direction, Arrow.ARROW_LIFETIME, new GameTime());
            arrow.SetValues(5, Vector3.UnitX * direction * 24);
            level.WorldManager.AddEntity(arrow);
        }
    }
}
