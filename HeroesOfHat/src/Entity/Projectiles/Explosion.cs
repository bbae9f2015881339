/*
 * A spinning, growing, fading blast effect built on Projectile. Init restores the starting color
 * and opacity, so each Init restarts the fade. Update turns and grows the mesh, and Draw lowers
 * opacity and shifts the color as it renders.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace HeroesOfHat.Entity.Projectiles
{
    class Explosion : Projectile
    {
        public static readonly float EXPLOSION_LIFETIME = 0.5f;

        /// <summary>
        /// Starts yellow; Draw lowers its green channel over time.
        /// </summary>
        private Vector3 fade_color = Color.Yellow.ToVector3();
        private float alpha = 1;

        public Explosion() : base()
        {
        }

        public override void Init(WorldEntity newOwner)
        {
            base.Init(newOwner);
            physicsGroup = PhysicsGroup.Trigger;
            ethereal = false;
            alpha = 1;
            fade_color = Color.Yellow.ToVector3();
        }

        public override void Update(GameTime gameTime)
        {
            // Turns at 20 radians per second about Y, scaled by frame time.
            Rotation = Quaternion.CreateFromAxisAngle(Vector3.UnitY, 20.0f * (float)gameTime.ElapsedGameTime.TotalSeconds) * Rotation;
            float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;
            // The growth factor is elapsed × 75 per frame. At 60 fps that is about 1.25, so a Y
            // scale starting at 1 passes 4.5 after seven frames (1.25^7 ≈ 4.77) and then stops
            // changing.
            if (Scale.Y < 4.5f)
            {
                Scale = new Vector3(Scale.X * (elapsed * 75.0f),
                    Scale.Y * (elapsed * 75.0f),
                    Scale.Z * (elapsed * 75.0f));
            }
            base.Update(gameTime);
        }

        public override void Draw(ref Matrix viewMatrix, ref Matrix projectionMatrix, GameTime gameTime)
        {
            BlendState old_blend = WorldManager.level.SceneManager.GraphicsDevice.BlendState;
            WorldManager.level.SceneManager.GraphicsDevice.BlendState = BlendState.NonPremultiplied;
            // The fade advances in Draw, so it follows drawn frames. Alpha falls by 1 per second
            // and green by 2 per second, moving yellow toward red.
            alpha -= (float)gameTime.ElapsedGameTime.TotalSeconds;
            fade_color.Y -= ((float)gameTime.ElapsedGameTime.TotalSeconds * 2.0f);
            if (!ethereal)
            {
                foreach (BasicEffect effect in drawMesh.Effects)
                {
                    effect.EnableDefaultLighting();
                    effect.Alpha = alpha;
                    // Diffuse is divided by alpha, so the color brightens as opacity drops.
                    effect.DiffuseColor = fade_color / effect.Alpha;
                    effect.AmbientLightColor = new Vector3(0.33f, 0.33f, 0.33f);
                    effect.World = Transform;
                    effect.View = viewMatrix;
                    effect.Projection = projectionMatrix;
                }
                drawMesh.Draw();
            }
            // Restores the caller's blend state so the non-premultiplied mode does not carry over.
            WorldManager.level.SceneManager.GraphicsDevice.BlendState = old_blend;
        }
    }
}
