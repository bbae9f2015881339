/*
 * A pause overlay with Resume, Options and Exit entries, laid out around the screen centre at a
 * fixed scale, with a preview picture beside the entries that changes with the highlighted one.
 * The controlling player's index picks the Resume picture and the goblin tint. Input comes from
 * the controlling player, or from every controller slot when that player is missing or
 * disconnected. Options pushes a settings scene, and Exit asks for confirmation before loading a
 * background scene, the main menu and level select.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using HeroesOfHat.Levels;
using HeroesOfHat.Users;
using HeroesOfHat.StateManagement;
using HeroesOfHat.Utility;
using HeroesOfHat.Users.Input;
using HeroesOfHat.UI;
using Microsoft.Xna.Framework.Media;
using DisplayConstants = HeroesOfHat.Utility.HoHConstants.DisplayConstants;

namespace HeroesOfHat.Scenes.Menu
{
    /// <summary>
    /// The pause menu comes up over the top of the game and lets the
    /// user resume the game, or quit back to the main menu.
    /// </summary>
    internal sealed class PauseMenuScene : MenuScene
    {
        /// <summary>
        /// Every size and offset in the layout is multiplied by this.
        /// </summary>
        private static readonly float SCALE = 1.25f;
        private Vector2 backPosition;
        private Vector2 drawingPosition;
        private CommonRegion resumeRegion;
        private Color goblinColor;
        private bool isDisconnected;

        public PauseMenuScene(SceneManager sceneManager, Player controllingPlayer, bool isDisconnected)
            : base(sceneManager, controllingPlayer)
        {
            this.isDisconnected = isDisconnected;

            // Entries sit 125 px left of centre, at Y offsets of -6.25, +31.25 and +68.75 px from
            // the centre, so they are 37.5 px apart.
            Vector2 firstEntry = new Vector2((DisplayConstants.SCREEN_WIDTH * 0.5f) - (100.0f * SCALE), (DisplayConstants.SCREEN_HEIGHT * 0.5f) - 5.0f * SCALE);
            Vector2 secondEntry = new Vector2((DisplayConstants.SCREEN_WIDTH * 0.5f) - (100.0f * SCALE), (DisplayConstants.SCREEN_HEIGHT * 0.5f) + 25.0f * SCALE);
            Vector2 thirdEntry = new Vector2((DisplayConstants.SCREEN_WIDTH * 0.5f) - (100.0f * SCALE), (DisplayConstants.SCREEN_HEIGHT * 0.5f) + 55.0f * SCALE);

            MenuEntry resumeSceneMenuEntry = new MenuEntry(this, "Resume", firstEntry);
            MenuEntry settingsGameMenuEntry = new MenuEntry(this, "Options", secondEntry);
            MenuEntry quitGameMenuEntry = new MenuEntry(this, "Exit", thirdEntry);
            // Choosing Resume runs the same handler as the cancel action.
            resumeSceneMenuEntry.Selected += this.OnCancel;
            settingsGameMenuEntry.Selected += this.settingsGameMenuEntrySelected;
            quitGameMenuEntry.Selected += this.quitGameMenuEntrySelected;

            // Entries are added in this order, so indexes 0, 1 and 2 in Draw mean Resume, Options
            // and Exit.
            AddEntry(resumeSceneMenuEntry);
            AddEntry(settingsGameMenuEntry);
            AddEntry(quitGameMenuEntry);

            TextureRegion r = this.sceneManager.CommonAtlas.GetRegion(CommonRegion.PauseBackboard);
            // Centres the scaled backboard, e.g. a region 400 px wide scales to 500 px and its
            // left edge lands 250 px left of centre.
            this.backPosition = new Vector2(
                DisplayConstants.SCREEN_WIDTH * 0.5f - r.Width * 0.5f * SCALE,
                DisplayConstants.SCREEN_HEIGHT * 0.5f - r.Height * 0.5f * SCALE);

            // The preview picture sits 31.25 px right of and 31.25 px above the screen centre.
            this.drawingPosition = new Vector2(
                DisplayConstants.SCREEN_WIDTH * 0.5f + 25 * SCALE,
                DisplayConstants.SCREEN_HEIGHT * 0.5f - 25 * SCALE);

            switch (this.controllingPlayer.playerIndex)
            {
                case PlayerIndex.One:
                    this.resumeRegion = CommonRegion.ResumeP1;
                    this.goblinColor = DisplayConstants.GREEN;
                    break;
                case PlayerIndex.Two:
                    this.resumeRegion = CommonRegion.ResumeP2;
                    this.goblinColor = DisplayConstants.BLUE_LIGHT;
                    break;
                case PlayerIndex.Three:
                    this.resumeRegion = CommonRegion.ResumeP3;
                    this.goblinColor = DisplayConstants.YELLOW_DEEP;
                    break;
                // Player Four and any other index fall back to the fourth picture and tint.
                default:
                    this.resumeRegion = CommonRegion.ResumeP4;
                    this.goblinColor = DisplayConstants.PURPLE;
                    break;
            }
        }

        public override void LoadContent()
        {
            // The handler is added to a static event here and removed in UnloadContent, so the
            // event stops holding this scene once it is unloaded.
            Player.Deactivate += this.OnDeactivation;
            base.LoadContent();
        }

        public override void UnloadContent()
        {
            Player.Deactivate -= this.OnDeactivation;
            base.UnloadContent();
        }

        public override void HandleInput(GameTime gameTime)
        {
            // Vibration is turned off on every input pass, so no controller keeps rumbling while
            // the game is paused.
            UserInput.DisableAllControllerVibration();
            if (this.controllingPlayer != null && !this.isDisconnected)
            {
                this.pollMenuControls(this.controllingPlayer.playerIntIndex);
            }
            else
            {
                // With no usable controlling player, every slot up to MAX_USERS is polled so any
                // controller can work the menu.
                for (int i = 0; i < HoHConstants.GameConstants.MAX_USERS; i++)
                {
                    this.pollMenuControls(i);
                }
            }
        }

        /// <summary>
        /// Draws the pause menu screen. This darkens down the gameplay screen
        /// that is underneath us, and then draws the backboard and the menu entries.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // At full scene alpha the game underneath is darkened by two thirds, and the fade
            // follows the scene's transition.
            this.sceneManager.FadeBackBufferToBlack(SceneAlpha * 2.0f / 3.0f);

            SpriteBatch spriteBatch = this.sceneManager.SpriteBatch;
            // SpriteBatch.Begin changes the device's blend and depth-stencil states, so both are
            // saved here and put back after End to keep later 3D drawing unaffected.
            BlendState oldBlendState = spriteBatch.GraphicsDevice.BlendState;
            DepthStencilState oldDepthState = spriteBatch.GraphicsDevice.DepthStencilState;

            spriteBatch.Begin();

            TextureRegion r = sceneManager.CommonAtlas.GetRegion(CommonRegion.PauseBackboard);
            r.Draw(spriteBatch, this.backPosition, PauseMenuScene.SCALE);

            foreach (MenuEntry e in this.entryCollection)
            {
                e.Draw(gameTime);
            }

            // Only one preview is drawn, chosen by the first highlighted entry in Resume, Options,
            // Exit order.
            if (this.entryCollection[0].IsHighlighted)
            {
                TextureRegion resume = sceneManager.CommonAtlas.GetRegion(this.resumeRegion);
                resume.Draw(spriteBatch, this.drawingPosition, PauseMenuScene.SCALE);
            }
            else if (this.entryCollection[1].IsHighlighted)
            {
                TextureRegion options = sceneManager.CommonAtlas.GetRegion(CommonRegion.OptionsOutline);
                options.Draw(spriteBatch, this.drawingPosition, PauseMenuScene.SCALE);
                TextureRegion optionsGoblin = sceneManager.CommonAtlas.GetRegion(CommonRegion.OptionsGoblin);
                // The goblin layer is drawn over its outline in the controlling player's colour.
                optionsGoblin.Draw(spriteBatch, this.drawingPosition, PauseMenuScene.SCALE, this.goblinColor);
            }
            else if (this.entryCollection[2].IsHighlighted)
            {
                TextureRegion exit = sceneManager.CommonAtlas.GetRegion(CommonRegion.ExitOutline);
                exit.Draw(spriteBatch, this.drawingPosition, PauseMenuScene.SCALE);
                TextureRegion exitGoblin = sceneManager.CommonAtlas.GetRegion(CommonRegion.ExitGoblin);
                exitGoblin.Draw(spriteBatch, this.drawingPosition, PauseMenuScene.SCALE, this.goblinColor);
            }

            spriteBatch.End();

            spriteBatch.GraphicsDevice.DepthStencilState = oldDepthState;
            spriteBatch.GraphicsDevice.BlendState = oldBlendState;

        }

        private void settingsGameMenuEntrySelected(object sender, PlayerEventArgs args)
        {
            // The settings scene goes to the player who made the choice, which may not be the
            // controlling player.
            this.sceneManager.AddScene(new SettingsMenuScene(this.sceneManager, args.Player));
        }

        private void quitGameMenuEntrySelected(object sender, PlayerEventArgs args)
        {
            ConfirmationScene confirmation = new ConfirmationScene(this.sceneManager, args.Player);
            // Leaving happens only if the confirmation is accepted; otherwise the pause menu
            // stays.
            confirmation.Accepted += this.ConfirmExitAccepted;
            this.sceneManager.AddScene(confirmation);
        }

        private void ConfirmExitAccepted(object sender, PlayerEventArgs args)
        {
            BackgroundScene b = new BackgroundScene(this.sceneManager);
            // The background scene's camera is set up from the gameplay that is being left, before
            // the loading scene takes over.
            b.initCameraFromGameplay();
            if (args.Player.IsSignedIn)
            {
                // The loading scene gets the background, the main menu and a level select for the
                // player who accepted.
                LoadingScene.Load(this.sceneManager, true, false, b, new MainMenuScene(this.sceneManager), new LevelSelectScene(this.sceneManager, args.Player));
            }
            else
            {
                LoadingScene.Load(this.sceneManager, true, false, b, new MainMenuScene(this.sceneManager), new LevelSelectScene(this.sceneManager, args.Player));
            }
        }
    }
}
