/*
 * Shows a menu page that steps through six concept-art images, each with a caption. A single
 * textureIndex from 0 to 5 chooses both the picture, taken from the scene manager's texture list
 * at slots 12 to 17, and the caption at the same position in the message list. The Next and
 * previous entries move that index within its range, and the back entry cancels the scene.
 * LoadContent and UnloadContent work as a pair to switch the music and to subscribe and
 * unsubscribe the player's Deactivate handler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using HeroesOfHat.UI;
using HeroesOfHat.StateManagement;
using HeroesOfHat.Users;
using HeroesOfHat.Utility;
using static HeroesOfHat.Utility.HoHConstants;
using HeroesOfHat.Audio;

namespace HeroesOfHat.Scenes.Menu
{
    /// <summary>
    /// Extras scene that pages through concept art.
    /// </summary>
    internal sealed class ExtrasScene : MenuScene
    {
        /// <summary>
        /// Refers to the scene manager's list: slot 0 is drawn as the background and slots 12 to 17
        /// are the art pages.
        /// </summary>
        List<Texture2D> textureList;
        List<MenuEntry> menuEntries; 
        MenuEntry backToMainMenuEntry;
        MenuEntry nextEntry;
        MenuEntry prevEntry;
        /// <summary>
        /// Kept between 0 and 5 by the Next and previous handlers, which matches the six captions,
        /// so message[textureIndex] stays in range.
        /// </summary>
        int textureIndex;
        /// <summary>
        /// Captured once from the title-safe area; every rectangle and position in Draw and the
        /// constructor is scaled from these two values.
        /// </summary>
        float width; //saves the scene width 
        float height;//saves thge seen height.

        List<TextBlock> messageBlock;
        /// <summary>
        /// Six captions, one per art page, indexed by textureIndex; the line breaks are written
        /// into the strings because DrawString does not wrap text.
        /// </summary>
        private List<string> message;
        SpriteBatch spriteBatch;
        SpriteFont spriteFont;
        /// <summary>
        /// Initializes a new instance of the <see cref="ExtrasScene"/> class.
        /// </summary>
        /// <param name="sceneManager">The scene manager.</param>
        /// <param name="player">The player.</param>
        public ExtrasScene(SceneManager sceneManager, Player player)
            : base(sceneManager,player)
        {
            this.textureList = this.sceneManager.textureList;
            this.width = this.sceneManager.TitleSafeArea.Width;
            this.height = this.sceneManager.TitleSafeArea.Height;
            this.textureIndex = 0;
            this.message = new List<string>();
            this.spriteBatch = this.sceneManager.SpriteBatch;
            this.spriteFont = this.sceneManager.EntryFont;
            Rectangle titleSafe = new Rectangle((int)(width * 0.6f),(int)(height* 0.1f),
                (int)(width * 0.3f),(int)(height*0.8f));
            // Set the message strings.
            message.Add("This was one of the first\n concept drawings of our\nlittle Zugg. Initially,\nour main hero was going\n to be 3-d extruded from\na 2-d texture. But as\nwith everything in game\ndesign, we changed our\nminds and went 3-D with\nour Hero.");
            message.Add("Here was our early concepts\nof the various hats\nwe came up with many ideas\nfor the early concept.\nI especially like the Daft\nPunk themed hat.\nWe had tons of ideas on\nvarious Hat mechanics such\nas making unlockable secret\nhats that wouldnt do much\nbesides looking really cool");
            message.Add("Now here are the concepts\nfor our other versions\nof Zugg the Goblin. He's\na lot more lankier \nbut still sort of retains\nthat cute color\nand posture of the earlier\nHero.Of all those\nhats, you'll notice that we\nhave the jester and\ndragon hat in the\nactual game.\n");
            message.Add("At this phase, we moved\nonto doing a full 3-D model\nof our Hero, Zugg, instead\nof an extruded 2-d mesh.\ninitial rounds of design \ndidnt really convey the \ncuteness all that well \nexcept for the teeth\n and huge eyes. Now that\nis cute. I really like\nour Knight Hat but like\nI said before, it had\nto be scrapped.");
            message.Add("Here was an offshoot to make\nour little cuter. He's a\nlot pudgier this time around\nand the eyes are significantly\nenlarged. Short stubby legs\nis always cute in my book.\nOh, he also has a belly\nbutton for this revision.\nWe never did see this guy\nanimated though because,\nwell, his head wasnt\nbig enough.");
            message.Add("Oh look, final concept and\ndesign of our guy, Zugg.\nHe's got a much bigger head\nthan ever before so he's\ndefinitely smarter. His big\nhead also adds to the fact\n that the Hats are bigger as\nwell so you can see them\nbetter. Things that retain\nfrom the previous model\ninclude the signature\ndown ears, humongous\neyes, and belly button.");
            // Entries sit at a quarter of the width, with Back at the full height and Next and
            // previous at 85% and 93%. For a 1280 by 720 area that gives x 320 and y values of
            // 720, 612 and 669.6.
            this.backToMainMenuEntry = new MenuEntry(this, "Back To Main Menu",
                  new Vector2(width * 0.25f, height));
            this.nextEntry = new MenuEntry(this, "Next",
                  new Vector2(width * 0.25f, height * 0.85f));
            this.prevEntry = new MenuEntry(this,"previous",
                  new Vector2(width*0.25f, height* 0.93f));
             // Event handlers
            this.backToMainMenuEntry.Selected += new EventHandler<PlayerEventArgs>(backToMainMenuEntrySelected);
            this.nextEntry.Selected += new EventHandler<PlayerEventArgs>(NextEntrySelected);
            this.prevEntry.Selected += new EventHandler<PlayerEventArgs>(PrevEntrySelected);
           // Add entries to the menu.
            AddEntry(backToMainMenuEntry);
            AddEntry(nextEntry);
            AddEntry(prevEntry);
        }
	

        /// <summary>
        /// loads the content
        /// </summary>
        public override void  LoadContent()
        {
            AudioManager.PlayMusic(AudioManager.LOON);
            // Subscribed here and removed in UnloadContent, so the handler is attached only while
            // the scene's content is loaded.
            Player.Deactivate += OnDeactivation;
            base.LoadContent();
        }

        /// <summary>
        /// unloads the content
        /// </summary>
        public override void UnloadContent()
        {
            Player.Deactivate -= OnDeactivation;
            // Leaving the scene brings back the menu music that LoadContent replaced with the LOON
            // track.
            AudioManager.PlayMusic(AudioManager.MENU_MUSIC);
            base.UnloadContent();
        }
	
			/// <summary>
			/// Draws this instance.
			/// </summary>
        /// <param name="gameTime">Time passed since the last call to Draw.</param>
        public override void Draw(GameTime gameTime)
        {
            double dt = gameTime.ElapsedGameTime.TotalSeconds;
 
            //cache      
                Rectangle rectangle = new Rectangle(
                                                    sceneManager.TitleSafeArea.X,
                                                    this.sceneManager.TitleSafeArea.Y,
                                                    (int)width, (int)height);

            // The art area starts at 20% of the width and height and spans 35% by 60%. With 1280
            // by 720 that is a 448 by 432 box at (256, 144), and every image is stretched to fit
            // it.
            Rectangle textureRectangle = new Rectangle((int)(this.width * 0.2f), (int)(this.height * 0.2f),
                    (int)(this.width * 0.35f), (int)(this.height * 0.6f));
            //end cache

            Vector2 origin = new Vector2(this.sceneManager.textureList[12].Width / 2f,
                                         this.sceneManager.textureList[12].Height / 2f);

            //citation: 
            //http://msdn.microsoft.com/en-us/library/bb976636.aspx#whatwewillbuild
            //to move string down a certain amount to make it centered 

            Vector2 messageOrigin = new Vector2(this.spriteFont.LineSpacing * 0.5f, this.spriteFont.LineSpacing * 0.5f);
                // Find and set a good position for our text.
            Vector2 messagePosition = new Vector2(width * 0.68f, sceneManager.TitleSafeArea.Y + 100);
            //end citation

            var previousAlphaState = spriteBatch.GraphicsDevice.BlendState;
            // SpriteBatch changes the device's depth-stencil state, so it is saved along with the
            // blend state and both are restored after End, which keeps this scene's state from
            // carrying into later drawing.
            var previousDepthState = spriteBatch.GraphicsDevice.DepthStencilState;

            spriteBatch.GraphicsDevice.BlendState = BlendState.NonPremultiplied;

            spriteBatch.Begin();
            #region draw stuff
            // The background is stretched to the full title-safe size and anchored at the
            // title-safe corner.
            spriteBatch.Draw(textureList[0], rectangle, Color.White);
            foreach(MenuEntry entry in this.entryCollection)
            {
                entry.Draw(gameTime);
                if (entry.IsHighlighted)
                {
                    // Picks the controlling player's icon by offsetting from P1_Icon by the player
                    // index, so player index 1 gets the region right after P1_Icon.
                    int num = (int)CommonRegion.P1_Icon + controllingPlayer.playerIntIndex;
                    TextureRegion indicator = sceneManager.CommonAtlas.GetRegion((CommonRegion)num);
                    // The icon sits 80 pixels left of the highlighted entry, raised by a quarter
                    // of its width, and is drawn at half scale.
                    indicator.Draw(this.spriteBatch, new Vector2(entry.Position.X - 80, entry.Position.Y - indicator.Width * 0.25f), 0.5f);
                }
                
            }
               
            // Each index maps to texture slot index plus 12; for example, textureIndex 3 draws
            // textureList[15].
            if (textureIndex == 0)
            {
                spriteBatch.Draw(sceneManager.textureList[12], textureRectangle, Color.White);
            }
            if (textureIndex == 1)
            {
                spriteBatch.Draw(sceneManager.textureList[13], textureRectangle, Color.White);
            }
            if (textureIndex == 2)
            {
                spriteBatch.Draw(sceneManager.textureList[14], textureRectangle, Color.White);
            }
            if (textureIndex == 3)
            {
                spriteBatch.Draw(sceneManager.textureList[15], textureRectangle, Color.White);
            }
            if (textureIndex == 4)
            {
                spriteBatch.Draw(sceneManager.textureList[16], textureRectangle, Color.White);
            }
            if (textureIndex == 5)
            {
                spriteBatch.Draw(sceneManager.textureList[17], textureRectangle, Color.White);
            }

                // Draw the text.
            spriteBatch.DrawString(spriteFont, message[this.textureIndex], messagePosition, 
                                    DisplayConstants.WOOD_BROWN, 0 , messageOrigin, .8f, SpriteEffects.None, 0.0f);
            spriteBatch.End();
                #endregion

            spriteBatch.GraphicsDevice.DepthStencilState = previousDepthState;
            spriteBatch.GraphicsDevice.BlendState = previousAlphaState;
            }

        void backToMainMenuEntrySelected(object sender, PlayerEventArgs args)
        {
            AudioManager.PlaySound(AudioManager.MENU_SELECT);
            // Leaves through OnCancel with the player who selected the entry.
            OnCancel(args.Player);
        }
        void NextEntrySelected(object sender, PlayerEventArgs args)
        {
            AudioManager.PlaySound(AudioManager.MENU_SELECT);
            // The bound of 4 stops the index at 5, the last caption. Selecting Next on the last
            // page only plays the sound.
            if (this.textureIndex <= 4)
            {
                this.textureIndex++;
            }
        }
        void PrevEntrySelected(object sender, PlayerEventArgs args)
        {
            AudioManager.PlaySound(AudioManager.MENU_SELECT);
            // The bound of 1 stops the index at 0. Selecting previous on the first page changes
            // nothing but still plays the select sound.
            if (this.textureIndex >= 1)
            {
                this.textureIndex--;
            }
        }
    }
}
