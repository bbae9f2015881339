using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using CustomModelAnimation;
using HeroesOfHat.Entity.Characters;
using HeroesOfHat.Entity.Characters.Enemies;
using HeroesOfHat.Entity.Characters.Enemies.ScriptedEnemies;
using HeroesOfHat.Entity.Hats;
using HeroesOfHat.Entity.Triggers;
using HeroesOfHat.Levels;
using HeroesOfHat.Scenes;
using HeroesOfHat.Scenes.Levels;
using HeroesOfHat.Scenes.Menu;
using HeroesOfHat.StateManagement;
using HeroesOfHat.StatusEffects;
using HeroesOfHat.Users;
using HeroesOfHat.Utility;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Xunit;

namespace HeroesOfHat.Tests
{
    [Collection("Game")]
    public partial class LevelTests
    {
        readonly GameFixture game;

        public LevelTests(GameFixture game)
        {
            this.game = game;
        }

        /// <summary>
        /// Starts the level from its difficulty menu's Normal, as a player does after choosing it on
        /// level select; for a level the trial locks there, the test's own call turns the trial off
        /// until the level has loaded. Checks its hero stands at checkpoint 0 with the given hats.
        /// </summary>
        Hero Start<T>(out T level, params Type[] hats) where T : GamePlayScene
        {
            Player player = Player.GetPlayer(0);
            Guide.IsTrialMode = typeof(T) == typeof(ForestOne) || typeof(T) == typeof(ForestTwo);
            HoHConstants.GameConstants.TRIAL_MODE = Guide.IsTrialMode;
            try
            {
                new DifficultySelectScene<T>(game.SceneManager, player).entryCollection.Single(e => e.Text == "Normal").OnSelectEntry(player);
                Assert.True(game.StepUntil(() => game.Scene<LoadingScene>() == null && game.Scene<T>() != null));
            }
            finally
            {
                Guide.IsTrialMode = true;
                HoHConstants.GameConstants.TRIAL_MODE = true;
            }

            level = game.Scene<T>();
            Hero hero = level.Heroes.Single();
            CheckPoint start = level.WorldManager.StartingCheckpoint;
            Assert.Equal(0, start.Number);
            Assert.True(game.StepUntil(() => hero.IsGrounded, 60));
            Assert.True(start.AABB.Intersects(hero.AABB));
            Assert.Equal(hats, hero.hatCollection.Select(h => h?.GetType()));
            return hero;
        }

        static IEnumerable<T> Entities<T>(GamePlayScene level)
        {
            return level.WorldManager.getCubes(level.WorldManager.worldBoundaries, new List<Cube>())
                .SelectMany(c => c.containedEntities).OfType<T>();
        }

        /// <summary>
        /// The hero walks into the level's LevelFinish, and the level ends in the victory scene with
        /// its time (the better of it and any earlier one) and the pages collected added to player
        /// one's progress.
        /// </summary>
        GameState.LevelState Finish(GamePlayScene level, Hero hero)
        {
            GameState.LevelState before = level.ControllingPlayer.settings[level.GetType()];
            LevelFinish finish = Entities<LevelFinish>(level).First();
            level.WorldManager.moveEntity(hero, finish.Position);
            Assert.True(game.StepUntil(() => level.hasBegunFinish, 10));
            Assert.True(game.StepUntil(() => game.Scene<VictoryScene>() != null, 1200));

            GameState.LevelState progress = level.ControllingPlayer.settings[level.GetType()];
            long time = level.LevelTimer.ElapsedMilliseconds;
            Assert.True(time > 0);
            Assert.Equal(before.time == 0 ? time : Math.Min(before.time, time), progress.time);
            for (int i = 0; i < 3; i++)
            {
                Assert.Equal(before[i] || (level.Collectables[i]?.isCollected ?? false), progress[i]);
            }
            return progress;
        }

        /// <summary>
        /// Starts the level; then the hero picks up page 0 and walks into the Finish, and the level
        /// ends with its time and that page in player one's progress.
        /// </summary>
        void PlaysToTheFinish<T>(params Type[] hats) where T : GamePlayScene
        {
            Hero hero = Start(out T level, hats);
            level.WorldManager.moveEntity(hero, level.Collectables[0].Position);
            Assert.True(game.StepUntil(() => level.Collectables[0].isCollected, 10));
            Assert.True(Finish(level, hero)[0]);
        }

        [Fact]
        public void ForestOnePlaysToTheFinish()
        {
            PlaysToTheFinish<ForestOne>(typeof(ArcherHat), null, null);
        }

        [Fact]
        public void ForestTwoPlaysToTheFinish()
        {
            PlaysToTheFinish<ForestTwo>(typeof(ArcherHat), typeof(JesterHat), typeof(DragonHat));
        }

        /// <summary>
        /// ForestTwo's bee, killed and fallen, is back at its start when the heroes run out of lives,
        /// and patrols from there at its own height again once a hero comes near.
        /// </summary>
        [Fact]
        public void AKilledBeePatrolsAgainWhenTheLevelRestarts()
        {
            Hero hero = Start(out ForestTwo level, typeof(ArcherHat), typeof(JesterHat), typeof(DragonHat));
            FlyingEnemy bee = Entities<FlyingEnemy>(level).Single();
            level.WorldManager.moveEntity(hero, new Vector3(110, 24, 0));
            bee.ApplyDamage(FlyingEnemy.HEALTH);
            Assert.True(game.StepUntil(() => bee.Position.Y < bee.StartingPosition.Y - 1, 300));
            hero.Lives = 0;
            hero.Health = 0;
            Assert.True(game.StepUntil(() => hero.Lives > 0, 10));
            level.WorldManager.moveEntity(hero, new Vector3(110, 24, 0));
            game.StepUntil(() => false, 60);
            Assert.Equal(bee.StartingPosition.Y, bee.Position.Y, 0.01f);
            Assert.True(bee.Position.X > bee.StartingPosition.X + 1);
        }

        /// <summary>
        /// A hero reaching the later checkpoint turns its book's pages, frames 90 to 188 at five
        /// times the rate (0.65 s), once: the clip ends, holds and is not started again while the
        /// hero stays; heroes now come back at this checkpoint.
        /// </summary>
        [Fact]
        public void ACheckPointTurnsItsPagesOnceWhenAHeroReachesIt()
        {
            Hero hero = Start(out ForestOne level, typeof(ArcherHat), null, null);
            CheckPoint later = Entities<CheckPoint>(level).Single(c => c.Number == 1);
            var pages = (RigidAnimationPlayer)typeof(CheckPoint).GetField("rigidPlayer", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(later);
            int completed = 0;
            pages.Completed += (sender, e) => completed++;

            level.WorldManager.moveEntity(hero, later.Position);
            Assert.True(game.StepUntil(() => level.WorldManager.LastCheckPoint == later, 10));
            Assert.False(game.StepUntil(() => completed > 0, 25));
            Assert.True(game.StepUntil(() => completed > 0, 30));
            game.StepUntil(() => false, 60);
            Assert.Equal(1, completed);
        }

        /// <summary>
        /// A hero standing by ForestOne's knight, within its sword's reach, is swung at and loses the
        /// swing's 3 health, unraised outside hardcore.
        /// </summary>
        [Fact]
        public void AKnightNextToTheHeroSwingsAndHurtsHim()
        {
            Hero hero = Start(out ForestOne level, typeof(ArcherHat), null, null);
            Melee knight = Entities<Melee>(level).Single();
            level.WorldManager.moveEntity(hero, knight.Position + new Vector3(1, 0, 0));
            Assert.True(game.StepUntil(() => hero.Health < HoHConstants.GameConstants.HERO_STARTING_HEALTH, 120));
            Assert.Equal(HoHConstants.GameConstants.HERO_STARTING_HEALTH - 3, hero.Health, 0.001f);

            // A dragon-hat burn of 20 over 2 s takes 10 in its first second: the knight's status
            // effects tick once a frame.
            float health = knight.Health;
            var burn = LogicalStatusEffect.Burn(StatusEffectRank.Heroic_Puzzle, 20, 2);
            knight.StatusEffects.AddEffect(ref burn);
            game.StepUntil(() => false, 60);
            Assert.Equal(health - 10, knight.Health, 0.5f);
        }

        [Fact]
        public void ANodeWithoutPositionScaleOrRotationStopsTheLoad()
        {
            GamePlayScene level = new GamePlayScene(game.SceneManager, Player.GetPlayer(0));
            level.LoadContent();
            string file = Path.GetTempFileName();
            string[] parts = { "<position x=\"0\" y=\"0\" z=\"0\"/>", "<scale x=\"1\" y=\"1\" z=\"1\"/>", "<rotation qx=\"0\" qy=\"0\" qz=\"0\" qw=\"1\"/>" };
            for (int missing = 0; missing < 3; missing++)
            {
                File.WriteAllText(file, "<scene><userData><![CDATA[<SceneData><Min>0,0,0</Min><Max>10,10,10</Max></SceneData>]]></userData><nodes><node>"
                    + string.Concat(parts.Where((p, i) => i != missing)) + "</node></nodes></scene>");
                Assert.False(LevelLoader.Load(file, level));
            }
            Assert.Empty(level.Heroes);
            File.Delete(file);
            level.UnloadContent();
        }
    }
}
