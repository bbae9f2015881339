/*
 * Builds the main menu of Play, Options, Extras or Buy Now, and Credits, and sends each choice to
 * its scene. Play and Options first require a signed-in, non-guest profile and open the sign-in
 * guide otherwise; they then start an asynchronous storage device selection whose callback stores
 * the device on the controlling player, loads its settings and pushes the level select or settings
 * scene. Cancelling asks the player to confirm exiting. Input is polled for every user or only the
 * controlling player, and is ignored while the background scene's camera is at or below a depth of
 * 60.
 */
using System;
using static HeroesOfHat.Utility.HoHConstants;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Storage;
using HeroesOfHat.StateManagement;
using HeroesOfHat.Entity;
using HeroesOfHat.Entity.Characters;
using HeroesOfHat.Entity.Characters.Enemies;
using HeroesOfHat.Levels;
using HeroesOfHat.Entity.Platforms;
using HeroesOfHat.Entity.Triggers;
using HeroesOfHat.Users;
using HeroesOfHat.VisualEffects;
using HeroesOfHat.Audio;

namespace HeroesOfHat.Scenes.Menu
{
    public sealed class MainMenuScene : MenuScene
    {
        #region Fields
        
        Player player;
        MenuEntry playMenuEntry;
        MenuEntry optionsMenuEntry;
        MenuEntry BuyNowMenuEntry;
        MenuEntry extrasMenuEntry;
        MenuEntry creditsMenuEntry;

        #endregion

        #region Initialization

        public MainMenuScene(SceneManager sceneManager)
            : base(sceneManager, null)
        {
            // Starts from whatever controlling player the base scene holds; each handler
            // overwrites it with the player who made the choice.
            player = controllingPlayer;
            playMenuEntry = new MenuEntry(this, "Play");
            optionsMenuEntry = new MenuEntry(this, "Options");
            BuyNowMenuEntry = new MenuEntry(this, "BuyNow");
            extrasMenuEntry = new MenuEntry(this, "Extras");
            creditsMenuEntry = new MenuEntry(this, "Credits");

            // Hook up menu event handlers.
            playMenuEntry.Selected += playMenuEntrySelected;
            optionsMenuEntry.Selected += settingsMenuEntrySelected;

            // Used only to decide whether the Buy Now entry is shown instead of Extras.
            bool isOneSignedInGamerConnectedToLive = false;
            foreach (SignedInGamer gamer in SignedInGamer.SignedInGamers)
            {
                if (gamer.IsSignedInToLive)
                {
                    isOneSignedInGamerConnectedToLive = true;
                    break;
                }
            }
            // Buy Now is wired to the Extras handler, which opens the Buy Now scene in trial mode,
            // so both entries reach it in a trial.
            BuyNowMenuEntry.Selected += extrasMenuEntrySelected;
            extrasMenuEntry.Selected += extrasMenuEntrySelected;
            creditsMenuEntry.Selected += creditsMenuEntrySelected;

            // Add entries to the menu.
            AddEntry(playMenuEntry);
            AddEntry(optionsMenuEntry);
            // Buy Now appears only in trial mode with a gamer signed in to Live; otherwise Extras
            // takes its place, and Credits always comes last.
            if (GameConstants.TRIAL_MODE && isOneSignedInGamerConnectedToLive != false)
            {
                AddEntry(BuyNowMenuEntry);
            }
            else
            {
                AddEntry(extrasMenuEntry);
            }
            AddEntry(creditsMenuEntry);
        }

        public override void LoadContent()
        {
            AudioManager.PlayMusic(AudioManager.MENU_MUSIC);

            base.LoadContent();
        }

        #endregion Initialization

        #region Handle input

        /// <summary>
        /// Event handler for when the Play Game menu entry is selected.
        /// </summary>
        void playMenuEntrySelected(object sender, PlayerEventArgs args)
        {
            // The select sound plays before any sign-in check, even when the guide is then shown.
            AudioManager.PlaySound(AudioManager.MENU_SELECT);

            //Login
            if (Gamer.SignedInGamers.Count == 0)
            {
                // With no gamer signed in, the one-pane sign-in guide is shown and this selection
                // is dropped, so the player must choose again after signing in; if the guide is
                // already showing, the exception is swallowed and the checks go on.
                try
                {
                    if (!Guide.IsVisible)
                    {
                        Guide.ShowSignIn(1, false);
                        return;
                    }
                }
                catch (GuideAlreadyVisibleException)
                {
                }
            }
            
            //Logout now Possible
            player = args.Player;

            // The player who made the choice must be signed in too, not just any gamer.
            if (!player.IsSignedIn)
            {
                try
                {
                    if (!Guide.IsVisible)
                    {
                        Guide.ShowSignIn(1, false);
                        return;
                    }
                }
                catch (GuideAlreadyVisibleException)
                {
                }
            }

            // Guests stop here without a message; the storage selector runs asynchronously with
            // the player as its state, and PlaySelection reads the player back from there.
            if (!player.IsSignedIn || player.gamer.IsGuest) return;
            {
                StorageDevice.BeginShowSelector(player.playerIndex, PlaySelection, player);
                controllingPlayer = args.Player;
                // The controlling player's index is also stored globally in GameConstants.
                GameConstants.CONTROLLING_PLAYER = controllingPlayer.playerIndex;
            }
        }

        /// <summary>
        /// Event handler for when the Settings menu entry is selected.
        /// </summary>
        void settingsMenuEntrySelected(object sender, PlayerEventArgs args)
        {
            //Login
            if (Gamer.SignedInGamers.Count == 0)
            {
                try
                {
                    if (!Guide.IsVisible)
                    {
                        Guide.ShowSignIn(1, false);
                        return;
                    }
                }
                catch (GuideAlreadyVisibleException)
                {
                }
            }
            
            //Logout now Possible
            player = args.Player;

            if (!player.IsSignedIn)
            {
                try
                {
                    if (!Guide.IsVisible)
                    {
                        Guide.ShowSignIn(1, false);
                        return;
                    }
                }
                catch (GuideAlreadyVisibleException)
                {
                }
            }

            if (!player.IsSignedIn || player.gamer.IsGuest) return;
            {
                StorageDevice.BeginShowSelector(player.playerIndex, SettingsSelection, player);
                controllingPlayer = args.Player;
                GameConstants.CONTROLLING_PLAYER = controllingPlayer.playerIndex;
                // Unlike Play, the select sound here only plays once the selector has been
                // started.
                AudioManager.PlaySound(AudioManager.MENU_SELECT);
            }
        }

        /// <summary>
        /// Event handler for when the Extras menu entry is selected.
        /// </summary>
        void extrasMenuEntrySelected(object sender, PlayerEventArgs args)
        {
            player = args.Player;
            // The full version opens Extras, while trial mode opens the Buy Now scene instead.
            if (!GameConstants.TRIAL_MODE)
            {
                sceneManager.AddScene(new ExtrasScene(sceneManager, player));
                AudioManager.PlaySound(AudioManager.MENU_SELECT);
                return;
            }
            sceneManager.AddScene(new BuyNowMenuScene(sceneManager, player));
            AudioManager.PlaySound(AudioManager.MENU_SELECT);
        }
        /// <summary>
        /// Event handler for when the Buy Now menu entry is selected.
        /// </summary>
        void buyNowMenuEntrySelected(object sender, PlayerEventArgs args)
        {
            player = args.Player;
            sceneManager.AddScene(new BuyNowMenuScene(sceneManager, player));
            AudioManager.PlaySound(AudioManager.MENU_SELECT);
        }

        /// <summary>
        /// Event handler for when the Credits menu entry is selected.
        /// </summary>
        void creditsMenuEntrySelected(object sender, PlayerEventArgs args)
        {
            player = args.Player;
            sceneManager.AddScene(new CreditsScene(sceneManager, player));
            AudioManager.PlaySound(AudioManager.MENU_SELECT);
        }

        /// <summary>
        /// Event handler for when the Exit menu entry is selected.
        /// </summary>
        void exitMenuEntrySelected(object sender, PlayerEventArgs args)
        {
            // Goes through OnCancel, so it shows the same exit confirmation as cancelling.
            player = args.Player;
            OnCancel(player);
            AudioManager.PlaySound(AudioManager.MENU_SELECT);
        }


        /// <summary>
        /// When the user cancels the main menu, ask if they want to exit the game.
        /// </summary>
        protected override void OnCancel(Player player)
        {
            this.player = player;

            // Only acceptance is hooked up, and accepting exits the game.
            ConfirmationScene confirmExitSceneMessageBox =
                new ConfirmationScene(sceneManager, this.player);

            confirmExitSceneMessageBox.Accepted += ConfirmExitAccepted;

            sceneManager.AddScene(confirmExitSceneMessageBox);
        }

        /// <summary>
        /// Event handler for when the user selects ok on the "are you sure
        /// you want to exit" message box.
        /// </summary>
        void ConfirmExitAccepted(object sender, PlayerEventArgs args)
        {
            // Exit the game.
            sceneManager.Game.Exit();
        }

        #endregion // INPUT HANDLING

        #region Storage Device Selection

        void PlaySelection(IAsyncResult result)
        {
            // Runs as the selector's callback; the device is stored and the background scene told
            // of the Play choice before settings are loaded.
            StorageDeviceSelection(result);
            if (sceneManager.MenuBackgroundScene != null)
                sceneManager.MenuBackgroundScene.playMenuEntrySelected();
            controllingPlayer.settings.Load(
                delegate(bool ok)
                {
                    // Only a successful load with under 1024 bytes free stops here; a failed load
                    // still goes on, so ok false with 0 bytes free still pushes the level select.
                    if (ok && controllingPlayer.StorageDevice.FreeSpace < 1024L)
                        return;
                    sceneManager.AddScene(new LevelSelectScene(sceneManager, player));
                });
            
        }

        void SettingsSelection(IAsyncResult result)
        {
            StorageDeviceSelection(result);
            controllingPlayer.settings.Load(
                delegate(bool ok)
                {
                    if (ok && controllingPlayer.StorageDevice.FreeSpace < 1024L)
                        return;
                    sceneManager.AddScene(new SettingsMenuScene(sceneManager, player));
                });
        }

        void StorageDeviceSelection(IAsyncResult result)
        {
            // The player passed to BeginShowSelector comes back as the async state and becomes the
            // controlling player.
            controllingPlayer = (Player)result.AsyncState;
            controllingPlayer.StorageDevice = StorageDevice.EndShowSelector(result);
        }

        #endregion Storage Device selection

        public override void HandleInput(GameTime gameTime)
        {
            if (sceneManager.MenuBackgroundScene != null)
            {
                // While the background camera sits at a Z of 60 or less, the menu ignores input;
                // after that every user index below MAX_USERS is polled, so any controller can
                // drive the menu.
                float cameraZ = sceneManager.MenuBackgroundScene.getCameraPosition().Z;
                if (cameraZ <= 60)
                    return;

                for (int i = 0; i < GameConstants.MAX_USERS; i++)
                {
                    pollMenuControls(i);
                }
            }
            else if (controllingPlayer != null)
            {
                // Without a background scene, only the controlling player drives the menu once one
                // is set.
                pollMenuControls(controllingPlayer.playerIntIndex);
            }
            else
            {
                for (int i = 0; i < GameConstants.MAX_USERS; i++)
                {
                    pollMenuControls(i);
                }
            }
        }


        public override void Draw(GameTime gameTime)
        {
            // Nothing will be drawn here ;)
        }

        public override void AnimateMenuEntry(String entry)
        {
            // In the full version, Buy Now and Credits are removed and then Extras and Credits
            // added back, keeping Credits last once Extras replaces Buy Now.
            if (!GameConstants.TRIAL_MODE)
            {
                RemoveEntry(BuyNowMenuEntry);
                RemoveEntry(creditsMenuEntry);
                AddEntry(extrasMenuEntry);
                AddEntry(creditsMenuEntry);
            }
            if (sceneManager.MenuBackgroundScene != null)
            {
                // The entry name is then passed on to the background scene to animate.
                sceneManager.MenuBackgroundScene.AnimateMenuEntry(entry);
            }
        }
    }
}
