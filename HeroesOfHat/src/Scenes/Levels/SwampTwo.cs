/*
 * Builds the second swamp level when its content loads. It runs the base scene setup, starts the
 * swamp music, reads SwampTwo.scene from the LevelContent folder, assigns a ForestTwoAtlas as the
 * level atlas, enables gray fog and adds one billboard trigger. A missing folder throws before
 * anything is loaded.
 */
using HeroesOfHat.Entity;
using HeroesOfHat.Entity.Triggers;
using HeroesOfHat.Levels;
using HeroesOfHat.StateManagement;
using HeroesOfHat.UI.Atlas;
using HeroesOfHat.UI.Billboarding;
using HeroesOfHat.Users;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using System.IO;

namespace HeroesOfHat.Scenes.Levels
{
    sealed class SwampTwo : GamePlayScene
    {
        public SwampTwo(SceneManager sceneManager, Player primaryPlayer)
            :base(sceneManager, primaryPlayer)
        {
        }

        public override void LoadContent()
        {
            base.LoadContent();

            Audio.AudioManager.PlayMusic(Audio.AudioManager.SWAMP);


            DirectoryInfo d = new DirectoryInfo(Path.Combine(Content.RootDirectory, "LevelContent"));
            if (!d.Exists)
            {
                throw new DirectoryNotFoundException();
            }


            LevelLoader.Load(Path.Combine(d.FullName, "SwampTwo.scene"), this);


            LevelAtlas = new ForestTwoAtlas(Content);

            WorldManager.FogEnabled = true;

            WorldManager.FogColor = Color.Gray.ToVector3();
            WorldManager.FogStart = 20.0f;
            WorldManager.FogEnd = 500;

            BillboardTrigger bt = new BillboardTrigger(new Vector3(-45.5522f, 1.049717f, 0f), new Vector3(16f, 12f, 3.0f), WorldManager);

            // The billboard sits 3 units above the trigger's centre at z = -2 and is given
            // OscillateY movement with the Vector2 (0, 2) as its movement argument.
            bt.AddBillboard(0, new Vector3(-45.5522f, 4.049717f, -2f), BillboardMovement.OscillateY, new Vector2(0, 2.0f));
            WorldManager.AddEntity(bt);
        }
    }
}
