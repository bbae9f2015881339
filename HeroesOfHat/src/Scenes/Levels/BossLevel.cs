/*
 * Sets up the boss level: after the base scene setup it starts the boss music, loads the level
 * layout from BossLevel.scene into this scene, caches a fire model, then spawns a dragon into the
 * world manager. The Dragon property stays null until LoadContent runs.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using HeroesOfHat.StateManagement;
using HeroesOfHat.Entity.Characters;
using HeroesOfHat.Entity.Characters.Enemies;
using HeroesOfHat.Users;
using HeroesOfHat.Levels;
using System.IO;
using HeroesOfHat.Audio;

namespace HeroesOfHat.Scenes.Levels
{
    sealed class BossLevel : GamePlayScene
    {
        private Dragon dragon;
        public Dragon Dragon
        {
            get { return dragon; }
        }

        public BossLevel(SceneManager sceneManager, Player primaryPlayer)
            : base(sceneManager, primaryPlayer)
        {
        }

        public override void LoadContent()
        {
            base.LoadContent();
            AudioManager.PlayMusic(AudioManager.BOSS_LEVEL_MUSIC);

            // Loads the level spawned into WorldManager.
            DirectoryInfo dir = new DirectoryInfo(Path.Combine(Content.RootDirectory, "LevelContent"));

            // Throws before any level data is read if the LevelContent folder is missing.
            if (!dir.Exists)
                throw new DirectoryNotFoundException();
            LevelLoader.Load(Path.Combine(dir.FullName, "BossLevel.scene"), this);

            // The returned model is not stored here.
            Content.Load<Model>("Models/BossLevel/Fire_Animated");

            // Spawns at (10, 20, 0), rotated a quarter turn about the up axis.
            dragon = new Dragon(
                Content.Load<XNAnimation.SkinnedModel>("Models/Enemy_Dragon"),
                new Vector3(10, 20, 0),
                Quaternion.CreateFromAxisAngle(Vector3.Up, MathHelper.PiOver2),
                new Vector3(4, 4, 8),
                WorldManager
                );
            dragon.Facing = FacingDirection.Left;
            WorldManager.AddEntity(dragon);

        }
    }
}
