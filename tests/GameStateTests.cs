/*
 * Checks that a player's GameState survives a save and load, and that finishing a level keeps the
 * right record. Each test builds its own Player and drives Collect, Finish, Save and Load
 * directly. It then reads the results back through the state's indexer, keyed by level type. The
 * shared fixture supplies the SceneManager that levels need and points storage at its temporary
 * folder. A save made under one player index can then be read by a new player on that index.
 */
using System;
using HeroesOfHat.Scenes.Levels;
using HeroesOfHat.StateManagement;
using HeroesOfHat.UI;
using HeroesOfHat.Users;
using HeroesOfHat.Users.Input;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Storage;
using Xunit;

namespace HeroesOfHat.Tests
{
    [Collection("Game")]
    public class GameStateTests
    {
        readonly GameFixture game;

        public GameStateTests(GameFixture game)
        {
            this.game = game;
        }

        /// <summary>
        /// A player on its own storage device, as the main menu's device selection gives it.
        /// </summary>
        static Player PlayerWithDevice(PlayerIndex index)
        {
            Player player = new Player(index);
            // The device is assigned only inside the callback, so the player has one on return
            // only if the selector completes before BeginShowSelector returns.
            StorageDevice.BeginShowSelector(index, result => player.StorageDevice = StorageDevice.EndShowSelector(result), null);
            return player;
        }

        [Fact]
        public void ProgressAndOptionsSavedComeBackOnANewPlayer()
        {
            Player player = PlayerWithDevice(PlayerIndex.Three);
            GameState state = player.settings;
            ForestTwo level = new ForestTwo(game.SceneManager, player);
            // Pages 0 and 2 are collected and page 1 is not, so the loaded level must read true,
            // false, true.
            state.Collect(level, 0);
            state.Collect(level, 2);
            state.Finish(level, 83400, true);
            state.Movement = ControlScheme.LeftStick;
            state.UISize = UIManager.UISize.large;
            state.Vibration = UserInput.VibrationLevel.low;
            bool saved = false;
            state.Save(ok => saved = ok);
            Assert.True(saved);

            // A new player on PlayerIndex.Three starts with fresh settings, so what Load returns
            // can only come from the file Save wrote.
            GameState loaded = PlayerWithDevice(PlayerIndex.Three).settings;
            bool read = false;
            loaded.Load(ok => read = ok);
            Assert.True(read);
            GameState.LevelState forestTwo = loaded[typeof(ForestTwo)];
            Assert.True(forestTwo[0] && !forestTwo[1] && forestTwo[2]);
            Assert.Equal(83400, forestTwo.time);
            Assert.True(forestTwo.Hardcore);
            // ForestOne was never touched, so its loaded state has a Count of 0.
            Assert.Equal(0, loaded[typeof(ForestOne)].Count);
            Assert.Equal(ControlScheme.LeftStick, loaded.Movement);
            Assert.Equal(UIManager.UISize.large, loaded.UISize);
            Assert.Equal(UserInput.VibrationLevel.low, loaded.Vibration);
        }

        [Fact]
        public void LoadWithNoSaveAnswersFalseAndKeepsTheState()
        {
            // No test here saves under PlayerIndex.Four, so Load finds no save for this player.
            Player player = PlayerWithDevice(PlayerIndex.Four);
            player.settings.Movement = ControlScheme.Dpad;
            // Nullable, so a callback that never ran leaves null and Assert.False fails instead of
            // passing.
            bool? read = null;
            player.settings.Load(ok => read = ok);
            Assert.False(read);
            Assert.Equal(ControlScheme.Dpad, player.settings.Movement);
        }

        [Fact]
        public void FinishKeepsTheBetterTimeAndAStoredZeroCountsAsNone()
        {
            Player player = new Player(PlayerIndex.Two);
            Cave level = new Cave(game.SceneManager, player);
            // The first finish, over a stored 0, records 90000; the slower 95000 after it is not
            // kept.
            player.settings.Finish(level, 90000, false);
            player.settings.Finish(level, 95000, false);
            Assert.Equal(90000, player.settings[typeof(Cave)].time);
            // 70000 is faster than 90000, so it replaces it.
            player.settings.Finish(level, 70000, false);
            Assert.Equal(70000, player.settings[typeof(Cave)].time);
            Assert.False(player.settings[typeof(Cave)].Hardcore);
        }
    }
}
