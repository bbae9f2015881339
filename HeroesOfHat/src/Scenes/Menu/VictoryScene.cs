/*
 * Shows the results screen for a finished level. The constructor reads the controlling player's
 * saved LevelState for the level's type, formats its time and picks the level's picture, so the
 * screen shows the state as it stood when the scene was created. Draw lays out the title, time,
 * three page icons and the hardcore check on the right, with the picture on the left. The single
 * Continue entry closes the scene.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using HeroesOfHat.StateManagement;
using static HeroesOfHat.StateManagement.GameState;
using HeroesOfHat.Users;
using HeroesOfHat.Users.Input;
using HeroesOfHat.UI;
using HeroesOfHat.UI.Atlas;

using HeroesOfHat.Utility;

using HeroesOfHat.Audio;

namespace HeroesOfHat.Scenes.Menu
{
    class VictoryScene : MenuScene
    {
        static readonly string Title = "Victory!";

        MenuEntry huzzah;

        GamePlayScene level;
        LevelState state;
        string timeText;

        TextureRegion gotPage, notPage;

        Texture2D levelImage;


        public VictoryScene(GamePlayScene level, Player controllingPlayer)
            : base(level.SceneManager, controllingPlayer)
        {
            // The scene fades in over one second and out over half a second.
            this.transitionUpTime = TimeSpan.FromSeconds(1.0);
            this.transitionDownTime = TimeSpan.FromSeconds(0.5);

            this.level = level;

            // Continue sits at 60% of the viewport width, 100 px above the bottom edge.
            huzzah = new MenuEntry(this, "Continue",
                new Vector2(sceneManager.GraphicsDevice.Viewport.Width * .6f,
                    sceneManager.GraphicsDevice.Viewport.Height - 100));
            huzzah.Selected += new EventHandler<PlayerEventArgs>(huzzah_Selected);
            AddEntry(huzzah);

            // Back is switched off, so Continue is the way out offered here.
            this.allowBack = false;

            // The state is looked up by the level's runtime type. timeText is built once from it,
            // so later changes to the saved time are not shown.
            state = controllingPlayer.settings[level.GetType()];
            this.timeText = "Time: " + state.FormatTime();
            this.gotPage = sceneManager.CommonAtlas.GetRegion(CommonRegion.Collectable_Full);
            this.notPage = sceneManager.CommonAtlas.GetRegion(CommonRegion.Collectable_Empty);

            // The picture uses the same index as the level-select table. That index is -1 for a
            // level type missing from LevelSelectScene.levels.
            this.levelImage = sceneManager.textureList[LevelSelectScene.levelIndex(level.GetType())];

        }

        public override void HandleInput(GameTime gameTime)
        {
            base.HandleInput(gameTime);
            // Controller vibration is switched off on every input pass while this screen is up,
            // after the base menu handling.
            UserInput.DisableAllControllerVibration();
        }

        void huzzah_Selected(object sender, PlayerEventArgs e)
        {
            ExitScene();
        }

        public override void LoadContent()
        {
            Player.Deactivate += new Player.DeactivateDelegate(OnDeactivation);
            base.LoadContent();
        }

        public override void UnloadContent()
        {
            Player.Deactivate -= new Player.DeactivateDelegate(OnDeactivation);
            base.UnloadContent();
        }

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = sceneManager.SpriteBatch;
            BlendState originalSpriteBatchBlendState = spriteBatch.GraphicsDevice.BlendState;
            DepthStencilState originalSpriteBatchDepthStencilState = spriteBatch.GraphicsDevice.DepthStencilState;
            spriteBatch.GraphicsDevice.BlendState = BlendState.NonPremultiplied;

            spriteBatch.Begin();

            int width = sceneManager.GraphicsDevice.Viewport.Width;
            int height = sceneManager.GraphicsDevice.Viewport.Height;
            Rectangle screenRect = new Rectangle(0, 0, width, height);
            spriteBatch.Draw(sceneManager.textureList[0], screenRect, Color.White);

            Rectangle levelImageRect = new Rectangle((int)(width * .28f), (int)(height * .4f),
                (int)(width * .35f), (int)(height * .58f));
            Vector2 levelImageOrigin = new Vector2(levelImage.Width / 2, levelImage.Height / 2);
            spriteBatch.Draw(levelImage, levelImageRect, null, Color.White, 0, 
                levelImageOrigin, SpriteEffects.None, 0);

            huzzah.Draw(gameTime);

            spriteBatch.DrawString(sceneManager.TitleFont, Title,
                                new Vector2(screenRect.Width * 0.6f, 0),
                                HoHConstants.DisplayConstants.PAPER_BROWN_DARK);

            // The text column starts at 60% width, one title line plus one entry line from the
            // top. The pages row is then two entry lines further down.
            Vector2 pos = new Vector2(screenRect.Width * 0.6f, sceneManager.TitleFont.LineSpacing + sceneManager.EntryFont.LineSpacing);

            //Draw Time
           spriteBatch.DrawString(sceneManager.EntryFont, timeText,
                        pos,
                        HoHConstants.DisplayConstants.PAPER_BROWN_DARK);

            //Draw Collectables
            pos.Y += sceneManager.EntryFont.LineSpacing * 2;
            spriteBatch.DrawString(sceneManager.EntryFont, "Pages: ",
                        pos,
                        HoHConstants.DisplayConstants.PAPER_BROWN_DARK);

            // The icons start just right of the Pages label, raised by 30% of the icon height.
            // Example with a 100 px icon: page 1 is at x0, page 2 at x0 + 60, and page 3 at x0 +
            // 40 and 20 px lower. Its vertical step also uses Width, so the three icons overlap as
            // a cluster.
            pos += new Vector2(sceneManager.EntryFont.MeasureString("Pages: ").X,
                                    -gotPage.Height * 0.3f);

            (state[0] ? gotPage : notPage).Draw(spriteBatch, pos);

            pos += new Vector2(gotPage.Width * 0.6f, 0);

            (state[1] ? gotPage : notPage).Draw(spriteBatch, pos);

            pos += new Vector2(-gotPage.Width * 0.2f, gotPage.Width * 0.2f);

            (state[2] ? gotPage : notPage).Draw(spriteBatch, pos);

            //Draw Highlighter behind the currently selected entry
            int highlighterID = (int)CommonRegion.P1_Icon + controllingPlayer.playerIntIndex;
            TextureRegion highlighter = sceneManager.CommonAtlas.GetRegion((CommonRegion)highlighterID);
            highlighter.Draw(spriteBatch, new Vector2(huzzah.Position.X - 80,
                                        huzzah.Position.Y - highlighter.Width * .25f
                                    ), 0.5f
                                   );

            //Draw Hardcore
            pos = new Vector2(screenRect.Width * 0.6f, 
                sceneManager.TitleFont.LineSpacing + sceneManager.EntryFont.LineSpacing * 5);

           // The hardcore row sits five entry lines below the title line. The check icon is drawn
           // just after the label's measured width, and only when the level was completed in
           // hardcore.
           spriteBatch.DrawString(sceneManager.EntryFont, "Hardcore: ",
                        pos,
                        HoHConstants.DisplayConstants.PAPER_BROWN_DARK);

           pos.X += sceneManager.EntryFont.MeasureString("Hardcore: ").X;

            if (state.Hardcore)
                sceneManager.CommonAtlas.GetRegion(CommonRegion.Check).Draw(spriteBatch, pos);

            spriteBatch.End();
            // Restoring the saved states after End leaves the device as it was before this draw.
            spriteBatch.GraphicsDevice.DepthStencilState = originalSpriteBatchDepthStencilState;
            spriteBatch.GraphicsDevice.BlendState = originalSpriteBatchBlendState;
        }
    }
}
