using HeroesOfHat.Levels;
using HeroesOfHat.StateManagement;
using HeroesOfHat.Users.Input;
using static HeroesOfHat.Utility.HoHConstants;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
using HeroesOfHat.UI.Atlas;

namespace HeroesOfHat.Scenes.Menu
{
    /// <summary>
    /// Menu screen that initiates the video splash screen and then transitions to the main menu afterwards.
    /// </summary>
    sealed class IntroMovieScene : MenuScene
    {

        /// <summary>
        /// Field for storing the actual splash screen video
        /// </summary>
        private Video video;

        /// <summary>
        /// VideoPlayer object for controling and displaying the SplashScreenVideo
        /// </summary>
        private VideoPlayer player;

        /// <summary>
        /// Texture for which the VideoPlayer object will draw on each frame
        /// </summary>
        private Texture2D videoTexture;

        /// <summary>
        /// SpriteBatch for video drawing
        /// </summary>
        private SpriteBatch spriteBatch;

        /// <summary>
        /// MenuScene corresponding to the actual opening menu (Without the splash screen video)
        /// </summary>
        private BackgroundScene backGroundScene;

        /// <summary>
        /// Constructor initializes texture, sets up VideoPlayer and SpriteBatch objects
        /// </summary>
        public IntroMovieScene(SceneManager sceneManager)
            : base(sceneManager, null)
        {
            spriteBatch = this.sceneManager.SpriteBatch;
            backGroundScene = new BackgroundScene(this.sceneManager);
            // The video object is owned by the scene manager; this scene only plays it.
            this.video = this.sceneManager.video;

            player = new VideoPlayer();
            // Here IsLooped stands in for "not yet started": the first update clears it and starts
            // playback.
            player.IsLooped = true;
        }

        /// <summary>
        /// Stops the video when the scene is removed, whether it ended or was skipped.
        /// </summary>
        public override void UnloadContent()
        {
            player.Stop();
            base.UnloadContent();
        }

        public override void HandleInput(GameTime gameTime)
        {
            skipToSplashScreen();
        }

        /// <summary>
        /// Manages the timing of movie intro and backgroundmenu intro indirectly.
        /// </summary>
        public override void HandleUpdate(GameTime gameTime)
        {
            if (player.IsLooped) //effectively means not yet played
            {
                player.IsLooped = false; //dont let it mess up the "player.State == MediaState.Stopped" condition when the video is over
                player.Play(this.video);
            }

            // Once playback ends, the background scene and main menu are loaded the same way as
            // when the intro is skipped.
            if (player.State == MediaState.Stopped)
            {
                // The background camera is prepared before that scene is handed to the loader.
                backGroundScene.camera.initStartScreenCurve();

                LoadingScene.Load(sceneManager, false, true,
                        backGroundScene,
                        new MainMenuScene(sceneManager));
            }
        }


        /// <summary>
        /// Called every frame, and ends up simply drawing the splashScreeVideoTexture to the screen.
        /// </summary>
        /// <param name="gameTime">Timing structure that is provided by the GameManager and passed down the
        /// chain to the SceneManager.Draw() and now to IntroMovieScene.Draw()</param>
        public override void Draw(GameTime gameTime)
        {

            //grabs the current frame of the Video while it has not stopped
            if (player.State != MediaState.Stopped)
            {
                // After playback stops no new frame is fetched, so the last frame stays in
                // videoTexture and keeps being drawn.
                videoTexture = player.GetTexture();
            }


            Rectangle screen;
            Viewport viewport = sceneManager.GraphicsDevice.Viewport;
            // The rectangle takes the viewport's origin but the fixed display size, so the video
            // is stretched to the screen constants.
            screen = new Rectangle(viewport.X,sceneManager.GraphicsDevice.Viewport.Y,
                                   DisplayConstants.SCREEN_WIDTH, DisplayConstants.SCREEN_HEIGHT);

            // Stays null until the first frame has been fetched, so nothing is drawn before
            // playback starts.
            if (videoTexture != null)
            {
                BlendState blendState = spriteBatch.GraphicsDevice.BlendState;
                DepthStencilState depthStencilState = spriteBatch.GraphicsDevice.DepthStencilState;


                spriteBatch.GraphicsDevice.BlendState = BlendState.NonPremultiplied;

                    spriteBatch.Begin();
                    spriteBatch.Draw(videoTexture, screen, Color.White);
                    spriteBatch.End();

                spriteBatch.GraphicsDevice.DepthStencilState = depthStencilState;
                spriteBatch.GraphicsDevice.BlendState = blendState;
            }
            //Draws the code provided by the MenuScene class
            base.Draw(gameTime);
        }


        /// <summary>
        /// Checks to see if the the user is requesting to skip the video. If so, the video is stopped and the transition
        /// to the rest of the menu is initiated.
        /// </summary>
        private void skipToSplashScreen()
        {
            // The first of the four pads pressing A or Start skips the intro. The return stops a
            // second load being started in the same frame.
            for (int playerNum = 0; playerNum < GameConstants.MAX_USERS; playerNum++)
            {
                if (UserInput.IsPressed(Microsoft.Xna.Framework.Input.Buttons.A, playerNum) || UserInput.IsPressed(Microsoft.Xna.Framework.Input.Buttons.Start, playerNum))
                {
                    backGroundScene.camera.initStartScreenCurve();

                    LoadingScene.Load(sceneManager, false, true,
                        backGroundScene,
                        new MainMenuScene(sceneManager));
                    return;
                }
            }
        }
    }
}
