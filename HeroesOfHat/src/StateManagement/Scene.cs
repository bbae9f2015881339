using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using HeroesOfHat.Users;
using HeroesOfHat.Utility;
using static HeroesOfHat.Utility.HoHConstants;

namespace HeroesOfHat.StateManagement
{
    /// <summary>
    /// contains all the necessary information for a scene in the game
    /// </summary>
    public abstract class Scene
    {
        /// <summary>
        /// Lifecycle state read by the scene manager; it starts as TransitioningUp and becomes Dead
        /// once an exit finishes.
        /// </summary>
        protected SceneState sceneState;
        protected Player controllingPlayer;
        protected SceneManager sceneManager;
        protected ContentManager contentManager;
        protected TimeSpan transitionUpTime;
        protected TimeSpan transitionDownTime;
        /// <summary>
        /// Fade progress kept in the range 0 to 1 and exposed as SceneAlpha; 0 means fully hidden
        /// and 1 means fully shown.
        /// </summary>
        protected float transitionPercent;
        private bool hasFocus;
        private bool isExiting;

        public Scene(SceneManager sceneManager, Player primaryPlayer)
        {
            this.sceneManager = sceneManager;
            this.controllingPlayer = primaryPlayer;

            // The field is always null at this point, so every scene shares the game's content
            // manager and loads through it.
            if (contentManager == null)
                contentManager = SceneManager.Game.Content;

            isExiting = false;
            transitionUpTime = TimeSpan.Zero;
            transitionDownTime = TimeSpan.Zero;
            transitionPercent = 0f;
            // A new scene always starts by fading in from alpha 0, even when its up time is zero.
            sceneState = SceneState.TransitioningUp;
        }

        /// <summary>
        /// load the resources for the current scene
        /// </summary>
        public virtual void LoadContent() { }

        /// <summary>
        /// unload the resources for the current scene
        /// </summary>
        public virtual void UnloadContent() { }

        /// <summary>
        /// update the state for the current scene
        /// </summary>
        /// <param name="gameTime">the elapsed game time</param>
        /// <param name="sceneHasFocus">specifies if the scene has focus</param>
        /// <param name="coveredByAnotherScene">specifies if the scene is covered by another scene</param>
        public virtual void SceneUpdate(GameTime gameTime, bool sceneHasFocus, bool coveredByAnotherScene)
        {
            // This is saved so IsActive can report focus between updates.
            hasFocus = sceneHasFocus;

            double secondsElapsed = gameTime.ElapsedGameTime.TotalSeconds;

            // transition out for exiting scenes
            if (isExiting)
            {
                // An exiting scene fades out whether or not it is covered, and once it reaches
                // Dead it cannot come back.
                sceneState = SceneState.TransitioningDown;

                bool transitionComplete = transitionOut(secondsElapsed);
                if (transitionComplete)
                    sceneState = SceneState.Dead;
            }
            else
            {
                // A covered scene fades out to Hidden, and it fades back in from its current alpha
                // once it is uncovered.
                if (coveredByAnotherScene)
                {
                    bool transitionComplete = transitionOut(secondsElapsed);

                    if (transitionComplete)
                        sceneState = SceneState.Hidden;
                    else
                        sceneState = SceneState.TransitioningDown;
                }
                else
                {
                    bool transitionComplete = transitionUp(secondsElapsed);
                    if (transitionComplete)
                        sceneState = SceneState.Active;
                    else
                        sceneState = SceneState.TransitioningUp;
                }
            }
        }

        /// <summary>
        /// handle the input logic for the current scene
        /// </summary>
        /// <param name="gameTime">the elapsed game time</param>
        public virtual void HandleInput(GameTime gameTime) { }

        /// <summary>
        /// handle the update logic for controllers
        /// </summary>
        /// <param name="gameTime">the elapsed game time</param>
        public virtual void HandleUpdate(GameTime gameTime) { }

        /// <summary>
        /// draws to the screen
        /// </summary>
        /// <param name="gameTime">the elapsed game time</param>
        public virtual void Draw(GameTime gameTime) { }

        /// <summary>
        /// exit the current scene
        /// </summary>
        public void ExitScene()
        {
            // With no fade-out time the scene dies at once instead of waiting for another update
            // to run the transition.
            if (transitionDownTime == TimeSpan.Zero)
                sceneState = SceneState.Dead;
            else
                isExiting = true;
        }

        /// <summary>
        /// transition in the current scene
        /// </summary>
        /// <param name="deltaTime">the elapsed game time in seconds</param>
        private bool transitionUp(double deltaTime)
        {
            float transitionIncrement;

            // The step is a fraction of the whole fade, so 0.5s of elapsed time against a 2s up
            // time adds 0.25. A zero time would divide by zero, so it finishes in one step
            // instead.
            if (transitionUpTime != TimeSpan.Zero)
                transitionIncrement = (float)(deltaTime / transitionUpTime.TotalSeconds);
            else
                transitionIncrement = (float)1;

            transitionPercent += transitionIncrement;

            // The value is clamped so an overshoot such as 0.9 + 0.25 cannot push the alpha above
            // 1.
            if (transitionPercent >= 1)
            {
                transitionPercent = 1;
                return true;
            }

            return false;
        }

        /// <summary>
        /// transition out the current scene
        /// </summary>
        /// <param name="deltaTime">the elapsed game time in seconds</param>
        private bool transitionOut(double deltaTime)
        {
            float transitionIncrement;

            // Same scaling as the fade-in, using the down time; a zero time empties the alpha in
            // one step.
            if (transitionDownTime != TimeSpan.Zero)
                transitionIncrement = (float)(deltaTime / transitionDownTime.TotalSeconds);
            else
                transitionIncrement = (float)1;

            transitionPercent -= transitionIncrement;

            // The value is clamped so a large frame time cannot leave a negative alpha.
            if (transitionPercent <= 0)
            {
                transitionPercent = 0;
                return true;
            }

            return false;
        }

        public SceneState SceneState
        {
            get { return sceneState; }
        }

        public Player ControllingPlayer
        {
            get { return controllingPlayer; }
        }

        public SceneManager SceneManager
        {
            get { return sceneManager; }
        }

        public float SceneAlpha
        {
            get { return transitionPercent; }
        }

        public bool IsActive
        {
            // A scene that is still fading in already takes input, but one fading out or hidden
            // does not.
            get { return hasFocus && (sceneState == SceneState.Active || sceneState == SceneState.TransitioningUp); }
        }
    }
}
