/*
 * Sets up the Forest Two level. It starts the forest music, loads ForestTwo.scene from the
 * LevelContent folder and configures fog. It then assigns the level's texture atlas and adds one
 * billboard trigger to the world.
 */
using System.IO;
using HeroesOfHat.Audio;
using HeroesOfHat.Entity.Characters;
using HeroesOfHat.Entity.Triggers;
using HeroesOfHat.Levels;
using HeroesOfHat.ParticleSystem;
using HeroesOfHat.StateManagement;
using HeroesOfHat.UI.Atlas;
using HeroesOfHat.UI.Billboarding;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace HeroesOfHat.Scenes.Levels
{
    sealed class ForestTwo : GamePlayScene
    {

        public ForestTwo(SceneManager sceneManager, HeroesOfHat.Users.Player primaryPlayer)
            : base(sceneManager, primaryPlayer)
        {
        }

        
        /// <summary>
        /// Load graphics content for specified level, Forest Two.
        /// </summary>
        public override void LoadContent()
        {
            // Parent loading
            base.LoadContent();
            AudioManager.PlayMusic(AudioManager.FOREST_MUSIC);

            // Load the level
            DirectoryInfo dirInfo = new DirectoryInfo(Path.Combine(this.Content.RootDirectory, "LevelContent"));
            // A missing LevelContent folder throws DirectoryNotFoundException before the scene
            // file is read.
            if (!dirInfo.Exists)
            {
                throw new DirectoryNotFoundException();
            }
            LevelLoader.Load(Path.Combine(dirInfo.FullName, "ForestTwo.scene"), this);


            // Fog is disabled here, though a sky-blue colour and a 50 to 1200 distance range are
            // still stored.
            this.WorldManager.FogEnabled = false;

            this.WorldManager.FogColor = Color.SkyBlue.ToVector3();
            this.WorldManager.FogStart = 50;
            this.WorldManager.FogEnd = 1200;


            this.LevelAtlas = new ForestTwoAtlas(this.contentManager);

            // The trigger sits at (104, 29, 0) with size (16, 12, 3). Its billboard 0 is placed at
            // (111, 27, -1) and uses the OscillateY movement.
            BillboardTrigger bt = new BillboardTrigger(new Vector3(30 + 74f, 15f + 14f, 0), new Vector3(16, 12, 3), WorldManager);
            bt.AddBillboard(0, new Vector3(37 + 74f, 13f + 14f, -1), BillboardMovement.OscillateY, new Vector2(0, 2.0f));
            // Adding the trigger to the WorldManager puts it among the world's entities.
            WorldManager.AddEntity(bt);
        }


    }
}
