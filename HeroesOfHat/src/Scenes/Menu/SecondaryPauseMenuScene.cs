/*
 * Pause menu with Resume, Options and Leave entries, drawn on a backboard over a dimmed game
 * screen. Resume runs the cancel handler and Options opens a settings scene. Leave opens a
 * confirmation dialog; accepting it deactivates a player through the static Player.Deactivate
 * delegate and then cancels. OnDeactivation is subscribed to that delegate while the scene is
 * loaded. Input comes from the controlling player, or from every user slot when there is none or
 * the menu was opened for a disconnect.
 */
using System;
using HeroesOfHat.Levels;
using HeroesOfHat.Scenes.Levels;
using HeroesOfHat.StateManagement;
using HeroesOfHat.UI;
using HeroesOfHat.Users;
using HeroesOfHat.Users.Input;
using HeroesOfHat.Utility;
using static HeroesOfHat.Utility.HoHConstants;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Triangle;

namespace HeroesOfHat.Scenes.Menu
{
    /// <summary>
    /// Brings up a confirmation scene and takes additional input from
    /// players (input exclusive to this menu)
    /// </summary>
    sealed class SecondaryPauseMenuScene : MenuScene
    {
        /// <summary>
        /// Scale shared by the backboard, the side pictures and the entry offsets.
        /// </summary>
        private static readonly float SCALE = 1.25f;

        /// <summary>
        /// Top-left corner of the backboard, chosen so that the scaled board is centred on screen.
        /// </summary>
        private Vector2 backPosition;

        /// <summary>
        /// Top-left corner of the highlighted entry's picture, 31.25 units right of and 31.25 above
        /// the screen centre.
        /// </summary>
        private Vector2 drawingPosition;
  
        private CommonRegion resumeRegion;
        
        private Color goblinColor;


        /// <summary>
        /// When true, every user may work the menu, and Leave deactivates the controlling player.
        /// </summary>
        private bool isDisconnected;
        
        public SecondaryPauseMenuScene(SceneManager sceneManager, Player controllingPlayer, bool isDisconnected)
            : base(sceneManager,controllingPlayer)
        {
            this.isDisconnected = isDisconnected;
            // Resume gameMenuEntry.
            Vector2 resumePosition = new Vector2(
                                   DisplayConstants.SCREEN_WIDTH * 0.5f - 100 * SCALE,
                                   DisplayConstants.SCREEN_HEIGHT * 0.5f - 5*SCALE);
            // All entries share x = centre − 125 and are spaced 37.5 apart in y: Resume at centre
            // − 6.25, Options at + 31.25, Leave at + 68.75.
            Vector2 optionsPosition = new Vector2(
                                    DisplayConstants.SCREEN_WIDTH * 0.5f - 100 * SCALE,
                                    DisplayConstants.SCREEN_HEIGHT * 0.5f + 25 * SCALE);
            Vector2 quitPosition = new Vector2(
                                   DisplayConstants.SCREEN_WIDTH * 0.5f - 100 * SCALE,
                                   DisplayConstants.SCREEN_HEIGHT * 0.5f + 55 * SCALE);

            MenuEntry resumeGameMenuEntry = new MenuEntry(this,"Resume", resumePosition);
            MenuEntry settingsGameMenuEntry = new MenuEntry(this, "Options", optionsPosition);
            MenuEntry quitGameMenuEntry = new MenuEntry(this, "Leave", quitPosition);

            // Hook up menu event handlers.
            resumeGameMenuEntry.Selected += OnCancel;
            settingsGameMenuEntry.Selected += settingsGameMenuEntrySelected;
            quitGameMenuEntry.Selected += quitGameMenuEntrySelected;
            // Add entries to the menu.
            AddEntry(resumeGameMenuEntry);
            // AddEntry order matters, because Draw treats entryCollection[0], [1] and [2] as
            // Resume, Options and Leave.
            AddEntry(settingsGameMenuEntry);
            AddEntry(quitGameMenuEntry);
            TextureRegion backBoard = sceneManager.CommonAtlas.GetRegion(CommonRegion.PauseBackboard);
            backPosition = new Vector2(DisplayConstants.SCREEN_WIDTH * 0.5f - backBoard.Width * 0.5f * SCALE,
                                     DisplayConstants.SCREEN_HEIGHT * 0.5f - backBoard.Height * 0.5f * SCALE);

            drawingPosition = new Vector2(DisplayConstants.SCREEN_WIDTH * 0.5f + 25 * SCALE,
                                     DisplayConstants.SCREEN_HEIGHT * 0.5f - 25 * SCALE);

            // The player index picks the resume picture and the goblin tint. Any index other than
            // One to Three, including Four, gets the P4 look.
            switch (this.controllingPlayer.playerIndex)
            {
                case PlayerIndex.One:
                    resumeRegion = CommonRegion.ResumeP1;
                    goblinColor = DisplayConstants.GREEN;
                    break;
                case PlayerIndex.Two:
                    resumeRegion = CommonRegion.ResumeP2;
                    goblinColor = DisplayConstants.BLUE_LIGHT;
                    break;
                case PlayerIndex.Three:
                    resumeRegion = CommonRegion.ResumeP3;
                    goblinColor = DisplayConstants.YELLOW_DEEP;
                    break;
                default:
                    resumeRegion = CommonRegion.ResumeP4;
                    goblinColor = DisplayConstants.PURPLE;
                    break;
            }
        }

        public override void LoadContent()
        {
            // Subscribed on load and removed on unload, so OnDeactivation is wired up only while
            // the scene is loaded.
            Player.Deactivate += new Player.DeactivateDelegate(OnDeactivation);
            base.LoadContent();

        }

        public override void UnloadContent()
        {
            // A new delegate with the same target and method equals the one added in LoadContent,
            // so -= removes it.
            Player.Deactivate -= new Player.DeactivateDelegate(OnDeactivation);	
        }

        /// <summary>
        /// Update the menu and pause controllers.
        /// </summary>
        /// <param name="gameTime">Timing object.</param>
        public override void HandleInput(GameTime gameTime)
        {
            // Vibration is switched off on every input poll while this menu is up.
            UserInput.DisableAllControllerVibration();
            // With a connected controlling player, only that player's index is polled. Otherwise
            // every index from 0 to MAX_USERS − 1 is polled.
            if (controllingPlayer != null && !isDisconnected)
            {
                pollMenuControls(controllingPlayer.playerIntIndex);
            }
            else //Find the player that can control this screen.
            {
                for (int i = 0; i < GameConstants.MAX_USERS; i++) 
                {
                    pollMenuControls(i);
                }
            }
        }



        /// <summary>
        /// Draws the menu.
        /// </summary>
        /// <param name="gameTime">Timing object.</param>
        public override void Draw(GameTime gameTime)
        {

                // Dims the back buffer to two thirds of SceneAlpha, so the game stays faintly
                // visible behind the menu.
                sceneManager.FadeBackBufferToBlack(SceneAlpha * 2 / 3);
                SpriteBatch spriteBatch = this.sceneManager.SpriteBatch;

                // The device's blend and depth states are saved here and restored after End,
                // because SpriteBatch.Begin replaces them.
                BlendState blendState = spriteBatch.GraphicsDevice.BlendState;
                DepthStencilState depthStencilState = spriteBatch.GraphicsDevice.DepthStencilState;
                
                spriteBatch.Begin();

                TextureRegion backBoard = this.sceneManager.CommonAtlas.GetRegion(CommonRegion.PauseBackboard);
                backBoard.Draw(spriteBatch, backPosition, SCALE);


                foreach (MenuEntry menuEntry in entryCollection)
                {
                    menuEntry.Draw(gameTime);
                }

                // Only the first highlighted entry, in this order, gets a picture; if none is
                // highlighted, no picture is drawn.
                if (entryCollection[0].IsHighlighted)
                {
                    TextureRegion boxRegion = this.sceneManager.CommonAtlas.GetRegion(resumeRegion);
                    boxRegion.Draw(spriteBatch, drawingPosition, SCALE);
                }
                else if (entryCollection[1].IsHighlighted)
                {
                    // Options and Leave each draw an outline, then a goblin at the same position
                    // tinted with the player's colour.
                    TextureRegion boxRegion = this.sceneManager.CommonAtlas.GetRegion(CommonRegion.OptionsOutline);
                    boxRegion.Draw(spriteBatch, drawingPosition, SCALE);
                    TextureRegion goblinRegion = this.sceneManager.CommonAtlas.GetRegion(CommonRegion.OptionsGoblin);
                    goblinRegion.Draw(spriteBatch, drawingPosition, SCALE, goblinColor);
                }
                else if (entryCollection[2].IsHighlighted)
                {
                    TextureRegion boxRegion = this.sceneManager.CommonAtlas.GetRegion(CommonRegion.ExitOutline);
                    boxRegion.Draw(spriteBatch, drawingPosition, SCALE);
                    TextureRegion goblinRegion = this.sceneManager.CommonAtlas.GetRegion(CommonRegion.ExitGoblin);
                    goblinRegion.Draw(spriteBatch, drawingPosition , SCALE,goblinColor);
                }


                spriteBatch.End();

                spriteBatch.GraphicsDevice.DepthStencilState = depthStencilState;
                spriteBatch.GraphicsDevice.BlendState = blendState;

        }


        /// <summary>
        /// Event handler for when the Settings menu is selected.
        /// </summary>
        void settingsGameMenuEntrySelected(object sender, PlayerEventArgs args)
        {
            sceneManager.AddScene(new SettingsMenuScene(sceneManager,controllingPlayer));
        }


        /// <summary>
        /// Event handler for when the Quit gameMenuEntry is selected.
        /// </summary>
        private void quitGameMenuEntrySelected(object sender, PlayerEventArgs args)
        {
            // The dialog belongs to the player who chose Leave, who can differ from
            // controllingPlayer when every user is polled.
            ConfirmationScene confirmExitDialog = new ConfirmationScene(sceneManager, args.Player);
            confirmExitDialog.Accepted += new EventHandler<PlayerEventArgs>(ConfirmExitAccepted);
            sceneManager.AddScene(confirmExitDialog);
        }


        /// <summary>
        /// Event handler for when the user selects ok on the "are you sure
        /// you want to exit" messagebox.
        /// </summary>
        void ConfirmExitAccepted(object sender, PlayerEventArgs args)
        {
            // On a disconnect, the controlling player is deactivated. Otherwise the confirming
            // player is, and only when a handler is subscribed.
            if (isDisconnected)
            {
                Player.Deactivate(ControllingPlayer);
            }
            else
            {
                if (Player.Deactivate != null)
                    Player.Deactivate(args.Player);
            }

            
            // Then runs OnCancel for the confirming player, the same handler the Resume entry is
            // wired to.
            OnCancel(args.Player);
        }

    }
}
