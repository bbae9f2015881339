/*
 * ForestOne loads the first forest level. After the shared scene setup, it starts the forest music
 * and reads the level layout from ForestOne.scene in the LevelContent folder under the content
 * root. It then creates the level atlas and places hand-set billboard and tutorial triggers into
 * WorldManager. Last, it sets the fog values. Everything happens in LoadContent, and the
 * constructor only passes its arguments to GamePlayScene.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using XNAnimation;
using HeroesOfHat.Levels;
using HeroesOfHat.UI;
using HeroesOfHat.Entity.Characters;
using System.IO;
using HeroesOfHat.StateManagement;
using HeroesOfHat.Users;
using XNAnimation.Controllers;
using HeroesOfHat.Audio;
using HeroesOfHat.Entity.Triggers;
using HeroesOfHat.Entity.Platforms;
using HeroesOfHat.UI.Billboarding;

namespace HeroesOfHat.Scenes.Levels
{
    /// <summary>
    /// Holds no fields of its own, so all runtime behaviour comes from GamePlayScene; this class
    /// only supplies the level content.
    /// </summary>
    class ForestOne : GamePlayScene
    {

        /// <summary>
        /// Nothing is loaded here; level content waits until LoadContent is called.
        /// </summary>
        public ForestOne(SceneManager sceneManager, Player primaryPlayer)
            : base(sceneManager, primaryPlayer)
        {
        }


        public override void LoadContent()
        {
            // The base scene load runs first, so WorldManager and Content exist before the level
            // file adds entities.
            base.LoadContent();

            // -=| Music |=-
            AudioManager.PlayMusic(AudioManager.FOREST_MUSIC);

            // -=| Loads Level |=-
            DirectoryInfo pathToLevelFile = new DirectoryInfo(Path.Combine(Content.RootDirectory, "LevelContent"));
            // A missing LevelContent folder stops the load with an exception instead of loading an
            // empty level.
            if (!pathToLevelFile.Exists)
            {
                // The exception carries no message or path, so the folder name has to be worked
                // out from the code above.
                throw new DirectoryNotFoundException();
            }
            // The file name is fixed, and the full path is built from the folder's absolute
            // FullName; the scene itself is passed along with the path.
            LevelLoader.Load(Path.Combine(pathToLevelFile.FullName, "ForestOne.scene"), this);

            // -=| Atlases |=-
            LevelAtlas = new ForestOneAtlas(Content);


            // -=| Trigger Billboards |=-
            BillboardTrigger bill1 = new BillboardTrigger(new Vector3(-256, 18, 0), new Vector3(13, 10, 3), WorldManager);
            // Each trigger takes a centre and a size; each billboard takes an atlas index and a
            // position at negative z, which puts it behind the play plane.
            bill1.AddBillboard(14, new Vector3(-256, 18, -2));
            // Each trigger gets all its billboards before AddEntity registers it, and the same
            // pattern repeats for every trigger below.
            WorldManager.AddEntity(bill1);
            // A billboard need not sit at its trigger's centre: this trigger is centred at x =
            // -239, but its sign is drawn at x = -244.
            BillboardTrigger bill2 = new BillboardTrigger(new Vector3(-239, 17, 0), new Vector3(12, 7, 3), WorldManager);
            bill2.AddBillboard(4, new Vector3(-244, 19, -2));
            WorldManager.AddEntity(bill2);
            // A 2 by 7 trigger makes a narrow, tall zone, so only a small x span around -238.5
            // reaches it.
            BillboardTrigger bill3 = new BillboardTrigger(new Vector3(-238.5f, 29, 0), new Vector3(2, 7, 3), WorldManager);
            bill3.AddBillboard(7, new Vector3(-244, 26, -2));
            WorldManager.AddEntity(bill3);
            BillboardTrigger bill4 = new BillboardTrigger(new Vector3(-223, 33, 0), new Vector3(8, 6, 3), WorldManager);
            bill4.AddBillboard(15, new Vector3(-223, 35, -2));
            WorldManager.AddEntity(bill4);
            // Tutorial billboards here use z = -4, a step deeper than most plain signs at -2.
            TutorialTrigger tut1 = new TutorialTrigger(new Vector3(-159, 32, 0), new Vector3(9, 6, 3), WorldManager);
            tut1.AddBillboard(5, new Vector3(-159, 33, -4));
            // Tutorial triggers also set the kind of tutorial they show.
            tut1.TutorialType = TriggerTutorialType.Teleport_Hero;
            WorldManager.AddEntity(tut1);
            TutorialTrigger tut2 = new TutorialTrigger(new Vector3(-192, 32, 0), new Vector3(16, 10, 3), WorldManager);
            tut2.AddBillboard(8, new Vector3(-192, 34, -4));
            tut2.TutorialType = TriggerTutorialType.Archer_ShootPlatform;
            WorldManager.AddEntity(tut2);
            // Atlas index 8 is used here and by tut2, so the same image appears at two places in
            // the level.
            BillboardTrigger bill5 = new BillboardTrigger(new Vector3(-130, 32, 0), new Vector3(14, 10, 3), WorldManager);
            bill5.AddBillboard(8, new Vector3(-132, 34, -3));
            WorldManager.AddEntity(bill5);
            BillboardTrigger bill6 = new BillboardTrigger(new Vector3(-115, 18, 0), new Vector3(4, 7, 3), WorldManager);
            bill6.AddBillboard(3, new Vector3(-114, 21, -2));
            WorldManager.AddEntity(bill6);
            BillboardTrigger bill7 = new BillboardTrigger(new Vector3(-109.5f, 38,  0), new Vector3(7, 7, 3), WorldManager);
            bill7.AddBillboard(0, new Vector3(-109.5f, 40, -2));
            WorldManager.AddEntity(bill7);
            BillboardTrigger bill8 = new BillboardTrigger(new Vector3(-77, 36.5f, 0), new Vector3(9.5f, 5, 3), WorldManager);
            bill8.AddBillboard(1, new Vector3(-77, 38, -2));
            WorldManager.AddEntity(bill8);
            // At 23 units wide, this is the widest trigger in the level, centred at x = -36 while
            // its billboard sits at -38, 16.
            TutorialTrigger tut3 = new TutorialTrigger(new Vector3(-36, 17, 0), new Vector3(23, 10, 3), WorldManager);
            tut3.AddBillboard(16, new Vector3(-38, 16, -2));
            tut3.TutorialType = TriggerTutorialType.Archer_ShootArrow;
            WorldManager.AddEntity(tut3);
            BillboardTrigger bill9 = new BillboardTrigger(new Vector3(11, 12, 0), new Vector3(10, 10, 3), WorldManager);
            bill9.AddBillboard(2, new Vector3(11, 14, -3));
            // This sign shows only when the LowLife condition is met.
            bill9.ShowCondition = TriggerShowCondition.LowLife;
            WorldManager.AddEntity(bill9);
            BillboardTrigger bill10 = new BillboardTrigger(new Vector3(95, 24, 0), new Vector3(13, 15, 3), WorldManager);
            bill10.AddBillboard(6, new Vector3(95, 24, -4));
            WorldManager.AddEntity(bill10);
            // bill11 and bill13 share x = 165 and a 12 by 15 size and are stacked 35 units apart
            // on Y, with matching tracked signs at x = 160, z = -5.
            BillboardTrigger bill11 = new BillboardTrigger(new Vector3(165, 92, 0), new Vector3(12, 15, 3), WorldManager);
            // Track billboards move within the given range, here 6 units on Y.
            bill11.AddBillboard(10, new Vector3(160, 91, -5), BillboardMovement.Track, new Vector2(0, 6));
            WorldManager.AddEntity(bill11);
            BillboardTrigger bill12 = new BillboardTrigger(new Vector3(154, 102.5f, 0), new Vector3(6, 5, 3), WorldManager);
            bill12.AddBillboard(11, new Vector3(154, 106, -4));
            // A trigger can hold several billboards; this one bobs on Y over 2 units.
            bill12.AddBillboard(13, new Vector3(145, 105.5f, -1), BillboardMovement.OscillateY, new Vector2(0, 2));
            WorldManager.AddEntity(bill12);
            // Mirrors bill11 one level higher: trigger at y = 127, billboard at y = 126, tracking
            // over the same 6 units.
            BillboardTrigger bill13 = new BillboardTrigger(new Vector3(165, 127, 0), new Vector3(12, 15, 3), WorldManager);
            bill13.AddBillboard(9, new Vector3(160, 126, -5), BillboardMovement.Track, new Vector2(0, 6));
            WorldManager.AddEntity(bill13);

            // -=| World Settings |=-
            WorldManager.FogEnabled = false;
            // Fog stays disabled, but its colour and range are still set here: black, starting at
            // 3 units and ending at 1500.
            WorldManager.FogColor = Color.Black.ToVector3();
            WorldManager.FogStart = 3f;
            WorldManager.FogEnd = 1500f;

        }


    }
}
