using System;
using System.Linq;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using HeroesOfHat.StateManagement;
using HeroesOfHat.Utility;
using HeroesOfHat.Camera;
using XNAnimation;
using XNAnimation.Effects;
using HeroesOfHat.Entity.Characters;
using Microsoft.Xna.Framework.Content;
using System.Diagnostics;

namespace HeroesOfHat.Scenes
{
    /// <summary>
    /// This scene is used to display the LoadingScene image, and launch the other
    /// scene after some menu. It's a normal gamestate, but is used much differently then
    /// the other clases. So, be aware that things are a little different here
    /// </summary>
    sealed class LoadingScene : Scene
    {
        #region variables

        // Scenes that will be launched by the LoadingScene
        Scene[] scenesToLoad;

        // Used to draw the image on screen. We draw this outselves
        // instead of letting the scene manager do it, since a method
        // may be called to load the data. This doesn't help if we
        // wait till draw is called
        Thread backgroundThread;
        /// <summary>
        /// Set only when a loading or splash screen is requested; the background thread draws on
        /// this device, and a failed draw sets it to null so the thread stops drawing.
        /// </summary>
        GraphicsDevice graphicsDevice;

        // This is used to tell the children the boring part is done
        EventWaitHandle backgroundThreadExit;

        // Time that we wait before drawing the screen
        TimeSpan waitTime;

        /// <summary>
        /// Built from the update GameTime when the thread starts, then advanced by the thread from
        /// Stopwatch deltas, because the game loop is blocked while the scenes load.
        /// </summary>
        GameTime loadingTime;

        // Used to make sure we don't draw the screen too many times
        bool otherScenesDead = false;

        /// <summary>
        /// When true, Draw shows the background, optional level art, the animated text and the
        /// running hero.
        /// </summary>
        bool longLoadingTime = false;

        /// <summary>
        /// When true, Draw shows the background, the animated text and three fixed credit images.
        /// Both flags may be set, and then both layouts are drawn.
        /// </summary>
        bool SplashScreen = false;


        // Need to write "loading" out
        Texture2D levelArt;
        /// <summary>
        /// Derived from the manager's title safe area: 50 pixels right of its center, and one tenth
        /// of its height down. For example, a 1280x720 area at the origin gives (690, 72).
        /// </summary>
        Vector2 titlePosition;

        // Need an amount of time to wait before drawing the loading
        // information
        double counter = 0;

        /// <summary>
        /// Hero animation controller taken from the manager's first model, so the hero running on
        /// the loading screen is shared with the rest of the game.
        /// </summary>
        HeroAnimationController hac;

        Matrix projectionMatrix;
        Matrix viewMatrix;
        public MenuCamera camera;
        #endregion

        #region functions
        // These are the creators for the loadingScene. We can call either for different purposes. We can laod a different 
        // texture  for the level art , or we use the default. The outside functions call the private constructors
        public static void Load(SceneManager sceneManager, bool longLoadingTime, bool splashScreen, params Scene[] scenesToLoad)
        {
            // Other scenes are cleared first. The loading work in SceneUpdate waits until this
            // scene is the only one left.
            sceneManager.ClearScenes();

            LoadingScene toAdd = new LoadingScene(
                sceneManager,
                scenesToLoad,
                longLoadingTime,
                splashScreen);
            sceneManager.AddScene(toAdd);
        }

        /// <summary>
        /// Same as the overload above, but also draws levelText as level art behind the loading
        /// text.
        /// </summary>
        public static void Load(SceneManager sceneManager, bool longLoadingTime, bool splashScreen, Texture2D levelText, params Scene[] scenesToLoad)
        {
            sceneManager.ClearScenes();

            LoadingScene toAdd = new LoadingScene(
                sceneManager,
                scenesToLoad,
                longLoadingTime,
                splashScreen,
                levelText);
            sceneManager.AddScene(toAdd);
        }


        // THis constructor draws the default artwork
        private LoadingScene(SceneManager sceneManager, Scene[] scenesToLoad, bool longLoadingTime, bool splashScreen)
            : base(sceneManager, null)
        {
            this.scenesToLoad = scenesToLoad;
            this.longLoadingTime = longLoadingTime;
            otherScenesDead = false;
            SplashScreen = splashScreen;
            this.transitionUpTime = HoHConstants.SceneConstants.DEFAULT_TRANSITION_TIME;

            // A thread is created only for a long load or a splash. Otherwise backgroundThread
            // stays null, SceneUpdate loads without drawing anything, and Draw draws nothing.
            if (longLoadingTime)
            {
                //We will draw with the back ground thread when we are loading. We do
                // this so we don't have a frozen startup when we load a new level
                waitTime = sceneManager.Game.TargetElapsedTime;
                graphicsDevice = this.sceneManager.GraphicsDevice;
                backgroundThread = new Thread(backgroundWorkerThread);
                backgroundThreadExit = new ManualResetEvent(false);

                // Display the loading message.
                Rectangle titleSafeArea = new Rectangle(this.sceneManager.TitleSafeArea.X,
                    this.sceneManager.TitleSafeArea.Y, this.sceneManager.TitleSafeArea.Width,
                    this.sceneManager.TitleSafeArea.Height);

                titlePosition = new Vector2(titleSafeArea.Center.X + 50,
                                                titleSafeArea.Height * 0.1f);

            }

            if (SplashScreen)
            {
                //We will draw with the back ground thread when we are loading. We do
                // this so we don't have a frozen startup when we load a new level
                waitTime = sceneManager.Game.TargetElapsedTime;
                graphicsDevice = this.sceneManager.GraphicsDevice;
                backgroundThread = new Thread(backgroundWorkerThread);
                backgroundThreadExit = new ManualResetEvent(false);

                // Display the loading message.
                Rectangle titleSafeArea = new Rectangle(this.sceneManager.TitleSafeArea.X,
                    this.sceneManager.TitleSafeArea.Y, this.sceneManager.TitleSafeArea.Width,
                    this.sceneManager.TitleSafeArea.Height);
                
                titlePosition = new Vector2(titleSafeArea.Center.X + 50,
                                                titleSafeArea.Height * 0.1f);

            }
        }


        /// <summary>
        /// Same setup as the default constructor, except that it also keeps levelArt for Draw.
        /// </summary>
        private LoadingScene(SceneManager sceneManager, Scene[] scenesToLoad, bool longLoadingTime, bool splashScreen, Texture2D levelArt)
            : base(sceneManager, null)
        {
            this.scenesToLoad = scenesToLoad;
            this.longLoadingTime = longLoadingTime;
            otherScenesDead = false;
            SplashScreen = splashScreen;
            this.levelArt = levelArt;
            this.transitionUpTime = HoHConstants.SceneConstants.DEFAULT_TRANSITION_TIME;

            if (longLoadingTime)
            {
                //We will draw with the back ground thread when we are loading. We do
                // this so we don't have a frozen startup when we load a new level
                waitTime = sceneManager.Game.TargetElapsedTime;
                graphicsDevice = this.sceneManager.GraphicsDevice;
                backgroundThread = new Thread(backgroundWorkerThread);
                backgroundThreadExit = new ManualResetEvent(false);

                // Display the loading message.
                Rectangle titleSafeArea = new Rectangle(this.sceneManager.TitleSafeArea.X,
                    this.sceneManager.TitleSafeArea.Y, this.sceneManager.TitleSafeArea.Width,
                    this.sceneManager.TitleSafeArea.Height);

                titlePosition = new Vector2(titleSafeArea.Center.X + 50,
                                                titleSafeArea.Height * 0.1f);

            }

            if (SplashScreen)
            {
                //We will draw with the back ground thread when we are loading. We do
                // this so we don't have a frozen startup when we load a new level
                waitTime = sceneManager.Game.TargetElapsedTime;
                graphicsDevice = this.sceneManager.GraphicsDevice;
                backgroundThread = new Thread(backgroundWorkerThread);
                backgroundThreadExit = new ManualResetEvent(false);

                // Display the loading message.
                Rectangle titleSafeArea = new Rectangle(this.sceneManager.TitleSafeArea.X,
                    this.sceneManager.TitleSafeArea.Y, this.sceneManager.TitleSafeArea.Width,
                    this.sceneManager.TitleSafeArea.Height);

                titlePosition = new Vector2(titleSafeArea.Center.X + 50,
                                                titleSafeArea.Height * 0.1f);

            }
        }

        /// <summary>
        /// The hero, camera and matrices are prepared here so that Draw, which the background
        /// thread also calls, has them ready.
        /// </summary>
        public override void LoadContent()
        {
            base.LoadContent();

            camera = new MenuCamera(sceneManager.GraphicsDevice);

            camera.Position = new Vector3(1, 10, 10);
            camera.LocationToWatch = Vector3.Zero;

            // This assumes modelAnimationList already holds at least one controller, and
            // textureList holds indices 0, 9, 10 and 11 for Draw.
            hac = sceneManager.modelAnimationList[0];
            hac.crossFadeToClip(HeroAnimationState.Idle);
            hac.crossFadeToClip(HeroAnimationState.Run);
            // The hero is rotated half a turn about Up so that it faces the fixed view below.
            hac.hero.Position = new Vector3(.9f, -.68f, 0);
            hac.hero.Rotation = Quaternion.CreateFromAxisAngle(Vector3.Up, (float)Math.PI);

            // Create a projection transformation matrix. This matrix
            // transforms 3D coordinates from the camera space into the projection space,
            // utilizing field of view, aspect ratio, and clipping planes.


            float fieldOfView = (float)Math.PI / 2.0f; // how wide the FOV will be in radians.
            float aspectRatio = sceneManager.GraphicsDevice.Viewport.AspectRatio;
            float clippingPlaneMinDistance = 0.5f;
            float clippingPlaneMaxDistance = 200.0f;
            projectionMatrix = Matrix.CreatePerspectiveFieldOfView(fieldOfView,
                                                        aspectRatio,
                                                        clippingPlaneMinDistance,
                                                        clippingPlaneMaxDistance);

            // Create a view transformation matrix. This matrix
            // transforms 3D coordinates from the world space into the camera space.
            Vector3 cameraPosition = new Vector3(0.5f, .5f, 1.5f);
            Vector3 cameraLookAtVector = Vector3.Zero;
            Vector3 cameraUpVector = Vector3.Up;

            viewMatrix = Matrix.CreateLookAt(
            cameraPosition, cameraLookAtVector, cameraUpVector);
            
        }

        /// <summary>
        /// Unloads the loading screen
        /// </summary>
        public override void UnloadContent()
        {
            base.UnloadContent();
        }

        /// <summary>
        /// Does the heavy work of actually loading the content. It runs in the background
        /// thread, and draws the loading image. This is the loading screen as it were, and the
        /// point of this object
        /// </summary>
        private void backgroundWorkerThread()
        {
            // Stopwatch is used because gametime is not initialized.
            long previousTimestamp = Stopwatch.GetTimestamp();

            // We exit this thread when we are signalled to
            while (!backgroundThreadExit.WaitOne(waitTime))
            {
                long currentTimestamp = Stopwatch.GetTimestamp();
                long deltaTimestamp = currentTimestamp - previousTimestamp;
                previousTimestamp = currentTimestamp;

                // Converts Stopwatch ticks into TimeSpan ticks. For example, with a 10 MHz
                // frequency, a delta of 166667 ticks is 166667 * 10,000,000 / 10,000,000 = 16.67
                // ms.
                TimeSpan elapsedTime = TimeSpan.FromTicks(deltaTimestamp * TimeSpan.TicksPerSecond
                                                            / Stopwatch.Frequency);

                // perform calculations based on elapsedTime.
                loadingTime = new GameTime(loadingTime.TotalGameTime + elapsedTime, elapsedTime);

                drawLoadingAnimation();

            }
        }

        /// <summary>
        /// Determines whether or not we are already loaded, checks the other scenes.
        /// Once content is loaded, it launches the content then blows this scene
        /// up.
        /// </summary>
        /// <param name="gameTime"></param>
        /// <param name="sceneHasFocus"></param>
        /// <param name="coveredByAnotherScene"></param>
        public override void SceneUpdate(GameTime gameTime, bool sceneHasFocus,
                                           bool coveredByAnotherScene)
        {
            base.SceneUpdate(gameTime, sceneHasFocus, coveredByAnotherScene);

            //Set true once the loading screen is the only active scene by itself
            if (sceneState == SceneState.Active && sceneManager.SceneCount == 1)
                otherScenesDead = true;


            // Only want to load after all other scenes are dead
            if (otherScenesDead)
            {
                // ExitScene is called before loading, so this scene is on its way out while the
                // new scenes are added.
                ExitScene();

                if (backgroundThread != null)
                {
                    // The thread is seeded with the current game time before it starts, so that
                    // its first Draw gets a valid GameTime.
                    loadingTime = gameTime;
                    backgroundThread.Start();
                }

                // cycle through, load all the scenes, then add them back to
                // the scene manager
                for (int i = 0; i < scenesToLoad.Length; ++i)
                {
                    Scene s = scenesToLoad[i];
                    if (s != null)
                    {
                        // AddScene runs synchronously on this thread, and the background thread
                        // keeps drawing meanwhile. Null entries are skipped.
                        sceneManager.AddScene(s);
                    }
                }

                // The thread must be signalled and joined before returning, so it cannot keep
                // using the device once normal drawing resumes.
                if (backgroundThread != null)
                {
                    // tell the thread we can exit
                    backgroundThreadExit.Set();

                    // Wait for the background thread to finish exiting
                    backgroundThread.Join();
                }

                // Prevent a massive garbribution
                GC.Collect();

                // Restart the timer.
                sceneManager.Game.ResetElapsedTime();
            }
        }

        // For when we launch a new scene
        public override void HandleInput(GameTime gameTime)
        {
        }

        public override void Draw(GameTime gameTime)
        {
            if (longLoadingTime)
            {
                counter += gameTime.ElapsedGameTime.TotalSeconds;

                SpriteBatch spriteBatch = sceneManager.SpriteBatch;
                SpriteFont titleFont = sceneManager.TitleFont;

                //We draw it here - hence the name loading scene
                Viewport viewport = this.sceneManager.GraphicsDevice.Viewport;

                // The string to draw
                string loadingText = "Loading";

                // Size, so we can draw it in the center. We use the title
                // safe area as some tvs may cut off things near the edge. This means
                // the player wont see the loading part, and wont be alarmed
                Vector2 textSize = titleFont.MeasureString(loadingText);

                Rectangle titleSafeArea = new Rectangle(viewport.TitleSafeArea.X,
                    viewport.TitleSafeArea.Y, viewport.TitleSafeArea.Width,
                    viewport.TitleSafeArea.Height);

                Vector2 centerScreen = new Vector2(
                                                viewport.TitleSafeArea.Width * 0.65f,
                                                viewport.TitleSafeArea.Height * 0.8f);

                // Display the loading message.
                Rectangle levelenclosure = new Rectangle((int)(viewport.TitleSafeArea.Width * 0.40f),
                                            (int)(viewport.TitleSafeArea.Height * 0.60f),
                                            (int)(viewport.TitleSafeArea.Width * 0.35f),
                                            (int)(viewport.TitleSafeArea.Height * 0.58f));
                
                // Need to animate the loading so the player doesn't think
                // the engine has died
                int numPeriods = (int)(counter * 5.0) % 10;

                for (int i = 0; i < numPeriods; ++i)
                {
                    loadingText += ".";
                }



                // The blend and depth states are saved and restored, because SpriteBatch changes
                // them and the 3D hero draw needs the prior states.
                BlendState blend = spriteBatch.GraphicsDevice.BlendState;
                DepthStencilState stencil =spriteBatch.GraphicsDevice.DepthStencilState;

                spriteBatch.GraphicsDevice.BlendState = BlendState.NonPremultiplied;

                
                spriteBatch.Begin();
                spriteBatch.Draw(sceneManager.textureList[0],
                                            titleSafeArea,
                                            Color.White);
                if (levelArt != null)
                {
                    // The origin is set to half the art's size, so levelenclosure's X and Y mark
                    // the art's center and not its corner.
                    spriteBatch.Draw(levelArt,
                        levelenclosure,
                        null, Color.White,
                         0.0f,
                         new Vector2(levelArt.Width * 0.50f, levelArt.Height * 0.50f),
                         SpriteEffects.None, 0);
                }
                
                spriteBatch.DrawString(titleFont, loadingText, titlePosition,
                                            HoHConstants.DisplayConstants.PAPER_BROWN_DARK);
                spriteBatch.End();
                spriteBatch.GraphicsDevice.DepthStencilState = stencil;
                spriteBatch.GraphicsDevice.BlendState = blend;



                // draw hero
                if (hac != null)
                {
                    // The hero is animated inside Draw with the loading GameTime, so it keeps
                    // running while Update is blocked.
                    hac.Update(gameTime);
                    hac.Draw(viewMatrix, projectionMatrix, 0.5f);
                }

            }

            if (SplashScreen)
            {
                counter += gameTime.ElapsedGameTime.TotalSeconds;

                SpriteBatch spriteBatch = sceneManager.SpriteBatch;
                SpriteFont titleFont = sceneManager.TitleFont;

                //We draw it here - hence the name loading scene
                Viewport viewport = this.sceneManager.GraphicsDevice.Viewport;

                // The string to draw
                string loadingText = "Loading";

                // Size, so we can draw it in the center. We use the title
                // safe area as some tvs may cut off things near the edge. This means
                // the player wont see the loading part, and wont be alarmed
                Vector2 textSize = titleFont.MeasureString(loadingText);

                Rectangle titleSafeArea = new Rectangle(viewport.TitleSafeArea.X,
                    viewport.TitleSafeArea.Y, viewport.TitleSafeArea.Width,
                    viewport.TitleSafeArea.Height);

                // Display the loading message.
                Rectangle levelenclosure = new Rectangle(viewport.TitleSafeArea.X + 100,
                                            viewport.TitleSafeArea.Y + 50,
                                            350,
                                            250);
                Rectangle artistenclosure = new Rectangle(viewport.TitleSafeArea.X + 100,
                                            viewport.TitleSafeArea.Y + 300,
                                            350,
                                            85);
                Rectangle directorEnclosure = new Rectangle(viewport.TitleSafeArea.X + 100,
                                            viewport.TitleSafeArea.Y + 390,
                                            350,
                                            100);

                // Need to animate the loading so the player doesn't think
                // the engine has died
                int numPeriods = (int)(counter * 5.0) % 10;
                for (int i = 0; i < numPeriods; ++i)
                {
                    loadingText += ".";
                }
                BlendState blend = spriteBatch.GraphicsDevice.BlendState;
                DepthStencilState stencil = spriteBatch.GraphicsDevice.DepthStencilState;

                spriteBatch.GraphicsDevice.BlendState = BlendState.NonPremultiplied;
                spriteBatch.Begin();
                spriteBatch.Draw(sceneManager.textureList[0],
                                            titleSafeArea,
                                            Color.White);

                spriteBatch.DrawString(titleFont, loadingText, titlePosition,
                                            HoHConstants.DisplayConstants.PAPER_BROWN_DARK);
                spriteBatch.Draw(sceneManager.textureList[9], levelenclosure, null, Color.White, 0f, Vector2.Zero, SpriteEffects.None, 0f);
                spriteBatch.Draw(sceneManager.textureList[10], artistenclosure, null, Color.White, 0f, Vector2.Zero, SpriteEffects.None, 0f);
                spriteBatch.Draw(sceneManager.textureList[11], directorEnclosure, null, Color.White, 0f, Vector2.Zero, SpriteEffects.None, 0f);
                spriteBatch.End();

                spriteBatch.GraphicsDevice.DepthStencilState = stencil;
                spriteBatch.GraphicsDevice.BlendState = blend;
            }
        }

        /// <summary>
        /// Used to draw the loading animation. Needed, otherwise the game will look
        /// like it has froze if the loading is taking to long
        /// </summary>
        private void drawLoadingAnimation()
        {
            // Make sure we can actually draw and it's okay (i.e. it wont throw an
            // exception)
            if (graphicsDevice != null && !graphicsDevice.IsDisposed)
            {
                try
                {
                    graphicsDevice.Clear(Color.Black);
                    // draw the scenes
                    this.Draw(loadingTime);
                    graphicsDevice.Present();
                }
                catch
                {
                    // Device may be removed. Oh well.. This throwing is not prefered..
                    graphicsDevice = null;
                }
            }
        }


        #endregion
    }
}
