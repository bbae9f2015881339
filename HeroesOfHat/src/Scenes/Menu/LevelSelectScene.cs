/*
 * Shows the level-select menu over the menu background scene and starts the chosen level. The
 * constructor turns the static levels table into one menu entry per unlocked level. HandleInput
 * polls menu controls only once the background camera sits at the level-select position and its
 * book has finished. Draw paints the background, the entries and details for the highlighted
 * level. Choosing an entry looks its text back up in the table and builds a difficulty-select
 * scene for that level type through reflection. Table indices are shared with the player's
 * per-level settings and with the scene manager's texture list.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using HeroesOfHat.StateManagement;
using static HeroesOfHat.StateManagement.GameState;
using HeroesOfHat.Users;
using HeroesOfHat.Scenes.Levels;
using HeroesOfHat.Scenes.Menu;


using HeroesOfHat.UI.Atlas;
using HeroesOfHat.UI;
using HeroesOfHat.Audio;


using HeroesOfHat.Users.Input;
using HeroesOfHat.Utility;


namespace HeroesOfHat.Scenes.Menu
{
    sealed class LevelSelectScene : MenuScene
    {
        static readonly string Title = "Level Select";

        /// <summary>
        /// The null/null pair at index 0 shifts each level to index 1 and up. Draw uses the same
        /// index to pick a picture from textureList, whose slot 0 is the full-screen background,
        /// and to read controllingPlayer.settings. The boss unlock check reads settings 1 to 6, the
        /// six story levels here, so inserting or reordering rows moves all of these lookups.
        /// </summary>
        public static readonly KeyValuePair<string, Type>[] levels = {
            new KeyValuePair<string, Type>(null, null),
            new KeyValuePair<string, Type>("Stillness of the Wood", typeof(ForestOne)),
            new KeyValuePair<string, Type>("A Bird in the Hand", typeof(ForestTwo)),
            new KeyValuePair<string, Type>("Gone Around the Bend", typeof(NewSwampOne)),
            new KeyValuePair<string, Type>("Once Bitten, Twice Shy", typeof(SwampTwo)),
            new KeyValuePair<string, Type>("Whistle in the Dark", typeof(Cave)),
            new KeyValuePair<string, Type>("Beard the Dragon", typeof(Castle)),
            new KeyValuePair<string, Type>("Extra: Bonus Boss Level", typeof(BossLevel))
            };

        /// <summary>
        /// Linear search by display name that returns the first match, or -1 when nothing matches.
        /// A null name matches the placeholder at index 0. Draw and levelSelected look names up
        /// this way, so each displayed entry text must equal a Key in the table.
        /// </summary>
        internal static int levelIndex(String levelName)
        {
            for (int i = 0; i < levels.Length; i++ )
                if (levels[i].Key == levelName)
                    return i;
            return -1;
        }

        /// <summary>
        /// Same search by level type. VictoryScene uses it to pick the finished level's picture
        /// from textureList.
        /// </summary>
        internal static int levelIndex(System.Type levelType)
        {
            for (int i = 0; i < levels.Length; i++)
                if (levels[i].Value == levelType)
                    return i;
            return -1;
        }

        /// <summary>
        /// Parameter types of the scene constructor looked up in levelSelected; their order must
        /// match the sceneArgs array passed to Invoke.
        /// </summary>
        static readonly System.Type[] sceneArgTypes = { typeof(SceneManager), typeof(Player) };

        Vector2 titlePosition;
        /// <summary>
        /// Index of the level whose pageText and timeText were last built. Starting at -1, which no
        /// level has, forces the first highlighted level to build its strings.
        /// </summary>
        int lastIndex = -1;

        string pageText, timeText;

        public LevelSelectScene(SceneManager sceneManager, Player primaryPlayer)
            : base(sceneManager, primaryPlayer)
        {
            Rectangle screenRect = new Rectangle(0, 0,
                this.sceneManager.GraphicsDevice.Viewport.Width,
                        this.sceneManager.GraphicsDevice.Viewport.Height);

            titlePosition = new Vector2(screenRect.Width * 0.6f, 0);

            // Entries start one title-font line down so they sit below the title drawn at y = 0.
            float y = this.sceneManager.TitleFont.LineSpacing;
            float x = screenRect.Width * 0.6f;
            // Entries are added in table order. Outside trial mode the loop stops after adding the
            // first level whose saved time is 0. Example: if levels 1 and 2 have times and level 3
            // has time 0, the menu lists levels 1 to 3. In trial mode every story level is listed,
            // and the boss level is listed only when unlocked.
            foreach (KeyValuePair<string, Type> pair in levels)
            {

                if (pair.Key == null)
                    continue;

                //lock boss level until player has finished others
                if (pair.Value == typeof(BossLevel))
                {
                    // The boss level is listed only if each of settings 1 to 6 is marked Hardcore.
                    // The first one that is not skips the entry through continue.
                    LevelState state2 = controllingPlayer.settings[1];
                    if (!state2.Hardcore)
                        continue;

                    LevelState state3 = controllingPlayer.settings[2];
                    if (!state3.Hardcore)
                        continue;

                    LevelState state4 = controllingPlayer.settings[3];
                    if (!state4.Hardcore)
                        continue;

                    LevelState state5 = controllingPlayer.settings[4];
                    if (!state5.Hardcore)
                        continue;

                    LevelState state6 = controllingPlayer.settings[5];
                    if (!state6.Hardcore)
                        continue;

                    LevelState state7 = controllingPlayer.settings[6];
                    if (!state7.Hardcore)
                        continue;
                }

                


                // Each entry is placed at 60% of the viewport width, and each next one one
                // entry-font line lower.
                MenuEntry entry = new MenuEntry(this, pair.Key, new Vector2(x, y));
                entry.Selected += levelSelected;
                AddEntry(entry);

                y += this.sceneManager.EntryFont.LineSpacing;

                //stop after the first level not yet completed
                if(!HoHConstants.GameConstants.TRIAL_MODE)
                    if (controllingPlayer.settings[pair.Value].time==0)
                        break;

            }
        }

        public override void LoadContent()
        {
            // Player.Deactivate is static, so the handler is added here and removed in
            // UnloadContent to keep an unloaded scene from still receiving it.
            Player.Deactivate += new Player.DeactivateDelegate(OnDeactivation);
            AudioManager.PlayMusic(AudioManager.MENU_MUSIC);

            base.LoadContent();
        }

        public override void UnloadContent()
        {
            // Removing a freshly built delegate works because C# delegates compare equal when
            // their target and method match.
            Player.Deactivate -= new Player.DeactivateDelegate(OnDeactivation);
            base.UnloadContent();
        }

        public override void HandleInput(GameTime gameTime)
        {
            
            // With no background scene there is nothing to wait on, so input is ignored entirely.
            if (this.sceneManager.MenuBackgroundScene == null) {
                return;
            }

            
                

            // Input only counts once the camera equals LEVEL_SELECT_CAMERA_POS exactly and the
            // book animation is done, so presses made during the camera move do not pick entries.
            if (this.sceneManager.MenuBackgroundScene != null && this.sceneManager.MenuBackgroundScene.getCameraPosition() == HoHConstants.CameraConstants.LEVEL_SELECT_CAMERA_POS && this.sceneManager.MenuBackgroundScene.isBookFinished()) {
                if (controllingPlayer != null) {
                    // With a controlling player, only that player's pad drives the menu.
                    this.pollMenuControls(controllingPlayer.playerIntIndex);

                    // Holding both shoulders, both triggers, left stick up and right stick down at
                    // once appends the rest of the table's levels below the current list.
                    if(UserInput.IsHeld( Buttons.LeftShoulder, controllingPlayer.playerIntIndex) && UserInput.IsHeld(Buttons.RightShoulder, controllingPlayer.playerIntIndex) &&
                        UserInput.IsHeld( Buttons.LeftTrigger, controllingPlayer.playerIntIndex) && UserInput.IsHeld(Buttons.RightTrigger, controllingPlayer.playerIntIndex) &&
                        UserInput.IsHeld( Buttons.LeftThumbstickUp, controllingPlayer.playerIntIndex) && UserInput.IsHeld(Buttons.RightThumbstickDown, controllingPlayer.playerIntIndex)) {
                        // Example: with 3 entries shown (levels 1 to 3) and 8 table rows, i runs
                        // from 4 to 7, adding four entries each one line below the last. The list
                        // then has 7 entries, so on later frames i starts at 8 and nothing more is
                        // added while the buttons stay held.
                        Vector2 position = entryCollection[entryCollection.Count - 1].Position;
                        // This assumes the shown entries are exactly the first levels in table
                        // order after the null slot, levels[1..Count], so it appends from index
                        // Count + 1 onward.
                        for (int i = entryCollection.Count + 1; i < levels.Length; ++i) {
                            position += new Vector2(0, (float)this.sceneManager.EntryFont.LineSpacing);
                            MenuEntry debug = new MenuEntry(this, levels[i].Key, position);
                            debug.Selected += levelSelected;
                            AddEntry(debug);
                        }
                    }
                } else {
                    // With no controlling player, slots 0 to MAX_USERS - 1 are all polled so any
                    // pad can drive the menu.
                    for (int i = 0; i < HoHConstants.GameConstants.MAX_USERS; i++) {
                        this.pollMenuControls(i);
                    }
                }
            }
        }

        /// <summary>
        /// An A or Start press on any of the four pads triggers one camera speed-up check; the
        /// return stops it from running again for another pad in the same call.
        /// </summary>
        public void checkWhileCameraMoving() {
            for (int i = 0; i < HoHConstants.GameConstants.MAX_USERS; i++) {
                if (UserInput.IsPressed(Buttons.A, i) || UserInput.IsPressed(Buttons.Start, i)) {
                    checkPositionWhileCameraMoving();
                    return;
                }
            }
        }

        public void checkPositionWhileCameraMoving() {
            // The camera's Z position chooses the speed-up: above 60 it calls speedUpCamera, below
            // 20 it calls speedUpCameraInHouse, and from 20 to 60 inclusive it does nothing.
            if (this.sceneManager.MenuBackgroundScene.getCameraPosition().Z > 60) {
                this.sceneManager.MenuBackgroundScene.speedUpCamera();
            } else if(this.sceneManager.MenuBackgroundScene.getCameraPosition().Z  < 20) {
                this.sceneManager.MenuBackgroundScene.speedUpCameraInHouse();
            }

        }

        public override void Draw(GameTime gameTime)
        {
            // Nothing is drawn until the background scene exists and its book has finished.
            if (this.sceneManager.MenuBackgroundScene != null && this.sceneManager.MenuBackgroundScene.isBookFinished()) {
                SpriteBatch spriteBatch = sceneManager.SpriteBatch;
                int width = sceneManager.GraphicsDevice.Viewport.Width;
                int height = sceneManager.GraphicsDevice.Viewport.Height;

                double seconds = gameTime.ElapsedGameTime.TotalSeconds;

                //ensure drawing onto entire screen
                Rectangle screenRect = new Rectangle(0, 0, width, height);

                // The device's blend and depth-stencil states are saved here and put back after
                // End, so whatever draws next gets the states it had before.
                BlendState originalSpriteBatchBlendState = spriteBatch.GraphicsDevice.BlendState;
                DepthStencilState originalSpriteBatchDepthStencilState = spriteBatch.GraphicsDevice.DepthStencilState;
                spriteBatch.GraphicsDevice.BlendState = BlendState.NonPremultiplied;
                spriteBatch.Begin();
                spriteBatch.Draw(sceneManager.textureList[0], screenRect, Color.White);
                spriteBatch.DrawString(sceneManager.TitleFont, Title,
                                    titlePosition,
                                    HoHConstants.DisplayConstants.PAPER_BROWN_DARK);

                for (int i = 0; i < entryCollection.Count; i++) {
                    MenuEntry entry = entryCollection[i];
                    //lock other levels in trial mode
                    if (HoHConstants.GameConstants.TRIAL_MODE && i > 1) {
                        // In trial mode, entries after the first two are drawn as LOCKED. The real
                        // text is restored right away, because levelSelected and the details
                        // lookup read entry.Text.
                        String temp = entry.Text;
                        entry.Text = "LOCKED";
                        entry.Draw(gameTime);
                        entry.Text = temp;
                    }
                    else {
                        entry.Draw(gameTime);
                    }

                    if (entry.IsHighlighted) {
                        // The icon is picked by offsetting P1_Icon by the player's index, so the
                        // CommonRegion player icons must be consecutive. The icon is drawn at half
                        // scale, 80 px left of the entry and raised by a quarter of its width.
                        int highlighterID = (int)CommonRegion.P1_Icon + controllingPlayer.playerIntIndex;
                        TextureRegion highlighter = sceneManager.CommonAtlas.GetRegion((CommonRegion)highlighterID);
                        highlighter.Draw(spriteBatch, new Vector2(entry.Position.X - 80,
                                                    entry.Position.Y - highlighter.Width * .25f
                                                ), 0.5f
                                               );

                        double width2 = (double)width;
                        double height2 = (double)height;
                        // The rectangle spans 28%/40%/35%/58% of the viewport, e.g. (358, 288,
                        // 448, 417) at 1280x720. The origin is half of textureList[1]'s size, so a
                        // picture of that size is centred on the rectangle's top-left point.
                        Vector2 origin = new Vector2((float)sceneManager.textureList[1].Width / 2, (float)sceneManager.textureList[1].Height / 2);
                        Rectangle picRect = new Rectangle((int)(width2 * .28f), (int)(height2 * .4f),
                            (int)(width2 * .35f), (int)(height2 * .58f));


                        // An entry titled Demo gets no picture or stats.
                        if (entry.Text != "Demo") {
                            int levelID = levelIndex(entry.Text);
                            // The page and time strings are rebuilt only when the highlighted
                            // level changes, not on every frame.
                            if (levelID != lastIndex) {
                                // The boss level shows N/A for pages; other levels show their
                                // found count out of 3.
                                pageText = "Pages Found: " + (levels[levelID].Value == typeof(BossLevel) ? "N/A" : controllingPlayer.settings[levelID].Count + "/3");
                                timeText = "Time: " + controllingPlayer.settings[levelID].FormatTime();
                                lastIndex = levelID;
                            }


                            spriteBatch.Draw(sceneManager.textureList[levelID], picRect, null, Color.White, 0, origin, SpriteEffects.None, 0);

                            // The stat lines use the fixed 1280x720 constants rather than the
                            // viewport. At that size they sit at x = 140.8 and y = 518.4, 547.2
                            // and 576.
                            spriteBatch.DrawString(sceneManager.EntryFont, pageText, new Vector2(HoHConstants.DisplayConstants.SCREEN_WIDTH * .11f, HoHConstants.DisplayConstants.SCREEN_HEIGHT * .72f), HoHConstants.DisplayConstants.PAPER_BROWN_DARK);
                            spriteBatch.DrawString(sceneManager.EntryFont, timeText, new Vector2(HoHConstants.DisplayConstants.SCREEN_WIDTH * .11f, HoHConstants.DisplayConstants.SCREEN_HEIGHT * .76f), HoHConstants.DisplayConstants.PAPER_BROWN_DARK);
                            if (controllingPlayer.settings[levelID].Hardcore)
                                spriteBatch.DrawString(sceneManager.EntryFont, "Completed in Hardcore",
                                    new Vector2(HoHConstants.DisplayConstants.SCREEN_WIDTH * .11f, HoHConstants.DisplayConstants.SCREEN_HEIGHT * .8f), HoHConstants.DisplayConstants.RED);
                        }
                    }

                }
                spriteBatch.End();
                spriteBatch.GraphicsDevice.DepthStencilState = originalSpriteBatchDepthStencilState;
                spriteBatch.GraphicsDevice.BlendState = originalSpriteBatchBlendState;
            }

            
        }

        /// <summary>
        /// The selected entry's text is mapped back to a level type. sceneArgs must follow the
        /// order in sceneArgTypes for the reflected constructor call.
        /// </summary>
        private void levelSelected(object sender, PlayerEventArgs args)
        {
            String levelName = (sender as MenuEntry).Text;
            Type levelType = levels[levelIndex(levelName)].Value;

            Object[] sceneArgs = { sceneManager, controllingPlayer };

            // Outside trial mode any level opens DifficultySelectScene for its type. In trial mode
            // only the two forest levels do, and any other choice opens BuyNowMenuScene for the
            // player who pressed. The select sound plays in both cases.
            if(!HoHConstants.GameConstants.TRIAL_MODE || levelType == typeof(ForestOne) || levelType == typeof(ForestTwo)) {
                ConstructorInfo constructor = typeof(DifficultySelectScene<>).MakeGenericType(levelType).GetConstructor(sceneArgTypes);
                this.sceneManager.AddScene((Scene)constructor.Invoke(sceneArgs));
            } else {
                this.sceneManager.AddScene(new BuyNowMenuScene(this.sceneManager, args.Player));
            }

            AudioManager.PlaySound(AudioManager.MENU_SELECT);
        }

        protected override void OnCancel(Player player)
        {
            // The scene exits first, and then the background scene is told the level screen was
            // left.
            ExitScene();
            this.sceneManager.MenuBackgroundScene.exitLevelScreenEntrySelected();
        }
    }
}
