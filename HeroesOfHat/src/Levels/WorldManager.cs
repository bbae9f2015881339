/*
 * Splits the level bounds into a grid of cubes, each listing the entities and terrain triangles
 * overlapping it, and simulates and draws only cubes near the camera and heroes. Entities join
 * through AddEntity and change cells through moveEntity; RemoveEntity only flags them, and the
 * next Update pass over their cube drops them. Update respawns heroes, advances one projectile
 * pool, applies gravity and drag, and resolves platform, fixed and terrain contacts by ray casts
 * that fill a shared Triangle. Update and Draw each bump iterationNumber, and the LastIterated
 * stamp limits an entity spanning several cubes to one visit per pass.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using HeroesOfHat.Entity;
using System;
using System.Collections.Generic;
using Triangle;
using HeroesOfHat.Entity.Projectiles;
using HeroesOfHat.Entity.Characters;
using XNAnimation;
using Microsoft.Xna.Framework.Content;
using HeroesOfHat.StateManagement;

using HeroesOfHat.Scenes;
using System.Linq;

using HeroesOfHat.Entity.Triggers;

using HeroesOfHat.Entity.Scenery;
using HeroesOfHat.Entity.Platforms;
using Microsoft.Xna.Framework.Input;
using HeroesOfHat.Entity.Projectiles.Hero_Specific;

using HeroesOfHat.UI;
using HeroesOfHat.Audio;
using static HeroesOfHat.Utility.HoHConstants;

namespace HeroesOfHat.Levels
{
    public class WorldManager
    {
        public BoundingBox worldBoundaries;

        // Dimensions of the world levels
        private float levelWidthX, levelLengthZ, levelHeightY;
        /// <summary>
        /// Same edge length on all three axes, built from the single float given to the
        /// constructor; convertToIndices divides by each component.
        /// </summary>
        private Vector3 cubeDimensions; // the width/height/depth of each cube
        // Count of cubes in each dimension
        private int xCubes;
        private int yCubes;
        private int zCubes;
        public GamePlayScene level;
        public bool FogEnabled;
        public Vector3 FogColor;
        public float FogStart;
        public float FogEnd;
        /// <summary>
        /// Set by AddTerrain and used there to bring the collision triangles into world space.
        /// </summary>
        public Matrix terrainTransform; // Terrain model transform matrix

        // Arrary of Cubes containing the all WorldEntities
        private Cube[,,] cubeMap;

        // List cube parameters
        private List <Cube> worldCubesOne;
        /// <summary>
        /// Reused scratch lists: getCubes appends to whichever list it is given, so each user
        /// clears it afterwards. addCubes serves AddEntity and AddTerrain, moveCubesOne serves
        /// RemoveCollectable and moveEntity's old cells, and moveCubesTwo serves moveEntity's new
        /// cells.
        /// </summary>
        private List <Cube> addCubes;
        private List <Cube> moveCubesOne;
        private List <Cube> moveCubesTwo;

        /// <summary>
        /// Each ray cast fills this with the triangle it hit; the collision tests read its normal
        /// and zero vertex right after the cast, so its contents hold only until the next cast.
        /// </summary>
        private Triangle.Triangle t; // Triangle to be passed to collision test
        /// <summary>
        /// The collision triangles most recently read by AddTerrain, already transformed into world
        /// space.
        /// </summary>
        private Triangle.Triangle[] terrainTriangles;

        /// <summary>
        /// Incremented once by Update and once by Draw, so every pass has its own stamp to compare
        /// with each entity's LastIterated.
        /// </summary>
        public UInt32 iterationNumber;

        public CheckPoint StartingCheckpoint;
        public CheckPoint LastCheckPoint { get; set;} // The last checkpoint a hero passed through

        public SceneryEntity Skybox; // Global SkyBox

        /// <summary>
        /// Indices 0 to 7 hold an AABB's corners and 8 to 15 the same corners shifted by the sweep;
        /// every AABBSweepTest call shares this buffer.
        /// </summary>
        private Vector3[] BBcorners = new Vector3[16]; // container for BB max, min, and sweep max, min
        /// <summary>
        /// Walked by Restart to respawn each enemy at its StartingPosition; nothing in this class
        /// adds to it.
        /// </summary>
        public List<Enemy> enemies; // Enemies to be respawned

        /// <summary>
        /// Of these, only ArrowPool, FireballPool, SpikePool and BombPool are updated here, one per
        /// Update call in rotation.
        /// </summary>
        internal ProjectilePool ArrowPool, StingerPool, SpikePool,
            PlatformArrowPool, BombPool, JesterJumpBombPool, ExplosionPool, FireballPool, MeleeAttackPool;

        /// <summary>
        /// Builds every cube of the grid up front, so cell lookups never allocate; level.Content
        /// must already be usable for the model loads at the end.
        /// </summary>
        public WorldManager(GamePlayScene level, BoundingBox worldBoundaries, float cubeDimensions)
        {
            this.level = level;
            enemies = new List<Enemy>();
            this.worldBoundaries = worldBoundaries;
            this.worldCubesOne = new List<Cube>();
            this.moveCubesOne = new List<Cube>();
            this.moveCubesTwo = new List<Cube>();
            this.addCubes = new List<Cube>();
            this.t = new Triangle.Triangle();

            this.cubeDimensions = new Vector3(cubeDimensions);

            // Set world dimension parameters
            levelWidthX = worldBoundaries.Max.X - worldBoundaries.Min.X;
            levelLengthZ = worldBoundaries.Max.Z - worldBoundaries.Min.Z;
            levelHeightY = worldBoundaries.Max.Y - worldBoundaries.Min.Y;
            // Counts round up so the grid covers the whole box: a level 100 units wide with
            // 30-unit cubes gives ceil(3.33) = 4 cubes along X.
            xCubes = (int)Math.Ceiling(levelWidthX / cubeDimensions);
            zCubes = (int)Math.Ceiling(levelLengthZ / cubeDimensions);
            yCubes = (int)Math.Ceiling(levelHeightY / cubeDimensions);

            // Initialize pools
            ArrowPool = new ProjectilePool(typeof(Arrow), 50, this);
            StingerPool = new ProjectilePool(typeof(Stinger), 10, this);
            SpikePool = new ProjectilePool(typeof(Spike), 30, this);
            PlatformArrowPool = new ProjectilePool(typeof(PlatformArrow), 10, this);
            BombPool = new ProjectilePool(typeof(Bomb), 40, this);
            JesterJumpBombPool = new ProjectilePool(typeof(JesterJumpBomb), 5, this);
            ExplosionPool = new ProjectilePool(typeof(Explosion), 40, this);
            FireballPool = new ProjectilePool(typeof(Fireball), 20, this);
            MeleeAttackPool = new ProjectilePool(typeof(MeleeAttack), 10, this);

            // Initialize Cube Map dimensions. Indexed as [y][z][x]
            cubeMap = new Cube[yCubes, zCubes, xCubes];
            // Loops run y, then z, then x to match the [y, z, x] index order.
            for (int i = 0; i < yCubes; i++)
            {
                for (int j = 0; j < zCubes; j++)
                {
                    for (int k = 0; k < xCubes; k++)
                    {
                        Vector3 min = new Vector3(k, i, j);
                        min -= this.worldBoundaries.Min;
                        Vector3 max = min + this.cubeDimensions;
                        // Each cube records its own x, y and z indices, which getCubes reads back
                        // to walk an index range.
                        cubeMap[i, j, k] = new Cube(k, i, j, new BoundingBox(min, max));
                    }
                }
            }

            // preload models, to prevent lag when they are first created 
            Model temp;
            // ContentManager caches loaded assets, so later loads of these names get the cached
            // model.
            temp = this.level.Content.Load<Model>("Models/arrow");
            temp = this.level.Content.Load<Model>("Models/arrow_platform");
            temp = this.level.Content.Load<Model>("Models/RedBomb");
            temp = this.level.Content.Load<Model>("Models/fireball");
        }

        /// <summary>
        /// Maps a world position to grid indices by offsetting from the world minimum, dividing by
        /// the cube size and truncating; results out of range are clamped to the border cells, so
        /// positions outside the world still map to a cube. With Min.X = -10 and cubes of 5, X = 3
        /// gives 13 / 5 = 2.6, so x = 2; X = 40 gives 10, which clamps to xCubes - 1.
        /// </summary>
        public void convertToIndices(Vector3 pos, out int x, out int y, out int z)
        {
            x = (int)((pos.X - worldBoundaries.Min.X) / cubeDimensions.X);
            y = (int)((pos.Y - worldBoundaries.Min.Y) / cubeDimensions.Y);
            z = (int)((pos.Z - worldBoundaries.Min.Z) / cubeDimensions.Z);
            // Boundary Checks
            if (x >= xCubes)
            {
                x = xCubes - 1;
            }
            if (x < 0)
            {
                x = 0;
            }
            if (z >= zCubes)
            {
                z = zCubes - 1;
            }
            if (z < 0)
            {
                z = 0;
            }
            if (y >= yCubes)
            {
                y = yCubes - 1;
            }
            if (y < 0)
            {
                y = 0;
            }
        }

        public Cube getCube(Vector3 pos)
        {
            int i, j, k;
            // The out arguments come back as x, y, z, hence the [j, k, i] order matching the [y,
            // z, x] layout.
            convertToIndices(pos, out i, out j, out k);
            return cubeMap[j, k, i];
        }

        public List<Cube> getCubes(BoundingBox b, List<Cube> allocatedCubes)
        {
            return getCubes(b.Min, b.Max, allocatedCubes);
        }

        /// <summary>
        /// Appends every cube in the inclusive index range from the cube holding min to the cube
        /// holding max, without clearing or deduplicating, and returns the same list. A box whose
        /// corners fall in x cells 1 and 2, y cell 0 and z cells 0 and 1 adds 2 × 1 × 2 = 4 cubes.
        /// </summary>
        public List<Cube> getCubes(Vector3 min, Vector3 max, List<Cube> allocatedCubes)
        {
            List<Cube> cubes = allocatedCubes;
            Cube cubeMax = getCube(max);
            Cube cubeMin = getCube(min);

            for (int y = cubeMin.y; y <= cubeMax.y; ++y)
            {
                for (int z = cubeMin.z; z <= cubeMax.z; ++z)
                {
                    for (int x = cubeMin.x; x <= cubeMax.x; ++x)
                    {
                        cubes.Add(cubeMap[y, z, x]);
                    }
                }
            }
            return cubes;
        }

        /// <summary>
        /// Registers the entity in every cube its current AABB overlaps and clears its cull flag,
        /// so an entity flagged earlier can be added again.
        /// </summary>
        public void AddEntity(WorldEntity entity)
        {
            entity.cullMe = false; // reset cull

            // The local name shadows the field but refers to the same scratch list, which is
            // cleared right after.
            List<Cube> addCubes = getCubes(entity.AABB, this.addCubes);
            foreach (Cube c in addCubes)
            {
                c.containedEntities.Add(entity);
            }
            this.addCubes.Clear();
        }

        /// <summary>
        /// Only flags the entity; it stays in its cubes until an Update pass over each cube culls
        /// it, and in the meantime Draw skips it only if it is a projectile.
        /// </summary>
        public void RemoveEntity(WorldEntity entity)
        {
            entity.IsDead = entity.cullMe = true;
        }

        /// <summary>
        /// Flags the entity like RemoveEntity, but also drops it at once from the cubes its current
        /// AABB overlaps.
        /// </summary>
        public void RemoveCollectable(WorldEntity entity)
        {
            entity.IsDead = entity.cullMe = true;

            List<Cube> removeCubes = getCubes(entity.AABB, moveCubesOne);
            foreach (Cube c in removeCubes)
            {
                c.containedEntities.Remove(entity);
            }
            moveCubesOne.Clear();
        } 

        /// <summary>
        /// Stores the transform, then for each mesh named Collision reads the triangle array from
        /// the model's Tag and files every triangle into the cubes its world-space bounds touch.
        /// </summary>
        public void AddTerrain(Microsoft.Xna.Framework.Graphics.Model t, Matrix transform)
        {
            this.terrainTransform = transform;

            // find which cubes this terrain triangle will need to be added to.
            foreach (ModelMesh mesh in t.Meshes)
            {
                if (mesh.Name == "Collision")
                {
                    // The Tag must be a Dictionary<string, object> holding a Triangles entry, or
                    // the casts throw.
                    this.terrainTriangles = (Triangle.Triangle[])((Dictionary<string, object>)t.Tag)["Triangles"];

                    // Vertices are overwritten in place, so the triangles held in the model's Tag
                    // are left in world space.
                    foreach (Triangle.Triangle triangle in terrainTriangles)
                    {
                        // transform points into world coordinates correctly
                        triangle.zero = Vector3.Transform(triangle.zero, terrainTransform);
                        triangle.one = Vector3.Transform(triangle.one, terrainTransform);
                        triangle.two = Vector3.Transform(triangle.two, terrainTransform);

                        List<Vector3> triangleBBPoints = new List<Vector3>();
                        triangleBBPoints.Add(triangle.zero);
                        triangleBBPoints.Add(triangle.one);
                        triangleBBPoints.Add(triangle.two);

                        // A triangle can span several cubes; it is added to each cube its bounding
                        // box reaches.
                        BoundingBox tempBB = BoundingBox.CreateFromPoints(triangleBBPoints);
                        List<Cube> addCubes = getCubes(tempBB, this.addCubes);
                        foreach (Cube c in addCubes)
                        {
                            c.terrainTriangles.Add(triangle);
                        }
                        this.addCubes.Clear();
                    }
                }
            }
        }

        /// <summary>
        /// Treats each Position as its box centre and reports separation on X when the centre
        /// distance exceeds the sum of half-widths: centres 3 apart with widths 2 and 2 give 3 &gt;
        /// 1 + 1, so true.
        /// </summary>
        private bool SeparatingPlaneInX(WorldEntity A, WorldEntity B)
        {
            bool sepAxis = false;
            if (Math.Abs(A.Position.X - B.Position.X) > ((A.AABB.Max.X - A.AABB.Min.X) / 2) + ((B.AABB.Max.X - B.AABB.Min.X) / 2))
            {
                sepAxis = true;
            }
            return sepAxis;
        }

        /// <summary>
        /// Same half-width test as the X version, on the Y axis.
        /// </summary>
        private bool SeparatingPlaneInY(WorldEntity A, WorldEntity B)
        {
            bool sepAxis = false;
            if (Math.Abs(A.Position.Y - B.Position.Y) > ((A.AABB.Max.Y - A.AABB.Min.Y) / 2) + ((B.AABB.Max.Y - B.AABB.Min.Y) / 2))
            {
                sepAxis = true;
            }
            return sepAxis;
        }

        /// <summary>
        /// Same half-width test as the X version, on the Z axis.
        /// </summary>
        private bool SeparatingPlaneInZ(WorldEntity A, WorldEntity B)
        {
            bool sepAxis = false;
            if (Math.Abs(A.Position.Z - B.Position.Z) > ((A.AABB.Max.Z - A.AABB.Min.Z) / 2) + ((B.AABB.Max.Z - B.AABB.Min.Z) / 2))
            {
                sepAxis = true;
            }
            return sepAxis;
        }

        /* Tests if B's Sweep region collides with A's AABB */
        private bool AABBSweepTest(WorldEntity A, WorldEntity B, GameTime gameTime)
        {
            // Builds one box around B's AABB and its copy moved by this frame's relative
            // displacement, so a fast mover cannot skip past A between frames. B moving at 10
            // units/s toward a resting A over 0.016 s stretches the box by 0.16 units.
            BoundingBox BB = B.AABB;
            BB.GetCorners(BBcorners);

            Vector3 sweepVelocity = (B.velocity - A.velocity) * (float)gameTime.ElapsedGameTime.TotalSeconds;
            int i;
            for (i = 0; i < 8; ++i)
            {
                BBcorners[i + 8] = BBcorners[i] + sweepVelocity;
            }
            BoundingBox sweepBB = BoundingBox.CreateFromPoints(BBcorners);

            return sweepBB.Intersects(A.AABB);
        }

        /*Handles collision when B has a fixed physics group*/
        public bool FixedCollisionTest(WorldEntity A, WorldEntity B, GameTime gameTime)
        {
            // A is the fixed surface and B the mover. A ray is cast from B's collision point,
            // advanced by one frame of velocity, back along -velocity into A's model; a hit closer
            // than 0.3 counts as contact and leaves the struck triangle in t. Returns true on any
            // contact, whether or not B was repositioned.
            float collisionDistance;
            Vector3 botCollision = B.CollisionPoint;
            botCollision += B.velocity * (float)gameTime.ElapsedGameTime.TotalSeconds;
            float collidingHeight = botCollision.Y;
            Ray ray = new Ray(botCollision, -B.velocity);
            collisionDistance = RayIntersection.
                RayIntersectsModel(ray, A.model, A.Transform, t);
            // A NaN distance is treated as no hit.
            if (!float.IsNaN(collisionDistance) && collisionDistance < 0.3f)
            {
                // A normal with Y above 0.5 is treated as floor; anything steeper is treated as a
                // wall to slide off.
                if (t.normal.Y > 0.5f)
                {
                    // Solves the triangle's plane n · (p − zero) = 0 for Y at B's X and Z: a flat
                    // triangle with normal (0, 1, 0) and zero.Y = 2 gives Y = 2 for any X and Z.
                    botCollision.Y = (t.normal.Y * t.zero.Y -
                        t.normal.X * (botCollision.X - t.zero.X) - t.normal.Z * (botCollision.Z - t.zero.Z)) / t.normal.Y;
                    // B is lifted only when the surface lies above its predicted bottom; otherwise
                    // contact is still reported but B keeps its velocity.
                    if (botCollision.Y > collidingHeight)
                    {
                        // Adds the distance from B's AABB bottom to its Position, so the box
                        // rather than the origin rests on the surface.
                        botCollision.Y += B.Position.Y - B.AABB.Min.Y;
                        B.OnCollide(A, gameTime);
                        moveEntity(B, botCollision);
                        B.velocity = Vector3.Zero;
                        B.IsGrounded = true;
                        return true;
                    }
                    return true;
                }
                else
                {
                    // Only Free entities are pushed off: horizontal velocity follows the wall
                    // normal at hero ground speed, and any upward speed becomes a tiny downward
                    // one so B stops rising.
                    if (B.physicsGroup == PhysicsGroup.Free)
                    {
                        B.velocity.X = t.normal.X * GameConstants.HERO_GROUNDSPEED;
                        B.velocity.Z = t.normal.Z * GameConstants.HERO_GROUNDSPEED;
                        if (B.velocity.Y > 0)
                        {
                            B.velocity.Y = -0.0001f;
                        }
                        B.IsGrounded = false;
                    }
                }

                return true;
            }

            return false;
        }

        /*Handles collision of B versus a platform*/
        public bool PlatformCollisionTest(WorldEntity A, WorldEntity B, GameTime gameTime)
        {
            // An entity moving upward is never caught, so it can pass up through a platform from
            // below.
            if (B.velocity.Y > 0)
                return false;

            float collisionDistance;
            // Same forward-advanced reverse ray and 0.3 contact threshold as FixedCollisionTest,
            // cast into the platform's model.
            Vector3 botCollision = B.CollisionPoint;
            botCollision += B.velocity * (float)gameTime.ElapsedGameTime.TotalSeconds;
            Ray ray = new Ray(botCollision, -B.velocity);
            collisionDistance = RayIntersection.
                RayIntersectsModel(ray, A.model, A.Transform, t);
            if (!float.IsNaN(collisionDistance) && collisionDistance < 0.3f)
            {
                if (t.normal.Y > 0.5f)
                {
                    botCollision.Y = (t.normal.Y * t.zero.Y -
                        t.normal.X * (botCollision.X - t.zero.X) - t.normal.Z * (botCollision.Z - t.zero.Z)) / t.normal.Y;
                    // Lifts B so its AABB bottom sits on the surface, then adds the platform's own
                    // displacement for this frame so a rider is carried along with it.
                    botCollision.Y += B.Position.Y - B.AABB.Min.Y;
                    botCollision += A.velocity * (float)gameTime.ElapsedGameTime.TotalSeconds;
                    // Platforms and kinematic or platform-group movers report contact without
                    // being moved or having their velocity changed.
                    if (B is Platform || B.physicsGroup == PhysicsGroup.Kinematic || B.physicsGroup == PhysicsGroup.Platform)
                    {
                        return true;
                    }
                    moveEntity(B, botCollision);

                    // if the colliding platform has a bounce attached to it, and the 
                    // entity is not a platform (and therefore doesn't have a bounce), 
                    // OR the platform is bouncing in the opposite direction of the
                    // colliding entity
                    // Reference: http://www.gamedev.net/topic/606372-angle-of-reflection-and-angle-of-incidence-formula-is-not-working/
                    Platform aPlatform = A as Platform;
                    if(aPlatform != null)
                    { 
                        // A zero bounce normalizes to NaN components, so the dot product is NaN
                        // and the comparison false, and such a platform acts as plain ground.
                        Vector3 vectorInc = aPlatform.bounce;
                        vectorInc.Normalize();
                        // A bounce applies only when the bounce direction has a positive dot
                        // product with the hit surface's normal.
                        if (Vector3.Dot(t.normal, vectorInc) > 0)
                        {
                            B.velocity.Y = aPlatform.bounce.Y;
                            // The horizontal bounce, hero handling and the Bounce call happen only
                            // for Free entities; any other entity falls through to the zeroing and
                            // grounding below.
                            if (B.physicsGroup == PhysicsGroup.Free)
                            {
                                // add the horizontal only component for x & z
                                B.velocity.X = aPlatform.bounce.X;

                                Hero hero = B as Hero;
                                if (hero != null)
                                {
                                    if (hero.State != CharacterExclusiveState.Dead)
                                    {  
                                        hero.AnimationController.crossFadeToClip(HeroAnimationState.Jump);
                                    }
                                    
                                    // A bounce with positive Y launches the hero by clearing its
                                    // jump and grounded flags; BounceVelocityX and bouncePoint are
                                    // recorded in either case.
                                    if (aPlatform.bounce.Y > 0.0f)
                                    {
                                        hero.JumpFlag = false;
                                        hero.IsGrounded = false;
                                        
                                    }
                                    hero.BounceVelocityX = aPlatform.bounce.X;
                                    aPlatform.bouncePoint = hero.Position;
                                    // Mushroom platforms play their own sound; every other
                                    // platform type plays the generic bounce sound.
                                    if (aPlatform.platformType == PlatformType.Mushroom)
                                    {
                                        AudioManager.PlayMushroomSound();
                                    }
                                    else
                                    {
                                        AudioManager.PlaySound(AudioManager.BOUNCING_PLATFORM_ONE);
                                    }
                                }

                                aPlatform.Bounce(gameTime);
                                return true;
                            }
                        }
                    }
                    
                    // Plain landing: B stops and is marked grounded.
                    B.velocity = Vector3.Zero;
                    B.IsGrounded = true;
                    return true;
                }
            }
            // Reached on no hit within 0.3 or on a surface too steep to stand on; unlike fixed
            // surfaces, platforms never push entities sideways.
            return false;
        }

        // tests for a collision with the terrain.
        public bool TerrainCollision(WorldEntity entity, GameTime gameTime) 
        {
            // do raytrace on triangles that this entity is within their bounding box.
            Vector3 collisionPoint = entity.CollisionPoint;
            // Predicts the collision point after this frame and casts back along -velocity against
            // only the terrain triangles filed in that point's cube, so triangles filed only in
            // other cubes are not tested.
            collisionPoint += entity.velocity * (float)gameTime.ElapsedGameTime.TotalSeconds;
            Cube c = getCube(collisionPoint);
            float height = collisionPoint.Y;
            Ray ray = new Ray(collisionPoint, -entity.velocity);
            float rayDist = RayIntersection.RayIntersectsTriangles(ray, c.terrainTriangles, t);
            if (!float.IsNaN(rayDist) && rayDist < 0.3f) // boundary check to prevent any overlaps
            {
                if (t.normal.Y > 0.5f)
                {
                    // Same plane solve as FixedCollisionTest, giving the terrain height under the
                    // predicted point.
                    collisionPoint.Y = (t.normal.Y * t.zero.Y -
                        t.normal.X * (collisionPoint.X - t.zero.X) - t.normal.Z * (collisionPoint.Z - t.zero.Z)) / t.normal.Y;
                    // Only a surface above the predicted point counts as a landing; a surface
                    // below returns false, so Update then moves the entity by its velocity.
                    if (collisionPoint.Y > height)
                    {
                        // The offset uses CollisionPoint rather than the AABB bottom, so the
                        // entity's collision point ends up on the surface.
                        collisionPoint.Y += entity.Position.Y - entity.CollisionPoint.Y;
                        // set grounded flag on entity //

                        if (!(entity is PlatformArrow))
                        {
                            // A PlatformArrow is stopped and grounded where it is, without being
                            // snapped onto the surface.
                            moveEntity(entity, collisionPoint);
                        }
                        entity.velocity = Vector3.Zero;
                        
                        entity.IsGrounded = true;
                        entity.OnCollide(null, gameTime);

                        return true;
                    }
                    return false;
                }
                else // normal is pointing at us, slide off of triangle
                {
                    // Steep terrain: horizontal velocity follows the normal at hero ground speed
                    // and upward speed turns slightly downward; returning false lets Update move
                    // the entity with this new velocity.
                    entity.velocity.X = t.normal.X * GameConstants.HERO_GROUNDSPEED;
                    entity.velocity.Z = t.normal.Z * GameConstants.HERO_GROUNDSPEED;
                    if (entity.velocity.Y > 0)
                    {
                        entity.velocity.Y = -0.0001f;
                    }

                    //   ensure not in a grounded state
                    entity.IsGrounded = false;
                    entity.OnCollide(null, gameTime);
                    return false;
                }
            }

            return false;
        }

        public void Update(GameTime gameTime)
        {
            // RespawnHeroes runs before the cubes are gathered, so the cubes around a hero just
            // moved to a checkpoint are included this frame.
            RespawnHeroes();
            this.iterationNumber += 1;
            // The low two bits cycle 1, 2, 3, 0, 1, …, so each of these four pools is updated on
            // every fourth call.
            UInt32 mod4 = iterationNumber & 3;
            switch (mod4)
            {
                case 0: ArrowPool.Update(gameTime); break;
                case 1: FireballPool.Update(gameTime); break;
                case 2: SpikePool.Update(gameTime); break;
                case 3: BombPool.Update(gameTime); break;
                default: break;
            }

            // The camera's cubes and each hero's cubes all go into the same list, so a cube can
            // appear more than once; the LastIterated check below makes repeats harmless.
            List<Cube> worldCubesOne = getCubes(level.Camera.UpdateBox, this.worldCubesOne);
            foreach (Hero h in level.Heroes)
            {
                getCubes(h.AABB, this.worldCubesOne);
            }

            // Each gathered cube is first purged of flagged entities, walking backwards so
            // RemoveAt does not shift entries still to be checked, and then updated.
            foreach (Cube cube in worldCubesOne)
            {
                // First cull all necessary entities in this cube
                for (int i = cube.containedEntities.Count - 1; i >= 0; --i)
                {
                    if (cube.containedEntities[i].cullMe)
                    {
                        cube.containedEntities.RemoveAt(i);
                    }
                }

                // Update and Collision Checks
                for (int i = 0; i < cube.containedEntities.Count; ++i)
                {
                    // Indexed loops are used because entity updates, collision handling and
                    // moveEntity can add to or remove from these same lists, which a foreach would
                    // reject; the stamp lets an entity in several cubes, or in a repeated cube, be
                    // processed once.
                    if (iterationNumber != cube.containedEntities[i].LastIterated)
                    {
                        WorldEntity A = cube.containedEntities[i];
                        A.Update(gameTime);
                        A.LastIterated = iterationNumber;
                        // NoCollision entities are updated but are neither collided nor moved
                        // here.
                        if (A.physicsGroup == PhysicsGroup.NoCollision)
                        {
                            continue;
                        }
                        else if (A.physicsGroup == PhysicsGroup.Free)
                        {
                            // Add Gravity & Air Drag
                            Vector3 gravityAndDrag = -GameConstants.DRAG * A.velocity;
                            // For Free entities the acceleration is -DRAG × velocity plus -GRAVITY
                            // on Y, applied over the elapsed seconds; from rest only gravity acts,
                            // so velocity.Y becomes -GRAVITY × dt.
                            gravityAndDrag.Y -= GameConstants.GRAVITY;
                            A.velocity += gravityAndDrag * (float)gameTime.ElapsedGameTime.TotalSeconds;
                        }

                        for (int j = 0; j < cube.containedEntities.Count; ++j)
                        {
                            WorldEntity B = cube.containedEntities[j];
                            // Entities of the same concrete type are never tested against each
                            // other.
                            if (B.physicsGroup == PhysicsGroup.NoCollision || B == A || A.GetType() == B.GetType()) // if neither can collide, then don't bother testing
                            {
                                continue;
                            }

                            // The arguments are swapped: the updating entity A is the one whose
                            // sweep is tested against B's box.
                            if (AABBSweepTest(B, A, gameTime))
                            {
                                // B's physics group picks the response: triggers and KillerKrystal
                                // notify B; projectile, free and kinematic groups notify A; fixed
                                // and platform groups notify A only after their ray test finds
                                // contact, which may already have repositioned A.
                                switch (B.physicsGroup)
                                {
                                    case PhysicsGroup.Trigger:
                                        B.OnCollide(A, gameTime);
                                        break;
                                    case PhysicsGroup.Fixed:
                                        if (!FixedCollisionTest(B, A, gameTime))
                                        { 
                                            continue;
                                        }
                                        A.OnCollide(B, gameTime);
                                        break;
                                    case PhysicsGroup.KillerKrystal:
                                        B.OnCollide(A, gameTime);
                                        continue;
                                    case PhysicsGroup.Projectile:
                                        A.OnCollide(B, gameTime);
                                        break;
                                    // We should only do a bounce test for a free or kinematic object
                                    // against a platform, since platforms typically don't move.
                                    case PhysicsGroup.Free:
                                    {
                                        A.OnCollide(B, gameTime);
                                        break;
                                    }
                                    case PhysicsGroup.Kinematic:
                                    {
                                        A.OnCollide(B, gameTime);
                                        break;
                                    }
                                    case PhysicsGroup.Platform:
                                    {
                                        if (PlatformCollisionTest(B, A, gameTime))
                                        {
                                            A.OnCollide(B, gameTime);
                                        }
                                        break;
                                    }
                                    default:
                                        continue;
                                }
                            }
                        }

                        // Always collide against the terrain
                        if (TerrainCollision(A, gameTime))
                        {
                            // A terrain landing has already moved A and zeroed its velocity;
                            // otherwise A advances by its velocity, which a fixed or platform
                            // landing may have zeroed, making that move do nothing.
                            A.OnCollide(null, gameTime);
                        }
                        else
                        {
                            moveEntity(A, gameTime);
                            
                        }
                    }
                }
            }
            // getCubes only appends, so the scratch list is emptied for the next caller.
            worldCubesOne.Clear();
        }

        /// <summary>
        /// Draws the skybox and then, once each, every entity in cubes under the camera's ViewBox;
        /// bumping iterationNumber first keeps stamps left by Update from hiding entities.
        /// </summary>
        public void Draw(GameTime gameTime)
        {
            Matrix view = level.Camera.ViewMatrix;
            Matrix proj = level.Camera.ProjectionMatrix;
            this.iterationNumber += 1;
            /* Draw Skybox First */
            if (Skybox != null)
            {
                Skybox.Draw(ref view, ref proj, gameTime);
            }
            List<Cube> worldCubes = getCubes(level.Camera.ViewBox, worldCubesOne);
            foreach (Cube cube in worldCubes)
            {
                foreach (WorldEntity drawableEntity in cube.containedEntities)
                {
                    if (this.iterationNumber != drawableEntity.LastIterated)
                    {
                        // A dead projectile is not drawn and is moved to NoCollision, so the pair
                        // tests in Update skip it.
                        if (drawableEntity is Projectile && drawableEntity.IsDead)
                        {
                            drawableEntity.LastIterated = this.iterationNumber;
                            drawableEntity.physicsGroup = PhysicsGroup.NoCollision;
                            continue;

                        } 
                        drawableEntity.Draw(ref view, ref proj, gameTime);
                        drawableEntity.LastIterated = this.iterationNumber;
                    }
                }
            }
            worldCubesOne.Clear();
        }

        /// <summary>
        /// Acts only when every hero has Health at or below zero. Each hero with lives left spends
        /// one, is reset and is moved to LastCheckPoint, which must be set by then; a hero with no
        /// lives left stays dead. If no hero had lives, or level.Heroes is empty, Restart runs.
        /// </summary>
        public void RespawnHeroes()
        {
            // IF ALL OF THE HEROES ARE DEAD, THEN RESPAWN THEM
            bool allHeroesDead = true;
            foreach (Hero hero in level.Heroes)
            {
                if (hero.Health > 0)
                {
                    allHeroesDead = false;
                }
            }

            if (allHeroesDead)
            {
                bool outOfLives = true;
                // all heroes are dead, respawn them
                foreach (Hero h in level.Heroes)
                {
                    if (h.Lives > 0) // Only respawn if we have lives left
                    {
                        h.ExpressionModule.SetExpression(GoblinExpression.Dead, 0.25f);
                        outOfLives = false;
                        h.Lives--;
                        h.Health = GameConstants.HERO_STARTING_HEALTH;
                        h.StatusEffects.ClearAllStatusEffects(true);
                        h.State = CharacterExclusiveState.Ready;
                        h.IsDead = false;
                        h.velocity = Vector3.Zero;
                        h.physicsGroup = PhysicsGroup.Free;
                        h.ResetAllHandlers();
                        moveEntity(h, LastCheckPoint.Position);
                        h.animationController.crossFadeToClip(HeroAnimationState.Idle);
                    }
                }
                if (outOfLives)
                {
                    Restart();
                }
            }
        }

        // The heroes died, restart at the most recent checkpoint
        public void Restart()
        {
            // In hardcore mode the whole level restarts and nothing below runs. Otherwise every
            // enemy in enemies respawns at its starting position, and each hero gets full health,
            // HERO_CHECKPOINT_LIVES lives and a move to LastCheckPoint.
            if (GameConstants.HardcoreMode)
            {
                level.Restart();
                return;
            }

            // First respawn enemies
            foreach (Enemy enemy in enemies)
            {
                enemy.Respawn();
                moveEntity(enemy, enemy.StartingPosition);
            }

            foreach (Hero hero in level.Heroes)
            {
                hero.Health = GameConstants.HERO_STARTING_HEALTH;
                hero.Lives = GameConstants.HERO_CHECKPOINT_LIVES;
                hero.animationController.crossFadeToClip(HeroAnimationState.Idle);
                hero.animationController.crossFadeToClip(HeroAnimationState.Idle);
                hero.velocity = Vector3.Zero;
                hero.BounceVelocityX = 0.0f;
                hero.StatusEffects.ClearAllStatusEffects(false);
                hero.IsDead = false;
                hero.State = CharacterExclusiveState.Ready;
                if (GameConstants.HardcoreMode)
                {
                    moveEntity(hero, StartingCheckpoint.Position);
                    LastCheckPoint = StartingCheckpoint;
                }
                else
                {
                    moveEntity(hero, LastCheckPoint.Position);
                }
            }
        }

        /// <summary>
        /// Teleports the entity and keeps its cube membership in step. The old AABB is read before
        /// Position changes because it names the cubes to leave; cubes in both the old and new sets
        /// are left as they are.
        /// </summary>
        public void moveEntity(WorldEntity entity, Vector3 position)
        {
            // Get Old AABB
            BoundingBox oldAABB = entity.AABB;

            // Z is clamped to [-0.5, 0.5], keeping every placed entity in a thin slab along Z: a
            // target Z of 0.8 becomes 0.5.
            if (position.Z > 0.5f)
            {
                position.Z = 0.5f;
            }
            else if (position.Z < -0.5f)
            {
                position.Z = -0.5f;
            }
            // Set position
            entity.Position = position;

            // A projectile placed outside the camera's UpdateBox is flagged and the method returns
            // without touching cubes; the cull pass later drops it from its old cubes.
            if (entity is Projectile)
            {
                // Determine if the position has exceeded the level boundary. If so, cull the projectile
                if (!level.Camera.UpdateBox.Intersects(entity.AABB))
                {
                    RemoveEntity(entity);
                    return;
                }
            }

            // Move to the appropriate cube
            List<Cube> cOld = getCubes(oldAABB, moveCubesOne);
            List<Cube> cNew = getCubes(entity.AABB, moveCubesTwo);

            // The entity leaves cubes it no longer overlaps and joins only cubes the old AABB did
            // not cover, so this method never lists it twice in one cube.
            foreach (Cube c in cOld)
            {
                if (!cNew.Contains(c))
                {
                    c.containedEntities.Remove(entity);
                }
            }

            foreach (Cube c in cNew)
            {
                if (!cOld.Contains(c))
                {
                    c.containedEntities.Add(entity);
                }
            }

            // Both scratch lists are emptied for the next call.
            moveCubesOne.Clear();
            moveCubesTwo.Clear();
        }

        /// <summary>
        /// Moves by velocity × elapsed seconds with the same Z clamp and cube update; speeds of
        /// 0.00001 or less leave the entity and its cubes untouched. Unlike the position overload,
        /// this one does not check projectiles against the UpdateBox.
        /// </summary>
        public void moveEntity(WorldEntity entity, GameTime gameTime)
        {
            if (entity.velocity.Length() > 0.00001f)
            { 
                BoundingBox oldAABB = entity.AABB;
                Vector3 position = entity.Position + entity.velocity * (float)gameTime.ElapsedGameTime.TotalSeconds;
                if (position.Z > 0.5f)
                {
                    position.Z = 0.5f;
                }
                else if (position.Z < -0.5f)
                {
                    position.Z = -0.5f;
                }
                entity.Position = position;

                List<Cube> cOld = getCubes(oldAABB, moveCubesOne);
                List<Cube> cNew = getCubes(entity.AABB, moveCubesTwo);

                foreach (Cube c in cOld)
                {
                    if (!cNew.Contains(c))
                    {
                        c.containedEntities.Remove(entity);
                    }
                }

                foreach (Cube c in cNew)
                {
                    if (!cOld.Contains(c))
                    {
                        c.containedEntities.Add(entity);
                    }
                }

                moveCubesOne.Clear();
                moveCubesTwo.Clear();
            }
        }
    }
}
