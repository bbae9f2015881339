/*
 * Sets up the demo level. After the base scene loads, the level is read from DemoLevel.scene in
 * the content root's LevelContent folder. A burnt-ground effect is then placed and activated, and
 * deathmatch mode is switched on. Draw renders that effect on top of the base scene, and unloading
 * releases the effect's resources after the base unload.
 */
using System.IO;
using HeroesOfHat.Audio;
using HeroesOfHat.Entity;
using HeroesOfHat.Entity.Characters;
using HeroesOfHat.Levels;
using HeroesOfHat.ParticleSystem;
using HeroesOfHat.UI;
using HeroesOfHat.UI.Atlas;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using HeroesOfHat.Users.Input;
using HeroesOfHat.StateManagement;

namespace HeroesOfHat.Scenes.Levels
{
    sealed class DemoLevel : GamePlayScene
    {
        BurntGroundEffect bg;


        public DemoLevel(SceneManager sceneManager, HeroesOfHat.Users.Player primaryPlayer)
            : base(sceneManager,primaryPlayer)
        {
            
        }

        /// <summary>
        /// Load graphics content for specified level, Demo Level.
        /// </summary>
        public override void LoadContent()
        {
            // Parent loading
            base.LoadContent();


            // Load the level
            DirectoryInfo dirInfo = new DirectoryInfo(Path.Combine(this.Content.RootDirectory, "LevelContent"));
            // A missing LevelContent folder stops loading with DirectoryNotFoundException before
            // the scene file is read.
            if (!dirInfo.Exists)
            {
                throw new DirectoryNotFoundException();
            }
            LevelLoader.Load(Path.Combine(dirInfo.FullName, "DemoLevel.scene"), this);


            bg = new BurntGroundEffect(new Vector3(-50, 0.1f, 0), new Vector2(4, 4), this);
            bg.IsActive = true;

            DEATHMATCH = true;
        }

        public override void UnloadContent()
        {
            base.UnloadContent();
            // Unload is called on the BurntGroundEffect type itself, not on the bg instance.
            BurntGroundEffect.Unload();
        }



        /// <summary>
        /// Draws the game in "game" state.
        /// </summary>
        /// <param name="gameTime">Timing object.</param>
        public override void Draw(GameTime gameTime)
        {
            // Parent drawing, booyeah!
            base.Draw(gameTime);


            // The camera matrices are copied into locals because bg.Draw takes them by ref, and
            // properties cannot be passed by ref.
            Matrix view = this.Camera.ViewMatrix;
            Matrix projection = this.Camera.ProjectionMatrix;
            bg.Draw(ref view, ref projection, gameTime);
        }

        
    }
}
