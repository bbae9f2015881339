/*
 * Builds this swamp level when its content loads. After the base scene setup it starts the swamp
 * music and reads the level layout from NewSwampOne.scene in the content root's LevelContent
 * folder. It then turns on gray fog, sets the level atlas, and places two tutorial trigger
 * volumes. If that folder is absent, a DirectoryNotFoundException ends loading before any level
 * data, fog or triggers are set.
 */
using HeroesOfHat.Entity;
using HeroesOfHat.Entity.Triggers;
using HeroesOfHat.Levels;
using HeroesOfHat.StateManagement;
using HeroesOfHat.UI.Atlas;
using HeroesOfHat.Users;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using System.IO;

namespace HeroesOfHat.Scenes.Levels
{
    class NewSwampOne : GamePlayScene
    {
        public NewSwampOne(SceneManager sceneManager, Player primaryPlayer)
            :base(sceneManager, primaryPlayer)
        {
        }

        public override void LoadContent()
        {
            base.LoadContent();

            Audio.AudioManager.PlayMusic(Audio.AudioManager.SWAMP);


            // The folder is checked before LevelLoader runs, so a missing folder fails here,
            // before any part of the level is built.
            DirectoryInfo d = new DirectoryInfo(Path.Combine(Content.RootDirectory, "LevelContent"));
            if (!d.Exists)
            {
                throw new DirectoryNotFoundException();
            }


            LevelLoader.Load(Path.Combine(d.FullName, "NewSwampOne.scene"), this);


            WorldManager.FogEnabled = true;

            WorldManager.FogColor = Color.Gray.ToVector3();
            WorldManager.FogStart = 20.0f;
            // Fog covers the distance range 20 to 500.
            WorldManager.FogEnd = 500;


            LevelAtlas = new SwampOneAtlas(Content);

            // Each trigger gets a position, a size vector and the world manager; its billboard
            // index and position go in through AddBillboard, here at z = -4 against the trigger's
            // z = 0.
            TutorialTrigger tt = new TutorialTrigger(new Vector3(247f, 11f, 0f), new Vector3(18f, 10f, 3.0f), WorldManager);
            tt.AddBillboard(1, new Vector3(248f, 11f, -4f));
            tt.TutorialType = TriggerTutorialType.Jester_Jump;
            WorldManager.AddEntity(tt);

            // The second trigger sits further along x, at 263, and is narrower (12 against 18),
            // with billboard index 2.
            TutorialTrigger tt1 = new TutorialTrigger(new Vector3(263f, 19f, 0f), new Vector3(12f, 10f, 3.0f), WorldManager);
            tt1.AddBillboard(2, new Vector3(265f, 22f, -4f));
            tt1.TutorialType = TriggerTutorialType.Jester_Throw;
            WorldManager.AddEntity(tt1);

            
        }
    }
}
