/*
 * Shows a yes/no prompt over a darkened screen, reports the choice through the Accepted or
 * Cancelled event, and then closes itself. The constructor builds the Yes and No entries and
 * computes the whole layout once from the AreYouSure atlas region. HandleInput reads the
 * controlling player's pad to move the selection with wrap-around and to confirm or cancel.
 * HandleUpdate marks the selected entry as highlighted only while the scene is active, and Draw
 * picks plain or highlighted button art from that flag. LoadContent and UnloadContent must stay
 * paired, because they add and remove the Player.Deactivate handler.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using HeroesOfHat.Utility;
using HeroesOfHat.Users;
using HeroesOfHat.UI;
using HeroesOfHat.StateManagement;

namespace HeroesOfHat.Scenes
{
    /// <summary>
    /// produces a popup that allows you to confirm your actions. 
    /// specific actions should have their own handlers. 
    /// </summary>
    internal sealed class ConfirmationScene : MenuScene
    {
        #region Fields
        /// <summary>
        /// Used both for the layout in the constructor and for every region drawn, so one value
        /// keeps the buttons aligned with the popup art.
        /// </summary>
        readonly float SCALE = 1.25f;

        /// <summary>
        /// Raised when Yes is chosen, with the selecting player's args, before the scene exits.
        /// </summary>
        public event EventHandler<PlayerEventArgs> Accepted;
        /// <summary>
        /// Raised for the No entry or a cancel button, with args built from the player looked up by
        /// index, before the scene exits.
        /// </summary>
        public event EventHandler<PlayerEventArgs> Cancelled;

        //menu selections
        private List<MenuEntry> entryCollection;
        /// <summary>
        /// Index into entryCollection. It starts at 0, so Yes is selected when the popup opens.
        /// </summary>
        private int selectedEntry;

        //where shit gets drawn
        private Vector2 Position;
        private Vector2 YesPosition;
        private Vector2 NoPosition;
        #endregion

        #region Initialization


        /// <summary>
        /// Constructor. 
        /// </summary>
        public ConfirmationScene(SceneManager sceneManager, Player primaryPlayer)
            : base(sceneManager, primaryPlayer)
        {
            transitionUpTime = HoHConstants.SceneConstants.POPUP_TRANSITION_TIME;
            transitionDownTime = HoHConstants.SceneConstants.POPUP_TRANSITION_TIME;


            // Order matters: index 0 is Yes and index 1 is No, and Draw relies on this when
            // choosing button art.
            entryCollection = new List<MenuEntry>();
            MenuEntry yes = new MenuEntry(this, null, Vector2.Zero);
            MenuEntry no = new MenuEntry(this, null, Vector2.Zero);
            yes.Position = Vector2.Zero;
            no.Position = Vector2.Zero;
            yes.Selected += ContinueEntrySelected;
            no.Selected += OnCancel;
            entryCollection.Add(yes);
            entryCollection.Add(no);

            TextureRegion region = sceneManager.CommonAtlas.GetRegion(CommonRegion.AreYouSure);

            // Places the scaled AreYouSure region so that it is centered on the screen.
            Position = new Vector2(HoHConstants.DisplayConstants.SCREEN_WIDTH * 0.5f - region.Width * 0.5f * SCALE, HoHConstants.DisplayConstants.SCREEN_HEIGHT * 0.5f -  region.Height * 0.5f * SCALE);

            // Buttons sit below the screen center and to its right, at 5% and 25% of the scaled
            // region width. For a 400-pixel-wide region that is 25 and 125 pixels right of center.
            YesPosition = new Vector2(HoHConstants.DisplayConstants.SCREEN_WIDTH * 0.5f + region.Width * 0.05f * SCALE, HoHConstants.DisplayConstants.SCREEN_HEIGHT * 0.5f + region.Height * 0.15f * SCALE);
            NoPosition = new Vector2(HoHConstants.DisplayConstants.SCREEN_WIDTH * 0.5f + region.Width * 0.25f * SCALE, HoHConstants.DisplayConstants.SCREEN_HEIGHT * 0.5f + region.Height * 0.15f * SCALE);
        }

        public override void LoadContent()
        {
            // Removed again in UnloadContent, so an unloaded popup stops receiving deactivation
            // notices.
            Player.Deactivate += OnDeactivation;
        }

        public override void UnloadContent()
        {
            Player.Deactivate -= OnDeactivation;
            base.UnloadContent();
        }

        #endregion

        #region Handle Input

        /// <summary>
        /// Accepted handlers run before ExitScene is requested.
        /// </summary>
        private void ContinueEntrySelected(object sender, PlayerEventArgs args)
        {
            if (Accepted != null)
                this.Accepted(this, args);

            ExitScene();
        }

        /// <summary>
        /// Forwards to the index-based overload, so the No entry and the B or Back buttons share
        /// one cancel path.
        /// </summary>
        protected void OnCancel(object sender, PlayerEventArgs args)
        {
            OnCancel(args.Player.playerIndex);
        }

        private void OnCancel(PlayerIndex playerIndex)
        {
            if (Cancelled != null)
                Cancelled(this, new PlayerEventArgs(Player.GetPlayer(playerIndex)));

            ExitScene();
        }


        protected void OnSelectEntry(int entryIndex, PlayerIndex playerIndex)
        {
            entryCollection[entryIndex].OnSelectEntry(Player.GetPlayer(playerIndex));
        }

        public override void HandleInput(GameTime gameTime)
        {
            // Only the controlling player's pad drives the popup; input from other players is
            // ignored.
            pollMenuControls(controllingPlayer.playerIntIndex);
        }

        #endregion

        #region HandleUpdate

        public override void HandleUpdate(GameTime gameTime)
        {
            float totalTime = (float)gameTime.ElapsedGameTime.TotalSeconds;

            for (int i = 0; i < entryCollection.Count; i++)
            {
                // A highlight needs both the selection and an active scene, so while the scene is
                // inactive neither button is drawn highlighted.
                if (selectedEntry == i && IsActive)
                {
                    entryCollection[i].IsHighlighted = true;
                }
                else
                {
                    entryCollection[i].IsHighlighted = false;
                }

                entryCollection[i].Update(gameTime);
            }
        }
        #endregion

        #region HandleDraw
        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = sceneManager.SpriteBatch;
            Viewport viewport = sceneManager.GraphicsDevice.Viewport;

            //SET RENDER STATES FOR 2D
            BlendState oldBlend = spriteBatch.GraphicsDevice.BlendState;
            DepthStencilState oldStencil = spriteBatch.GraphicsDevice.DepthStencilState;
            spriteBatch.GraphicsDevice.BlendState = BlendState.NonPremultiplied;


            //fade whole screen
            sceneManager.FadeBackBufferToBlack((SceneAlpha * 2) / 3);

            //draw sprites
            spriteBatch.Begin();

            // Drawn first so that the Yes and No buttons land on top of it.
            TextureRegion r_areYouSure = sceneManager.CommonAtlas.GetRegion(CommonRegion.AreYouSure);
            r_areYouSure.Draw(spriteBatch, Position, SCALE);

            //draw yes button
            if (entryCollection[0].IsHighlighted)
            {
                TextureRegion region = sceneManager.CommonAtlas.GetRegion(CommonRegion.YesSelect);
                region.Draw(spriteBatch, YesPosition, SCALE, HoHConstants.DisplayConstants.GREEN);
            }
            else
            {
                TextureRegion region = sceneManager.CommonAtlas.GetRegion(CommonRegion.Yes);
                region.Draw(spriteBatch, YesPosition, SCALE);
            }
            //draw no button
            if (entryCollection[1].IsHighlighted)
            {
                TextureRegion region = sceneManager.CommonAtlas.GetRegion(CommonRegion.NoSelect);
                region.Draw(spriteBatch, NoPosition, SCALE, HoHConstants.DisplayConstants.RED_LIGHT);
            }
            else
            {
                TextureRegion region = sceneManager.CommonAtlas.GetRegion(CommonRegion.No);
                region.Draw(spriteBatch, NoPosition, SCALE);
            }

            spriteBatch.End();
                       
            //REVERT RENDER STATES FOR 3D
            spriteBatch.GraphicsDevice.DepthStencilState = oldStencil;
            spriteBatch.GraphicsDevice.BlendState = oldBlend;
        }

        #endregion


        #region helpers

        /// <summary>
        /// Left and right wrap around. With two entries, left from 0 gives -1 and wraps to 1, and
        /// right from 1 gives 2 and wraps to 0. Select is checked after the move in the same call,
        /// so it acts on the new index, and it takes precedence over cancel.
        /// </summary>
        private void pollMenuControls(int playerIndex)
        {
            if (isMenuLeft(playerIndex))
            {
                selectedEntry--;
                if (selectedEntry < 0)
                    selectedEntry = entryCollection.Count - 1;
            }
            else if (isMenuRight(playerIndex))
            {
                selectedEntry++;
                if (selectedEntry >= entryCollection.Count)
                    selectedEntry = 0;
            }
            if (isOptionsSelect(playerIndex))
            {
                OnSelectEntry(selectedEntry, (PlayerIndex)playerIndex);
            }
            else if (isOptionsCancel(playerIndex))
            {
                OnCancel((PlayerIndex)playerIndex);
            }
        }

        /// <summary>
        /// True if the left thumbstick, the D-pad or the right thumbstick is pressed left for that
        /// player.
        /// </summary>
        protected bool isMenuLeft(int playerIndex)
        {
            //return left stick left   ||  or dpad left          ||  or right stick left
            return (Users.Input.UserInput.IsPressed(Buttons.LeftThumbstickLeft, playerIndex) ||
                    Users.Input.UserInput.IsPressed(Buttons.DPadLeft, playerIndex) ||
                    Users.Input.UserInput.IsPressed(Buttons.RightThumbstickLeft, playerIndex));
        }

        protected bool isMenuRight(int playerIndex)
        {
            //return left stick right   ||  or dpad right          || or right stick right
            return (Users.Input.UserInput.IsPressed(Buttons.LeftThumbstickRight, playerIndex) ||
                    Users.Input.UserInput.IsPressed(Buttons.DPadRight, playerIndex) ||
                    Users.Input.UserInput.IsPressed(Buttons.RightThumbstickRight, playerIndex));
        }

        /// <summary>
        /// A or Start confirms the highlighted entry.
        /// </summary>
        protected bool isOptionsSelect(int playerIndex)
        {
            //return A button ||  or start button
            return (Users.Input.UserInput.IsPressed(Buttons.A, playerIndex) ||
                    Users.Input.UserInput.IsPressed(Buttons.Start, playerIndex));
        }

        /// <summary>
        /// B or Back cancels, just as choosing No does.
        /// </summary>
        protected bool isOptionsCancel(int playerIndex)
        {
            //return B button ||  or back button
            return (Users.Input.UserInput.IsPressed(Buttons.B, playerIndex ) ||
                    Users.Input.UserInput.IsPressed(Buttons.Back, playerIndex ));
        }

        #endregion
    }
}
