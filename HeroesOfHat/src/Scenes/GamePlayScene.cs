/*
 * Runs one playable level. It owns the camera, the hero list, the world manager, the UI and a
 * timer for the level. Content is loaded from a pak file. A player without a hero can join by
 * pressing Start while canSpawn holds, and the new hero copies an existing hero's hats. Start or a
 * controller disconnect opens a pause menu, and pausing stops the timer. When the level is done,
 * PreFinish records the results and plays the victory; Finished then saves and loads the menus.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Input;
using XNAnimation;
using EasyPak;
using HeroesOfHat.StateManagement;
using HeroesOfHat.Camera;
using HeroesOfHat.Entity;
using HeroesOfHat.Entity.Characters;
using HeroesOfHat.Entity.Hats;
using HeroesOfHat.Entity.Characters.Enemies;
using HeroesOfHat.Entity.Platforms;
using HeroesOfHat.Entity.Projectiles;
using HeroesOfHat.Entity.Triggers;
using HeroesOfHat.Levels;
using HeroesOfHat.Users;
using HeroesOfHat.Users.Input;
using HeroesOfHat.UI;
using HeroesOfHat.UI.Atlas;
using HeroesOfHat.Scenes.Levels;
using static HeroesOfHat.Utility.HoHConstants;
using HeroesOfHat.VisualEffects;
using HeroesOfHat.Audio;

namespace HeroesOfHat.Scenes
{
	public class GamePlayScene : Scene
	{
        public WorldEntity winner;
        public ContentManager Content;
        public GamePlayCamera Camera;
        public List<Hero> Heroes;
        public WorldManager WorldManager;
        public UIManager UIManager;
        public Stopwatch LevelTimer;
        /// <summary>
        /// PreFinish sets this and Finished clears it. While it is true, HandleUpdate no longer
        /// restarts LevelTimer, so the recorded time stays frozen.
        /// </summary>
        public bool hasBegunFinish;
        protected List<ScriptedBehavior> scriptedBehaviors;
        public HeroAtlas HeroAtlas;
        public BillboardAtlas LevelAtlas;
        /// <summary>
        /// Three slots that PreFinish reads by index 0 to 2. Each slot must hold a Collectable by
        /// then.
        /// </summary>
        public Collectable[] Collectables { get; private set; }
        public bool DEATHMATCH = false;
        /// <summary>
        /// Checked before a waiting player may join with Start. While it is false, Start presses
        /// from players without a hero do nothing.
        /// </summary>
        public bool canSpawn = true;
        public VisualEffectModule visualEffectModule;


		public GamePlayScene(SceneManager sceneManager, Player primaryPlayer)
			: base(sceneManager, primaryPlayer)
		{
			this.transitionUpTime = SceneConstants.GAMEPLAY_TRANSITION_UP_TIME;
			this.transitionDownTime = SceneConstants.DEFAULT_TRANSITION_TIME;
            Camera = new GamePlayCamera(sceneManager.GraphicsDevice, this);
            // The number passed here is only the list's capacity; the list starts empty.
            Heroes = new List<Hero>(GameConstants.MAX_USERS);
            Collectables = new Collectable[3];
            Camera.Position = new Vector3(0, 10, 20);
            Camera.LocationToWatch = Vector3.Zero;
            this.scriptedBehaviors = new List<ScriptedBehavior>();
            LevelTimer = new Stopwatch();
		}
		
        public override void LoadContent()
		{
            // A content manager that already exists is kept, so one assigned before LoadContent is
            // reused rather than replaced by a new pak-backed one.
            if (Content == null)
            {
                Content = new PakContentManager(sceneManager.Game.Services, "Content/content.pak");
            }
            Content.RootDirectory = "Content";

            UIManager = new UIManager(this);
            HeroAtlas = new HeroAtlas(Content);
			
			visualEffectModule = new VisualEffectModule(this);
			
            // These models are loaded up front. Later Load calls for the same asset names, such as
            // the hero models used when a player joins, then return the content manager's cached
            // copies.
            Content.Load<Model>("Models/arrow");
            Content.Load<Model>("Models/fireball");
            Content.Load<Model>("Models/Smoke");

            foreach (string modelName in GameConstants.HERO_MODEL_NAMES)
            {
                Content.Load<SkinnedModel>(modelName);
            }

            // This subscribes to the static Player.Deactivate event. UnloadContent removes the
            // handler; without that, the handler would keep running for this scene after it
            // unloads.
            Player.Deactivate += OnDeactivation;

            AudioManager.StopMusic();
		}




        public override void UnloadContent()
        {
            Content.Unload();
            Player.Deactivate -= OnDeactivation;

        }

        /// <summary>
        /// Adds a hero for a player who pressed Start. Nothing happens if the player already has a
        /// hero, or if no other player has a hero to copy.
        /// </summary>
        private void OnActivation(Player player)
        {
            Hero foundHero = Heroes.HasHero(player);

            if (foundHero == null)
            {
                Hero refHero = null;
                int pActiveIndex = player.playerIntIndex;

                // Takes the first living hero that belongs to another player. If every other hero
                // is dead, refHero ends as the last one checked. Example: with player 0's hero
                // dead and player 2's hero alive, a joining player 1 copies player 2's hero.
                foreach (Hero hero in Heroes)
                {
                    if (hero.owningPlayer.playerIntIndex != pActiveIndex)
                    {
                        refHero = hero;
                        if (refHero.State != CharacterExclusiveState.Dead)
                        {
                            break;
                        }
                    }
                }

                if (refHero == null)
                {
                    return;
                }

                // The model and colour come from tables indexed by the player's index. The hero
                // starts at the reference hero's position.
                foundHero = new Hero(Content.Load<SkinnedModel>(GameConstants.HERO_MODEL_NAMES[pActiveIndex]), refHero.Position,
                                    player, WorldManager, GameConstants.HERO_COLORS[pActiveIndex], Content);

                //show the player's icon over the new hero
                switch (pActiveIndex)
                {
                    // Index 3 shows the P4 icon and index 2 the P3 icon. Any other index,
                    // including 0 and 1, shows the P2 icon.
                    case 3:
                        foundHero.InfoBillboard.SetBillboard(HeroAtlasRegion.P4_Icon, 1);
                        foundHero.InfoBillboard.IsActive = true;
                        break;
                    case 2:
                        foundHero.InfoBillboard.SetBillboard(HeroAtlasRegion.P3_Icon, 1);
                        foundHero.InfoBillboard.IsActive = true;
                        break;
                    default:
                        foundHero.InfoBillboard.SetBillboard(HeroAtlasRegion.P2_Icon, 1);
                        foundHero.InfoBillboard.IsActive = true;
                        break;
                }

                //give the new hero the same hats as the reference hero
                for (int hatIndex = 0; hatIndex < refHero.hatCollection.Length; hatIndex++)
                {
                    if (refHero.hatCollection[hatIndex] != null)
                    {
                        Type hatType = refHero.hatCollection[hatIndex].GetType();
                        // Builds a fresh hat of the same runtime type by invoking the first
                        // constructor that reflection returns, with the arguments (model, owning
                        // hero, content). Each hat type's first constructor must therefore take
                        // these three arguments.
                        Hat newHat = (Hat)hatType.GetConstructors()[0].Invoke(new object[] { refHero.hatCollection[hatIndex].Model, foundHero, Content });
                        foundHero.hatCollection[hatIndex] = newHat;
                        // Slot 0 becomes the active hat. Each slot is bound to its matching Hat1,
                        // Hat2 or Hat3 button from the joining player's own layout.
                        if (hatIndex == 0)
                        {
                            foundHero.activeHat = newHat;
                            foundHero.hatCollection[hatIndex].Button = foundHero.owningPlayer.Input.Layout.Hat1;
                        }
                        else if (hatIndex == 1)
                        {
                            foundHero.hatCollection[hatIndex].Button = foundHero.owningPlayer.Input.Layout.Hat2;
                        }
                        else if (hatIndex == 2)
                        {
                            foundHero.hatCollection[hatIndex].Button = foundHero.owningPlayer.Input.Layout.Hat3;
                        }
                    }
                }

                //wear the first available hat, or fall back to default handlers
                for (int slot = 0; slot < 3; slot++)
                {
                    // The first filled slot becomes the worn hat, and its movement, interaction
                    // and control handlers overwrite the first node of each handler list.
                    if (foundHero.hatCollection[slot] != null)
                    {
                        foundHero.activeHat = foundHero.hatCollection[slot];
                        foundHero.MovementHandler.First.Value = foundHero.hatCollection[slot].heroMovementHandler;
                        foundHero.InteractionHandler.First.Value = foundHero.hatCollection[slot].heroInteractionHandler;
                        foundHero.ControlHandler.First.Value = foundHero.hatCollection[slot].heroControlHandler;
                        break;
                    }
                    // This is reached only when slots 0, 1 and 2 are all empty; the hero then gets
                    // its default handlers and no active hat.
                    if (slot == 2)
                    {
                        foundHero.activeHat = null;
                        foundHero.MovementHandler.First.Value = foundHero.defaultMovement;
                        foundHero.InteractionHandler.First.Value = foundHero.defaultInteraction;
                        foundHero.ControlHandler.First.Value = foundHero.defaultControl;
                    }
                }

                // When only a dead hero was available to copy, the new hero spawns at the last
                // checkpoint instead.
                if (refHero.State == CharacterExclusiveState.Dead)
                {
                    foundHero.Position = WorldManager.LastCheckPoint.Position;
                }

                Heroes.Add(foundHero);
                WorldManager.AddEntity(foundHero);
            }
        }

        /// <summary>
        /// When the controlling player drops out, the scene exits to the main menu behind a loading
        /// scene. Any deactivated player's hero is marked dead. Another player's hero is also
        /// removed from Heroes and from the world, while the controlling player's hero stays in
        /// both.
        /// </summary>
        private void OnDeactivation(Player player)
        {		
            if (player == controllingPlayer)
            {
                var backgroundScene = new BackgroundScene(sceneManager);
                backgroundScene.camera.initStartScreenCurve();
                LoadingScene.Load(sceneManager,
                    true, false, backgroundScene, new Scenes.Menu.MainMenuScene(sceneManager));
                ExitScene();
            }

            Hero hero = Heroes.HasHero(player);
            if (hero != null)
            {
                hero.IsDead = true;
            }
            if (hero != null && controllingPlayer.playerIntIndex != player.playerIntIndex)
            {
                Heroes.Remove(hero);
                WorldManager.RemoveEntity(hero);
            }
        }
		
        public virtual void Finished()
		{
            hasBegunFinish = false;

            // Settings are saved with an empty callback, so the save result is ignored.
            controllingPlayer.settings.Save(delegate(bool ok) { });

            var backgroundScene = new BackgroundScene(sceneManager);
            backgroundScene.initCameraFromGameplay();
            var nextLevelMenu = new Scenes.Menu.LevelSelectScene(sceneManager, controllingPlayer);
            // The modulo keeps the index inside the menu. For example, with 6 entries, a level
            // index of 6 selects entry 0.
            nextLevelMenu.selectedEntry = (Scenes.Menu.LevelSelectScene.levelIndex(this.GetType()) 
                                           % nextLevelMenu.entryCollection.Count);
            LoadingScene.Load(sceneManager,
                true, false, backgroundScene, new Scenes.Menu.MainMenuScene(sceneManager), nextLevelMenu, new Scenes.Menu.VictoryScene(this, this.ControllingPlayer));
        }

        public override void SceneUpdate(GameTime gameTime, bool sceneHasFocus, bool coveredByAnotherScene)
        {
            base.SceneUpdate(gameTime, sceneHasFocus, false); //don't ever run updates as covered!
        }

        public override void HandleInput(GameTime gameTime)
        {
            //inactive or pausing players
            foreach (Player player in Player.playerCollection)
            {
                // A player without a hero can only join. A player with a hero pauses with the
                // disconnect flag set when Input reports not connected but WasConnected, and
                // otherwise pauses on Start.
                if (Heroes.HasHero(player) == null)
                {
                    inactivePlayerInputPoll(gameTime, player);
                }
                else
                {
                    bool disconnected = !player.Input.IsConnected && player.Input.WasConnected;
                    if (disconnected)
                    {
                        if (Heroes.HasHero(player) != null)
                        {
                            pause(player, true);
                        }
                    }
                    else
                    {
                        activePlayerInputPoll(gameTime, player);
                    }
                }
            }

            //hero input
            foreach (Hero hero in Heroes)
            {
                hero.HandleInput(gameTime);
            }

            //update camera
            Camera.SetCamera(sceneManager.GraphicsDevice, gameTime);
            Camera.Update(gameTime);
        }

        public override void HandleUpdate(GameTime gameTime)
        {
            if (!hasBegunFinish)
            {
                // This is called every frame. A Stopwatch that is already running ignores Start,
                // so the call only resumes the timer after pause has stopped it.
                LevelTimer.Start();
            }
            
            WorldManager.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            // Drawing goes in layers: the base scene, then the world, then the visual effects with
            // the camera's matrices, and the UI last on top.
            base.Draw(gameTime);
            this.WorldManager.Draw(gameTime);
            visualEffectModule.Draw(ref Camera.viewMatrix, ref Camera.projectionMatrix, gameTime);
            UIManager.RenderUI(Camera, gameTime);
        }

        #region Helper functions
        /// <summary>
        /// Update when a player is inactive
        /// </summary>
        /// <param name="gameTime"></param>
        /// <param name="player"></param>
        private void inactivePlayerInputPoll(GameTime gameTime, Player player)
        {
            if (player.Input.IsPressed(Microsoft.Xna.Framework.Input.Buttons.Start) && canSpawn)
            {
                OnActivation(player);
            }
        }

        /// <summary>
        /// Update when a player is active
        /// </summary>
        /// <param name="gameTime"></param>
        /// <param name="player"></param>
        private void activePlayerInputPoll(GameTime gameTime, Player player)
        {
            //handle pausing
            if (player.Input.IsPressed(Buttons.Start))
            {
                pause(player, false);
            }           
        }

        /// <summary>
        /// Pause the level
        /// </summary>
        /// <param name="player">Player who is pausing</param>
        /// <param name="isDisconnected">Whether pause was caused by disconnect</param>
        private void pause(Player player, bool isDisconnected)
        {
            // Stopping the timer keeps paused time out of the level time; HandleUpdate starts it
            // again.
            LevelTimer.Stop();
            UserInput.DisableAllControllerVibration();

            foreach (var hero in this.Heroes)
            {
                // Heroes without a worn hat are skipped. Every worn hat is reset with true before
                // the pause menu opens.
                if (hero.activeHat != null)
                {
                    hero.activeHat.ResetHat(true);
                }
            }

            //pause with differing menus based on primary or not
            if (controllingPlayer.playerIntIndex == player.playerIntIndex)
            {
                sceneManager.AddScene(new Scenes.Menu.PauseMenuScene(sceneManager, player, isDisconnected));
            }
            else
            {
                sceneManager.AddScene(new Scenes.Menu.SecondaryPauseMenuScene(sceneManager, player, isDisconnected
                ));
            }
        }

        public void PreFinish()
        {
            // The time is recorded into settings together with the hardcore flag, unless
            // GameConstants.H4X0RZ is set. Every hero is then stunned and put into the victory
            // expression and dance.
            LevelTimer.Stop();
            if (!GameConstants.H4X0RZ)
            {
                controllingPlayer.settings.Finish(this, LevelTimer.ElapsedMilliseconds, GameConstants.HardcoreMode);
            }
            this.Camera.State = CameraState.Finish;
            UserInput.DisableAllControllerVibration();
            hasBegunFinish = true;
            AudioManager.PlayMusic(AudioManager.VICTORY);
            for (int i = 0; i < Heroes.Count; i++)
			{
                if (Heroes[i] != null)
                {
                    Heroes[i].State = CharacterExclusiveState.Stunned;
                    Heroes[i].ExpressionModule.SetExpression(GoblinExpression.Victory);
                    Heroes[i].animationController.crossFadeToClip(HeroAnimationState.VictoryDance);
                }
			}
            // Collected items are recorded by slot index. The type check is exact, so only a scene
            // whose type is exactly BossLevel skips this step.
            if ((!GameConstants.H4X0RZ) && (this.GetType() != typeof(BossLevel)))
            {
                for (int i = 0; i < 3; i++)
                {
                    if (this.Collectables[i].isCollected)
                    {
                        controllingPlayer.settings.Collect(this, i);
                    }
                }
            }
        }

        internal void Restart()
        {
            var levelType = this.GetType();
            // A fresh instance of the same level type is built through its (SceneManager, Player)
            // constructor, so every level subclass needs one. The loading screen texture is the
            // entry at this level's index.
            LoadingScene.Load(sceneManager, true, false, sceneManager.textureList[Scenes.Menu.LevelSelectScene.levelIndex(levelType)], levelType.GetConstructor(new Type[2] { typeof(SceneManager), typeof(Player) }).Invoke(new Object[] { sceneManager, controllingPlayer }) as Scene);
        }

        #endregion
    }
}
