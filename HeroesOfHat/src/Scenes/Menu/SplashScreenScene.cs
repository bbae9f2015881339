/*
 * Shows a loading screen, with a "Loading" caption whose dots cycle and three sword images, while
 * the main menu scene is built. On update, the scene starts a worker thread, builds and adds
 * MainMenuScene on the calling thread, then signals the worker and joins it. During the build, the
 * worker synthesizes GameTime from a Stopwatch and draws and presents frames itself through
 * drawLoadingAnimation, which calls the same Draw as the normal render path. The counter and
 * loadingTime fields are touched by both paths. Any failure inside drawLoadingAnimation nulls
 * graphicsDevice, which stops further worker drawing.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using HeroesOfHat.StateManagement;
using System;
using System.Diagnostics;
using System.Threading;
using HeroesOfHat.Entity;
using static HeroesOfHat.Utility.HoHConstants;

// Namespace for the game scenes such as main scene, level scene, load scene, options scene, etc...
namespace HeroesOfHat.Scenes.Menu
{
    /// <summary>
    /// Loading screen shown at startup while the main menu is being created.
    /// </summary>
    internal sealed class SplashScreenScene : MenuScene
    {
        /// <summary>
        /// Creates the thread and an unsignaled exit event but starts nothing; worker drawing
        /// begins only from SceneUpdate.
        /// </summary>
        public SplashScreenScene(SceneManager sceneManager) : base(sceneManager, null)
        {
            graphicsDevice = this.sceneManager.GraphicsDevice;
            backgroundThread = new Thread(new ThreadStart(backgroundWorkerThread));
            backgroundThreadExit = new ManualResetEvent(false);

            Rectangle safeArea = new Rectangle(this.sceneManager.TitleSafeArea.X,
                this.sceneManager.TitleSafeArea.Y,
                graphicsDevice.Viewport.Width,
                graphicsDevice.Viewport.Height);

            // The caption starts 60% of the way across the viewport width, for example at 768 px
            // on a 1280 px viewport, since safeArea.Width is the viewport width.
            this.titlePosition = new Vector2(safeArea.Width * (0.6f), 0);
        }

        /// <summary>
        /// Updates the scene.
        /// </summary>
        public override void SceneUpdate(GameTime gameTime, bool sceneHasFocus, bool coveredByAnotherScene)
        {
            base.SceneUpdate(gameTime, sceneHasFocus, coveredByAnotherScene);

            if (backgroundThread != null)
            {
                // Seeds the worker's clock with the current game time, so the synthesized totals
                // continue from it.
                loadingTime = gameTime;
                // Start the background worker thread.
                backgroundThread.Start();
            }

            // Add the main menu scene after the thread has been started.

            sceneManager.AddScene(new MainMenuScene(sceneManager));

            // By this point the main menu has been built on this thread while the worker animated.
            // Set ends the worker loop and Join waits for its current frame, so the worker is
            // finished with the device before this thread continues.
            if (backgroundThread != null)
            {
                backgroundThreadExit.Set();
                backgroundThread.Join();
            }

            // Resetting elapsed time keeps the long load from appearing as one huge frame to the
            // next update.
            GC.Collect();
            sceneManager.Game.ResetElapsedTime();
        }

        /// <summary>
        /// This thread is used to update the scene while an asynchronous load operation is in progress.
        /// </summary>
        void backgroundWorkerThread()
        {
            // Run until the UI thread signals us to exit.
            long previousTimestamp = Stopwatch.GetTimestamp();

            // WaitOne returns true once the exit event is set, which ends the loop; otherwise it
            // times out after waitTime and another frame is drawn.
            while (!backgroundThreadExit.WaitOne(waitTime))
            {
                // Synthesize a suitable GameTime value.
                long currentTimestamp = Stopwatch.GetTimestamp();
                long timestampDelta = currentTimestamp - previousTimestamp;
                previousTimestamp = currentTimestamp;

                // Converts Stopwatch ticks to TimeSpan ticks. With a Frequency of 3,000,000, a
                // delta of 50,000 becomes 166,666 TimeSpan ticks, about 16.7 ms.
                TimeSpan elapsed = TimeSpan.FromTicks(timestampDelta * TimeSpan.TicksPerSecond /
                                                      Stopwatch.Frequency);

                loadingTime = new GameTime(loadingTime.TotalGameTime + elapsed, elapsed);

                // Ask the graphics device to draw the loading animation.
                drawLoadingAnimation();
            }
        }

        /// <summary>
        /// Draws the scene.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // Accumulates drawn seconds and drives the dot animation.
            counter += gameTime.ElapsedGameTime.TotalSeconds;
            SpriteBatch spriteBatch = sceneManager.SpriteBatch;
            SpriteFont font = sceneManager.TitleFont;

            Viewport viewport = sceneManager.GraphicsDevice.Viewport;

            var text = "Loading";
            Vector2 size = font.MeasureString(text);

            Rectangle safeArea = new Rectangle(sceneManager.TitleSafeArea.X,
                                                sceneManager.TitleSafeArea.Y,
                                                sceneManager.TitleSafeArea.Width,
                                                sceneManager.TitleSafeArea.Height);

            // The three sword pieces share an X of 15% of the title-safe width and sit at 15%, 35%
            // and 50% of its height, each with a fixed pixel size.
            Rectangle viewRect = new Rectangle((int)(viewport.TitleSafeArea.Width * (0.15f)),
                (int)(viewport.TitleSafeArea.Height * (0.15f)), 320, 100);
            Rectangle loadTop = new Rectangle((int)(viewport.TitleSafeArea.Width * (0.15f)),
                (int)(viewport.TitleSafeArea.Height * (0.35f)), 350, 50);
            Rectangle loadRect = new Rectangle((int)(viewport.TitleSafeArea.Width * (0.15f)),
                (int)(viewport.TitleSafeArea.Height * (0.5f)), 320, 100);

            // Adds one dot every 0.2 s, cycling through 0–9 dots every 2 s; at a counter of 1.3 s,
            // 6 dots are drawn.
            int dotCount = ((int)(counter * 5)) % 10;
            for (int i = 0; i < dotCount; i++)
            {
                text = text + '.';
            }

            // Blend and depth state are saved here and restored after the batch, so the blend
            // change does not leak into later draws.
            BlendState oldBlendState = spriteBatch.GraphicsDevice.BlendState;
            DepthStencilState oldDepthStencilState = spriteBatch.GraphicsDevice.DepthStencilState;
            spriteBatch.GraphicsDevice.BlendState = BlendState.NonPremultiplied;

            spriteBatch.Begin();

            spriteBatch.Draw(sceneManager.textureList[(int)GameConstants.Textures.Splash_Background],
                                   safeArea, Color.White);

            spriteBatch.DrawString(font, text,
                titlePosition,
                DisplayConstants.PAPER_BROWN_DARK);

            spriteBatch.Draw(sceneManager.textureList[(int)GameConstants.Textures.SwordHolder],
                viewRect,
                null,
                Color.White,
                0,
                Vector2.Zero,
                SpriteEffects.None,
                0);

            spriteBatch.Draw(sceneManager.textureList[(int)GameConstants.Textures.SwordBlade],
                loadTop,
                null,
                Color.White,
                0,
                Vector2.Zero,
                SpriteEffects.None,
                0);

            spriteBatch.Draw(sceneManager.textureList[(int)GameConstants.Textures.SwordHandle],
                loadRect,
                null,
                Color.White,
                0,
                Vector2.Zero,
                SpriteEffects.None,
                0);

            spriteBatch.End();

            spriteBatch.GraphicsDevice.DepthStencilState = oldDepthStencilState;
            spriteBatch.GraphicsDevice.BlendState = oldBlendState;

            base.Draw(gameTime);
        }

        /// <summary>
        /// Helper draws the loading screen animation.
        /// </summary>
        void drawLoadingAnimation()
        {
            // Returns without drawing once the device is missing or disposed, including after an
            // earlier failure nulled it.
            if (graphicsDevice == null || graphicsDevice.IsDisposed)
            {
                return;
            }

            try
            {
                graphicsDevice.Clear(Color.Black);
                Draw(loadingTime);
                // Present is needed here because the worker draws outside the Game's own frame
                // loop.
                graphicsDevice.Present();
            }
            catch
            {
                // After any failure, drawing stays off for the rest of the load rather than being
                // retried.
                graphicsDevice = null;
            }
        }

        #region Fields

        double counter;
        /// <summary>
        /// The time the background thread waits for the exit signal between frames
        /// </summary>
        private TimeSpan waitTime;
        private GraphicsDevice graphicsDevice;
        private Thread backgroundThread;
        private GameTime loadingTime;
        private EventWaitHandle backgroundThreadExit;
        private Vector2 titlePosition;

        #endregion
    }
}
