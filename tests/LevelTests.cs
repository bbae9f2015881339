using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using HeroesOfHat.Entity.Characters;
using HeroesOfHat.Entity.Hats;
using HeroesOfHat.Entity.Triggers;
using HeroesOfHat.Levels;
using HeroesOfHat.Scenes;
using HeroesOfHat.Scenes.Levels;
using HeroesOfHat.Scenes.Menu;
using HeroesOfHat.StateManagement;
using HeroesOfHat.Users;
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
        /// Starts the level as the difficulty menu does and checks its hero stands at checkpoint 0
        /// with the given hats.
        /// </summary>
        Hero Start(GamePlayScene level, params Type[] hats)
        {
            LoadingScene.Load(game.SceneManager, true, false, game.SceneManager.textureList[LevelSelectScene.levelIndex(level.GetType())], level);
            Assert.True(game.StepUntil(() => game.Scene<LoadingScene>() == null && game.Scene<GamePlayScene>() == level));

            Hero hero = level.Heroes.Single();
            CheckPoint start = level.WorldManager.StartingCheckpoint;
            Assert.Equal(0, start.Number);
            Assert.True(game.StepUntil(() => hero.IsGrounded, 60));
            Assert.True(start.AABB.Intersects(hero.AABB));
            Assert.Equal(hats, hero.hatCollection.Select(h => h?.GetType()));
            return hero;
        }

        /// <summary>
        /// The hero walks into the level's LevelFinish, and the level ends in the victory scene with
        /// its time and the pages collected in player one's progress.
        /// </summary>
        GameState.LevelState Finish(GamePlayScene level, Hero hero, int pages)
        {
            LevelFinish finish = level.WorldManager.getCubes(level.WorldManager.worldBoundaries, new List<Cube>())
                .SelectMany(c => c.containedEntities).OfType<LevelFinish>().First();
            level.WorldManager.moveEntity(hero, finish.Position);
            Assert.True(game.StepUntil(() => level.hasBegunFinish, 10));
            Assert.True(game.StepUntil(() => game.Scene<VictoryScene>() != null, 1200));

            GameState.LevelState progress = level.ControllingPlayer.settings[level.GetType()];
            Assert.Equal(level.LevelTimer.ElapsedMilliseconds, progress.time);
            Assert.True(progress.time > 0 && progress.Count == pages);
            return progress;
        }

        /// <summary>
        /// Starts the level; then the hero picks up page 0 and walks into the Finish, and the level
        /// ends with its time and that page in player one's progress.
        /// </summary>
        void PlaysToTheFinish(Func<SceneManager, Player, GamePlayScene> create, params Type[] hats)
        {
            GamePlayScene level = create(game.SceneManager, Player.GetPlayer(0));
            Hero hero = Start(level, hats);
            level.WorldManager.moveEntity(hero, level.Collectables[0].Position);
            Assert.True(game.StepUntil(() => level.Collectables[0].isCollected, 10));
            Assert.True(Finish(level, hero, 1)[0]);
        }

        [Fact]
        public void ForestOnePlaysToTheFinish()
        {
            PlaysToTheFinish((s, p) => new ForestOne(s, p), typeof(ArcherHat), null, null);
        }

        [Fact]
        public void ForestTwoPlaysToTheFinish()
        {
            PlaysToTheFinish((s, p) => new ForestTwo(s, p), typeof(ArcherHat), typeof(JesterHat), typeof(DragonHat));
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
