/*
 * Builds a settings menu in which each press of an entry steps one setting to its next value:
 * movement scheme, vibration level, UI size, music volume and SFX volume, plus Defaults and
 * Confirm. The constructor sets the first labels from the player's current state, places five
 * entries in a column, wires each Selected event to a handler, and registers all seven entries
 * with the base MenuScene. Each handler writes the new value into controllingPlayer.settings or
 * the AudioManager, then rewrites its entry's Text. Leaving through Confirm or cancel goes through
 * OnCancel, which saves the settings before handing control back to the base scene.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using HeroesOfHat.StateManagement;
using HeroesOfHat.Users;
using static HeroesOfHat.Utility.HoHConstants;
using HeroesOfHat.UI;
using HeroesOfHat.UI.Billboarding;
using HeroesOfHat.Audio;
using HeroesOfHat.Users.Input;

namespace  HeroesOfHat.Scenes.Menu
{
    sealed class SettingsMenuScene : MenuScene
    {
        private MenuEntry controlLayoutMenuEntry;
        private MenuEntry musicSelectionEntry;
        private MenuEntry UIScaleEntry;
        private MenuEntry VibrationEntry;
        private MenuEntry sfxVolumeEntry;
        private MenuEntry musicVolumeEntry;
        private MenuEntry defaultsEntry;
        private MenuEntry confirmChangesEntry;
        private List<MenuEntry> menuEntries;
        private List<Texture2D> textureLists;
        /// <summary>
        /// Layout cursor for the column of setting entries; the constructor moves it down 70 pixels
        /// per entry.
        /// </summary>
        private float yPos;
	    private float xPos;
        /// <summary>
        /// Set on the first OnCancel, so a second cancel or Confirm during the save does not start
        /// another save.
        /// </summary>
        private bool exiting;

        public SettingsMenuScene(SceneManager sceneManager, Player player)
            : base(sceneManager, player)
        {
            yPos = this.sceneManager.TitleSafeArea.Y + 80;
            xPos = this.sceneManager.TitleSafeArea.X + 135;
            // Anchor for Confirm and Defaults: 20% of the title-safe width and its full height,
            // without adding the area's X or Y offset.
            Vector2 menuLocation = new Vector2(this.sceneManager.TitleSafeArea.Width * .20f, this.sceneManager.TitleSafeArea.Height);

            menuEntries = new List<MenuEntry>();
            // Shared reference to the scene manager's texture list; Draw reads slots 0, 5 and 8
            // from it.
            textureLists = this.sceneManager.textureList;

            // The movement label mirrors the live input layout, and any scheme other than the
            // three named ones shows "Use Any".
            GamepadControls currentLayout = ControllingPlayer.Input.Layout;

            // Create our menu entries.
            switch(currentLayout.LayoutType)
            {
                case ControlScheme.Dpad:
                    controlLayoutMenuEntry = new MenuEntry(this, "Movement: D-Pad", Vector2.Zero);
                    break;
                case ControlScheme.RightStick:
                    controlLayoutMenuEntry = new MenuEntry(this, "Movement: Right Stick", Vector2.Zero);
                    break;
                case ControlScheme.LeftStick:
                    controlLayoutMenuEntry = new MenuEntry(this, "Movement: Left Stick", Vector2.Zero);
                    break;
                default:
                    controlLayoutMenuEntry = new MenuEntry(this, "Movement: Use Any", Vector2.Zero);
                    break;
            }

            // The UI size and vibration labels print the enum value names held in settings. The
            // volume labels print a rounded percentage, so 0.3 shows "30%".
            UIScaleEntry = new MenuEntry(this, "UI Size: " + controllingPlayer.settings.UISize, Vector2.Zero);
            sfxVolumeEntry = new MenuEntry(this, "SFX Volume: " + (int)Math.Round((GameConstants.SOUND_EFFECT_VOLUME*100)) + "%", Vector2.Zero);
            musicVolumeEntry = new MenuEntry(this, "Music Volume: " + (int)Math.Round((GameConstants.MUSIC_VOLUME*100)) + "%", Vector2.Zero);
            VibrationEntry = new MenuEntry(this, "Vibration: " + controllingPlayer.settings.Vibration, Vector2.Zero);

            // menuEntries only drives the positioning loop below; Confirm and Defaults are left
            // out and placed from menuLocation instead.
            menuEntries.Add(controlLayoutMenuEntry);
            menuEntries.Add(VibrationEntry);
            menuEntries.Add(UIScaleEntry);
            menuEntries.Add(musicVolumeEntry);
            menuEntries.Add(sfxVolumeEntry);

            

            foreach (MenuEntry entry in menuEntries)
            {
                entry.Position = new Vector2(xPos, yPos);
                // An entry that sits exactly at y 550 starts a second column 550 pixels to the
                // right, and the next entry lands at 25 + 70 = 95. With a title-safe Y of 0, the
                // five entries get 80, 150, 220, 290 and 360, so all of them stay in one column.
                if (yPos == 550)
                {
                    xPos += 550f;
                    yPos = 25;
                }

                yPos += 70;
            }

            // Create our menu entries.
             confirmChangesEntry = new MenuEntry(this, "Confirm", menuLocation+(Vector2.UnitX*85));
             defaultsEntry = new MenuEntry(this, "Defaults", menuLocation - (Vector2.UnitY * 60) + (Vector2.UnitX * 85));

             //hook up entries to delegates
             controlLayoutMenuEntry.Selected += controlLayoutMenuEntrySelected;
             confirmChangesEntry.Selected += confirmChangesSelected;
             UIScaleEntry.Selected += UISizeSelected;
             VibrationEntry.Selected += vibrationMenuEntrySelected;
             musicVolumeEntry.Selected += musicMenuEntrySelected;
             sfxVolumeEntry.Selected += sfxMenuEntrySelected;
             defaultsEntry.Selected += defaultsEntrySelected;

            //add entries to entrylist
            
            AddEntry(controlLayoutMenuEntry);
            // Registration order: the five settings as positioned above, then Defaults and
            // Confirm.
            AddEntry(VibrationEntry);
            AddEntry(UIScaleEntry);
            AddEntry(musicVolumeEntry);
            AddEntry(sfxVolumeEntry);
            AddEntry(defaultsEntry);
            AddEntry(confirmChangesEntry);
         
        }

        public override void LoadContent()
        {
            // Subscribed here and removed in UnloadContent, so the handler stays attached only
            // while content is loaded; without the removal the scene would keep receiving
            // Deactivate after unloading.
            Player.Deactivate += OnDeactivation;
        }

        public override void UnloadContent()
        {
            Player.Deactivate -= OnDeactivation;
        }

        public override void Draw(GameTime gameTime)
        {
            int w = sceneManager.TitleSafeArea.Width;
            int h = sceneManager.TitleSafeArea.Height;
            int ssX = sceneManager.TitleSafeArea.X;
            int ssY = sceneManager.TitleSafeArea.Y;

            SpriteBatch sb = sceneManager.SpriteBatch;
            SpriteFont font = sceneManager.TitleFont;
            // Half the size of textureLists[5], used as the draw origin, in source pixels, for the
            // picture drawn into destRect.
            Vector2 picOffSet = new Vector2(textureLists[5].Width / 2f, textureLists[5].Height / 2f);
            Vector2 tlPos = new Vector2(font.LineSpacing * .5f, font.LineSpacing * .5f);
            // The rectangle's x is 72% of the width, its y is 54% of the height, and its size is
            // 40% by 55%, all offset by the title-safe corner; w 1280 and h 720 give (921, 388)
            // and a size of 512 by 396. Because the draw uses an origin, that point is where the
            // origin lands, not the top-left corner.
            Rectangle destRect = new Rectangle((int)((double)w * 0.7200000286102295) + ssX, (int)((double)h * 0.5400000214576721) + ssY, (int)((double)w * 0.4000000059604645), (int)((double)h * 0.550000011920929));
            Rectangle screenRect = new Rectangle(ssX, ssY, w, h);


            // The device states are captured before drawing and restored after End, so whatever
            // draws next gets the states it had before.
            BlendState originalBlendState = sb.GraphicsDevice.BlendState;
            DepthStencilState originalDepthState = sb.GraphicsDevice.DepthStencilState;

            sb.GraphicsDevice.BlendState = BlendState.NonPremultiplied;
            sb.Begin();


            // The backdrop fills the whole title-safe area and is drawn first, so the entries and
            // the marker sit on top of it.
            sb.Draw(textureLists[0], screenRect, Color.White);

            foreach (MenuEntry entry in entryCollection)
            {
                entry.Draw(gameTime);
                
                if (entry.IsHighlighted)
                {
                    // Picks the highlight marker for the controlling player: CommonRegion.P1_Icon plus
                    // the player index.
                    int textureIndex = (int)CommonRegion.P1_Icon;
                    textureIndex += controllingPlayer.playerIntIndex;
                    TextureRegion region = sceneManager.CommonAtlas.GetRegion((CommonRegion)textureIndex);
                    // The marker is placed 80 pixels left of the entry and raised by a quarter of
                    // the region width, at half scale.
                    region.Draw(sb, new Vector2(entry.Position.X-80, entry.Position.Y-(region.Width*.25f)), .50f);
                }
            }
            sb.Draw(textureLists[8], destRect, null, Color.White, 0.0f, picOffSet, SpriteEffects.None, 0.0f);
            // The heading sits at 69% of the width and 11% of the height, at half scale, with its
            // origin half a line spacing in from the top-left.
            sb.DrawString(font, "Control Layout:", new Vector2((float)((int)((double)w * 0.6899999976158142) + ssX), (float)((int)((double)h * 0.10999999940395355) + ssY)), DisplayConstants.PAPER_BROWN_DARK, 0.0f, tlPos, .5f, SpriteEffects.None, 0.0f);
            sb.End();

            sb.GraphicsDevice.DepthStencilState = originalDepthState;
            sb.GraphicsDevice.BlendState = originalBlendState;
        }

        void vibrationMenuEntrySelected(object sender, PlayerEventArgs args)
        {
            AudioManager.PlayMenuSound(AudioManager.MENU_SELECT);
            // Chooses the next level in the cycle low, medium, high, off, reading the live
            // per-player scale rather than settings. A scale of 0.5 passes the 0.49 check and
            // becomes high, 0.8 becomes off, and anything below 0.24 becomes low.
            float currentScale = UserInput.VibrationScale[controllingPlayer.playerIntIndex];
            if (currentScale >= 0.74)
            {
                controllingPlayer.settings.Vibration = UserInput.VibrationLevel.off;
                args.Player.Input.UpdateVibrationScaleSilent(UserInput.VibrationLevel.off);
            }
            else if (currentScale >= 0.49)
            {
                controllingPlayer.settings.Vibration = UserInput.VibrationLevel.high;
                args.Player.Input.UpdateVibrationScaleSilent(UserInput.VibrationLevel.high);
            }
            else if (currentScale >= 0.24)
            {
                controllingPlayer.settings.Vibration = UserInput.VibrationLevel.medium;
                args.Player.Input.UpdateVibrationScaleSilent(UserInput.VibrationLevel.medium);
            }
            else
            {
                controllingPlayer.settings.Vibration = UserInput.VibrationLevel.low;
                args.Player.Input.UpdateVibrationScaleSilent(UserInput.VibrationLevel.low);
            }

            // A full-strength pulse lets the player feel the newly chosen level at once.
            args.Player.Input.PlayPulse(1.0f, 1.0f);
            VibrationEntry.Text = "Vibration: " + controllingPlayer.settings.Vibration;
        }

        void controlLayoutMenuEntrySelected(object sender, PlayerEventArgs args)
        {
            AudioManager.PlayMenuSound(AudioManager.MENU_SELECT);
            GamepadControls currentLayout = ControllingPlayer.Input.Layout;

            // Steps from the live layout in the cycle Use Any, Left Stick, Right Stick, D-Pad,
            // then Use Any again. Both the settings value and the input layout are set so they
            // match. An unlisted scheme is treated like Default.
            switch (currentLayout.LayoutType)
            {
                    case ControlScheme.Dpad:
                        controlLayoutMenuEntry.Text = "Movement: Use Any";
                        controllingPlayer.settings.Movement = ControlScheme.Default;
                        args.Player.Input.SetLayout(ControlScheme.Default);
                        break;
                    case ControlScheme.RightStick:
                        controlLayoutMenuEntry.Text = "Movement: D-Pad";
                        controllingPlayer.settings.Movement = ControlScheme.Dpad;
                        args.Player.Input.SetLayout(ControlScheme.Dpad);
                        break;
                    case ControlScheme.LeftStick:
                        controlLayoutMenuEntry.Text = "Movement: Right Stick";
                        controllingPlayer.settings.Movement = ControlScheme.RightStick;
                        args.Player.Input.SetLayout(ControlScheme.RightStick);
                        break;
                    default:
                        controlLayoutMenuEntry.Text = "Movement: Left Stick";
                        controllingPlayer.settings.Movement = ControlScheme.LeftStick;
                        args.Player.Input.SetLayout(ControlScheme.LeftStick);
                        break;
            }
        }

        void sfxMenuEntrySelected(object sender, PlayerEventArgs args)
        {
            AudioManager.PlayMenuSound(AudioManager.MENU_SELECT);
            // The value is derived again on each press from GameConstants.SOUND_EFFECT_VOLUME, not
            // from a field here. A value of 0.5 becomes 50, then 60, shown as "60%" and passed on
            // as 0.6; a value of 100 wraps to 0.
            int currentSFX = (int)Math.Round((GameConstants.SOUND_EFFECT_VOLUME * 100));
            short increment = 10;

            if (currentSFX < (100))
            {
                currentSFX += increment;
            }
            else
            {
                currentSFX = 0;
            }
            sfxVolumeEntry.Text = "SFX Volume: " + currentSFX + "%";
            AudioManager.changeSoundEffectsVolume(((float)currentSFX)*.01f);
        }

        void musicMenuEntrySelected(object sender, PlayerEventArgs args)
        {
            AudioManager.PlayMenuSound(AudioManager.MENU_SELECT);
            // Steps MUSIC_VOLUME the same way as the SFX handler: 0.3 becomes 30, then 40, and 100
            // wraps to 0.
            int currentMusicVolume = (int)Math.Round((GameConstants.MUSIC_VOLUME * 100));
            short increment = 10;

            if (currentMusicVolume < (100))
            {
                currentMusicVolume += increment;
            }
            else
            {
                currentMusicVolume = 0;
            }
            musicVolumeEntry.Text = "Music Volume: " + currentMusicVolume + "%";
            AudioManager.changeMusicVolume(((float)currentMusicVolume) * .01f);
        }

        void MusicMenuEntrySelected(object sender, PlayerEventArgs args)
        {
        }

        void UISizeSelected(object sender, PlayerEventArgs args)
        {
            AudioManager.PlayMenuSound(AudioManager.MENU_SELECT);
            // Cycles small, medium, large, then small again; a value outside these three cases is
            // left unchanged, but the label is still rewritten.
            switch(controllingPlayer.settings.UISize)
            {
                case UIManager.UISize.small:
                    controllingPlayer.settings.UISize = UIManager.UISize.medium;
                    break;
                case UIManager.UISize.medium:
                    controllingPlayer.settings.UISize = UIManager.UISize.large;
                    break;
                case UIManager.UISize.large:
                    controllingPlayer.settings.UISize = UIManager.UISize.small;
                    break;
            }
            UIScaleEntry.Text = "UI Size: " + controllingPlayer.settings.UISize;
        }

        //set to default
        void defaultsEntrySelected(object sender, PlayerEventArgs args)
        {
            // The volumes are set directly to 0.5 and 0.3, and the labels below are written with
            // the same numbers, so keep the two in step when changing one. The UI size and
            // vibration labels are read back from settings after SetDefault.
            controllingPlayer.settings.SetDefault();
            AudioManager.changeSoundEffectsVolume(.50f);
            AudioManager.changeMusicVolume(.30f);
            UIScaleEntry.Text = "UI Size: " + controllingPlayer.settings.UISize;
            musicVolumeEntry.Text = "Music Volume: " + 30 + "%";
            sfxVolumeEntry.Text = "SFX Volume: " + 50 + "%";
            VibrationEntry.Text = "Vibration: " + controllingPlayer.settings.Vibration;

            // The movement label is rebuilt from the live input layout, using the same mapping as
            // the constructor.
            GamepadControls currentLayout = ControllingPlayer.Input.Layout;

            switch(currentLayout.LayoutType)
            {
                    case ControlScheme.Dpad:
                        controlLayoutMenuEntry.Text = "Movement: D-Pad";
                        break;
                    case ControlScheme.RightStick:
                        controlLayoutMenuEntry.Text = "Movement: Right Stick";
                        break;
                    case ControlScheme.LeftStick:
                        controlLayoutMenuEntry.Text = "Movement: Left Stick";
                        break;
                    default:
                        controlLayoutMenuEntry.Text = "Movement: Use Any";
                        break;
            }
        }

        void confirmChangesSelected(object sender, PlayerEventArgs args)
        {
            AudioManager.PlaySound(AudioManager.MENU_SELECT);
            // Confirm goes through OnCancel, so it shares the save-then-leave path with cancel.
            OnCancel(controllingPlayer);
        }
        protected override void OnCancel(Player player)
        {
            // Guards against re-entry: the first call sets exiting and starts the save, and later
            // calls return at once.
            if (exiting)
            {
                return;
            }

            exiting = true;

            // base.OnCancel runs only inside the Save callback, so the scene leaves when Save
            // invokes it and stays if the callback never runs.
            controllingPlayer.settings.Save(ok =>
            {
                base.OnCancel(player);
            });
        }
    }
}
