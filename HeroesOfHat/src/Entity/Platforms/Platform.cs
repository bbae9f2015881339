/*
 * A level entity that draws its model, spins an optional Spinner sub-mesh and plays a short bounce
 * animation. Bounce stamps the current game time into bounceOffset. Draw then turns the seconds
 * since that stamp into a decaying wiggle about Z or a stretch along local Y, chosen by
 * bounceType. Update only advances the spinner angle, which turns faster while velocity is
 * nonzero. No bounce shows until Bounce has been called with a nonzero bounce vector.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using HeroesOfHat.Entity.Triggers;
using HeroesOfHat.Entity.Characters;
using HeroesOfHat.Levels;
using CustomModelAnimation;
using Microsoft.Xna.Framework.Audio;

namespace HeroesOfHat.Entity.Platforms
{
    /// <summary>
    /// A Platform is a WorldEntity that does not move in any way.
    /// Other Entities can collide with it.
    /// </summary>
    public class Platform : WorldEntity, ITriggerTarget
    {
        /// <summary>
        /// Used here only as an on/off switch: a zero vector disables both Bounce and the bounce
        /// drawing.
        /// </summary>
        public Vector3 bounce = Vector3.Zero;
        public BounceEffect bounceType;
        public PlatformType platformType;

        /// <summary>
        /// Total game seconds at the last Bounce call; while it is 0, Draw skips the bounce effect.
        /// </summary>
        public double bounceOffset = 0;

        /// <summary>
        /// The model mesh named Spinner, or null when the model has none; if several share that
        /// name, the last one found is kept.
        /// </summary>
        private ModelMesh spinner;
        /// <summary>
        /// Radians, kept between 0 and 2π by the modulo in Update.
        /// </summary>
        private float spinnerRotation;
        public Model spinnerModel;

        public Vector3 bouncePoint;

        public Platform(Model model, Vector3 position, Quaternion rotation, Vector3 scale, WorldManager engine)
            : base(model, position, rotation, scale, engine)
        {
            physicsGroup = PhysicsGroup.Platform;
            IsGrounded = true;

            if (this.model.Tag is ModelData)
            {
                RigidAnimationController controller = new RigidAnimationController(model);
                controller.animations["Bounce"] = new Vector3(1.0f, 30f, 1.0f);
            }

            foreach (var mesh in model.Meshes)
            {
                if (mesh.Name == "Spinner")
                {
                    spinner = mesh;
                    spinnerRotation = 0f;
                    spinnerModel = WorldManager.level.Content.Load<Model>("Models/Lilly_Spinner");
                }
            }
        }

        public override void Update(GameTime gameTime)
        {
            if (spinner != null)
            {
                if (velocity != Vector3.Zero)
                {
                    // Moving gives one full turn per second and idle a quarter turn per second; at
                    // 60 frames per second a moving step adds about 0.105 rad.
                    spinnerRotation = (float)((spinnerRotation + Math.PI * 2 * gameTime.ElapsedGameTime.TotalSeconds) % (Math.PI * 2));
                }
                else
                {
                    spinnerRotation = (float)((spinnerRotation + Math.PI / 2 * gameTime.ElapsedGameTime.TotalSeconds) % (Math.PI * 2));
                }
            }
        }

        public override void OnCollide(WorldEntity other, GameTime time)
        {
            
        }

        public void OnTriggerEnter(Trigger trig, WorldEntity cause, GameTime time)
        {

        }

        public void OnTriggerExit(Trigger trig, WorldEntity cause, GameTime time)
        {
            
        }

        public override void Draw(ref Matrix viewMatrix, ref Matrix projectionMatrix, GameTime gameTime)
        {
            Matrix transform = Transform;
            // Seconds since the bounce, times 15. Both effects use sin(x)/x, which is 1 at x = 0
            // and then decays while oscillating; it is taken as 1 when x is exactly 0 so nothing
            // is divided by zero.
            double bounceDT = (gameTime.TotalGameTime.TotalSeconds - bounceOffset) * 15;
            if (bounce != Vector3.Zero && bounceOffset > 0)
            {
                switch (bounceType)
                {
                    case BounceEffect.Wiggle:
                        transform = Matrix.CreateScale(Scale) * Matrix.CreateFromQuaternion(Rotation);
                        // The extra Z rotation comes after scale and rotation but before
                        // translation, so the wiggle pivots about the model origin. For example,
                        // 0.1 s after a bounce x = 1.5 and the tilt is 0.8 × 0.665 ≈ 0.53 rad.
                        transform = transform * Matrix.CreateRotationZ((float)(0.8 * (bounceDT == 0 ? 1 : Math.Sin(bounceDT) / bounceDT)));
                        transform.Translation = Position;                   
                        break;
                    case BounceEffect.Squish:
                        bounceDT = (gameTime.TotalGameTime.TotalSeconds - bounceOffset) * 15;
                        // The Y scale factor is 1 + 1.2 × sin(x)/x: 2.2 at the moment of the
                        // bounce, and back to 1 at x = π, about 0.21 s later.
                        transform = Matrix.CreateScale(Scale * new Vector3(1, 1 + (float)(1.2f * (bounceDT == 0 ? 1 : Math.Sin(bounceDT) / bounceDT)), 1));
                        transform = transform * Matrix.CreateFromQuaternion(Rotation);
                        transform.Translation = Position;             
                        break;
                    default:
                        break;
                }
            }

            if (drawMesh != null)
            {
                for (int i = 0; i < drawMesh.Effects.Count; i++)
                {
                    // The explicit cast throws if the mesh uses any effect other than BasicEffect.
                    BasicEffect basicEffect = (BasicEffect)drawMesh.Effects[i];

                    basicEffect.EnableDefaultLighting();
                    basicEffect.AmbientLightColor = new Vector3(0.33f, 0.33f, 0.33f);
                    // setup matrices

                    

                    basicEffect.World = transform; // transform significantly affects normals... make sure it is as intended
                    basicEffect.View = viewMatrix;
                    basicEffect.Projection = projectionMatrix;
                }

                drawMesh.Draw();
            }

            if (spinner != null)
            {
                foreach (BasicEffect effect in spinner.Effects)
                {
                    effect.EnableDefaultLighting();
                    effect.AmbientLightColor = new Vector3(0.33f, 0.33f, 0.33f);
                    // The spinner turns about its own Y axis first, then takes the same transform
                    // as the platform, bounce included.
                    effect.World = Matrix.CreateRotationY(spinnerRotation) * transform;
                    effect.View = viewMatrix;
                    effect.Projection = projectionMatrix;
                }

                spinner.Draw();
            }
        }

        internal void Bounce(GameTime gameTime)
        {
            // Calling this again restarts the animation from the current time.
            if (bounce != Vector3.Zero)
            {
                bounceOffset = gameTime.TotalGameTime.TotalSeconds;
            }
        }
    }
}
