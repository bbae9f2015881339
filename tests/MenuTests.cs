/*
 * Drives the game's menu screens from the main menu through the fixture's single running game.
 * Entries are chosen by calling OnSelectEntry. Button presses are faked by writing a GamePadState
 * into UserInput's private static pad array and calling one scene's HandleInput. MainMenu and Open
 * wait for a ready main menu before each screen is opened. Every test goes back there through
 * LeaveLevelSelect or MainMenu, so the next test finds the same start. Players, pad states and
 * trial mode are shared statics, so several tests put back what they change, such as trial mode
 * and player one's progress.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using HeroesOfHat.Entity.Characters;
using HeroesOfHat.Scenes.Levels;
using HeroesOfHat.Scenes;
using HeroesOfHat.Scenes.Menu;
using HeroesOfHat.StateManagement;
using HeroesOfHat.UI;
using HeroesOfHat.Users;
using HeroesOfHat.Users.Input;
using HeroesOfHat.Utility;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace HeroesOfHat.Tests
{
    /// <summary>
    /// Each screen reached from the main menu, driven through its menu entries and the pad input its
    /// scene reads; every test starts and ends at the main menu.
    /// </summary>
    [Collection("Game")]
    public class MenuTests
    {
        readonly GameFixture game;
        /// <summary>
        /// Static, so every test here works on the same two player objects; a device or settings
        /// given to One in one test are still there in the next.
        /// </summary>
        static readonly Player One = Player.GetPlayer(0);
        static readonly Player Two = Player.GetPlayer(1);

        public MenuTests(GameFixture game)
        {
            this.game = game;
        }

        /// <summary>
        /// Steps until the main menu is on top and takes input (its camera is in place).
        /// </summary>
        MainMenuScene MainMenu()
        {
            game.ToMainMenu();
            // The menu can be on top before it takes input; a background camera Z above 60 is
            // taken as the camera being in place.
            Assert.True(game.StepUntil(() => game.SceneManager.MainMenuScene != null
                && game.SceneManager.MenuBackgroundScene?.getCameraPosition().Z > 60));
            return game.SceneManager.MainMenuScene;
        }

        /// <summary>
        /// Selects main menu entry i for player one, a second time if the first only signed him in.
        /// </summary>
        T Open<T>(int i) where T : Scene
        {
            MainMenuScene menu = MainMenu();
            // When no gamer is signed in, the first select only signs player one in and opens
            // nothing, so the entry is selected again if the wanted scene is missing.
            menu.entryCollection[i].OnSelectEntry(One);
            if (game.Scene<T>() == null)
            {
                menu.entryCollection[i].OnSelectEntry(One);
            }
            return game.Scene<T>();
        }

        /// <summary>
        /// Holds button down on a pad (one unless told) for one input poll of scene.
        /// </summary>
        static void Press(Scene scene, Buttons button, int pad = 0)
        {
            // The array is written in place, so the scene sees the pressed button when HandleInput
            // polls just below.
            var pads = (GamePadState[])typeof(UserInput)
                .GetField("currentGamePadStates", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            // Both sticks and both triggers at rest; only the given button is down.
            pads[pad] = new GamePadState(Vector2.Zero, Vector2.Zero, 0, 0, button);
            scene.HandleInput(new GameTime());
            // Reset straight after, so the button is not still down for the next frame the game
            // runs; the previous-state array is not touched.
            pads[pad] = new GamePadState();
        }

        /// <summary>
        /// Presses B on level select once its camera has reached the book.
        /// </summary>
        void LeaveLevelSelect(LevelSelectScene levels)
        {
            // Waits up to 1200 frames for the background's book to finish before B is pressed;
            // MainMenu then waits for the main menu to be ready again.
            Assert.True(game.StepUntil(() => game.SceneManager.MenuBackgroundScene.isBookFinished()));
            Press(levels, Buttons.B);
            MainMenu();
        }

        /// <summary>
        /// Starts Stillness of the Wood on Normal from level select; the loading screen shows its art.
        /// </summary>
        ForestOne StartForestOne()
        {
            // Level select's entry 0 is ForestOne, and its difficulty menu's entry 0 is Normal.
            Open<LevelSelectScene>(0).entryCollection[0].OnSelectEntry(One);
            game.Scene<DifficultySelectScene<ForestOne>>().entryCollection[0].OnSelectEntry(One);
            // The loading scene exists straight after the selection; its private levelArt must be
            // the very texture held at textureList[1].
            Assert.Same(game.SceneManager.textureList[1], typeof(LoadingScene)
                .GetField("levelArt", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(game.Scene<LoadingScene>()));
            Assert.True(game.StepUntil(() => game.Scene<LoadingScene>() == null && game.SceneManager.GamePlayScene is ForestOne));
            return (ForestOne)game.SceneManager.GamePlayScene;
        }

        /// <summary>
        /// Leaves the level through the pause menu's Exit and its confirmation, to level select.
        /// </summary>
        LevelSelectScene ExitLevel(GamePlayScene level)
        {
            Press(level, Buttons.Start);
            // Pause entry 2 is Exit; A on its confirmation accepts, while B declines, as the pause
            // test shows.
            game.Scene<PauseMenuScene>().entryCollection[2].OnSelectEntry(One);
            Press(game.Scene<ConfirmationScene>(), Buttons.A);
            Assert.True(game.StepUntil(() => game.Scene<LoadingScene>() == null && game.Scene<LevelSelectScene>() != null));
            return game.Scene<LevelSelectScene>();
        }

        [Fact]
        public void PlaySignsInThenOpensLevelSelect_BackAsksBeforeExiting()
        {
            MainMenuScene menu = MainMenu();
            // Two presses down land on the third entry; one frame later the background's third
            // model must be playing.
            Press(menu, Buttons.DPadDown);
            Press(menu, Buttons.DPadDown);
            game.Game.RunOneFrame();
            var signs = (List<MenuModel>)typeof(BackgroundScene)
                .GetField("models", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(game.SceneManager.MenuBackgroundScene);
            Assert.True(signs[2].IsPlaying, "in trial the third entry moves the Buy Now sign, the one drawn");
            // Two presses up put the selection back on the first entry, where the menu started.
            Press(menu, Buttons.DPadUp);
            Press(menu, Buttons.DPadUp);

            // With the signed-in list cleared, the first select of Play only signs player one in:
            // exactly one gamer is signed in and level select is not yet open.
            Gamer.signedIn.Clear();
            menu.entryCollection[0].OnSelectEntry(One);
            Assert.Single(Gamer.SignedInGamers);
            Assert.Null(game.Scene<LevelSelectScene>());

            // The second select opens level select, and by then One has a connected storage
            // device.
            menu.entryCollection[0].OnSelectEntry(One);
            Assert.True(One.StorageDevice.IsConnected);
            LeaveLevelSelect(game.Scene<LevelSelectScene>());

            // B on the main menu asks for confirmation; right then A leaves the same main menu
            // scene in place, so this choice declines quitting.
            Press(menu, Buttons.B);
            ConfirmationScene confirm = game.Scene<ConfirmationScene>();
            Press(confirm, Buttons.DPadRight);
            Press(confirm, Buttons.A);
            Assert.Same(menu, MainMenu());
        }

        [Fact]
        public void LevelSelectListsTheLevels_InTrialTheThirdOnLeadsToBuyNow()
        {
            // Skip(1) and SkipLast(1) drop the first and last keys of LevelSelectScene.levels; the
            // listed entries must equal the rest, in order.
            LevelSelectScene levels = Open<LevelSelectScene>(0);
            // Six levels: the boss level is listed only once the six are finished in hardcore.
            Assert.Equal(LevelSelectScene.levels.Skip(1).SkipLast(1).Select(l => l.Key), levels.entryCollection.Select(e => e.Text));

            // In trial, the third listed level opens Buy Now instead of a difficulty menu.
            levels.entryCollection[2].OnSelectEntry(One);
            BuyNowMenuScene buy = game.Scene<BuyNowMenuScene>();
            // B does not close Buy Now; selecting its second entry does.
            Press(buy, Buttons.B);
            Assert.NotEqual(SceneState.Dead, buy.SceneState);
            buy.entryCollection[1].OnSelectEntry(One);
            Assert.Equal(SceneState.Dead, buy.SceneState);

            // The second level's difficulty menu closes on B within the step limit, leaving level
            // select on top.
            levels.entryCollection[1].OnSelectEntry(One);
            Press(game.Scene<DifficultySelectScene<ForestTwo>>(), Buttons.B);
            Assert.True(game.StepUntil(() => game.Scene<DifficultySelectScene<ForestTwo>>() == null));
            LeaveLevelSelect(levels);
        }

        /// <summary>
        /// Holding both bumpers, both triggers, left stick up and right stick down on level select
        /// adds the levels not yet listed, here the bonus level: each level is then listed once.
        /// </summary>
        [Fact]
        public void LevelSelectsEveryLevelComboListsEachLevelOnce()
        {
            LevelSelectScene levels = Open<LevelSelectScene>(0);
            // Waits for the camera to sit exactly at the level select position, not merely for the
            // book to finish.
            Assert.True(game.StepUntil(() => game.SceneManager.MenuBackgroundScene.isBookFinished()
                && game.SceneManager.MenuBackgroundScene.getCameraPosition() == HoHConstants.CameraConstants.LEVEL_SELECT_CAMERA_POS));
            // The left stick is pushed full up and the right stick full down, both triggers are
            // pulled fully, and every named button is held at once.
            GamePadState combo = new GamePadState(new Vector2(0, 1), new Vector2(0, -1), 1, 1,
                Buttons.LeftShoulder | Buttons.RightShoulder | Buttons.LeftTrigger | Buttons.RightTrigger | Buttons.LeftThumbstickUp | Buttons.RightThumbstickDown);
            // The combo goes into both the current and the previous states, so it reads as held
            // over two polls.
            foreach (string states in new[] { "currentGamePadStates", "previousGamePadStates" })
            {
                ((GamePadState[])typeof(UserInput).GetField(states, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null))[0] = combo;
            }
            levels.HandleInput(new GameTime());
            // After one poll, every key except the first of LevelSelectScene.levels is listed,
            // each once and in order.
            Assert.Equal(LevelSelectScene.levels.Skip(1).Select(l => l.Key), levels.entryCollection.Select(e => e.Text));
            game.Game.RunOneFrame();
            LeaveLevelSelect(levels);
        }

        [Fact]
        public void DifficultyOffersCheatOnlyOnceLevelsOneToSixHaveAllPages()
        {
            LevelSelectScene levels = Open<LevelSelectScene>(0);
            levels.entryCollection[0].OnSelectEntry(One);
            var difficulty = game.Scene<DifficultySelectScene<ForestOne>>();
            Assert.Equal(new[] { "Normal", "Hardcore" }, difficulty.entryCollection.Select(e => e.Text));
            Press(difficulty, Buttons.B);

            // Reflection gets the private per-level array; flags 7 sets its three lowest bits for
            // levels 1 to 6, which the test uses to mark every page collected.
            var pages = (GameState.LevelState[])typeof(GameState)
                .GetField("levelData", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(One.settings);
            for (int i = 1; i <= 6; i++)
            {
                pages[i].flags = 7;
            }
            levels.entryCollection[0].OnSelectEntry(One);
            difficulty = game.Scene<DifficultySelectScene<ForestOne>>();
            // With those pages recorded, Cheat! is offered as the last entry.
            Assert.Equal("Cheat!", difficulty.entryCollection.Last().Text);
            Press(difficulty, Buttons.B);
            // Clear wipes the progress again, so later tests on the shared One start with none.
            One.settings.Clear();
            LeaveLevelSelect(levels);
        }

        [Fact]
        public void OptionsChangeWhatTheyNameAndAreLoadedBackAfterARestart()
        {
            SettingsMenuScene options = Open<SettingsMenuScene>(1);
            // Selecting each of the first five entries once steps each option to its next value,
            // and the entry texts then name the new values.
            for (int i = 0; i < 5; i++)
            {
                options.entryCollection[i].OnSelectEntry(One);
            }
            Assert.Equal(new[] { "Movement: Left Stick", "Vibration: off", "UI Size: large", "Music Volume: 40%", "SFX Volume: 60%" },
                options.entryCollection.Take(5).Select(e => e.Text));
            // Each change reaches the game's globals at once: the input layout, pad one's
            // vibration scale of 0, the UI size and a music volume of 0.4.
            Assert.Equal(ControlScheme.LeftStick, One.Input.Layout.LayoutType);
            Assert.Equal(0f, UserInput.VibrationScale[0]);
            Assert.Equal(UIManager.UISize.large, UIManager.UISizeLevel);
            Assert.Equal(.4f, HoHConstants.GameConstants.MUSIC_VOLUME, 3);
            Press(options, Buttons.B);

            // A new start: a fresh player loads what Options saved (volumes are not part of the save).
            var restarted = new Player(PlayerIndex.One) { StorageDevice = One.StorageDevice };
            // A new player sharing One's device stands in for a restart; Load must succeed and
            // give back the movement, vibration and UI size that Options saved.
            bool loaded = false;
            restarted.settings.Load(ok => loaded = ok);
            Assert.True(loaded);
            Assert.Equal(ControlScheme.LeftStick, restarted.settings.Movement);
            Assert.Equal(UserInput.VibrationLevel.off, restarted.settings.Vibration);
            Assert.Equal(UIManager.UISize.large, restarted.settings.UISize);

            MainMenu();
            options = Open<SettingsMenuScene>(1);
            // After entry 5 is selected, the music volume reads 0.3; entry 6 is selected before
            // returning to the main menu.
            options.entryCollection[5].OnSelectEntry(One);
            Assert.Equal(.3f, HoHConstants.GameConstants.MUSIC_VOLUME, 3);
            options.entryCollection[6].OnSelectEntry(One);
            MainMenu();
        }

        [Fact]
        public void ExtrasPagesThroughSixPictures_CreditsShow_BackReturns()
        {
            // Extras is opened with trial mode off, after stepping until the game's TRIAL_MODE
            // follows Guide; trial is then turned back on.
            Guide.IsTrialMode = false;
            game.StepUntil(() => !HoHConstants.GameConstants.TRIAL_MODE);
            ExtrasScene extras = Open<ExtrasScene>(2);
            Guide.IsTrialMode = true;
            FieldInfo page = typeof(ExtrasScene).GetField("textureIndex", BindingFlags.NonPublic | BindingFlags.Instance);
            // Seven selections of entry 1 from the first picture leave textureIndex at 5, the last
            // of six, so paging stops at the end and does not wrap.
            for (int i = 0; i < 7; i++)
            {
                extras.entryCollection[1].OnSelectEntry(One);
            }
            Assert.Equal(5, page.GetValue(extras));
            // Entry 2 pages back one, from 5 to 4.
            extras.entryCollection[2].OnSelectEntry(One);
            Assert.Equal(4, page.GetValue(extras));
            Press(extras, Buttons.B);

            CreditsScene credits = Open<CreditsScene>(3);
            Assert.Equal("Back To Main Menu", credits.entryCollection.Single().Text);
            Press(credits, Buttons.B);
            MainMenu();
        }

        [Fact]
        public void BuyNowInTrialBuysNothingAndReturnsToTheMainMenu()
        {
            MainMenuScene before = MainMenu();
            BuyNowMenuScene buy = Open<BuyNowMenuScene>(2);
            // B leaves Buy Now as the top scene.
            Press(buy, Buttons.B);
            Assert.Same(buy, game.Scenes.Last());
            // In trial, entry 0 buys nothing: it pushes a loading scene that leads to a new main
            // menu, and trial mode stays on.
            buy.entryCollection[0].OnSelectEntry(One);
            Assert.IsType<LoadingScene>(game.Scenes.Last());
            Assert.NotSame(before, MainMenu());
            Assert.True(Guide.IsTrialMode);
        }

        [Fact]
        public void StartPausesForTheControllingPlayer_ExitAsksFirst()
        {
            ForestOne level = StartForestOne();
            // Start on pad one opens a pause menu controlled by player one.
            Press(level, Buttons.Start);
            PauseMenuScene pause = game.Scene<PauseMenuScene>();
            Assert.Same(One, pause.ControllingPlayer);
            // Entry 1 opens options, which B closes; entry 0 resumes and the pause menu dies.
            pause.entryCollection[1].OnSelectEntry(One);
            Press(game.Scene<SettingsMenuScene>(), Buttons.B);
            pause.entryCollection[0].OnSelectEntry(One);
            Assert.Equal(SceneState.Dead, pause.SceneState);

            Press(level, Buttons.Start);
            pause = game.Scene<PauseMenuScene>();
            pause.entryCollection[2].OnSelectEntry(One);
            // B declines the exit: the confirmation closes and the pause menu is on top again.
            Press(game.Scene<ConfirmationScene>(), Buttons.B);
            Assert.True(game.StepUntil(() => game.Scene<ConfirmationScene>() == null));
            Assert.Same(pause, game.Scenes.Last());
            pause.entryCollection[0].OnSelectEntry(One);
            LeaveLevelSelect(ExitLevel(level));
        }

        [Fact]
        public void AnotherPadJoinsOnlyInTheSpawnArea_ItsStartOpensTheSecondaryPauseMenu()
        {
            ForestOne level = StartForestOne();
            Hero first = level.Heroes.Single();
            // Moving the hero 40 right and 2 up takes it out of the spawn area, so canSpawn turns
            // false and pad two's Start adds no hero.
            level.WorldManager.moveEntity(first, first.Position + new Vector3(40, 2, 0));
            Assert.True(game.StepUntil(() => !level.canSpawn, 60));
            Press(level, Buttons.Start, 1);
            Assert.Single(level.Heroes);

            // Just above the starting checkpoint, canSpawn is true again, and pad two's Start adds
            // a second hero.
            level.WorldManager.moveEntity(first, level.WorldManager.StartingCheckpoint.Position + Vector3.Up * 2);
            Assert.True(game.StepUntil(() => level.canSpawn, 60));
            Press(level, Buttons.Start, 1);
            Assert.Equal(2, level.Heroes.Count);

            // With the second hero in play, another Start from pad two opens the secondary pause
            // menu for player two.
            Press(level, Buttons.Start, 1);
            SecondaryPauseMenuScene pause = game.Scene<SecondaryPauseMenuScene>();
            Assert.Same(Two, pause.ControllingPlayer);
            // Entry 2, then A on pad two, removes the second hero and leaves the first as the only
            // one.
            pause.entryCollection[2].OnSelectEntry(Two);
            Press(game.Scene<ConfirmationScene>(), Buttons.A, 1);
            Assert.Same(first, level.Heroes.Single());
            LeaveLevelSelect(ExitLevel(level));
        }

        [Fact]
        public void VictoryContinuesToLevelSelectOnTheNextLevel_BackIsIgnored()
        {
            ForestOne level = StartForestOne();
            // Finished is called directly, ending the level without walking into its finish.
            level.Finished();
            Assert.True(game.StepUntil(() => game.Scene<LoadingScene>() == null && game.Scene<VictoryScene>()?.SceneState == SceneState.Active));
            VictoryScene victory = game.Scene<VictoryScene>();
            // B on the victory scene is ignored, and one frame later the scene is still Active.
            Press(victory, Buttons.B);
            game.Game.RunOneFrame();
            Assert.Equal(SceneState.Active, victory.SceneState);
            // Its first entry goes on to level select with selectedEntry at 1, the level after
            // ForestOne.
            victory.entryCollection[0].OnSelectEntry(One);
            Assert.True(game.StepUntil(() => game.Scenes.Last() is LevelSelectScene));
            LevelSelectScene levels = game.Scene<LevelSelectScene>();
            Assert.Equal(1, levels.selectedEntry);
            LeaveLevelSelect(levels);
        }
    }
}
