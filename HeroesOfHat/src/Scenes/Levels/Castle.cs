/*
 * Loads the castle level. After the base gameplay scene loads, it switches to the boss music and
 * reads the level layout from Castle.scene in the content root's LevelContent folder into this
 * scene. It then attaches the castle atlas and adds one billboard trigger, holding billboard 0, to
 * the world manager.
 */
using System.IO;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using HeroesOfHat.Entity;
using HeroesOfHat.StateManagement;
using HeroesOfHat.UI.Atlas;
using HeroesOfHat.Users;
using HeroesOfHat.Levels;

using HeroesOfHat.Entity.Triggers;
using HeroesOfHat.Audio;

namespace HeroesOfHat.Scenes.Levels
{
    class Castle : GamePlayScene
    {
        public Castle(SceneManager sceneManager, Player primaryPlayer)
            : base(sceneManager, primaryPlayer)
        {
        }

        public override void LoadContent() {
            base.LoadContent();
            AudioManager.PlayMusic(AudioManager.BOSS_LEVEL_MUSIC);
            DirectoryInfo directory = new DirectoryInfo(Path.Combine(Content.RootDirectory, "LevelContent"));
            // A missing LevelContent folder throws DirectoryNotFoundException with no message, so
            // the scene fails to load at all.
            if (!directory.Exists) {
                throw new DirectoryNotFoundException();
            }
            LevelLoader.Load(Path.Combine(directory.FullName, "Castle.scene"), this);
            LevelAtlas = new CastleAtlas(Content);

            BillboardTrigger billboards = new BillboardTrigger(new Vector3(31, -6, 0), new Vector3(15, 15, 3), WorldManager);
                billboards.AddBillboard(0, new Vector3(27, -2, -2));
                WorldManager.AddEntity(billboards);
        }
    }
}
