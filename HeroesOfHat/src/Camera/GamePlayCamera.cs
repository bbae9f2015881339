/*
 * Drives the gameplay camera by swapping the SetCamera delegate between two per-frame movement
 * routines. One eases toward the average position of the living heroes, or toward the last
 * checkpoint when none live; the other zooms in on the scene's winner. Setting State picks the
 * routine. Each routine moves LocationToWatch and cameraPosition by only a fraction of the
 * remaining gap per call, so it has to run every frame with that frame's GameTime. The aspect
 * ratio is read once at construction and reused whenever the combat routine rebuilds the
 * projection.
 */
#region Using Statements
using HeroesOfHat.Entity.Characters;
using HeroesOfHat.Scenes;
using HeroesOfHat.Utility;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
#endregion

namespace HeroesOfHat.Camera
{
    public class GamePlayCamera : CameraBase
    {
        public delegate void CameraMovementDelegate(GraphicsDevice device, GameTime gameTime);
        /// <summary>
        /// Holds whichever movement routine the State setter last chose; it starts as
        /// defaultCameraMovement.
        /// </summary>
        public CameraMovementDelegate SetCamera;

        private GamePlayScene gamePlayScene;
        private CameraState cameraState;
        private float aspectRatio;
        private float zoomLevel;

        /// <summary>
        /// Scales the per-frame easing: in a 60 fps frame of about 0.0167 s the look-at point
        /// closes about 17% of its gap, and the camera position closes half that.
        /// </summary>
        private static readonly float CAMERA_SPEED = 10f;
        // The speed of the camera's reaching of its target

        /// <summary>
        /// Creates a camera that tracks the living heroes
        /// </summary>
        /// <param name="graphics"></param>
        /// <param name="gamePlayScene"></param>
        public GamePlayCamera(GraphicsDevice graphics, GamePlayScene gamePlayScene) : base(graphics)
        {
            // Make the references
            this.gamePlayScene = gamePlayScene;

            // Set up defaults
            cameraState = CameraState.Default;
            this.SetCamera = defaultCameraMovement;
            // Captured once, so a later viewport change is not reflected in the combat projection.
            this.aspectRatio = this.gamePlayScene.SceneManager.GraphicsDevice.Viewport.AspectRatio;
            // A value of 1 means the full PiOver4 field of view in combatMovement.
            this.zoomLevel = 1f;
        }
        
        private void defaultCameraMovement(GraphicsDevice device, GameTime gameTime)
        {
            List<Hero> heroes = gamePlayScene.Heroes;
            Vector3 averageLocation = Vector3.Zero;
            // Both variables count living heroes: the integer decides the no-survivor case, and
            // the float divides the summed positions.
            uint livingCheckSum = 0;
            float livingCounter = 0f;

            foreach (Hero hero in heroes)
            {
                if (hero.State != CharacterExclusiveState.Dead)
                {
                    averageLocation += hero.Position;
                    livingCheckSum += 1;
                    livingCounter += 1f;
                }
            }

            // With no hero alive the camera falls back to the checkpoint, without the 3-unit lift
            // used for survivors.
            if (livingCheckSum == 0)
            {
                averageLocation = gamePlayScene.WorldManager.LastCheckPoint.Position;
            }
            else
            {
                averageLocation /= livingCounter;
                // Example: survivors at (0,0,0) and (4,2,0) average to (2,1,0), which is raised to
                // (2,4,0) as the look-at goal.
                averageLocation.Y += 3f;
            }

            LocationToWatch += (averageLocation - cameraTarget) * (float)gameTime.ElapsedGameTime.TotalSeconds * CAMERA_SPEED;
            // The height offset and fixed depth apply only to the camera's own position, after the
            // look-at point has already been updated from the unshifted average.
            averageLocation.Y += HoHConstants.CameraConstants.LINEAR_HEIGHT_OFFSET;
            averageLocation.Z = HoHConstants.CameraConstants.LINEAR_DEPTH_OFFSET;
            cameraPosition += (averageLocation - cameraPosition) * (float)gameTime.ElapsedGameTime.TotalSeconds * CAMERA_SPEED * 0.5f;
        }

        private void combatMovement(GraphicsDevice device, GameTime gameTime)
        {
            Vector3 midPointLocation = gamePlayScene.winner.Position;
            // Zoom falls by one unit per second, so from 1 it reaches about 0.5 in half a second,
            // and the last step can end just below 0.5.
            if (zoomLevel > .5f)
                zoomLevel -= (float)gameTime.ElapsedGameTime.TotalSeconds;
            
            LocationToWatch += (midPointLocation - cameraTarget) * (float)gameTime.ElapsedGameTime.TotalSeconds * CAMERA_SPEED;

            // At zoom 0.5 the field of view is PiOver4 * 0.5, a 22.5 degree view; the near and far
            // planes stay at 1 and 1000.
            projectionMatrix = Matrix.CreatePerspectiveFieldOfView(MathHelper.PiOver4 * zoomLevel, aspectRatio, 1f, 1000f);
            // Move the camera towards the target location
            this.cameraPosition += (new Vector3(LocationToWatch.X, 
                                                LocationToWatch.Y + HoHConstants.CameraConstants.LINEAR_HEIGHT_OFFSET, 
                                                HoHConstants.CameraConstants.LINEAR_DEPTH_OFFSET) 
                                    - cameraPosition) * (float)gameTime.ElapsedGameTime.TotalSeconds * CAMERA_SPEED * 0.5f;

        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
        }

        #region Accessor Methods
        /// <summary>
        /// Write-only: Finish selects combatMovement, and every other value, including Default,
        /// selects defaultCameraMovement. Neither path resets zoomLevel or projectionMatrix.
        /// </summary>
        public CameraState State
        {
            set
            {
                switch (value)
                {
                    case CameraState.Finish:
                        cameraState = value;
                        SetCamera = combatMovement;
                        break;
                    case CameraState.Default:
                    default:
                        cameraState = value;
                        SetCamera = defaultCameraMovement;
                        break;
                }
            }
        }
        #endregion
    }
}
