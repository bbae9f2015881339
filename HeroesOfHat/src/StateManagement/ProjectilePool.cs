/*
 * Keeps a fixed ring of pre-built projectiles of one type and hands them out round-robin instead
 * of creating new ones during play. The constructor builds every instance up front by reflection,
 * loads its model from a per-type table and detaches it from the world. Acquire takes the
 * projectile at the front, resets and initialises it, then moves it to the back. Update detaches
 * pooled projectiles that have left the camera's update box.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using HeroesOfHat.Entity;
using HeroesOfHat.Entity.Projectiles;
using HeroesOfHat.Entity.Projectiles.Hero_Specific;
using HeroesOfHat.Levels;
using HeroesOfHat.Scenes;
using HeroesOfHat.StateManagement;

namespace HeroesOfHat.StateManagement
{
    class ProjectilePool
    {
        private LinkedList<Projectile> mempool;
        private Type projectileType;

        /// <summary>
        /// Projectile types missing from this table get no model, and Acquire then makes them
        /// ethereal.
        /// </summary>
        private static Dictionary<Type, String> modelNames = new Dictionary<Type, string>()
        {
            { typeof(Arrow), "Models/arrow"},
            { typeof(Bomb), "Models/RedBomb" },
            { typeof(Explosion), "Models/RedBomb" },
            { typeof(Fireball), "Models/fireball" },
            { typeof(Spike), "Models/SnailSpike" },
            { typeof(Stinger), "Models/Stinger1"},
            { typeof(JesterJumpBomb), "Models/RedBomb" },
            { typeof(PlatformArrow), "Models/arrow_platform"}
        };

        public ProjectilePool(Type projectileClass, int capacity, WorldManager engine)
        {
            // Only proper subclasses pass; typeof(Projectile) itself also throws.
            if (!projectileClass.IsSubclassOf(typeof(Projectile)))
            {
                throw new System.InvalidOperationException("I WARNED YOU ABOUT PROJECTILES BRO");
            }

            projectileType = projectileClass;
            mempool = new LinkedList<Projectile>();
            for (int count = 0; count < capacity; ++count)
            {
                // The type must have a public parameterless constructor.
                Projectile p = (Projectile) (projectileType.GetConstructor(new Type[] { }).Invoke(new object[] { }));
                p.WorldManager = engine;
                if(modelNames.ContainsKey(projectileType)) {
                    p.Model = engine.level.Content.Load < Model >(modelNames[projectileType]);
                }
                else
                {
                    p.Model = null;
                }
                // Pooled instances stay out of the world until they are acquired.
                p.WorldManager.RemoveEntity(p);
                mempool.AddLast(p);
            }
        }

        public void Update(GameTime gameTime)
        {
            // The camera box is reached through the first pooled projectile, so the pool must hold
            // at least one.
            var oldest = mempool.First.Value;
            BoundingBox cameraBox = oldest.WorldManager.level.Camera.UpdateBox;
            foreach (Projectile p in mempool)
            {
                // Projectiles already flagged cullMe are skipped.
                if (!p.cullMe && cameraBox.Contains(p.Position) == ContainmentType.Disjoint)
                {
                    p.WorldManager.RemoveEntity(p);
                }
            }
        }

        public Projectile Acquire(Vector3 position, Quaternion rotation, Vector3 scale, WorldEntity entity, Vector3 direction, float duration, GameTime gameTime)
        {
            // The front is the least recently acquired projectile. With capacity 3, acquires hand
            // out p0, p1, p2, then p0 again, pulling p0 out of the world first if it is still
            // alive.
            Projectile toReturn = mempool.First();
            mempool.RemoveFirst();

            if (!toReturn.IsDead)
            {
                entity.WorldManager.RemoveEntity(toReturn);
            }
            toReturn.Scale = scale;
            toReturn.Rotation = rotation;
            // The spawn point is offset by the full direction vector.
            toReturn.Position = position + direction;
            toReturn.lifeTime = duration;
            toReturn.velocity = Vector3.Zero;
            toReturn.ethereal = toReturn.model == null;
            toReturn.physicsGroup = PhysicsGroup.Projectile;

            toReturn.Init(entity);

            // Moving it to the back makes it the last one to be reused.
            mempool.AddLast(toReturn);
            return toReturn;
        }
    }
}
