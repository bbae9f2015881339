/*
 * Shows and hides a group of billboards as heroes move in and out of a trigger volume, and moves
 * the dynamic ones while anyone is inside. The constructor adds the trigger to its own links as an
 * ITriggerTarget, and OnTriggerEnter and OnTriggerExit then decide whether to show or hide before
 * calling OnHeroEnter or OnHeroExit. Those two keep heroCount, the number of heroes inside. Update
 * runs TriggerUpdateBehavior only while that count is above zero, and Draw renders every wrapped
 * billboard each frame. Subclasses hook in through the protected virtual methods.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using HeroesOfHat.Entity.Characters;
using HeroesOfHat.UI;
using HeroesOfHat.Levels;
using HeroesOfHat.VisualEffects;
using HeroesOfHat.UI.Billboarding;
#endregion
namespace HeroesOfHat.Entity.Triggers
{
    /// <summary>
    /// This trigger displays a billboard when heroes hit it.
    /// Provides distinct hooks into when the player enters and exits the trigger.
    /// </summary>
    class BillboardTrigger : Trigger, ITriggerTarget
    {
        /// <summary>
        /// Chooses which hero entries show the billboards; exits hide them whatever this is set to.
        /// </summary>
        public TriggerShowCondition ShowCondition;
        public BillboardTrigger(Vector3 triggerPosition, Vector3 scl, WorldManager mgr)
            : base(mgr.level.Content.Load<Model>("Models/companion_unit_cube"), triggerPosition, Quaternion.Identity, scl, mgr)
        {
            // Adds this object as a target of its own trigger, through the ITriggerTarget methods
            // below.
            AddLink(this);
            physicsGroup = PhysicsGroup.Trigger;

            // Holds every billboard added by AddBillboard; draw, enter, exit and update all walk
            // the whole list.
            wrapperCollection = new List<BillboardWrapper>();
            // The first-hero and last-hero checks rely on this count starting at zero.
            heroCount = 0;
            ShowCondition = TriggerShowCondition.OnEnter;
        }

        /// <summary>
        /// Static billboard: the wrapper is marked non-dynamic, so TriggerUpdateBehavior never
        /// moves it.
        /// </summary>
        public void AddBillboard(int billboardVariety, Vector3 popupPosition)
        {
            //Standard Billboard
            Billboard billboard = new Billboard(WorldManager.level);
            billboard.GenerateBillboard(billboardVariety, popupPosition);
            // Only this overload sets Position here; the dynamic overloads are placed later by the
            // movement code from the wrapper's InitialPosition.
            billboard.Position = popupPosition;
            wrapperCollection.Add(new BillboardWrapper(billboard, false));
        }

        public void AddBillboard(int billboardVariety, Vector3 popupPosition, BillboardMovement type, Vector2 movementRange)
        {
            //Dynamic Billboard
            Billboard billboard = new DynamicBillboard(WorldManager.level);
            billboard.GenerateBillboard(billboardVariety, popupPosition);
            BillboardWrapper wrapper = new BillboardWrapper(billboard, true);
            // The given range is a full width and is halved per side: (10, 4) lets a Track
            // billboard stray 5 either side in X and 2 in Y, and gives oscillation amplitudes of 5
            // and 2.
            wrapper.MovementRange = movementRange / 2.0f;
            wrapper.MovementType = type;
            wrapperCollection.Add(wrapper);
        }

        /// <summary>
        /// Also sets Speed, which scales both the Track easing rate and the oscillation frequency;
        /// the other overload keeps the wrapper's own Speed.
        /// </summary>
        public void AddBillboard(int billboardVariety, Vector3 popupPosition, BillboardMovement type, Vector2 movementRange, float speed)
        {
            //Dynamic Billboard with speed
            Billboard billboard = new DynamicBillboard(WorldManager.level);
            billboard.GenerateBillboard(billboardVariety, popupPosition);
            BillboardWrapper wrapper = new BillboardWrapper(billboard, true);
            wrapper.MovementRange = movementRange / 2.0f;
            wrapper.MovementType = type;
            wrapper.Speed = speed;
            wrapperCollection.Add(wrapper);
        }

        public override void Update(GameTime time)
        {
            // Billboards are only moved while at least one hero is inside; otherwise they stay
            // where they were.
            if (heroCount > 0)
            {
                TriggerUpdateBehavior(time);
            }
            base.Update(time);
        }

        public void OnTriggerEnter(Trigger trigger, WorldEntity cause, GameTime time)
        {
            Hero hero = cause as Hero;
            if (hero != null)
            {
                // Checked before OnHeroEnter increments heroCount, so heroCount == 0 means this is
                // the first hero in. OnEnter shows only for that first hero; LowLife and LowHealth
                // are tested on every hero entry.
                if (ShowCondition == TriggerShowCondition.OnEnter && heroCount == 0)
                {
                    TriggerEnterBehavior(hero);
                }
                else if (ShowCondition == TriggerShowCondition.LowLife && Utility.HoHConstants.GameConstants.HardcoreMode && hero.Lives < 2)
                {
                    TriggerEnterBehavior(hero);
                }
                else if (ShowCondition == TriggerShowCondition.LowHealth && hero.Health < 25)
                {
                    TriggerEnterBehavior(hero);
                }

                // Every hero is counted, shown or not, so exits stay balanced; the return keeps
                // heroes out of the enemy branch.
                OnHeroEnter(hero);
                return;
            }

            Enemy enemy = cause as Enemy;
            if (enemy != null)
            {
                OnEnemyEnter(enemy);
            }
        }

        public void OnTriggerExit(Trigger trigger, WorldEntity cause, GameTime time)
        {
            Hero hero = cause as Hero;
            if (hero != null)
            {
                // heroCount still includes this hero, so 1 means the last hero is leaving and
                // every billboard is hidden.
                if (heroCount == 1)
                {
                    TriggerExitBehavior(hero);
                }

                OnHeroExit(hero);
                return;
            }

            Enemy enemy = cause as Enemy;
            if (enemy != null)
            {
                OnEnemyExit(enemy);
            }
        }

        /// <summary>
        /// Only the wrapped billboards are drawn; base.Draw isn't called here.
        /// </summary>
        public override void Draw(ref Matrix viewMatrix, ref Matrix projectionMatrix, GameTime gameTime)
        {
            foreach (BillboardWrapper wrapper in wrapperCollection)
            {
                wrapper.Billboard.Draw(ref viewMatrix, ref projectionMatrix, gameTime);
            }
        }

        protected virtual void TriggerUpdateBehavior(GameTime gameTime)
        {
            foreach (BillboardWrapper wrapper in wrapperCollection)
            {
                if (wrapper.Billboard.IsActive && wrapper.IsDynamic)
                {
                    if (wrapper.MovementType == BillboardMovement.Track)
                    {
                        Vector3 cameraLocation = WorldManager.level.Camera.LocationToWatch;

                        // Clamps the camera's watched point into a box around InitialPosition and
                        // pins Z, so the billboard follows the camera sideways but stays within
                        // its range and depth.
                        cameraLocation.X = MathHelper.Clamp(cameraLocation.X, wrapper.InitialPosition.X - wrapper.MovementRange.X, wrapper.InitialPosition.X + wrapper.MovementRange.X);
                        cameraLocation.Y = MathHelper.Clamp(cameraLocation.Y, wrapper.InitialPosition.Y - wrapper.MovementRange.Y, wrapper.InitialPosition.Y + wrapper.MovementRange.Y);
                        cameraLocation.Z = wrapper.InitialPosition.Z;

                        // Covers dt·Speed of the remaining gap each frame: at 60 fps and Speed 3
                        // it closes 5% per frame, slowing as it nears the target.
                        wrapper.Billboard.Position += (cameraLocation - wrapper.Billboard.Position) * (float)gameTime.ElapsedGameTime.TotalSeconds * wrapper.Speed;
                    }
                    else if (wrapper.MovementType == BillboardMovement.OscillateY)
                    {
                        // Computed from total game time rather than stepped, so it doesn't
                        // accumulate drift; the angular rate is 2·Speed, so Speed 1 gives a period
                        // of π ≈ 3.14 s.
                        wrapper.Billboard.Position = new Vector3(wrapper.InitialPosition.X, (wrapper.InitialPosition.Y + (float)(Math.Sin(gameTime.TotalGameTime.TotalSeconds * wrapper.Speed * 2) * wrapper.MovementRange.Y)), wrapper.InitialPosition.Z);
                    }
                    else if (wrapper.MovementType == BillboardMovement.OscillateX)
                    {
                        // Same as OscillateY along X, but with cosine, so at time zero it sits at
                        // the +range edge instead of the centre.
                        wrapper.Billboard.Position = new Vector3(wrapper.InitialPosition.X + (float)(Math.Cos(gameTime.TotalGameTime.TotalSeconds * wrapper.Speed * 2) * wrapper.MovementRange.X), wrapper.InitialPosition.Y, wrapper.InitialPosition.Z);
                    }
                }
            }
        }

        /// <summary>
        /// Snaps inactive Track billboards straight to their clamped target before showing them, so
        /// they don't glide in from wherever they were hidden.
        /// </summary>
        protected virtual void TriggerEnterBehavior(Hero hero)
        {
            foreach (BillboardWrapper wrapper in wrapperCollection)
            {
                if (!wrapper.Billboard.IsActive)
                {
                    if (wrapper.IsDynamic)
                    {
                        if (wrapper.MovementType == BillboardMovement.Track)
                        {
                            Vector3 cameraLocation = WorldManager.level.Camera.LocationToWatch;

                            cameraLocation.X = MathHelper.Clamp(cameraLocation.X, wrapper.InitialPosition.X - wrapper.MovementRange.X, wrapper.InitialPosition.X + wrapper.MovementRange.X);
                            cameraLocation.Y = MathHelper.Clamp(cameraLocation.Y, wrapper.InitialPosition.Y - wrapper.MovementRange.Y, wrapper.InitialPosition.Y + wrapper.MovementRange.Y);
                            cameraLocation.Z = wrapper.InitialPosition.Z;

                            wrapper.Billboard.Position = cameraLocation;
                        }
                    }
                }
                // Outside the inactive check, so every billboard, static or dynamic, ends up
                // active.
                wrapper.Billboard.IsActive = true;
            }
        }

        protected virtual void TriggerExitBehavior(Hero hero)
        {
            foreach (BillboardWrapper wrapper in wrapperCollection)
            {
                wrapper.Billboard.IsActive = false;
            }
        }

        /// <summary>
        /// Subclass overrides must call this, or heroCount stops matching the heroes inside and the
        /// first and last hero checks go wrong.
        /// </summary>
        protected virtual void OnHeroEnter(Hero hero)
        {
            heroCount++;
        }

        protected virtual void OnHeroExit(Hero hero)
        {
            heroCount--;
        }

        /// <summary>
        /// Empty hooks for subclasses; enemies never change heroCount or billboard visibility here.
        /// </summary>
        protected virtual void OnEnemyEnter(Enemy enemy) { }
        protected virtual void OnEnemyExit(Enemy enemy) { }

        int heroCount;

        List<BillboardWrapper> wrapperCollection;
    }
}
