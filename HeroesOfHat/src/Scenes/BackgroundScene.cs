/*
 * Builds and animates the 3D backdrop behind the game menu: menu models and signs, a hero lying
 * idle, a dragon flying back and forth, and an idling bear. LoadContent fills the models list in a
 * fixed order, with the five signs first at the indices of the sign constants and the background
 * models after them. Draw and AnimateMenuEntry both depend on that order. Each SceneUpdate
 * advances every model and controller, moves the dragon, keeps the flames looping, and reads the
 * camera position to play the book clip once, switch the fireplace sound and raise the
 * level-select flag. Menu code moves the camera through the entry methods at the end and polls
 * isBookFinished.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using XNAnimation;
using XNAnimation.Controllers;
using XNAnimation.Effects;

using HeroesOfHat.Entity;
using HeroesOfHat.Camera;
using HeroesOfHat.Entity.Characters;
using HeroesOfHat.Entity.Characters.Enemies;
using HeroesOfHat.Audio;
using HeroesOfHat.Utility;
using static HeroesOfHat.Utility.HoHConstants;
using HeroesOfHat.Levels;
using HeroesOfHat.StateManagement;
using HeroesOfHat.Scenes.Menu;

namespace HeroesOfHat.Scenes
{
    /// <summary>
    /// background scene to create the game menu's background
    /// </summary>
    public class BackgroundScene : Scene
    {
        // indices of the sign models
        private const int PLAY_SIGN = 0;
        /// <summary>
        /// Each sign index must match the order signs are added to models in LoadContent, because
        /// Draw treats every index after CREDITS_SIGN as a background model.
        /// </summary>
        private const int OPTIONS_SIGN = 1;
        private const int BUYNOW_SIGN = 2;
        private const int EXTRAS_SIGN = 3;
        private const int CREDITS_SIGN = 4;

        private Vector3 bookTransform = new Vector3(4.5f, 2.7f, -1.4f);
        private Vector3 heroTransform = new Vector3(1.8f, 2.2f, 0f);
        /// <summary>
        /// Only the dragon's starting point; SceneUpdate changes its X every update.
        /// </summary>
        private Vector3 dragonTransform = new Vector3(95f, 30f, 70f);
        private Vector3 bearTransform = new Vector3(18f, 23f, 100f);

        /// <summary>
        /// Signs sit at 0 to 4 and background models follow. Flames and book are also held in their
        /// own fields so SceneUpdate can check IsPlaying on them.
        /// </summary>
        private List<MenuModel> models;
        private MenuModel flames;
        private MenuModel book;

        // bool to show the level select scene
        private bool showLevelSelect;

        // bool to play the book close animation once
        private bool playBookOnce;

        /// <summary>
        /// SceneUpdate compares its Position against the level-select position and the fireplace
        /// range, so moving the camera drives the book, the sound and the level-select flag.
        /// </summary>
        public MenuCamera camera;

        // animated transitions
        private float dragonSpeed = 0.18f;
        /// <summary>
        /// Sign of the dragon's X step. It starts at -1, so the dragon first flies toward -X. From
        /// X = 95 at 0.18 per update it reaches -105 after 1112 updates, because the step is not
        /// scaled by elapsed time.
        /// </summary>
        private int dir = -1;

        // 3D animation controllers
        private HeroAnimationController hac;
        /// <summary>
        /// The dragon and bear controllers are created in LoadContent, so SceneUpdate and Draw need
        /// LoadContent to have run first.
        /// </summary>
        private DragonAnimationController dragonController;
        private BumbleBearAnimationController bearController;

        /// <summary>
        /// The scene has no controlling player (null). It takes the first hero controller from the
        /// scene manager's list, so that list must not be empty, since ElementAt throws on an empty
        /// sequence.
        /// </summary>
        public BackgroundScene(SceneManager sceneManager)
            : base(sceneManager, null)
        {
            showLevelSelect = false;
            playBookOnce = false;
            // Scene uses these durations to fade SceneAlpha in and out, and ExitScene uses the
            // down time to choose between fading out and dying at once.
            transitionUpTime = SceneConstants.DEFAULT_TRANSITION_TIME;
            transitionDownTime = SceneConstants.DEFAULT_TRANSITION_TIME;

            camera = new MenuCamera(sceneManager.GraphicsDevice);
            models = new List<MenuModel>();
            hac = sceneManager.modelAnimationList.ElementAt(0);
        } // construtor

        public override void LoadContent()
        {
            // Called first, so any shared loading in the base runs before this scene's models are
            // built.
            base.LoadContent();

            // models
            MenuModel heroSign = new MenuModel(sceneManager, contentManager.Load<Model>("Models/Menu/Heroes_Sign"), Vector3.One, 0f, Vector3.Zero);
            MenuModel house = new MenuModel(sceneManager, contentManager.Load<Model>("Models/Menu/OuterHouse_After"), Vector3.One, 0f, Vector3.Zero);
            MenuModel foliage = new MenuModel(sceneManager, contentManager.Load<Model>("Models/Menu/Foliage"), Vector3.One, 0f, Vector3.Zero);
            MenuModel ropes = new MenuModel(sceneManager, contentManager.Load<Model>("Models/Menu/Ropes"), Vector3.One, 0f, Vector3.Zero);
            MenuModel innerHouse = new MenuModel(sceneManager, contentManager.Load<Model>("Models/Menu/InnerHouse_After"), Vector3.One, 0f, Vector3.Zero);
            flames = new MenuModel(sceneManager, contentManager.Load<Model>("Models/Menu/Flames"), Vector3.One, 0f, Vector3.Zero);
            // The book is the only menu model here given a non-zero offset (bookTransform).
            book = new MenuModel(sceneManager, contentManager.Load<Model>("Models/Menu/book"), Vector3.One, 0f, bookTransform);

            // dragon sign
            Dragon dragon = new Dragon(contentManager.Load<SkinnedModel>("Models/Enemy_Dragon"), Vector3.Zero, Quaternion.Identity, Vector3.Zero, null,contentManager);
            // ContentManager caches assets by name, so loading the same skinned model again for
            // the controller returns the cached asset.
            dragonController = new DragonAnimationController(dragon, contentManager.Load<SkinnedModel>("Models/Enemy_Dragon"), contentManager);

            // bear sign
            Enemy bear = new Enemy(contentManager.Load<SkinnedModel>("Models/Enemy_BumbleBear"), Vector3.Zero, Quaternion.Identity, Vector3.Zero, null);
            bearController = new BumbleBearAnimationController(bear, contentManager.Load<SkinnedModel>("Models/Enemy_BumbleBear"), contentManager);

            hac.crossFadeToClip(HeroAnimationState.LayIdle);
            hac.crossFadeToClip(HeroAnimationState.LayIdle);
            // Overwrites the hero's position and turns it by Pi (180 degrees) about the up axis
            // for the menu pose.
            hac.hero.Position = heroTransform;
            hac.hero.Rotation = Quaternion.CreateFromAxisAngle(Vector3.Up, MathHelper.Pi);

            dragonController.crossFadeToClip(DragonAnimationState.Fly);
            dragonController.enemy.Position = dragonTransform;
            // PiOver2 equals the 90 degree yaw SceneUpdate sets when the dragon heads toward -X,
            // so its starting facing matches its starting direction.
            dragonController.enemy.Rotation = Quaternion.CreateFromAxisAngle(Vector3.Up, MathHelper.PiOver2);

            bearController.crossFadeToClip(BumbleBearAnimationState.Idle);
            bearController.modelScale = 7f;
            // 1.75 × PiOver2 = 0.875 Pi, about 157.5 degrees of yaw.
            bearController.enemy.Rotation = Quaternion.CreateFromAxisAngle(Vector3.Up, MathHelper.PiOver2 * 1.75f);
            bearController.enemy.Position = bearTransform;

            // sign models
            MenuModel playSign = new MenuModel(sceneManager, contentManager.Load<Model>("Models/Menu/Play_Sign"), Vector3.One, 0f, Vector3.Zero);
            MenuModel optionsSign = new MenuModel(sceneManager, contentManager.Load<Model>("Models/Menu/Options_Sign"), Vector3.One, 0f, Vector3.Zero);
            MenuModel buySign = new MenuModel(sceneManager, contentManager.Load<Model>("Models/Menu/BuyNow_Sign"), Vector3.One, 0f, Vector3.Zero);
            MenuModel extrasSign = new MenuModel(sceneManager, contentManager.Load<Model>("Models/Menu/Extras_Sign"), Vector3.One, 0f, Vector3.Zero);
            MenuModel creditsSign = new MenuModel(sceneManager, contentManager.Load<Model>("Models/Menu/Credits_Sign"), Vector3.One, 0f, Vector3.Zero);

            // Insertion order defines the indices; the signs must be added first and in the order
            // of the sign constants.
            models.Add(playSign);
            models.Add(optionsSign);
            models.Add(buySign);
            models.Add(extrasSign);
            models.Add(creditsSign);
            // Everything from here on (index 5 and up) is drawn by the background loop in Draw.
            models.Add(heroSign); 
            models.Add(house);
            models.Add(foliage);
            models.Add(ropes);
            models.Add(innerHouse);
            models.Add(flames);
            models.Add(book);
        } // LoadContent

        public override void UnloadContent()
        {
            // SceneUpdate may have started the fireplace sound looping, so it is stopped before
            // unloading.
            AudioManager.StopSound(AudioManager.FIREPLACE);
            base.UnloadContent();
        } // unload content

        public override void SceneUpdate(GameTime gameTime, bool sceneHasFocus, bool coveredByAnotherScene)
        {
            // Refreshed every update so Draw and AnimateMenuEntry pick the BuyNow or Extras sign
            // from the current trial state.
            GameConstants.TRIAL_MODE = Guide.IsTrialMode;

            // Passes false for coveredByAnotherScene, so this backdrop keeps transitioning up and
            // staying active even when other scenes cover it.
            base.SceneUpdate(gameTime, sceneHasFocus, false);

            // update all models
            foreach (MenuModel mm in models)
                mm.UpdateModel(gameTime);

            hac.Update(gameTime);

            bearController.Update(gameTime);

            // Moves 0.18 units per update in the direction of dir.
            dragonController.enemy.Position = dragonController.enemy.Position + Vector3.UnitX * dragonSpeed * dir;

            // The turn checks run after the move and the bounds are inclusive, so the dragon can
            // overshoot a bound by less than one step before reversing. Example: at X = -105.1 it
            // turns to +X with a 270 degree yaw.
            if (dragonController.enemy.Position.X <= -105f)
            {
                dir = 1;
                dragonController.enemy.Rotation = Quaternion.CreateFromAxisAngle(Vector3.Up, MathHelper.ToRadians(270));
            }
            else if (dragonController.enemy.Position.X >= 110f)
            {
                dir = -1;
                dragonController.enemy.Rotation = Quaternion.CreateFromAxisAngle(Vector3.Up, MathHelper.ToRadians(90));
            }

            dragonController.Update(gameTime);

            // Restarting the clip whenever it stops keeps the flames looping.
            if (!flames.IsPlaying)
                flames.PlayClip();

            Vector3 LevelSelectPosition = CameraConstants.LEVEL_SELECT_CAMERA_POS;

            // play the page closing book animation
            if (camera.Position == LevelSelectPosition && !book.IsPlaying && !playBookOnce)
            {
                book.PlayClip();
                AudioManager.PlaySound(AudioManager.BOOK);
                playBookOnce = true;
            }

            // The sound plays while camera X is at most 6.5 and not exactly 0. For example, X = 3
            // plays it, while X = 0 or X = 10 stops it.
            if (camera.Position.X <= 6.5f && camera.Position.X != 0f)
                AudioManager.PlaySound(AudioManager.FIREPLACE, true);
            else
                AudioManager.StopSound(AudioManager.FIREPLACE);

            // show the level select scene once the camera has reached the book
            if (camera.Position == LevelSelectPosition && !book.IsPlaying && !showLevelSelect)
                showLevelSelect = true;
            else if (camera.Position != LevelSelectPosition && showLevelSelect)
                showLevelSelect = false;

            // The camera updates last, so the position checks above use the camera position from
            // the previous update.
            camera.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            Matrix view = camera.ViewMatrix;
            Matrix projection = camera.ProjectionMatrix;

            // The animated characters are drawn before the blend state is changed, so they use
            // whatever device state was already set.
            hac.Draw(view, projection, 0f);
            dragonController.Draw(view, projection, 1.5f);
            bearController.Draw(view, projection);

            // save the old states
            BlendState oldBlendState = sceneManager.GraphicsDevice.BlendState;
            // The old states are saved so they can be restored at the end, leaving the device as
            // it was for whatever draws next.
            DepthStencilState oldDepthStencilState = sceneManager.GraphicsDevice.DepthStencilState;

            // general blend state that doesn't leave artefacts in the background
            sceneManager.GraphicsDevice.BlendState = BlendState.NonPremultiplied;

            int i = 0;
            sceneManager.GraphicsDevice.BlendState = BlendState.NonPremultiplied;

            // draw each sign and animation on the sign
            models[PLAY_SIGN].Draw(view, projection, gameTime);
            models[OPTIONS_SIGN].Draw(view, projection, gameTime);

            // Only one of slots 2 and 3 is drawn, chosen by trial mode.
            if (GameConstants.TRIAL_MODE)
                models[BUYNOW_SIGN].Draw(view, projection, gameTime);
            else
                models[EXTRAS_SIGN].Draw(view, projection, gameTime);

            models[CREDITS_SIGN].Draw(view, projection, gameTime);

            // The pre-increment below starts the loop at index 5 (heroSign) and runs through the
            // last model (book).
            i = CREDITS_SIGN;

            // draw the rest of the background models
            while (++i < models.Count)
                models[i].Draw(view, projection, gameTime);

            // restore the old states
            sceneManager.GraphicsDevice.DepthStencilState = oldDepthStencilState;
            // Restoring these keeps the NonPremultiplied blend state from leaking into later
            // drawing.
            sceneManager.GraphicsDevice.BlendState = oldBlendState;
        } // draw

        /// <summary>
        /// initialize the camera with the position from the gameplay scene
        /// </summary>
        public void initCameraFromGameplay()
        {
            camera.initCameraFromGameplay();
        } // initCameraFromGameplay

        /// <summary>
        /// return the camera position
        /// </summary>
        /// <returns>the camera position</returns>
        public Vector3 getCameraPosition()
        {
            return camera.Position;
        } // getCameraPosition

        /// <summary>
        /// return a state dependent on the level select scene being shown or not
        /// </summary>
        /// <returns>shows the level select scene or not depending on the state of the camera</returns>
        public bool isBookFinished()
        {
            // True only while the level-select flag is set and the book clip is not playing.
            if (showLevelSelect && !book.IsPlaying)
                return true;
            else
                return false;
        } // isBookFinished

        /// <summary>
        /// Plays the clip of the sign named by a menu entry; unmatched strings do nothing. In trial
        /// mode "Extras" animates the BuyNow sign, because that is the sign drawn in slot 2.
        /// </summary>
        public void AnimateMenuEntry(String entry)
        {
            switch (entry)
            {
                case "Play":
                    models[PLAY_SIGN].PlayClip();
                    break;

                case "Options":
                    models[OPTIONS_SIGN].PlayClip();
                    break;

                case "Extras":
                    models[GameConstants.TRIAL_MODE ? BUYNOW_SIGN : EXTRAS_SIGN].PlayClip();
                    break;

                case "BuyNow":
                    models[BUYNOW_SIGN].PlayClip();
                    break;

                case "Credits":
                    models[CREDITS_SIGN].PlayClip();
                    break;
            } // switch
        } // AnimateMenuEntry

        // menu entries
        public void playMenuEntrySelected()
        {
            // Each of these methods starts a camera curve; camera.Update in SceneUpdate then moves
            // the camera along it.
            camera.initSelectPlayCurve();
        } // playMenuEntrySelect

        public void playStartScreenSelected()
        {
            camera.initStartScreenCurve();
        } // playStartScreenSelected

        public void settingsMenuEntrySelected()
        {
        } // settingsMenuEntrySelected

        public void settingsExitMenuEntrySelected()
        {
            // Uses the same curve as exitLevelScreenEntrySelected.
            camera.initLevelScreenExitCurve();
        }

        public void exitLevelScreenEntrySelected()
        {
            // exits the level screen and zooms out back to the main menu
            camera.initLevelScreenExitCurve();
        } // exitLevelScreenEntrySelected

        public void speedUpCamera()
        {
            camera.initSpeedUpPlayCurve();
        } // speedUpCamera

        public void speedUpCameraInHouse()
        {
            camera.initSpeedUpPlayCurveInHouse();
        } // speedUpCameraInHouse
    } // BackgroundScene
} // HeroesOfHat.Scenes
