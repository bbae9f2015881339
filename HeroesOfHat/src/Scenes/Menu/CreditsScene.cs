/*
 * Shows the credits menu. The constructor sizes a scrolling credits text block and a single back
 * entry from the title-safe area. Draw paints a background, three images, the entries and the
 * credits inside one sprite batch. The scroll position is advanced inside Draw itself, 1.65 pixels
 * per call, so the speed follows the draw rate rather than game time. Input is polled for the
 * controlling player, or for every player slot when none is set, and choosing the entry plays a
 * sound and cancels through the base menu, while the Deactivate handler is attached in LoadContent
 * and removed in UnloadContent.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using HeroesOfHat.StateManagement;
using HeroesOfHat.Users;
using HeroesOfHat.Utility;
using HeroesOfHat.Audio;
using HeroesOfHat.UI;

namespace HeroesOfHat.Scenes.Menu
{
    /// <summary>
    /// Possibly one of the only scenes you shouldn't have to worry about running any updates, right now :)
    /// </summary>
    sealed class CreditsScene : MenuScene
    {
        #region Fields
        Rectangle creditsRect;
        MenuEntry BackToMainEntry;
        SpriteBatch spriteBatch;
        SpriteFont spriteFont;
        TextBlock textBlock;
        int viewportWidth;
        int viewportHeight;
        float backToMainEntryPosWidth;
        float backToMainEntryPosHeight;
        double width;
        double height;
        /// <summary>
        /// Pixels each text line moves up per Draw call; at 60 draws a second that is 1.65 × 60 =
        /// 99 pixels a second.
        /// </summary>
        float textScrollSpeed = 1.65f;
        #endregion


        #region Initialization

        /// <summary>
        /// Performs all needed initializarions when a CreditsScene is created.
        /// </summary>
        public CreditsScene(SceneManager sceneManager, Player player) : base(sceneManager, player)
        {
            // The entry sits at 28% of the title-safe width and at the full title-safe height, so
            // a 1000 × 600 safe area gives the position (280, 600); only the sizes are used, not
            // the safe area's X or Y offset.
            backToMainEntryPosWidth = sceneManager.SpriteBatch.GraphicsDevice.Viewport.TitleSafeArea.Width * 0.28f;
            backToMainEntryPosHeight = sceneManager.SpriteBatch.GraphicsDevice.Viewport.TitleSafeArea.Height;
            viewportWidth = sceneManager.GraphicsDevice.Viewport.TitleSafeArea.Width;
            viewportHeight = sceneManager.GraphicsDevice.Viewport.TitleSafeArea.Height;
            // Copied to double so the percentage products below are computed in double before the
            // casts to Int32 truncate them.
            width = viewportWidth;
            height = viewportHeight;
            spriteBatch = sceneManager.SpriteBatch;
            spriteFont = sceneManager.EntryFont;
            // The credits box starts 65% across and 20% down the safe area with a fixed 380 × 480
            // size; a 1000 × 600 safe area puts it at (650, 120), with the casts dropping any
            // fraction.
            creditsRect = new Rectangle((Int32)(width * 0.65f), (Int32)(height * 0.20f), 380, 480);
            // The second argument is three quarters of the box height, 480 × 0.75 = 360.
            textBlock = new TextBlock(creditsRect, creditsRect.Height * .75f, spriteFont, "Executive Producers:          Alex Morgan             Sam Porter                                               Producer:                     Dana Lowe                                                Lead Designer:               Jay Fenn                                                  Lead Artists:                Dana Lowe               Tim Cole                                              Lead Tech Engineers:         Jay Fenn              Jordan Ellis                                                Designers:                  Dana Lowe               Glen Walsh              Jack Brenner            Jay Fenn                Jordan Ellis            Neil Ramsey             Tim Cole                                                   System Engineers:         Harper Reed            Jordan Ellis           Jay Fenn               Neil Ramsey            Noel Hartley                                               Graphics Engineers:    Casey Carver            Chase Dunn             Harper Reed            Jay Fenn               Jordan Ellis          Wade Thornton           Riley Bishop                                                 AI Engineers:           Neil Ramsey            Noel Hartley                                                 Physics/Collision:      Jay Fenn               Harper Reed            Neil Ramsey                                                  Sound Assets:      Casey Carver                  Hal Lane         Jordan Ellis           Zane Lockwood                                                Audio Engineers:   Casey Carver            Jordan Ellis           Riley Bishop                                                 3-d Art Assets:            Dana Lowe              Glen Walsh             Jack Brenner           Jay Fenn               Riley Bishop           Tim Cole                                                  2-d Art Assets:           Jordan Ellis           Glen Walsh             Reese Jordan           Tara Ellis             Tim Cole                                                   Promotional Art:           Dana Lowe              Glen Walsh             Reese Jordan           Tim Cole                                                  Marketing:                Glen Walsh             Harper Reed          Wade Thornton                                                Integration:              Harper Reed                                Created by game students at the  Example University     games.university.example                            Special Thanks To:         StarBucks                                     Hugo Brandt        hugobrandt.example                                Echovale                                                     \"Victory Song\"      Nathan Mercer                                        \"No More Magic\"         DreadQuill                                        OgreMax            www.ogremax.com                               XNAAnimation           animationcomponents.   codeplex.com                                          In loving memory of Mark Walsh");
            BackToMainEntry = new MenuEntry(this, "Back To Main Menu", new Vector2(backToMainEntryPosWidth, backToMainEntryPosHeight));
            // Choosing the entry raises Selected, which this subscription routes to
            // backToMainSelected.
            BackToMainEntry.Selected += new EventHandler<PlayerEventArgs>(backToMainSelected);
            AddEntry(BackToMainEntry);
        }

        /// <summary>
        /// Subscribes OnDeactivation; UnloadContent removes the same handler, so the two must stay
        /// matched or the handler stays attached after the scene is unloaded.
        /// </summary>
        public override void LoadContent()
        {
            //Calls Event handler when game is deactivated
            Player.Deactivate += OnDeactivation;
        }

        public override void UnloadContent()
        {
            //Removes Event handler when game is deactivated or closed
            Player.Deactivate -= OnDeactivation;
            base.UnloadContent();
        }

        #endregion

        #region Input

        /// <summary>
        /// Allows scene to receive input
        /// </summary>
        public override void HandleInput(GameTime gameTime)
        {
            // With a controlling player only that player's index is polled; otherwise every index
            // from 0 to MAX_USERS - 1 is polled, so any player can drive this menu.
            if (controllingPlayer != null)
                pollMenuControls(controllingPlayer.playerIntIndex);
            else
                for(int i = 0; i < HoHConstants.GameConstants.MAX_USERS; i++)
                    pollMenuControls(i);
        }

        #endregion

        #region Draw

        public override void Draw(GameTime gameTime)
        {
            // The background covers the title-safe area, using its current X and Y but the width
            // and height stored by the constructor.
            Viewport viewport = sceneManager.GraphicsDevice.Viewport;
            Rectangle backgroundRect = new Rectangle(viewport.TitleSafeArea.X,
                                    sceneManager.GraphicsDevice.Viewport.TitleSafeArea.Y,
                                    viewportWidth,
                                    viewportHeight);
            Vector2 nameOrigin = new Vector2(sceneManager.textureList[1].Width / 2, sceneManager.textureList[1].Height / 2);
            Vector2 textOrigin = new Vector2(spriteFont.LineSpacing * .5f, spriteFont.LineSpacing * .5f);
            Viewport vp = sceneManager.GraphicsDevice.Viewport;

            // The three images stack down the left side at fixed offsets from the safe-area
            // corner, covering 40 to 290, 290 to 375 and 380 to 480 pixels down, each 350 wide.
            Rectangle TorveTorRect = new Rectangle(vp.TitleSafeArea.X + 100, vp.TitleSafeArea.Y + 40, 350, 250);
            Rectangle spaceInvaderRect = new Rectangle(vp.TitleSafeArea.X + 100, vp.TitleSafeArea.Y + 290, 350, 85);
            Rectangle equalRect = new Rectangle(vp.TitleSafeArea.X + 100, vp.TitleSafeArea.Y + 380, 350, 100);
            // The blend and depth-stencil states are saved here and put back after End, because
            // SpriteBatch changes device render states while it draws and later drawing expects
            // the earlier ones.
            BlendState temporaryBlendState = spriteBatch.GraphicsDevice.BlendState;
            DepthStencilState depthStencilState = spriteBatch.GraphicsDevice.DepthStencilState;
            spriteBatch.GraphicsDevice.BlendState = BlendState.NonPremultiplied;
            spriteBatch.Begin();
                spriteBatch.Draw(sceneManager.textureList[0], backgroundRect, Color.White);

                // Indices into textureList depend on the order of the Add calls in
                // SceneManager.LoadContent; reordering those loads changes which image appears in
                // each rectangle.
                spriteBatch.Draw(sceneManager.textureList[9],
                                 TorveTorRect,
                                 null,
                                 Color.White,
                                 0f,
                                 Vector2.Zero,
                                 SpriteEffects.None,
                                 0f);
                spriteBatch.Draw(sceneManager.textureList[10],
                                 spaceInvaderRect,
                                 null,
                                 Color.White,
                                 0f,
                                 Vector2.Zero,
                                 SpriteEffects.None,
                                 0f);
                spriteBatch.Draw(sceneManager.textureList[11],
                                 equalRect,
                                 null,
                                 Color.White,
                                 0f,
                                 Vector2.Zero,
                                 SpriteEffects.None,
                                 0f);



                // Every entry is drawn, and only a highlighted one also gets the button icon
                // beside it.
                foreach (MenuEntry current in entryCollection)
                {
                    current.Draw(gameTime);
                    if (current.IsHighlighted)
                    {
                        // The button icon is picked by offset from P1_Icon by player
                        // index, so each player's icons must sit in order after it. This needs a
                        // controlling player.
                        Int32 buttonIndex = (Int32)CommonRegion.P1_Icon + controllingPlayer.playerIntIndex;
                        TextureRegion buttonRegion = sceneManager.CommonAtlas.GetRegion((CommonRegion)buttonIndex);
                        // The icon is drawn 80 pixels left of the entry, raised by a quarter of
                        // the region's width, at 0.4 scale.
                        buttonRegion.Draw(spriteBatch, new Vector2(current.Position.X - 80, current.Position.Y - buttonRegion.Width * .25f), .4f);
                    }
                }

                foreach (TextLine line in textBlock.TextLines)
                {
                    // Each line rises by textScrollSpeed every Draw and stops at y = 10, so
                    // finished lines pile up there instead of wrapping; a line starting at y = 480
                    // reaches the stop after about 470 / 1.65 ≈ 285 draws.
                    line.Position.Y -= textScrollSpeed;
                    if (line.Position.Y <= 10)
                        line.Position.Y = 10;
                }
                // Drawn inside the same Begin/End pair after the entries, so the text paints over
                // anything sharing its area.
                textBlock.Draw(spriteBatch);
            spriteBatch.End();
            spriteBatch.GraphicsDevice.DepthStencilState = depthStencilState;
            spriteBatch.GraphicsDevice.BlendState = temporaryBlendState;
        }

        #endregion

        #region Clique

        /// <summary>
        /// Back To Main Menu
        /// </summary>
        private void backToMainSelected(object sender, PlayerEventArgs args)
        {
            // The sound plays before OnCancel, which receives controllingPlayer and so gets null
            // when no player owns the scene.
            AudioManager.PlaySound(AudioManager.MENU_SELECT);
            OnCancel(controllingPlayer);
        }

        #endregion
    }
}
