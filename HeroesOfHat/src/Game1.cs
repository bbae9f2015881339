using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using HeroesOfHat.StateManagement;
using EasyPak;
using HeroesOfHat.Utility;
using HeroesOfHat.Audio;

namespace HeroesOfHat
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public class Game1 : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// Applies the preferred back-buffer settings that the constructor sets.
        /// </summary>
        GraphicsDeviceManager graphics;
        /// <summary>
        /// Added to Components, so its update and draw run through base.Update and base.Draw.
        /// </summary>
        SceneManager sceneManager;

        /// <summary>
        /// Audio loads from loose files under Content, separately from the packed archive that
        /// Content reads.
        /// </summary>
        public ContentManager AudioContentManager;

        RasterizerState state;
        public Game1()
        {
            // Replaces the default content manager so general content loads from the single pak
            // file.
            Content = new PakContentManager(Services, "Content/content.pak");

            AudioContentManager = new ContentManager(Services, "Content");

            // Set after the pak manager is created, so it applies to that manager.
            Content.RootDirectory = "Content";
            graphics = new GraphicsDeviceManager(this);
            // Built with counter-clockwise face culling; nothing assigns it to the device.
            state = new RasterizerState();
            graphics.PreferredBackBufferWidth = HoHConstants.DisplayConstants.SCREEN_WIDTH;
            graphics.PreferredBackBufferHeight = HoHConstants.DisplayConstants.SCREEN_HEIGHT;

            // Preferences only take effect when the device is created, so they must be set here in
            // the constructor.
            graphics.PreferMultiSampling = true;
            // MonoGame first asks for 32 samples, which drivers may refuse; 4 keeps multisampling on.
            graphics.PreparingDeviceSettings += (sender, e) => e.GraphicsDeviceInformation.PresentationParameters.MultiSampleCount = Math.Min(e.GraphicsDeviceInformation.PresentationParameters.MultiSampleCount, 4);
            
            graphics.SynchronizeWithVerticalRetrace = true;
            state.CullMode = CullMode.CullCounterClockwiseFace;
            // Fixed step with vsync keeps the update rate steady.
            IsFixedTimeStep = true;

            // Create the scene manager component.
            sceneManager = new SceneManager(this);
            // Added before Initialize so base.Initialize initialises it along with the other
            // components.
            Components.Add(sceneManager);

            // Needs the audio manager created above; the LoadSong and LoadSound calls in
            // LoadContent depend on this.
            AudioManager.Initialize(this, AudioContentManager);
        }

        /// <summary>
        /// Allows the game to perform any initialization it needs to before starting to run.
        /// This is where it can query for any required services and load any non-graphic
        /// related content.  Calling base.Initialize will enumerate through any components
        /// and initialize them as well.
        /// </summary>
        protected override void Initialize()
        {
            // Add the GamerServicesComponent
            Components.Add(new GamerServicesComponent(this));
            
            // Runs component initialisation and then LoadContent.
            base.Initialize();
        }

        /// <summary>
        /// LoadContent will be called once per game and is the place to load
        /// all of your content.
        /// </summary>
        protected override void LoadContent()
        {
            // Music is loaded once at startup so later scenes can refer to it by name.
            AudioManager.LoadSong("Loon", "Audio/NewMusic/");
            AudioManager.LoadSong("ForestMusic", "Audio/NewMusic/");
            AudioManager.LoadSong("MenuMusic", "Audio/NewMusic/");
            AudioManager.LoadSong("BossLevelMusic", "Audio/NewMusic/");
            AudioManager.LoadSong("Swamp", "Audio/NewMusic/");
            AudioManager.LoadSong("victory", "Audio/NewMusic/");
 

            // Effects are preloaded by name; numbered variants are separate assets.
            AudioManager.LoadSound("appearFour", "Audio/NewAudio/");
            AudioManager.LoadSound("appear", "Audio/NewAudio/");            
            AudioManager.LoadSound("appearTwo", "Audio/NewAudio/");
            AudioManager.LoadSound("appearThree", "Audio/NewAudio/");
            AudioManager.LoadSound("arrowFour", "Audio/NewAudio/");
            AudioManager.LoadSound("arrowOne", "Audio/NewAudio/");
            AudioManager.LoadSound("arrowTwo", "Audio/NewAudio/");
            AudioManager.LoadSound("arrowThree", "Audio/NewAudio/");
            AudioManager.LoadSound("arrowPlatformOne", "Audio/NewAudio/");
            AudioManager.LoadSound("arrowPlatformTwo", "Audio/NewAudio/");
            AudioManager.LoadSound("arrowPlatformThree", "Audio/NewAudio/");
            AudioManager.LoadSound("arrowPlatformFour", "Audio/NewAudio/");
            AudioManager.LoadSound("bouncingMushroom", "Audio/NewAudio/");
            AudioManager.LoadSound("bouncingMushroomTwo", "Audio/NewAudio/");
            AudioManager.LoadSound("bouncingMushroomThree", "Audio/NewAudio/");
            AudioManager.LoadSound("bouncingMushroomFour", "Audio/NewAudio/");
            AudioManager.LoadSound("bouncingPlatformOne", "Audio/NewAudio/");
            AudioManager.LoadSound("bouncingPlatformTwo", "Audio/NewAudio/");
            AudioManager.LoadSound("bumbleBearEnvironment", "Audio/NewAudio/");
            AudioManager.LoadSound("bumbleBearEnvironmentTwo", "Audio/NewAudio/");
            AudioManager.LoadSound("chainBallHit", "Audio/NewAudio/");
            AudioManager.LoadSound("chainBallHitTwo", "Audio/NewAudio/"); 
            AudioManager.LoadSound("chainBallHitThree", "Audio/NewAudio/");
            AudioManager.LoadSound("chainBallHitFour", "Audio/NewAudio/");
            AudioManager.LoadSound("chainWheelNew", "Audio/NewAudio/");
            AudioManager.LoadSound("chainWheelNewTwo", "Audio/NewAudio/");
            AudioManager.LoadSound("checkPoint", "Audio/NewAudio/");
            AudioManager.LoadSound("crash", "Audio/NewAudio/");
            AudioManager.LoadSound("crashTwo", "Audio/NewAudio/");
            AudioManager.LoadSound("crashThree", "Audio/NewAudio/");
            
            AudioManager.LoadSound("door", "Audio/NewAudio/");
            AudioManager.LoadSound("dragonFire", "Audio/NewAudio/");
            AudioManager.LoadSound("dragonBite", "Audio/NewAudio/");
            AudioManager.LoadSound("dragonFireTwo", "Audio/NewAudio/");
            AudioManager.LoadSound("dragonFireThree", "Audio/NewAudio/");
            AudioManager.LoadSound("dragonFireFour", "Audio/NewAudio/");
            AudioManager.LoadSound("dragonFireBalls", "Audio/NewAudio/");
            AudioManager.LoadSound("dragonFirstRoar", "Audio/NewAudio/");
            AudioManager.LoadSound("dragonStep", "Audio/NewAudio/");
            AudioManager.LoadSound("dragonWing", "Audio/NewAudio/");
            AudioManager.LoadSound("DutchKidsOne", "Audio/NewAudio/");
            AudioManager.LoadSound("DutchKidsTwo", "Audio/NewAudio/");
            AudioManager.LoadSound("DutchKidsThree", "Audio/NewAudio/");
            AudioManager.LoadSound("explosion", "Audio/NewAudio/");
            AudioManager.LoadSound("explosionTwo", "Audio/NewAudio/");
            AudioManager.LoadSound("explosionThree", "Audio/NewAudio/");
            AudioManager.LoadSound("explosionFour", "Audio/NewAudio/");
            AudioManager.LoadSound("explosionFive", "Audio/NewAudio/");
            AudioManager.LoadSound("explosionSix", "Audio/NewAudio/");
            AudioManager.LoadSound("fireplace", "Audio/NewAudio/");
            AudioManager.LoadSound("ItemPickUp", "Audio/NewAudio/");
            AudioManager.LoadSound("menuSelect", "Audio/NewAudio/");
            AudioManager.LoadSound("newbook", "Audio/NewAudio/");
            AudioManager.LoadSound("openChest", "Audio/NewAudio/");
            AudioManager.LoadSound("snailShoot", "Audio/NewAudio/");
            AudioManager.LoadSound("swapSelect", "Audio/NewAudio/");
            AudioManager.LoadSound("swapSelectTwo", "Audio/NewAudio/");
            AudioManager.LoadSound("swoosh", "Audio/NewAudio/");
            AudioManager.LoadSound("spikesOne", "Audio/NewAudio/");
            AudioManager.LoadSound("swooshTwo", "Audio/NewAudio/");
            AudioManager.LoadSound("swooshThree", "Audio/NewAudio/");
            AudioManager.LoadSound("swooshFour", "Audio/NewAudio/");
            AudioManager.LoadSound("tailSwipe", "Audio/NewAudio/");
            AudioManager.LoadSound("turret", "Audio/NewAudio/");
            AudioManager.LoadSound("turretTwo", "Audio/NewAudio/");
            AudioManager.LoadSound("turretThree", "Audio/NewAudio/");
            AudioManager.LoadSound("turretFour", "Audio/NewAudio/");
        }

        /// <summary>
        /// UnloadContent will be called once per game and is the place to unload
        /// game-specific content.
        /// </summary>
        protected override void UnloadContent()
        {
            // Unloads only the pak content; audio content is held by AudioContentManager.
            Content.Unload();
        }

        protected override void OnActivated(object sender, EventArgs args)
        {
            // Refreshed on every activation because trial status can change while the game is
            // suspended, for example after a purchase.
            HoHConstants.GameConstants.TRIAL_MODE = Guide.IsTrialMode;

            base.OnActivated(sender, args);
        }

        protected override void OnExiting(Object sender, EventArgs args)
        {
            base.OnExiting(sender, args);
        }

        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Update(GameTime gameTime)
        {
            // The real update logic is in the SceneManager component.
            base.Update(gameTime);
        }

        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Draw(GameTime gameTime)
        {
            // Clears to black before the scene manager draws, so any area no scene covers stays
            // black.
            GraphicsDevice.Clear(Microsoft.Xna.Framework.Color.Black);

            // The real drawing code is in the SceneManager component.
            base.Draw(gameTime);
        }
    }
}
