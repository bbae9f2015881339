/*
 * Sets up the Cave level. After the shared gameplay content loads, it starts the boss music, fills
 * the world from the Cave.scene file, and adds three triggers that show billboards. It requires a
 * LevelContent folder under the content root and throws DirectoryNotFoundException when that
 * folder is missing.
 */
using HeroesOfHat.Audio;
using HeroesOfHat.Camera;
using HeroesOfHat.Entity;
using HeroesOfHat.Entity.Characters;
using HeroesOfHat.Entity.Characters.Enemies;
using HeroesOfHat.Entity.Characters.Enemies.ScriptedEnemies;
using HeroesOfHat.Entity.Platforms;
using HeroesOfHat.Entity.Triggers;
using HeroesOfHat.Levels;
using HeroesOfHat.StateManagement;
using HeroesOfHat.Users;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using EasyPak;
using HeroesOfHat.UI;
using System.IO;
using HeroesOfHat.UI.Atlas;
using HeroesOfHat.UI.Billboarding;
using static HeroesOfHat.Utility.HoHConstants;
using HeroesOfHat.Entity.Hats;

namespace HeroesOfHat.Scenes.Levels
{
    class Cave : GamePlayScene
    {
        public Cave(SceneManager sceneManager, Player primaryPlayer)
            : base(sceneManager, primaryPlayer)
        {
        }

        public override void LoadContent()
        {
            base.LoadContent();
			
			AudioManager.PlayMusic(AudioManager.BOSS_LEVEL_MUSIC);
            
            // The path is relative, Content/LevelContent, so it is resolved from the process's
            // current directory.
            DirectoryInfo directory = new DirectoryInfo(Path.Combine(Content.RootDirectory, "LevelContent"));

            if (!directory.Exists)
            {
                throw new DirectoryNotFoundException();
            }

            // The triggers below are added to WorldManager, which base.LoadContent does not
            // create, so it must exist once this load finishes.
            LevelLoader.Load(Path.Combine(directory.FullName, "Cave.scene"), this);

            LevelAtlas = new CaveAtlas(Content);

            //Tutorial Trigger
            TutorialTrigger tut1 = new TutorialTrigger(new Vector3(108.0f, 28.0f, 0.0f), new Vector3(22.0f, 28.0f, 3.0f), WorldManager);
            tut1.AddBillboard(0, new Vector3(98.0f, 38.0f, -4.0f));
            tut1.TutorialType = Entity.Triggers.TriggerTutorialType.Dragon_Hat;
            WorldManager.AddEntity(tut1);

            //boss trigger
            BillboardTrigger tut2 = new BillboardTrigger(new Vector3(-64.0f, -206.0f, 0.0f), new Vector3(15.0f, 20.0f, 3.0f), WorldManager);
            // Unlike the other two, this billboard passes BillboardMovement.Track with a (0, 4)
            // offset.
            tut2.AddBillboard(1, new Vector3(-58.0f, -206.0f, -4.0f), BillboardMovement.Track, Vector2.UnitY * 4);

            WorldManager.AddEntity(tut2);

            // second boss trigger
            BillboardTrigger tut3 = new BillboardTrigger(new Vector3(-29.0f, -209.0f, 0.0f), new Vector3(7.0f, 7.0f, 3.0f), WorldManager);
            tut3.AddBillboard(2, new Vector3(-37.0f, -208f, -4.0f));
            WorldManager.AddEntity(tut3);

        }


    }
}
