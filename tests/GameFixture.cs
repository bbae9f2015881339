using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using HeroesOfHat.Scenes;
using HeroesOfHat.Scenes.Menu;
using HeroesOfHat.StateManagement;
using Microsoft.Xna.Framework.Storage;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace HeroesOfHat.Tests
{
    /// <summary>
    /// One running game for every test: MonoGame allows one Game at a time, and the game keeps its
    /// players, input and sounds in statics. Saves go to a temporary folder. The game is started
    /// and stepped until its intro has played out into the main menu; what was seen is kept for
    /// the start's own test, whichever test runs first.
    /// </summary>
    public sealed class GameFixture : IDisposable
    {
        public readonly Game1 Game;
        public readonly SceneManager SceneManager;
        public readonly bool IntroShown;
        public readonly bool MainMenuAfterIntro;

        public GameFixture()
        {
            StorageDevice.RootFolder = Directory.CreateTempSubdirectory("hoh-saves").FullName;
            Game = new Game1();
            // One update a frame, however slow the machine draws, so that a count of frames is game time.
            Game.MaxElapsedTime = Game.TargetElapsedTime;
            Game.RunOneFrame();
            SceneManager = Game.Components.OfType<SceneManager>().Single();
            IntroShown = StepUntil(() => Scene<IntroMovieScene>() != null);
            MainMenuAfterIntro = StepUntil(() => Scene<LoadingScene>() == null && SceneManager.MainMenuScene != null)
                && Scene<IntroMovieScene>() == null && SceneManager.MenuBackgroundScene != null;
        }

        /// <summary>
        /// Goes back to the main menu the way the game leaves a level for it, unless the main menu is
        /// on top within two seconds.
        /// </summary>
        public void ToMainMenu()
        {
            if (StepUntil(() => Scene<LoadingScene>() == null && SceneManager.MainMenuScene != null && SceneManager.MenuBackgroundScene != null, 120))
            {
                return;
            }
            BackgroundScene background = new BackgroundScene(SceneManager);
            background.camera.initStartScreenCurve();
            LoadingScene.Load(SceneManager, true, false, background, new MainMenuScene(SceneManager));
            Assert.True(StepUntil(() => Scene<LoadingScene>() == null && SceneManager.MainMenuScene != null));
        }

        public List<Scene> Scenes
        {
            get
            {
                FieldInfo scenes = typeof(SceneManager).GetField("sceneCollection", BindingFlags.NonPublic | BindingFlags.Instance);
                return (List<Scene>)scenes.GetValue(SceneManager);
            }
        }

        public T Scene<T>() where T : Scene
        {
            return Scenes.OfType<T>().LastOrDefault();
        }

        /// <summary>
        /// Runs frames of the game until done answers true, or gives up after maxFrames.
        /// </summary>
        public bool StepUntil(Func<bool> done, int maxFrames = 1200)
        {
            for (int i = 0; i < maxFrames && !done(); i++)
            {
                Game.RunOneFrame();
            }
            return done();
        }

        public void Dispose()
        {
            Game.Dispose();
        }
    }

    [CollectionDefinition("Game")]
    public class GameCollection : ICollectionFixture<GameFixture>
    {
    }
}
