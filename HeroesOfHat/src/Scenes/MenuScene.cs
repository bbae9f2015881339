using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using HeroesOfHat.Audio;
using HeroesOfHat.StateManagement;
using HeroesOfHat.Users;
using HeroesOfHat.Users.Input;
using HeroesOfHat.Utility;
using HeroesOfHat.Scenes.Menu;

namespace HeroesOfHat.Scenes
{
    public class MenuScene : Scene
    {

        #region Properties

        /// <summary>
        /// Gets the list of menu entries, so derived classes can add
        /// or change the menu contents.
        /// </summary>
        internal List<MenuEntry> entryCollection;

        #endregion
        #region Initialization

        /// <summary>
        /// Constructor.
        /// </summary>
        public MenuScene(SceneManager sceneManager, Player primaryPlayer)
            : base(sceneManager, primaryPlayer)
        {
            // Entries are drawn and selected in the order they are added.
            entryCollection = new List<MenuEntry>();

            // Hooking up and beginning to use the MenuScene may be a bit confusing,
            // so here's a quick breakdown of what you need to do to create a new MenuScene:
            // 1) Subclass MenuScene
            // 2) Add an instance of your new subclass to a SceneManager
            // 3) Find some way of calling the subclass, such as in an entry,
            //    that sets a SceneManager's active menu.
            // 4) Add entries using AddEntry() in the constructor of your subclass

            // Start at Entry 0.
            selectedEntry = 0;
        }
        #endregion

        #region Unloading

        public override void UnloadContent()
        {
            foreach (MenuEntry entry in entryCollection)
            {
                entry.UnloadContent();
            }

            base.UnloadContent();
        }

        #endregion

        #region Handle Input

        public int selectedEntry = 0;
        protected bool allowBack = true;
        /// <summary>
        /// Responds to user input, changing the selected entry and accepting
        /// or cancelling the menu.
        /// </summary>
        public override void HandleInput(GameTime gameTime)
        {
            // With no controlling player, any of the four gamepads may drive the menu.
            if (controllingPlayer != null)
            {
                pollMenuControls(controllingPlayer.playerIntIndex);
            }

            else
            {
                for (int i = 0; i < HoHConstants.GameConstants.MAX_USERS; ++i)
                {
                    pollMenuControls(i);
                }
            }
        }

        /// <summary>
        /// Leaving from gameplay: the controlling player goes back to the main menu and others only
        /// close this menu. With no gameplay, only the controlling player may leave.
        /// </summary>
        protected void OnDeactivation(Player player)
        {
            GamePlayScene gameScene = sceneManager.GamePlayScene;

            if (gameScene != null)
            {
                if (player == gameScene.ControllingPlayer)
                {
                    // Return to Main Menu
                    BackgroundScene backScene = new BackgroundScene(sceneManager);
                    backScene.camera.initStartScreenCurve();                  // -hack-

                    LoadingScene.Load(sceneManager, true, false, 
                        backScene, new MainMenuScene(sceneManager));
                }

                else
                {
                    ExitScene();
                }
            }

            else if (player == controllingPlayer)
            {
                // If any other menu scene is available, load that.
                BackgroundScene menuScene = sceneManager.MenuBackgroundScene;
                if (menuScene == null)
                {
                    // Otherwise, load the main menu and begin caching the background stuff.
                    BackgroundScene backScene = new BackgroundScene(sceneManager);
                    backScene.camera.initStartScreenCurve();                    // -hack-

                    LoadingScene.Load(sceneManager, true, false, 
                        backScene, new MainMenuScene(sceneManager));
                }
                else
                {
                    // If there's a background available that is being sustained,
                    // don't reload, you'll lose all cached data.
                    sceneManager.ClearToMainMenu();
                    menuScene.camera.initStartScreenCurve();
                }

                // Runs in both branches so this menu closes after the main menu is queued or
                // restored.
                ExitScene();
            }
        }

        /// <summary>
        /// Handler for when the user has chosen a menu entry.
        /// </summary>
        /// <param name="entryIndex"> The index within entryCollection </param>
        /// <param name="player"> The player who is selecting. </param>
        protected virtual void OnSelectEntry(int entryIndex, Player player)
        {
            entryCollection[entryIndex].OnSelectEntry(player);
        }

        /// <summary>
        /// Handler for when the user has cancelled the menu.
        /// </summary>
        protected virtual void OnCancel(object sender, PlayerEventArgs e)
        {
            OnCancel(e.Player);
        }

        /// <summary>
        /// Helper overload makes it easy to use OnCancel as a MenuEntry event handler.
        /// </summary>
        protected virtual void OnCancel(Player player)
        {
            ExitScene();
        }

        #region Per Frame

        /// <summary>
        /// Allows the scene to run logic such as updating the UI, but does
        /// not run if the scene is not active.
        /// </summary>
        public override void HandleUpdate(GameTime gameTime)
        {
            double t = (gameTime.ElapsedGameTime.TotalSeconds);

            // Only the selected entry is highlighted, and only while the scene is active, so
            // inactive menus show no highlight.
            for (int i = 0; i < entryCollection.Count; ++i)
            {
                // Yeah, just keep this mess of iteration and comparison.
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

        #region Drawing

        /// <summary>
        /// Draws the scene but only if the scene is set to active.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // Where our spritebatch lives and some temporary vars.
            SpriteBatch spriteBatch = sceneManager.SpriteBatch;
            BlendState oldBlendState = spriteBatch.GraphicsDevice.BlendState;
            DepthStencilState oldDepthStencilState = spriteBatch.GraphicsDevice.DepthStencilState;

            // Needed for ordering.
            spriteBatch.GraphicsDevice.BlendState = BlendState.NonPremultiplied;

            // Start the spritebatch.
            spriteBatch.Begin();

            // Simply cycle through the entries.
            foreach (MenuEntry entry in entryCollection)
            {
                entry.Draw(gameTime);
            }

            // End the spritebatch and loop over.
            spriteBatch.End();

            // Return back the drawstates.
            spriteBatch.GraphicsDevice.DepthStencilState = oldDepthStencilState;
            spriteBatch.GraphicsDevice.BlendState = oldBlendState;

        }

        #endregion

        #endregion

        #region Controls

        /**
         * Its purpose is to de-clutter the updater a bit.
         */
        protected void pollMenuControls(int playerIndex)
        {
            // Move to the previous menu entry?
            if (isMenuUp(playerIndex))
            {
                AudioManager.PlaySwapSelectSound();
                // Up and down are exclusive in one poll; selection still gets checked after
                // moving.
                selectedEntry--;

                // Wrap around.
                if (selectedEntry < 0)
                {
                    // Wraps to the last entry; with an empty list this gives -1 and a later select
                    // would index out of range.
                    selectedEntry = entryCollection.Count - 1;
                }
            }

            // Move to the next menu entry?
            else if (isMenuDown(playerIndex))
            {
                AudioManager.PlaySwapSelectSound();
                selectedEntry++;

                // Wrap around.
                if (selectedEntry >= entryCollection.Count)
                {
                    selectedEntry = 0;
                }
            }

            // Select beats cancel when both are pressed in the same frame.
            if (isMenuSelect(playerIndex))
            {
                OnSelectEntry(selectedEntry, Player.GetPlayer(playerIndex));
            }
            else if (isMenuCancel(playerIndex) && allowBack == true)
            {
                OnCancel(Player.GetPlayer(playerIndex));
            }
        }

        protected bool isMenuUp(int playerIndex)
        {
            return UserInput.IsPressed(Buttons.LeftThumbstickUp, playerIndex) ||
                UserInput.IsPressed(Buttons.DPadUp, playerIndex) ||
                UserInput.IsPressed(Buttons.RightThumbstickUp, playerIndex);
        }

        protected bool isMenuDown(int playerIndex)
        {
            return UserInput.IsPressed(Buttons.LeftThumbstickDown, playerIndex) ||
                UserInput.IsPressed(Buttons.DPadDown, playerIndex) ||
                UserInput.IsPressed(Buttons.RightThumbstickDown, playerIndex);
        }

        protected bool isMenuSelect(int playerIndex)
        {
            return UserInput.IsPressed(Buttons.A, playerIndex) ||
                UserInput.IsPressed(Buttons.Start, playerIndex);
        }

        protected bool isMenuCancel(int playerIndex)
        {
            return UserInput.IsPressed(Buttons.B, playerIndex) ||
                UserInput.IsPressed(Buttons.Back, playerIndex);
        }

        #endregion

        #region Maintenance

        /// <summary>
        /// Adds an entry to the menu
        /// </summary>
        /// <param name="entry"> The MenuEntry you want to add. </param>
        public void AddEntry(MenuEntry entry)
        {
            // Duplicates are ignored, so each entry appears once.
            if (!entryCollection.Contains(entry))
            {
                entryCollection.Add(entry);
            }
        }

        /// <summary>
        /// Removes an entry from the menu.
        /// Optimization not guarenteed.
        /// </summary>
        /// <param name="entry"> The MenuEntry you want removed. </param>
        protected void RemoveEntry(MenuEntry entry)
        {
            if (entryCollection.Contains(entry))
            {
                entryCollection.Remove(entry);
            }
        }

        #endregion

        public virtual void AnimateMenuEntry(string entry)
        {
        }
    }
}
