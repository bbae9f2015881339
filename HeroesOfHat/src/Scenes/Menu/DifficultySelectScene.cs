/*
 * Shows a difficulty menu for the level type L and then starts that level. The constructor finds
 * L's slot with LevelSelectScene.levelIndex, and that index picks the level art from
 * sceneManager.textureList, the name from LevelSelectScene.levels, and the saved pages, time and
 * hardcore flag from controllingPlayer.settings. Normal and Hardcore are always added as entries,
 * while a Cheat entry is built only when settings 1 through 6 each have a Count of 3. Choosing any
 * added entry goes through entrySelected, which sets the global mode flags, builds L by reflection
 * and hands it to LoadingScene before this scene exits. Draw paints the background, title and
 * entries, a player marker beside the highlighted entry and, for indexes above 0, the level
 * details.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using HeroesOfHat.Audio;
using HeroesOfHat.StateManagement;
using HeroesOfHat.UI;
using HeroesOfHat.Utility;
using static HeroesOfHat.Utility.HoHConstants;
using System;
using System.Linq;
using Microsoft.Xna.Framework.Media;
using HeroesOfHat.Scenes.Levels;
using System.Reflection;
using HeroesOfHat.Users;

namespace HeroesOfHat.Scenes.Menu
{
    /// <summary>
    /// 
    /// Level Title
    /// Level Picture???
    /// Scores, Level Detail
    /// Normal
    /// Hardcore
    /// </summary>
    class DifficultySelectScene<L> : MenuScene where L : GamePlayScene
    {
        private static readonly string Title = "Level Select";

        private Vector2 titlePos;

        private MenuEntry normal;
        private MenuEntry hardcore;
        private MenuEntry cheat;

        private MenuEntry levelEntry;

        string pageText;
        string timeText;
        string levelText;

        Texture2D levelArt;

        /// <summary>
        /// The whole layout is fixed here from the viewport size, and Draw reuses these positions
        /// on every frame.
        /// </summary>
        public DifficultySelectScene(SceneManager sceneManager, Player primaryPlayer)
            : base(sceneManager, primaryPlayer)
        {
            transitionUpTime = TimeSpan.FromSeconds(1.0); // how long should level select take to fully show up?
            transitionDownTime = TimeSpan.FromSeconds(1.0); // how long should it take to leave the level select?

            Rectangle dispBounds = new Rectangle(0, 0, sceneManager.GraphicsDevice.Viewport.Width, sceneManager.GraphicsDevice.Viewport.Height);

            titlePos = new Vector2(dispBounds.Width * .6f, 0.0f);

            // Every lookup below uses this same index into textureList, settings and levels, so
            // those lists must line up slot by slot for L.
            int index = LevelSelectScene.levelIndex(typeof(L));
            levelArt = sceneManager.textureList[index];

            // Gives, for example, "Pages Found: 2/3"; the boss level shows "N/A" instead of a
            // count.
            pageText = "Pages Found: " + (typeof(L) == typeof(BossLevel) ? "N/A" : controllingPlayer.settings[index].Count + "/3");
            timeText = "Time: " + controllingPlayer.settings[index].FormatTime();
            levelText = LevelSelectScene.levels[index].Key;

            // The level name sits at 60% of the width, one title line down plus one entry line for
            // each index above 1. With a title spacing of 60, an entry spacing of 30 and index 3,
            // Y is 60 + 30 * 2 = 120. Index 0 gives a negative term and lifts it above the title
            // line.
            levelEntry = new MenuEntry(this, LevelSelectScene.levels[index].Key, 
                new Vector2(dispBounds.Width * .6f, ((sceneManager.TitleFont.LineSpacing) + (sceneManager.EntryFont.LineSpacing * (index - 1)))));

            // The difficulty choices are indented by 5% of the width and start one entry line
            // under the level name, and each later entry moves down one more line.
            Vector2 position = levelEntry.Position + new Vector2(dispBounds.Width * .05f, sceneManager.EntryFont.LineSpacing);

            normal = new MenuEntry(this, "Normal", position);
            // Normal starts highlighted because Draw picks the highlighted entry to place the
            // player marker.
            normal.IsHighlighted = true;
            position.Y += sceneManager.EntryFont.LineSpacing;

            hardcore = new MenuEntry(this, "Hardcore", position);
            position.Y += sceneManager.EntryFont.LineSpacing;
            hardcore.IsHighlighted = false;

            normal.Selected += entrySelected;
            hardcore.Selected += entrySelected;

            AddEntry(normal);
            AddEntry(hardcore);

            // The nested checks mean Cheat needs a level index above 0 and a Count of exactly 3 in
            // each of settings 1 through 6.
            if (index > 0)
            {
                var one = controllingPlayer.settings[1];
                if (one.Count == 3)
                {
                    var two = controllingPlayer.settings[2];
                    if (two.Count == 3)
                    {
                        var three = controllingPlayer.settings[3];
                        if (three.Count == 3)
                        {
                            var four = controllingPlayer.settings[4];
                            if (four.Count == 3)
                            {
                                var five = controllingPlayer.settings[5];
                                if(five.Count == 3)
                                {
                                    var six = controllingPlayer.settings[6];
                                    if (six.Count == 3)
                                    {
                                        // For index 6 or above the entry is still created, and so
                                        // is drawn, but it gets no Selected handler and is not
                                        // added as a menu entry.
                                        cheat = new MenuEntry(this, "Cheat!", position);
                                        //ony allow cheating on non-finished levels
                                        if (index < 6)
                                        {
                                            cheat.Selected += entrySelected;
                                            AddEntry(cheat);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }



        #region Handle Input
        /// <summary>
        /// Event handler for when a Menu is selected.
        /// </summary>
        private void entrySelected(object sender, PlayerEventArgs args)
        {
            // The flags are chosen by comparing the entry text, so these strings must match the
            // ones given to the MenuEntry constructors; Normal clears both flags.
            MenuEntry selected = sender as MenuEntry;

            GameConstants.HardcoreMode = selected.Text == "Hardcore";
            GameConstants.H4X0RZ = selected.Text == "Cheat!";

            //Load the world scene!
            ConstructorInfo constructor = typeof(L).GetConstructor(new Type[] { typeof(SceneManager), typeof(Player) });
            var levelScene = (GamePlayScene)constructor.Invoke(new object[] { sceneManager, controllingPlayer });
            LoadingScene.Load(sceneManager, true, false, levelArt, levelScene);
            AudioManager.PlaySound(AudioManager.MENU_SELECT);

            // Leaves only after the loading scene has been handed the new level.
            ExitScene();
        }
        #endregion

        #region Update and Draw

        public override void LoadContent()
        {
            // Menu music is started before the base class loads its content.
            AudioManager.PlayMusic(AudioManager.MENU_MUSIC);            

            base.LoadContent();
        }

        /// <summary>
        /// Draws the MenuScreen.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = sceneManager.SpriteBatch;
            
            // gets global info from the screen manager
            int w = sceneManager.GraphicsDevice.Viewport.Width;
            int h = sceneManager.GraphicsDevice.Viewport.Height;
            double seconds = gameTime.ElapsedGameTime.TotalSeconds;
           
            // center the menu screen
            Rectangle backRec = new Rectangle(0, 0, w, h);

            // save the state to show the pop-up!

            BlendState blendState = spriteBatch.GraphicsDevice.BlendState;
            DepthStencilState depthStencilState = spriteBatch.GraphicsDevice.DepthStencilState;
            spriteBatch.GraphicsDevice.BlendState = BlendState.NonPremultiplied;

            spriteBatch.Begin();

            // textureList[0] is stretched over the whole viewport as the backdrop.
            spriteBatch.Draw(sceneManager.textureList[0], backRec, Color.White);

            spriteBatch.DrawString(sceneManager.TitleFont, Title, titlePos, DisplayConstants.PAPER_BROWN_DARK);

            int index = LevelSelectScene.levelIndex(typeof(L));
            // Adds the player's index to P1_Icon, so CommonRegion must list the P2, P3 and P4
            // icons right after P1_Icon in that order.
            int playerIcon = (int)CommonRegion.P1_Icon + controllingPlayer.playerIntIndex;
            TextureRegion playerIndicator = sceneManager.CommonAtlas.GetRegion((CommonRegion)playerIcon);
            // Falls back to cheat only when neither Normal nor Hardcore is highlighted.
            MenuEntry selected = (normal.IsHighlighted ? normal : (hardcore.IsHighlighted ? hardcore : cheat));

            // The marker is drawn at half scale, 80 pixels left of the entry and raised by a
            // quarter of the region width.
            playerIndicator.Draw(spriteBatch, new Vector2(selected.Position.X - 80f, selected.Position.Y - playerIndicator.Width * .25f), 0.5f);

            #region MenuEntries
            // The level name is drawn with transitionPercent forced to 1, and then
            // transitionPercent is set to the saved SceneAlpha value for the selectable entries.
            float temp = SceneAlpha;
            this.transitionPercent = 1.0f;
            levelEntry.Draw(gameTime);
            transitionPercent = temp;
            normal.Draw(gameTime);
            hardcore.Draw(gameTime);

            if (cheat != null)
            {
                // At index 6 and above the Cheat entry is drawn at a third of the alpha, which is
                // the case where it was not added as an entry.
                if (index > 5)
                {
                    this.transitionPercent = temp / 3.0f;
                }
                cheat.Draw(gameTime);
                transitionPercent = temp;
            }
            #endregion

            double w2 = w;
            double h2 = h;

            // The origin is half the size of textureList[1], not of levelArt, and it shifts the
            // art away from the display rectangle's top-left corner.
            Vector2 orig = new Vector2(sceneManager.textureList[1].Width / 2f, sceneManager.textureList[1].Height / 2f);

            // Takes 28% and 40% of the viewport for the corner and 35% by 58% for the size; at
            // 1280 by 720 that gives (358, 288) with a size of 448 by 417.
            Rectangle display = new Rectangle((int)(w2 * .28), (int)(h2 * .4), (int)(w2 * .35), (int)(h2 * .58));

            #region Level picture, pages found, time taken, & hardcore
            if (index > 0)
            {
                spriteBatch.Draw(levelArt, display, null, Color.White, 0,
                orig, SpriteEffects.None, 0);

                // These lines use the fixed DisplayConstants screen size rather than the viewport,
                // stacked at 72%, 76% and 80% of its height.
                spriteBatch.DrawString(sceneManager.EntryFont, pageText, new Vector2(DisplayConstants.SCREEN_WIDTH * .11f, DisplayConstants.SCREEN_HEIGHT * .72f), DisplayConstants.PAPER_BROWN_DARK);
                spriteBatch.DrawString(sceneManager.EntryFont, timeText, new Vector2(DisplayConstants.SCREEN_WIDTH * .11f, DisplayConstants.SCREEN_HEIGHT * .76f), DisplayConstants.PAPER_BROWN_DARK);

                if (controllingPlayer.settings[index].Hardcore)
                {
                    spriteBatch.DrawString(sceneManager.EntryFont, "Completed in Hardcore", new Vector2(DisplayConstants.SCREEN_WIDTH * .11f, DisplayConstants.SCREEN_HEIGHT * .8f), DisplayConstants.RED);
                }
            }
            #endregion

            spriteBatch.End();

            // reset the state to show the pop-up
            spriteBatch.GraphicsDevice.DepthStencilState = depthStencilState;
            spriteBatch.GraphicsDevice.BlendState = blendState;
        }



        #endregion
    }
}
