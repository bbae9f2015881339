/*
 * Base class for objects placed in a level. It keeps a scale-rotation-translation matrix, a
 * physics group, a velocity and an axis-aligned collision box. Setting Model picks the Collision
 * and DrawMesh meshes and reads the model-space box from the model's Tag, loading a cube when the
 * model is null. Scale and Rotation rebuild the matrix without translation, which re-derives a box
 * around the origin, and Position then shifts that box into AABB.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using HeroesOfHat.Levels;
using HeroesOfHat.Entity.Triggers;
using HeroesOfHat.Entity.Characters;
using HeroesOfHat.Entity.Characters.Enemies;
using HeroesOfHat.Entity.Characters.Enemies.ScriptedEnemies;
using HeroesOfHat.StatusEffects;

namespace HeroesOfHat.Entity
{
    public abstract class WorldEntity
    {
        /// <summary>
        /// Subclass constructors may replace this, as Platform does.
        /// </summary>
        public PhysicsGroup physicsGroup = PhysicsGroup.Fixed;
        public Vector3 velocity = Vector3.Zero;

        public HeroesOfHat.StatusEffects.StatusEffectModule StatusEffects;

        public abstract void OnCollide(WorldEntity other, GameTime time); // all entities collide

        public abstract void Draw(ref Matrix viewMatrix, ref Matrix projectionMatrix, GameTime gameTime);

        public Model model;

        protected ModelMesh drawMesh; // mesh for drawing the model
        public ModelMesh collisionMesh; // mesh for collision testing

        /// <summary>
        /// Model-space collision box read from the model's Tag; it keeps its previous value if no
        /// mesh is named Collision.
        /// </summary>
        public BoundingBox originalBB;

        /// <summary>
        /// The corners of originalBB put through scale and rotation only, so this box sits around
        /// the origin.
        /// </summary>
        private BoundingBox centeredBB;
        private BoundingBox translatedBB;

        private Quaternion rotation;
        private Vector3 scale;
        /// <summary>
        /// Z, Y and X extents of the AABB, computed only in the Model setter, so later Scale or
        /// Rotation changes do not update them.
        /// </summary>
        private float length, width, height;
        private Matrix transformation;

        public bool IsGrounded = false;

        public WorldManager WorldManager;

        public uint LastIterated = 0;
        public bool IsDead = false;
        public bool cullMe = false;

        public BoundingBox AABB { get { return translatedBB; } }


        public WorldEntity(Model mod, WorldManager engine) : this(mod, Vector3.Zero, Quaternion.Identity, Vector3.One, engine) { }
        public WorldEntity(Model mod, Vector3 pos, Quaternion rot, Vector3 scl, WorldManager engine) : this()
        {
            WorldManager = engine;
            rot.Normalize();
            scale = scl;
            rotation = rot;
            // Model must come before Position: the Model setter rebuilds the matrix through Scale,
            // and Position then places both the matrix and the box at pos.
            Model = mod;
            Position = pos;
        }

        public WorldEntity()
        {
            StatusEffects = new StatusEffectModule(this);
        }

        /// <summary>
        /// Update thy self!
        /// </summary>
        /// <param name="gameTime"></param>
        public virtual void Update(GameTime gameTime)
        {
            
        }

        public virtual Vector3 CollisionPoint
        {
            get
            {
                // The bottom-centre point of the entity; for example, Position (2, 5, 0) with AABB
                // Min.Y 4 gives (2, 4, 0).
                Vector3 hold = this.Position;
                hold.Y = this.AABB.Min.Y;

                return hold;
            }
        }

        /// <summary>
        /// Returns the rotation that turns direction source onto destination, with both expected as
        /// unit vectors since the dot product is compared with ±1. For example, (1,0,0) to (0,1,0)
        /// gives dot 0, angle π/2 and axis (0,0,1): a quarter turn about +Z.
        /// </summary>
        public static Quaternion GetProjectileRotation(Vector3 source, Vector3 destination)
        {
            float dot = Vector3.Dot(source, destination);

            // vectors on same line (inverse)
            if (Math.Abs(dot + 1.0f) < 0.000001f)
            {
                // Opposite directions have no unique cross-product axis, so a half turn about
                // Forward is returned.
                return Quaternion.CreateFromAxisAngle(Vector3.Forward, MathHelper.Pi);
            }

            // vectors are the same line
            if (Math.Abs(dot - 1.0f) < 0.000001f)
            {
                return Quaternion.Identity;
            }

            // calculate rotation axis and angle
            float angle = (float)Math.Acos(dot);
            Vector3 axis = Vector3.Cross(source, destination);
            axis.Normalize();

            return Quaternion.CreateFromAxisAngle(axis, angle);
        }

        public Model Model
        {
            get { return model; }
            set
            {
                model = value;
                // With no WorldManager, the mesh lookup is skipped and originalBB is left
                // unchanged.
                if (WorldManager != null)
                {                    
                    if (model != null)
                    {
                        foreach (var mesh in model.Meshes)
                        {
                            if (mesh.Name == "Collision")
                            {
                                // Requires the Tag to be a string-keyed dictionary holding a
                                // BoundingBox under "BoundingBox", or the casts throw.
                                originalBB = (BoundingBox)((Dictionary<string, object>)model.Tag)["BoundingBox"];
                                collisionMesh = mesh;
                                if (this is Ballista)
                                {
                                    // Widens the box by 0.3 on each X side and 0.1 on each Z side,
                                    // and raises its bottom by 0.15; for example, X [-1, 1]
                                    // becomes [-1.3, 1.3].
                                    originalBB.Min.X -= 0.3f;
                                    originalBB.Max.X += 0.3f;
                                    originalBB.Min.Z -= 0.1f;
                                    originalBB.Max.Z += 0.1f;
                                    originalBB.Min.Y += 0.15f;
                                }
                            }
                            else if (mesh.Name == "DrawMesh")
                            {
                                drawMesh = mesh;
                            }
                        }
                    }
                    else
                    {
                        // Replaces the null model with a cube, so the meshes and box below come
                        // from that cube.
                        model = WorldManager.level.Content.Load<Model>("Models/companion_unit_cube");

                        foreach (var mesh in model.Meshes)
                        {
                            if (mesh.Name == "Collision")
                            {
                                originalBB = (BoundingBox)((Dictionary<string, object>)model.Tag)["BoundingBox"];

                                if (this is Hero || this is BombThrower)
                                {
                                    // Both bounds move together, so the box is lifted by 0.5
                                    // without changing its height; Dragon's box is lifted by 0.85
                                    // the same way.
                                    originalBB.Max.Y += .5f;
                                    originalBB.Min.Y += .5f;
                                }

                                if (this is Dragon)
                                {
                                    originalBB.Min.Y += .85f;
                                    originalBB.Max.Y += .85f;
                                }

                                collisionMesh = mesh;
                            }
                            else if (mesh.Name == "DrawMesh")
                            {
                                drawMesh = mesh;
                            }
                        }
                    }
                }

                // Reassigning the same scale rebuilds the matrix and box from the new originalBB,
                // so originalBB has to be set before this.
                Scale = scale;

                // Width is the Z extent and length the X extent; for example, an AABB X range of
                // [-1, 1] gives Length 2.
                width = this.AABB.Max.Z - this.AABB.Min.Z;
                height = this.AABB.Max.Y - this.AABB.Min.Y;
                length = this.AABB.Max.X - this.AABB.Min.X;
            }
        }

        public Vector3 Position
        {
            get { return this.transformation.Translation; }
            set
            {
                transformation.Translation = value;
                translatedBB.Min = centeredBB.Min + value;
                translatedBB.Max = centeredBB.Max + value;
            }
        }

        public Quaternion Rotation
        {
            set
            {
                this.rotation = value;
                this.rotation.Normalize();

                // Rebuilding from scale and rotation leaves zero translation, so the position is
                // saved and put back; without this the entity would jump to the origin.
                Vector3 pos = this.Position;

                this.Transform = Matrix.CreateScale(scale) * Matrix.CreateFromQuaternion(rotation);

                this.Position = pos;
            }
            get {
                return rotation;
            }
        }

        public Vector3 Scale
        {
            get { return scale; }
            set
            {
                this.scale = value;

                Vector3 pos = this.Position;
                
                this.Transform = Matrix.CreateScale(scale) * Matrix.CreateFromQuaternion(rotation);

                this.Position = pos;
            }
        }

        public Matrix Transform
        {
            get { return transformation; }
            private set
            {
                transformation = value;
                // The eight transformed corners are enclosed again by an axis-aligned box, which
                // grows under rotation: a cube of half-size 0.5 turned 45° about Y spans about
                // ±0.71 in X and Z. translatedBB is not refreshed here, so callers set Position
                // afterwards.
                centeredBB = BoundingBox.CreateFromPoints(originalBB.GetCorners().Select(c => Vector3.Transform(c, transformation)));
            }
        }

        public float Length { get { return length; } }
        public float Width { get { return width; } }
        public float Height { get { return height; } }
    }
}
