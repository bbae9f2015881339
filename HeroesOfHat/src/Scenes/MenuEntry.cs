using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using static HeroesOfHat.Utility.HoHConstants;
using HeroesOfHat.StateManagement;
using HeroesOfHat.Users;
using HeroesOfHat.UI;
using HeroesOfHat.Scenes.Menu;
using HeroesOfHat.Camera;

namespace  HeroesOfHat.Scenes
{
    /// <summary>
    /// One selectable menu item drawn as text, a texture or an animated 3D model; a model with a
    /// camera takes priority over the others when drawing.
    /// </summary>
    public class MenuEntry
    {
        #region Fields

        string text;
        Texture2D texture;
        MenuModel menuModel;
        MenuCamera camera;
        Vector2 position;
        float fadePercent;
        MenuScene parentScene;
        bool isHighlighted;
        double counter;

        #endregion

        #region Events

        public event EventHandler<PlayerEventArgs> Selected;

        #endregion

        /// <summary>
        /// Constructs a new MenuEntry with Texture
        /// </summary>
        /// <param name="parentScene">Parent scene of the current menu entry</param>
        /// <param name="text">Text of the menu entry</param>
        public MenuEntry(MenuScene parentScene, Texture2D texture, string text)
        {
            this.parentScene = parentScene;
            this.text = text;
            this.texture = texture;
            position = Vector2.Zero;
            fadePercent = 0;
            isHighlighted = false;
        }

        /// <summary>
        /// Constructs a new MenuEntry
        /// </summary>
        /// <param name="parentScene">Parent scene of the current menu entry</param>
        /// <param name="text">Text of the menu entry</param>
        public MenuEntry(MenuScene parentScene, string text, Vector2 position)
        {
            this.parentScene = parentScene;
            this.text = text;
            this.position = position;
            fadePercent = 0;
            isHighlighted = false;
        }

        /// <summary>
        /// Constructs a new MenuEntry with Text
        /// </summary>
        /// <param name="parentScene">Parent scene of the current menu entry</param>
        /// <param name="text">Text of the menu entry</param>
        public MenuEntry(MenuScene parentScene, string text)
        {
            this.parentScene = parentScene;
            this.text = text;
            fadePercent = 0;
            isHighlighted = false;
        }

        /// <summary>
        /// Constructs a new MenuEntry with a 3D Model
        /// </summary>
        /// <param name="parentScene">Parent scene of the current menu entry</param>
        /// <param name="model">Model of the menu entry</param>
        public MenuEntry(MenuScene parentScene, MenuModel model, MenuCamera camera)
        {
            this.parentScene = parentScene;
            menuModel = model;
            this.camera = camera;
            position = Vector2.Zero;
            fadePercent = 0;
            isHighlighted = false;
        }

        /// <summary>
        /// Loads content for the MenuEntry.
        /// </summary>
        public virtual void LoadContent()
        {
            
        }

        /// <summary>
        /// Unloads content for the MenuEntry.
        /// </summary>
        public virtual void UnloadContent()
        {
             
        }

        protected internal virtual void OnSelectEntry(Player player)
        {
            // Nothing happens when no handler is attached.
            if (Selected != null)
                Selected(this, new PlayerEventArgs(player));
        }

        /// <summary>
        /// Updates the menu entry.
        /// </summary>
        public virtual void Update(GameTime gameTime)
        {
            if (menuModel != null)
            {
                menuModel.UpdateModel(gameTime);
            }

            // the menu entry is highlighted if it is selected
            float fadeSpeed = (float)gameTime.ElapsedGameTime.TotalSeconds * SceneConstants.MENUENTRY_FADE_RATE;

            if (isHighlighted)
            {
                fadePercent = MathHelper.Min(fadePercent + fadeSpeed, 1);

                // This is a call to the parent scene to animate itself, if the MenuEntry is a texture it can not call animation on its own
                if (texture == null)
                {
                    parentScene.AnimateMenuEntry(text);
                }

                if (menuModel != null && !menuModel.IsPlaying)
                {
                    // Starts the clip again only when it has stopped, so a highlighted model keeps
                    // looping without restarting mid-clip.
                    menuModel.PlayClip();
                }

            }
            else
                fadePercent = MathHelper.Max(fadePercent - fadeSpeed, 0);
        }

        /// <summary>
        /// Draws the menu entry. This can be overidden to customize the appearance.
        /// </summary>
        public virtual void Draw(GameTime gameTime)
        {

            if (menuModel != null && camera != null)
            {
                menuModel.Draw(camera.ViewMatrix, camera.ProjectionMatrix, gameTime);
                return;
            }

            SpriteBatch spriteBatch = parentScene.SceneManager.SpriteBatch;
            SpriteFont font = parentScene.SceneManager.EntryFont;

            Color color = isHighlighted ? DisplayConstants.RED : DisplayConstants.PAPER_BROWN_DARK;

            Vector2 origin;

            float pulsate;

            float scale;

            float alpha;

            if (texture != null)
            {
                origin = new Vector2(((float)texture.Width) * .5f, ((float)texture.Height) * .5f);

                spriteBatch.Draw(texture, position, null, color, 0, origin, .35f, SpriteEffects.None, 0);
            }
            else
            {
                alpha = parentScene.SceneAlpha;

                if (isHighlighted)
                {
                    // The pulse timer runs only while highlighted and goes back to zero otherwise,
                    // so each new highlight starts at the same phase.
                    counter = counter + gameTime.ElapsedGameTime.TotalSeconds;
                }
                else
                    counter = 0;

                // Ranges 0 to 2, so at full fade the scale swings between 1.0 and 1.1.
                pulsate = (float)Math.Sin(counter*3) + 1;
            
                scale = 1 + (pulsate * 0.05f) * fadePercent;

                color *= alpha;

                if (text != null)
                {
                    // The origin uses the scaled line spacing, so the pivot moves a little as the
                    // text pulses.
                    origin = new Vector2(0.5f * (font.LineSpacing * scale), 0.5f * (font.LineSpacing * scale));

                    spriteBatch.DrawString(font, text, position, color, 0, origin, scale, SpriteEffects.None, 0);
                }
            }


        }

        #region Public Properties

        /// <summary>
        /// Property for the menu entry's text
        /// </summary>
        public string Text
        {
            get { return text; }
            set { text = value; }
        }

        /// <summary>
        /// Property for the bounds of the menu entry's texture
        /// </summary>
        public Rectangle size
        {
            // Throws on text or model entries, which have no texture.
            get { return texture.Bounds; }
        }

        /// <summary>
        /// Used to return the texture of the menu entry.
        /// </summary>
        public Texture2D getTexture
        {
            get
            {
                return texture;
            }
        }

        /// <summary>
        /// Property for the menu entry's position
        /// </summary>
        public Vector2 Position
        {
            get { return position; }
            set { position = value; }
        }

        /// <summary>
        /// Property for knowing if the menuentry is highlighted
        /// </summary>
        public bool IsHighlighted
        {
            get { return isHighlighted; }
            set { isHighlighted = value; }
        }
        
        #endregion
    }
}
