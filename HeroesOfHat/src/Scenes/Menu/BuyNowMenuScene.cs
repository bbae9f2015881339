/*
 * Shows a purchase prompt made of a background image, cover art and two menu entries, one to buy
 * and one to quit, with backing out disabled. Choosing to buy sends the selecting player to the
 * marketplace if that player is a non-guest signed in to Live, and otherwise opens the sign-in
 * guide. In both cases it then loads a background scene on its start-screen camera curve together
 * with the main menu. The scene listens for player deactivation only while its content is loaded.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using HeroesOfHat.StateManagement;
using HeroesOfHat.UI;
using Microsoft.Xna.Framework.Graphics;

namespace HeroesOfHat.Scenes.Menu
{
    sealed class BuyNowMenuScene : MenuScene
    {
        private float width;
        private float height;
        private SpriteBatch spriteBatch;
        private SpriteFont spriteFont;
        private BackgroundScene backGroundScene;

        public BuyNowMenuScene(SceneManager sceneManager, Users.Player primaryPlayer)
            : base(sceneManager, primaryPlayer)
        {
            // The title-safe size is captured once here; Draw uses it to size both the background
            // and the cover art.
            width = this.sceneManager.TitleSafeArea.Width;
            height = this.sceneManager.TitleSafeArea.Height;
            spriteBatch = this.sceneManager.SpriteBatch;
            spriteFont = this.sceneManager.EntryFont;
            backGroundScene = new BackgroundScene(this.sceneManager);

            // Both entries sit 100 pixels right of the title-safe centre, and Buy sits 100 pixels
            // above Quit.
            MenuEntry buyNow = new MenuEntry(this, "Buy Me Now!", new Vector2(sceneManager.TitleSafeArea.Center.X + 100, (float)sceneManager.TitleSafeArea.Center.Y) - new Vector2(0, 100));
            MenuEntry quitMenuEntry = new MenuEntry(this, "Quit!", new Vector2(sceneManager.TitleSafeArea.Center.X + 100, (float)sceneManager.TitleSafeArea.Center.Y));

            buyNow.Selected += huzzah_Selected;
            quitMenuEntry.Selected += quit_Selected;
            allowBack = false;

            AddEntry(buyNow);
            AddEntry(quitMenuEntry);
        }

        public override void Draw(GameTime gameTime)
        {
            Rectangle title = new Rectangle(sceneManager.TitleSafeArea.X, sceneManager.TitleSafeArea.Y, (int)width, (int)height);
            // These are fractions of the safe-area size, offset from the screen origin rather than
            // the safe-area corner; a 1152x648 safe area gives a 403x375 rectangle at (230, 194).
            Rectangle coverArtArea = new Rectangle((int)(width * 0.2f), (int)(height * 0.30f), (int)(width * 0.35f), (int)(height * 0.58f));

            //Store blend state and depth state
            BlendState originalBlendState = spriteBatch.GraphicsDevice.BlendState;
            // SpriteBatch.Begin replaces the device's depth-stencil state, so both states are
            // saved here and restored after End to leave later 3D drawing unaffected.
            DepthStencilState originalDepthState = spriteBatch.GraphicsDevice.DepthStencilState;

            //Set blend states
            spriteBatch.GraphicsDevice.BlendState = BlendState.NonPremultiplied;

            spriteBatch.Begin();
            spriteBatch.Draw(sceneManager.textureList[0], title, Color.White);
            spriteBatch.Draw(sceneManager.textureList[18], coverArtArea, Color.White);

            // Draw each of the menu entries
            foreach (MenuEntry menuEntry in entryCollection)
            {
                menuEntry.Draw(gameTime);

                // Draw arrows around highlighted menu entry
                if (menuEntry.IsHighlighted == true)
                {
                    // This relies on the per-player text regions being consecutive in
                    // CommonRegion, starting at P1_Icon.
                    int i = (int)CommonRegion.P1_Icon + controllingPlayer.playerIntIndex;
                    TextureRegion playerText = sceneManager.CommonAtlas.GetRegion((CommonRegion)i);
                    // Draws the player icon at half scale, 80 pixels left of the entry and raised
                    // by a quarter of its unscaled width.
                    playerText.Draw(spriteBatch, new Vector2(menuEntry.Position.X - 80, menuEntry.Position.Y - (float)playerText.Width * .25f), 0.5f);
                }

            }
            spriteBatch.End();

            //Set blend states
            spriteBatch.GraphicsDevice.DepthStencilState = originalDepthState;
            spriteBatch.GraphicsDevice.BlendState = originalBlendState;
        }

        private void huzzah_Selected(object sender, PlayerEventArgs e)
        {
            bool IsSignedIntoLiveProfile = false;
            // Only the gamer on the controller of the player who chose the entry counts; any other
            // signed-in profile is ignored.
            foreach (SignedInGamer gamer in Gamer.SignedInGamers)
            {
                // Make sure the player has a live profile and is not a guest
                if ((gamer.IsSignedInToLive) && (!gamer.IsGuest) && gamer.PlayerIndex == e.Player.playerIndex )
                {
                    IsSignedIntoLiveProfile = true;
                    Guide.ShowMarketplace(e.Player.playerIndex);
                    break;
                }
            }
            if (!IsSignedIntoLiveProfile)
            {
                // Open on PlayerOne
                try
                {
                    // Opens one sign-in pane that offers online profiles only.
                    Guide.ShowSignIn(1, true);
                }
                catch (GuideAlreadyVisibleException)
                {
                    // Ignored.  Happens when previous selected active player backs out of the sign in screen.
                }
            }
            // This runs whether or not the marketplace opened, so choosing Buy always leaves this
            // screen for the main menu, with the camera on the start-screen loop.
            BackgroundScene backgroundScene = new BackgroundScene(sceneManager);
            backgroundScene.camera.initStartScreenCurve();
            LoadingScene.Load(sceneManager, false, true, new StateManagement.Scene[] { backgroundScene, new MainMenuScene(sceneManager) });
            
        }

        private void quit_Selected(object sender, PlayerEventArgs e)
        {
            ExitScene();
        }

        /// <summary>
        /// Loads the content for the game menu.
        /// </summary>
        public override void LoadContent()
        {
            // Player.Deactivate is static, so this handler keeps the scene reachable and firing
            // until UnloadContent removes it; the subscribe and unsubscribe calls must stay
            // paired.
            Users.Player.Deactivate += OnDeactivation;
            base.LoadContent();
        }

        /// <summary>
        /// Unloads the content for the game menu.
        /// </summary>
        public override void UnloadContent()
        {
            Users.Player.Deactivate -= OnDeactivation;
            base.UnloadContent();
        }
    }
}
