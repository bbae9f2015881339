using System;
using System.Collections.Generic;
using System.Linq;
using HeroesOfHat.Entity.Characters;
using HeroesOfHat.Entity.Characters.Enemies;
using HeroesOfHat.Entity.Hats;
using HeroesOfHat.Entity.Projectiles;
using HeroesOfHat.Entity.Triggers;
using HeroesOfHat.Levels;
using HeroesOfHat.Scenes;
using HeroesOfHat.Scenes.Levels;
using HeroesOfHat.Scenes.Menu;
using HeroesOfHat.StateManagement;
using HeroesOfHat.Users;
using Microsoft.Xna.Framework;
using Xunit;

namespace HeroesOfHat.Tests
{
    [Collection("Game")]
    public class SwampLevelTests
    {
        readonly GameFixture game;

        public SwampLevelTests(GameFixture game)
        {
            this.game = game;
        }

        /// <summary>
        /// Starts the level as the difficulty menu does and checks its hero stands at checkpoint 0
        /// with the given hats.
        /// </summary>
        Hero Start(GamePlayScene level, params Type[] hats)
        {
            LoadingScene.Load(game.SceneManager, true, false, game.SceneManager.textureList[LevelSelectScene.levelIndex(level.GetType())], level);
            Assert.True(game.StepUntil(() => game.Scene<LoadingScene>() == null && game.Scene<GamePlayScene>() == level));
            Hero hero = level.Heroes.Single();
            Assert.Equal(0, level.WorldManager.StartingCheckpoint.Number);
            Assert.True(game.StepUntil(() => hero.IsGrounded, 60));
            Assert.True(level.WorldManager.StartingCheckpoint.AABB.Intersects(hero.AABB));
            Assert.Equal(hats, hero.hatCollection.Select(h => h?.GetType()));
            return hero;
        }

        /// <summary>
        /// The hero walks into the level's LevelFinish, and the level ends in the victory scene with
        /// its time and the pages collected in player one's progress.
        /// </summary>
        void Finish(GamePlayScene level, Hero hero, int pages)
        {
            LevelFinish finish = level.WorldManager.getCubes(level.WorldManager.worldBoundaries, new List<Cube>())
                .SelectMany(c => c.containedEntities).OfType<LevelFinish>().First();
            level.WorldManager.moveEntity(hero, finish.Position);
            Assert.True(game.StepUntil(() => level.hasBegunFinish, 10));
            Assert.True(game.StepUntil(() => game.Scene<VictoryScene>() != null, 1200));
            GameState.LevelState progress = level.ControllingPlayer.settings[level.GetType()];
            Assert.Equal(level.LevelTimer.ElapsedMilliseconds, progress.time);
            Assert.Equal(pages, progress.Count);
        }

        [Theory]
        [InlineData(typeof(NewSwampOne), typeof(ArcherHat), typeof(JesterHat), null)]
        [InlineData(typeof(SwampTwo), typeof(ArcherHat), typeof(JesterHat), null)]
        [InlineData(typeof(Cave), typeof(ArcherHat), typeof(JesterHat), typeof(DragonHat))]
        [InlineData(typeof(Castle), typeof(ArcherHat), typeof(JesterHat), typeof(DragonHat))]
        public void LevelPlaysToTheFinish(Type levelType, params Type[] hats)
        {
            GamePlayScene level = (GamePlayScene)Activator.CreateInstance(levelType, game.SceneManager, Player.GetPlayer(0));
            Hero hero = Start(level, hats);
            level.WorldManager.moveEntity(hero, level.Collectables[0].Position);
            Assert.True(game.StepUntil(() => level.Collectables[0].isCollected, 10));
            Finish(level, hero, 1);
        }

        /// <summary>
        /// The hero leaves the start and the dragon's fight begins; an arrow through each
        /// chandelier's rope, as the archer hat shoots it, drops the chandelier that stuns the
        /// dragon. After the second stun the dragon wears out and dies, and the fight's own finish
        /// at the origin ends the level.
        /// </summary>
        [Fact]
        public void BossLevelEndsInTheFinishTheDragonFightLeaves()
        {
            BossLevel level = new BossLevel(game.SceneManager, Player.GetPlayer(0));
            Hero hero = Start(level, typeof(ArcherHat), typeof(JesterHat), typeof(DragonHat));
            Dragon dragon = level.Drag;
            level.WorldManager.moveEntity(hero, new Vector3(-10, 0, 0));
            Assert.True(game.StepUntil(() => dragon.CurrentPhase == FightPhaseState.FirstAir && dragon.StartFight, 3600));
            ShootFrom(level, hero, -72, 1);
            Assert.True(game.StepUntil(() => dragon.CurrentPhase == FightPhaseState.FirstStunned, 240));
            Assert.True(game.StepUntil(() => dragon.CurrentPhase == FightPhaseState.SecondGround, 2400));
            ShootFrom(level, hero, 72, -1);
            Assert.True(game.StepUntil(() => dragon.CurrentPhase == FightPhaseState.SecondStunned, 240));
            Assert.True(game.StepUntil(() => dragon.CurrentPhase == FightPhaseState.Dead, 3600));
            Finish(level, hero, 0);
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
